/*
 * Slides this button panel in on Show and out to the left on Hide, deactivating it when the hide
 * ends; on the iOS player it also turns on the restore button. Both tweens are built once in Start
 * and reused.
 */
using UnityEngine;
using Prime31.ZestKit;

public class PanelUnlockButtons : MonoBehaviour
{
	[SerializeField] private RectTransform rectTransform;
	[SerializeField] private GameObject restoreButton;

	private Vector3 targetOnscreen;
	private Vector3 targetOffscreen;
	private Vector3Tween tweenShow;
	private Vector3Tween tweenHide;

	public void Awake()
	{
		if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
			restoreButton.SetActive(true);
		}
	}

	public void Start()
	{
		InitAnimations();
	}

	public void Show()
	{
		gameObject.SetActive(true);
		tweenShow.start();
	}

	public void Hide()
	{
		tweenHide.start();
	}

	private void InitAnimations()
	{
		Vector3 pos = rectTransform.localPosition;
		this.targetOnscreen = new Vector3(pos.x, pos.y);
		// z is set to 0, and the off-screen target sits one screen width to the left of the start
		// position.
		this.targetOffscreen = new Vector3(pos.x - Screen.width, pos.y);


		this.tweenShow = (Vector3Tween)rectTransform.ZKlocalPositionTo(targetOnscreen, Constants.TRANSITION_1)
			.setEaseType(EaseType.QuartIn)
			.setRecycleTween(false);

		this.tweenHide = (Vector3Tween)rectTransform.ZKlocalPositionTo(targetOffscreen, Constants.TRANSITION_1) 
			.setCompletionHandler(tween => {
				gameObject.SetActive(false);
			})
			.setEaseType(EaseType.QuartOut)
			.setRecycleTween(false);
	}	
}
