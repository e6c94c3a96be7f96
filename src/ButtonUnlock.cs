/*
 * Slides an unlock button into view while the game is paused and out of view in every other state,
 * and opens the unlock menu only when it is clicked during a pause.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Prime31.ZestKit;

public class ButtonUnlock : MonoBehaviour, IPointerClickHandler
{
    [SerializeField] private TMPro.TextMeshProUGUI textView;

    private Vector3 initialPos;
    private Vector3 offsetPos;

    public void Awake()
    {
        initialPos = Vector3.zero;
        // The shown position is the local origin; the hidden one sits
        // GuiManager.ScreenHeightTenPercent lower.
        offsetPos = new Vector3(initialPos.x, initialPos.y - (GuiManager.ScreenHeightTenPercent));

        Signals.OnGameStateChanged += OnGameStateChanged;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (States.State == States.GameState.Paused)
        {
            Signals.ShowUnlockMenu();
        }
    }

    private void UpdateView(bool isPaused, float transitionTime)
    {
        if (isPaused)
        {
            // Each slide sets its start point explicitly, so a repeated signal for the same state
            // replays the whole slide.
            textView.rectTransform.ZKlocalPositionTo(initialPos, transitionTime).setFrom(offsetPos).start();
        }
        else
        {
            textView.rectTransform.ZKlocalPositionTo(offsetPos, transitionTime).setFrom(initialPos).start();
        }
    }

    private void OnGameStateChanged(States.GameState newState, float transitionTime)
    {
        // Any state other than Paused counts as not paused, so the button hides.
        UpdateView(newState == States.GameState.Paused, transitionTime);
    }
}
