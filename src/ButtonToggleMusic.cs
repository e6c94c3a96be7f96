/*
 * Shows the audio play/pause text, slides it into view while the game is paused and out otherwise,
 * and lets a click toggle audio only while paused.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static States;
using TMPro;
using Prime31.ZestKit;

public class ButtonToggleMusic : MonoBehaviour, IPointerClickHandler
{
	[SerializeField] TextMeshProUGUI textView;

	Vector3 initialPos;
	Vector3 offsetPos;

	public void Awake()
	{
		initialPos = Vector3.zero;
		// offsetPos lies GuiManager.ScreenHeightTenPercent below the origin; UpdateView slides
		// between these two points.
		offsetPos = new Vector3(initialPos.x, initialPos.y - GuiManager.ScreenHeightTenPercent);
		Signals.OnGameStateChanged += OnGameStateChanged;
	}

	public void Start()
	{
		UpdateIcon();
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		if (State == GameState.Paused)
		{
			Signals.ToggleAudio();
			UpdateIcon();
		}
	}

	/// <summary>
	/// setFrom pins each tween's start, so repeated state changes begin from a known point instead
	/// of building on a half-finished move.
	/// </summary>
	void UpdateView(bool isPaused, float transitionTime)
	{
		// Animate position... Don't lose track of your location and bring it back to origin.
		if (isPaused)
			textView.rectTransform.ZKlocalPositionTo(initialPos, transitionTime).setFrom(offsetPos).start();
		else
			textView.rectTransform.ZKlocalPositionTo(offsetPos, transitionTime).setFrom(initialPos).start();
	}

	void UpdateIcon()
	{
		// Toggle the text for the audio.
		textView.text = AudioManager.Instance.getIsPlaying() ? Constants.AUDIO_PLAY : Constants.AUDIO_PAUSE;
	}

	#region EVENT HANDLERS

	void OnGameStateChanged(GameState newState, float transitionTime)
	{
		UpdateView(newState == GameState.Paused, transitionTime);
	}

	#endregion
}
