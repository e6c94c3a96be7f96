/*
 * Slides a message panel down into its placed position on a show-message signal, and on a hide
 * signal slides it back up and then deactivates it. Start records the placed position as the
 * on-screen target and a point GuiManager.ScreenHeightTenPercent higher as the off-screen target.
 * It then builds one tween for each direction and deactivates the panel. Both tweens are kept and
 * reused on every signal rather than rebuilt.
 */
using UnityEngine;

using Prime31.ZestKit;

public class PanelMessages : MonoBehaviour
{
    [SerializeField] public TMPro.TextMeshProUGUI textMessage;
    [SerializeField] public RectTransform rectTransform;

    private Vector3 targetOnscreen;
    private Vector3 targetOffscreen;

    private Vector3Tween tweenShow;
    private Vector3Tween tweenHide;

    public void Start()
    {
        InitAnimations();
        // Deactivated only after the positions are read, so the panel's placed position in the
        // scene becomes the on-screen target.
        gameObject.SetActive(false);

        Signals.OnShowMessage += OnShowMessage;
        Signals.OnHideMessage += OnHideMessage;
    }

    private void InitAnimations()
    {
        Vector3 currentPos = rectTransform.localPosition;

        targetOnscreen = new Vector3(currentPos.x, currentPos.y);
        targetOffscreen = new Vector3(currentPos.x, currentPos.y + GuiManager.ScreenHeightTenPercent);

        // Recycling is turned off so these tween objects stay valid for reuse after they finish.
        tweenShow = (Vector3Tween)rectTransform.ZKlocalPositionTo(targetOnscreen, Constants.TRANSITION_DOT_5).setRecycleTween(false);
        tweenHide = (Vector3Tween)rectTransform.ZKlocalPositionTo(targetOffscreen, Constants.TRANSITION_DOT_5).setRecycleTween(false);
    }

    private void OnShowMessage()
    {
        gameObject.SetActive(true);

        // The text is fixed; the signal carries no message.
        textMessage.text = "Amaze!";

        tweenShow.prepareForReuse(targetOffscreen, targetOnscreen, Constants.TRANSITION_DOT_5);
        tweenShow.start();
    }

    private void OnHideMessage()
    {
        tweenHide.prepareForReuse(targetOnscreen, targetOffscreen, Constants.TRANSITION_DOT_5)
                  .setContext(this)
                  .setCompletionHandler(tween => {
                        // The handler gets the panel back through the tween's context, and
                        // deactivation waits until the panel has moved off-screen.
                        PanelMessages instance = (PanelMessages)tween.context;
                        instance.OnHideMessageComplete();
                  });
        tweenHide.start();
    }

    private void OnHideMessageComplete()
    {
        gameObject.SetActive(false);
    }
}
