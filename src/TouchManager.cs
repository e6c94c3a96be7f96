/*
 * Turns TouchKit gestures on the game board into Signals events and switches them off while
 * paused. Start builds a touch rectangle, creates an any-touch and a pan recognizer bounded by it,
 * hooks their callbacks to the Signals raisers and registers both. Pausing stops any pending
 * re-add and unregisters them, and Playing re-registers them after the transition time.
 */
using UnityEngine;
using Prime31.ZestKit;

public class TouchManager : MonoBehaviour {

    [SerializeField]
    Camera targetCamera;

    TKRect touchRect;
    private TKAnyTouchRecognizer anyTouchRecognizer;
    private TKPanRecognizer panTouchRecognizer;
    private ActionTask addRecognizersTask;

    public void Start()
    {
        // initSettings must run first, because initGestureRecognizers uses the recognizers it
        // creates.
        initSettings();
        initGestureRecognizers();
        Signals.OnGameStateChanged += OnGameStateChanged;
    }

    void initSettings()
    {
        // Width spans the screen and height drops twice GuiManager.ScreenHeightTenPercent,
        // centered on the screen midpoint; for example, 1920x1080 with a value of 108 gives a
        // 1920x864 rect at (960, 540).
        touchRect = new TKRect(Screen.width, Screen.height - (GuiManager.ScreenHeightTenPercent * 2), new Vector2(Screen.width / 2, Screen.height / 2));
        anyTouchRecognizer = new TKAnyTouchRecognizer(touchRect);
        panTouchRecognizer = new TKPanRecognizer(0.5f);
        panTouchRecognizer.boundaryFrame = touchRect;
    }

    void initGestureRecognizers()
    {
        anyTouchRecognizer.zIndex = 1;
        anyTouchRecognizer.onEnteredEvent += delegate (TKAnyTouchRecognizer r)
        {
            Signals.GameBoardTouchDownChanged(r);
        };
        anyTouchRecognizer.onExitedEvent += delegate (TKAnyTouchRecognizer r)
        {
            Signals.GameBoardTouchUpChanged(r);
        };

        panTouchRecognizer.zIndex = 2;
        panTouchRecognizer.gestureRecognizedEvent += delegate (TKPanRecognizer r)
        {
            Signals.GameBoardTouchPanMoveChanged(r);
        };
        panTouchRecognizer.gestureCompleteEvent += delegate (TKPanRecognizer r)
        {
            Signals.GameBoardTouchPanEndChanged(r);
        };

        TouchKit.addGestureRecognizer(anyTouchRecognizer);
        TouchKit.addGestureRecognizer(panTouchRecognizer); 
    }

    void OnGameStateChanged(States.GameState newState, float transitionTime)
    {
        if(newState == States.GameState.Paused)
        {
            // A resume's pending re-add is cancelled, so it cannot bring touches back while paused.
            if (addRecognizersTask != null)
            {
                addRecognizersTask.stop();
            }
            TouchKit.removeGestureRecognizer(anyTouchRecognizer);
            TouchKit.removeGestureRecognizer(panTouchRecognizer);
        }
        else if(newState == States.GameState.Playing)
        {
            // Only the latest task is kept, so the pause branch can stop it if a pause arrives
            // before the delay ends.
            addRecognizersTask = ActionTask.afterDelay(transitionTime, this, (task) =>
            {
                TouchKit.addGestureRecognizer(anyTouchRecognizer);
                TouchKit.addGestureRecognizer(panTouchRecognizer);
            });
        }
    }
}
