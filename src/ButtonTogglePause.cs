/*
 * Toggles the game between paused and playing when its label is clicked. The label itself changes
 * only in response to state-change signals, never directly from the click. A click while paused
 * raises the unpause signal, and that signal's handler asks for the playing state and then resets
 * the current world after the same transition delay. A click in any other state requests the
 * paused state directly. The label's rotation and colour follow whichever state the signal
 * reports, so state changes made elsewhere move it too.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Prime31.ZestKit;

public class ButtonTogglePause : MonoBehaviour, IPointerClickHandler
{
    [SerializeField] private TMPro.TextMeshProUGUI textView;

    public void Start()
    {
        Signals.OnGameStateChanged += OnGameStateChanged;
        Signals.OnUnpause += OnUnPause;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Game state control needs to be here, otherwise paused objects will not register the click.
        if (States.State == States.GameState.Paused)
        {
            Signals.Unpause();
        }
        else
        {
            // Requesting the state does not touch the view here; the label turns only when the
            // state-change signal comes back.
            States.UpdateState(States.GameState.Paused, Constants.TRANSITION_DOT_5);
        }
    }

    private void UpdateView(bool isPaused, float transitionTime)
    {
        if (isPaused)
        {
            // Paused: the label tilts to minus 45 degrees about Z and fades from its current
            // colour to white, so a toggle during a transition reverses from wherever the colour
            // is.
            textView.rectTransform.ZKlocalEulersTo(new Vector3(0, 0, -45), transitionTime).start();
            PropertyTweens.colorPropertyTo(textView,
                                        "color",
                                        textView.color,
                                        Color.white,
                                        transitionTime).start();
        }
        else
        {
            textView.rectTransform.ZKlocalEulersTo(new Vector3(0, 0, 0), transitionTime).start();
            PropertyTweens.colorPropertyTo(textView,
                                        "color",
                                        textView.color,
                                        Color.black,
                                        transitionTime).start();
        }
    }

    private void OnGameStateChanged(States.GameState newState, float transitionTime)
    {
        // States other than Paused and Playing leave the label unchanged.
        if (newState == States.GameState.Paused)
        {
            UpdateView(true, transitionTime);
        }
        else if (newState == States.GameState.Playing)
        {
            UpdateView(false, transitionTime);
        }
    }

    private void OnUnPause()
    {
        States.UpdateState(States.GameState.Playing, Constants.TRANSITION_DOT_5);

        // The world reset waits as long as the state transition is given, so it runs after the
        // unpause animation has had its time.
        ActionTask.afterDelay(Constants.TRANSITION_DOT_5, this, task => {
            DataManager.Instance.ResetCurrentWorld();
        });
    }
}
