/*
 * Shows the current world's name as a clue label, tinted white while paused and black while
 * playing. Start fills in the text right away and then refreshes it on each level selection;
 * state-change signals drive the colour.
 */
using TMPro;
using UnityEngine;

using Prime31.ZestKit;

public class PanelClue : MonoBehaviour
{
    [SerializeField] public TextMeshProUGUI textViewPuzzleType;

    public void Start()
    {
        OnSelectLevel();

        Signals.OnSelectLevel += OnSelectLevel;
        Signals.OnGameStateChanged += OnGameStateChanged;
    }

    private void UpdateView(bool isPaused, float transitionTime)
    {
        if (isPaused)
        {
            PropertyTweens.colorPropertyTo(textViewPuzzleType, "color", textViewPuzzleType.color, Color.white, transitionTime).start();
        }
        else
        {
            PropertyTweens.colorPropertyTo(textViewPuzzleType, "color", textViewPuzzleType.color, Color.black, transitionTime).start();
        }
    }

    private void OnSelectLevel()
    {
        // With no current world, the previous text stays.
        if (DataManager.Instance.CurrentWorld != null)
        {
            textViewPuzzleType.text = "clue: " + DataManager.Instance.CurrentWorld.name;
        }
    }

    private void OnGameStateChanged(States.GameState newState, float transitionTime)
    {
        // Other states leave the colour as it is; each tween starts from the label's current
        // colour.
        if (newState == States.GameState.Paused)
        {
            UpdateView(true, transitionTime);
        }
        else if (newState == States.GameState.Playing)
        {
            UpdateView(false, transitionTime);
        }
    }
}
