/*
 * Shows a spinning indicator and blocks input across the screen while a purchase or world-pack
 * request is in progress. Each request signal slides the indicator up into view and turns on both
 * spinning and the raycast blocker at once. Each completion signal slides it back down and turns
 * both off only when that slide ends. Purchases and packs share one view, so the flags follow the
 * latest show or hide rather than a count of pending requests.
 */
using UnityEngine;
using UnityEngine.UI;

using Prime31.ZestKit;

public class LoadingIndicator : MonoBehaviour
{
    [SerializeField]
    private RectTransform rectTransform;

    [SerializeField]
    private Image fullscreenRaycastBlocker;

    private Vector3 initialPos;
    private Vector3 offsetPos;

    private bool isLoading;

    public void Awake()
    {
        initialPos = Vector3.zero;
        offsetPos = new Vector3(initialPos.x, initialPos.y - (GuiManager.ScreenHeightTenPercent));
        // Starts hidden, GuiManager.ScreenHeightTenPercent below its resting position.
        rectTransform.localPosition = offsetPos;

        Signals.OnRequestPurchase += OnRequestPurchase;
        Signals.OnRequestPurchaseComplete += OnRequestPurchaseComplete;
        Signals.OnRequestWorldPack += OnRequestWorldPack;
        Signals.OnRequestWorldPackComplete += OnRequestWorldPackComplete;
    }

    public void Update()
    {
        // spin the icon!
        if (isLoading)
        {
            // Turns 360 degrees per second about the Z axis, scaled by frame time.
            rectTransform.Rotate(Vector3.back * Time.deltaTime * 360);
        }
    }

    private void UpdateView(bool isShow)
    {
        if (isShow)
        {
            // Input is blocked before the slide-in begins, so nothing underneath can be clicked
            // during it.
            UpdateLoadHelper(true);
            rectTransform.ZKlocalPositionTo(initialPos, Constants.TRANSITION_DOT_3).setFrom(offsetPos).setEaseType(EaseType.CubicOut).start();
        }
        else
        {
            // Hiding takes a longer transition than showing, and spinning and blocking continue
            // until the slide-out completes.
            rectTransform.ZKlocalPositionTo(offsetPos, Constants.TRANSITION_1)
                         .setCompletionHandler(tween => {
                             UpdateLoadHelper(false);
                         }).setFrom(initialPos).setEaseType(EaseType.CubicIn).start();
        }
    }

    private void UpdateLoadHelper(bool inProcess)
    {
        isLoading = inProcess;
        fullscreenRaycastBlocker.raycastTarget = inProcess;
    }

    private void OnRequestPurchase(string optionName)
    {
        UpdateView(true);
    }

    private void OnRequestPurchaseComplete(bool isSuccess, string optionName)
    {
        UpdateView(false);
    }

    private void OnRequestWorldPack(string packName)
    {
        UpdateView(true);
    }

    private void OnRequestWorldPackComplete(string packName)
    {
        UpdateView(false);
    }
}
