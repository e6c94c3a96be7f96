using UnityEngine;
using Prime31.ZestKit;

public class PanelWorldPackButtons : MonoBehaviour
{
	[SerializeField] private RectTransform rectTransform;

	private Vector3 targetOnscreen;
	private Vector3 targetOffscreen;
	private Vector3Tween tweenShow;
	private Vector3Tween tweenHide;

	/// <summary>
	/// Tweens are built in Awake so they exist before other components' Start calls Show or Hide.
	/// </summary>
	public void Awake()
	{
		InitAnimations();
	}

	public void Show()
	{
		gameObject.SetActive(true);

		// Null checks cover Show or Hide arriving before Awake has run. A running hide is stopped,
		// so its completion cannot deactivate the panel just shown.
		if (tweenShow != null)
		{
			tweenHide.stop();
			tweenShow.start();
		}
	}

	public void Hide()
	{
		if (tweenHide != null)
		{
			tweenHide.start();
		}
	}

	private void InitAnimations()
	{
		Vector3 pos = rectTransform.localPosition;
		this.targetOnscreen = new Vector3(pos.x, pos.y);
		// Offscreen is one screen width to the right; the panel is moved there at once and stays
		// hidden until Show.
		this.targetOffscreen = new Vector3(pos.x + Screen.width, pos.y);
		this.rectTransform.localPosition = targetOffscreen;

		this.tweenShow = (Vector3Tween)rectTransform.ZKlocalPositionTo(targetOnscreen, Constants.TRANSITION_1)
			.setEaseType(EaseType.QuartOut)
			.setRecycleTween(false);

		this.tweenHide = (Vector3Tween)rectTransform.ZKlocalPositionTo(targetOffscreen, Constants.TRANSITION_1) 
			.setCompletionHandler(tween => {
				// Deactivated only after the slide-out completes.
				gameObject.SetActive(false);
			})
			.setEaseType(EaseType.QuartIn)
			.setRecycleTween(false);
	}
}
