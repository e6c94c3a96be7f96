/*
 * Runs the unlock menu, a panel that slides up from one screen height below its layout position
 * when shown and back down when hidden, all driven by signals. Each show picks the message and
 * which of the two button panels appears from the saved unlock flag, and each purchase result does
 * the same from its outcome. A completed world-pack update raises the hide signal, which this
 * panel also handles.
 */
using TMPro;
using UnityEngine;
using Prime31.ZestKit;
using static States;

public class PanelUnlockMenu : MonoBehaviour 
{
	[SerializeField] private RectTransform rectTransform; 
	[SerializeField] private TextMeshProUGUI textViewMessage;
	[SerializeField] private PanelUnlockButtons panelUnlockButtons;
	[SerializeField] private PanelWorldPackButtons panelWorldPackButtons;

	/// <summary>
	/// TextMeshPro rich-text tags enlarge and underline the puzzle count.
	/// </summary>
	private string messageMain = "Choose your price. Unlock all <size=+4><u>500</u></size> puzzles.\nYea, it's that simple.";
	private string messageUnlocked = "You Rock! Enjoy your unlocked puzzles!";
	private Vector3 targetOnscreen;
	private Vector3 targetOffscreen;
	private Vector3Tween tweenShow;
	private Vector3Tween tweenHide;

	public void Start()
	{
		InitAnimations();
		// InitAnimations must run first, as it reads the layout position before moving the panel
		// off screen; the panel then stays inactive until the show signal.
		gameObject.SetActive(false);

		Signals.OnGameStateChanged += OnGameStateChanged;
		Signals.OnShowUnlockMenu += OnShowUnlockMenu;
		Signals.OnHideUnlockMenu += OnHideUnlockMenu;
		Signals.OnRequestPurchaseComplete += OnRequestPurchaseComplete;
		Signals.OnUpdateCurrentWorldPackComplete += OnUpdateCurrentWorldPackComplete;
	}

	public void UpdateUI(bool isUnlocked)
	{
		if (isUnlocked)
		{
			textViewMessage.text = messageUnlocked;
			panelWorldPackButtons.Show();
			panelUnlockButtons.Hide();
		}
		else
		{
			textViewMessage.text = messageMain;
			panelUnlockButtons.Show();
			panelWorldPackButtons.Hide();
		}
	}

	private void InitAnimations()
	{
		Vector3 pos = rectTransform.localPosition;
		this.targetOnscreen = new Vector3(pos.x, pos.y);
		this.targetOffscreen = new Vector3(pos.x, pos.y - Screen.height);
		rectTransform.localPosition = targetOffscreen;

		this.tweenShow = (Vector3Tween)rectTransform.ZKlocalPositionTo(targetOnscreen, Constants.TRANSITION_1)
			.setRecycleTween(false);

		this.tweenHide = (Vector3Tween)rectTransform.ZKlocalPositionTo(targetOffscreen, Constants.TRANSITION_1)
			.setRecycleTween(false);
	}

	private void OnGameStateChanged(GameState newState, float transitionTime)
	{
		if (newState == GameState.Introducing)
		{
			// This handler's only effect is to unsubscribe itself the first time Introducing
			// arrives.
			Signals.OnGameStateChanged -= OnGameStateChanged;
		}
	}

	private void OnShowUnlockMenu()
	{
		gameObject.SetActive(true);
		UpdateUI(IOManager.Instance.GetIsUnlocked());

		// The start point is reset to offscreen on every show, so an unfinished hide is stopped and
		// overridden by a jump to the bottom.
		tweenHide.stop();
		tweenShow
			.prepareForReuse(targetOffscreen, targetOnscreen, Constants.TRANSITION_1)
			.setEaseType(EaseType.QuartOut)
			.start();	
	}

	private void OnHideUnlockMenu()
	{
		tweenHide
			.prepareForReuse(targetOnscreen, targetOffscreen, Constants.TRANSITION_1)
			.setContext(this)
			.setCompletionHandler(tween =>
				{
					// The handler reaches the panel through the tween context set just above.
					PanelUnlockMenu thisObj = (PanelUnlockMenu)tween.context;
					thisObj.OnHideUnlockMenuComplete();
				})
			.setEaseType(EaseType.QuartIn)
			.start();	
	}

	private void OnHideUnlockMenuComplete()
	{
		gameObject.SetActive(false);
	}

	private void OnRequestPurchaseComplete(bool isSuccess, string optionName)
	{
		// A failed purchase shows the unlock buttons and main message again.
		UpdateUI(isSuccess);
	}

	private void OnUpdateCurrentWorldPackComplete()
	{
		Signals.HideUnlockMenu();
	}
}
