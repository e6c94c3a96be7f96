/*
 * Drives the menu, the fade overlay and the camera zoom in response to game-state signals. Awake
 * subscribes OnGameStateChanged, which routes Introducing, Paused and Playing to Introduce, Pause
 * and Play, and ignores any other state. Introduce fades the overlay out while zooming the camera
 * in from targetFOV. Pause slides the menu up from one screen height below, darkens the overlay
 * and zooms out, and Play reverses that. Pause and Play share the stored menu positions and the
 * position and fader tweens, so a pause must happen before the first play.
 */
using UnityEngine;
using UnityEngine.UI;
using Prime31.ZestKit;

public class GuiManager : MonoBehaviour
{
    [SerializeField] Canvas canvasFaderOverlay;
    [SerializeField] Image canvasFaderOverlayImage;
    [SerializeField] CanvasGroup canvasGroupFaderOverlay;
    [SerializeField] CanvasGroup canvasGroupScore;
    [SerializeField] CanvasGroup canvasGroupMenu;
    [SerializeField] RectTransform canvasMenuRectTransform;
    [SerializeField] CanvasGroup canvasGroupPauseButton;

    /// <summary>
    /// Set once in Awake; on a 1920-pixel-high screen it is 192.
    /// </summary>
    public static float ScreenHeightTenPercent { get; private set; }

    TransformVector3Tween tweenPausePosition;
    TransformVector3Tween tweenPlayPosition;
    FloatTween tweenFaderOverlay;
    FloatTween tweenPlayFieldOfView;
    float initialFOV;
    /// <summary>
    /// Zoomed-out field of view used at the start of the intro and while paused; initialFOV is the
    /// resting value that zooms return to.
    /// </summary>
    float targetFOV = 120;
    Vector3 initialMenuRectPosition;
    Vector3 initialMenuRectPositionOffset;

    public void Awake()
    {
        ScreenHeightTenPercent = Screen.height * 0.1f;
        // Captured before any tween runs, so every later zoom-in returns to the camera's starting
        // field of view.
        initialFOV = Camera.main.fieldOfView;

        Signals.OnGameStateChanged += OnGameStateChanged;
    }

    public void Start()
    {
        var panelSplash = GameObject.FindGameObjectWithTag("Splash").GetComponent<PanelSplash>();
        panelSplash.Remove();
    }

    void Introduce(float transitionTime)
    {
        canvasGroupMenu.gameObject.SetActive(false);

        canvasGroupFaderOverlay.ZKalphaTo(0, transitionTime)
                               .setContext(this)
                               .setCompletionHandler(tween =>
                               {
                                   // The handler reaches the manager through the tween context
                                   // rather than a captured reference.
                                   var _this = (GuiManager)tween.context;
                                   _this.OnIntroduceComplete();
                               }).start();
        // Jumps straight to the wide view so the intro zoom always starts from targetFOV, whatever
        // the camera had before.
        Camera.main.fieldOfView = targetFOV;
        Camera.main.ZKfieldOfViewTo(initialFOV, Constants.TRANSITION_2)
                   .setEaseType(EaseType.CircInOut)
                   .start();
    }

    void Pause(float transitionTime)
    {
        // A resume's slide-out and zoom still running would hide the menu and zoom back in.
        if (tweenPlayPosition != null)
        {
            tweenPlayPosition.stop(false);
            tweenPlayFieldOfView.stop(false);
        }
        canvasGroupMenu.gameObject.SetActive(true);

        if (tweenPausePosition == null)
        {
            initialMenuRectPosition = canvasMenuRectTransform.localPosition;
            // The menu's resting spot moved down by one screen height, with z set to 0; for
            // example, a rest position of (0, 0) on a 1920-pixel screen gives (0, -1920).
            initialMenuRectPositionOffset = new Vector3(initialMenuRectPosition.x, initialMenuRectPosition.y - Screen.height);

            // Built only on the first pause, with recycling off, so the tween survives completion
            // and prepareForReuse can restart it on every later pause.
            tweenPausePosition = canvasMenuRectTransform.ZKlocalPositionTo(initialMenuRectPosition, transitionTime)
                                                        .setFrom(initialMenuRectPositionOffset)
                                                        .setRecycleTween(false);
        }

        tweenPausePosition.prepareForReuse(initialMenuRectPositionOffset, initialMenuRectPosition, transitionTime).start();

        canvasGroupFaderOverlay.gameObject.SetActive(true);
        // An alpha of 0.8 dims the game behind the menu; the tween is kept in a field so Play can
        // stop it.
        tweenFaderOverlay = canvasGroupFaderOverlay.ZKalphaTo(0.8f, transitionTime);
        tweenFaderOverlay.start();
        
        Camera.main.ZKfieldOfViewTo(targetFOV, transitionTime)
                   .setEaseType(EaseType.CircIn)
                   .start();
    }

    void Play(float transitionTime)
    {
        // Stops a pause slide that is still running so two tweens don't fight over the menu
        // position; this relies on a pause having created the tween.
        tweenPausePosition.stop(false);

        if (tweenPlayPosition == null)
        {
            tweenPlayPosition = canvasMenuRectTransform.ZKlocalPositionTo(initialMenuRectPositionOffset, transitionTime)
                                                       .setFrom(initialMenuRectPosition)
                                                       .setRecycleTween(false);
        }

        // Slides the menu from rest back below the screen; only when the slide finishes are the
        // overlay and menu deactivated through OnFadeStateUpdate.
        tweenPlayPosition.prepareForReuse(initialMenuRectPosition, initialMenuRectPositionOffset, transitionTime)
                         .setContext(this)
                         .setCompletionHandler(tween =>
                         {
                             var _this = (GuiManager)tween.context;
                             _this.OnFadeStateUpdate();
                         }).start();

        tweenFaderOverlay.stop(false);
        tweenFaderOverlay = canvasGroupFaderOverlay.ZKalphaTo(0, transitionTime);
        tweenFaderOverlay.start();

        // The zoom back in starts 0.2 s after the slide and fade, and it is kept so a new pause
        // can stop it.
        tweenPlayFieldOfView = Camera.main.ZKfieldOfViewTo(initialFOV, transitionTime)
                   .setDelay(0.2f)
                   .setEaseType(EaseType.CircInOut);
        tweenPlayFieldOfView.start();
    }

    void OnGameStateChanged(States.GameState newState, float transitionTime)
    {
        if (newState == States.GameState.Introducing)
        {
            Introduce(transitionTime);
        }
        else if (newState == States.GameState.Paused)
        {
            Pause(transitionTime);
        }
        else if (newState == States.GameState.Playing)
        {
            Play(transitionTime);
        }
    }

    void OnIntroduceComplete()
    {
        OnFadeStateUpdate();

        // After the intro the overlay canvas sorts behind canvases at order 0 and turns black at
        // zero alpha, which is the state Pause fades up to 0.8.
        canvasFaderOverlay.sortingOrder = -1;
        canvasGroupFaderOverlay.alpha = 0;
        canvasFaderOverlayImage.color = Color.black;
    }

    void OnFadeStateUpdate()
    {
        canvasGroupFaderOverlay.gameObject.SetActive(false);
        canvasGroupMenu.gameObject.SetActive(false);
    }
}
