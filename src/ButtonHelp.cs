/*
 * Fades the text material to white when the game pauses and back to black when play resumes. The
 * fades are driven by state-change signals subscribed in Start; a click only writes a debug log.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static States;
using Prime31.ZestKit;

public class ButtonHelp : MonoBehaviour, IPointerClickHandler
{
	[SerializeField] Text textView;

	public void Start()
	{
		Signals.OnGameStateChanged += OnGameStateChanged;
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		Debug.Log("Help... Share...");
	}

	void UpdateView(bool isPaused, float transitionTime)
	{
		// Animate color.
		if (isPaused)
			textView.material.ZKcolorTo(Color.white, transitionTime).start();
		else
			textView.material.ZKcolorTo(Color.black, transitionTime).start();
	}

	#region EVENT HANDLERS

	/// <summary>
	/// Any other state leaves the current color unchanged.
	/// </summary>
	void OnGameStateChanged(GameState newState, float transitionTime)
	{
		if (newState == GameState.Paused)
		{
			UpdateView(true, transitionTime);
		}
		else if (newState == GameState.Playing)
		{
			UpdateView(false, transitionTime);
		}
	}

	#endregion
}
