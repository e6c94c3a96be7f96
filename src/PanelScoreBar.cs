/*
 * Recolours a per-world progress bar and slides a star marker along it. Start applies the current
 * world once, then reruns on each level-select and tile-locked signal. A level select recolours
 * and then refreshes progress, while a tile lock only refreshes progress.
 */
using UnityEngine;
using UnityEngine.UI;
using Prime31.ZestKit;
using TMPro;

public class PanelScoreBar : MonoBehaviour 
{
	[SerializeField] public Image bar;
	[SerializeField] public Image star;
	[SerializeField] public TextMeshProUGUI starIcon;

	public void Start()
	{
		OnSelectLevel();

		Signals.OnSelectLevel += OnSelectLevel;
		Signals.OnTileLocked += OnTileLocked;
	}

	private void OnSelectLevel()
	{
		WorldData world = DataManager.Instance.CurrentWorld;

		if (world != null)
		{
			bar.material.ZKcolorTo(world.getColorSecondConverted(), Constants.TRANSITION_2).start();
			PropertyTweens.colorPropertyTo(starIcon, "color", starIcon.color, world.getColorFirstConverted(), Constants.TRANSITION_2).start();
			OnTileLocked();
		}
	}

	private void OnTileLocked()
	{
		// The returned value is used both as the bar's x scale and as a fraction of screen width.
		// For example, 0.5 gives half scale and, on a 1080-pixel-wide screen, a star x of 540.
		float progressBarWidth = DataManager.Instance.UpdateCurrentWorldProgress();

		ActionTask.afterDelay(0.05f, this, task =>
		{
			bar.rectTransform.ZKlocalScaleTo(new Vector3(progressBarWidth, bar.transform.localScale.y), Constants.TRANSITION_1).setEaseType(EaseType.QuartOut).start();
			if (progressBarWidth != 0)
			{
				star.enabled = true;
				star.rectTransform.ZKpositionTo(
					new Vector3(progressBarWidth * Screen.width, 
					star.transform.position.y), Constants.TRANSITION_1).setEaseType(EaseType.QuartOut).start();
			}

			else
			{
				// At zero the star glides back to x 0 and is hidden only when that tween ends.
				star.rectTransform.ZKpositionTo(new Vector3(0, star.transform.position.y), Constants.TRANSITION_1).setContext(this).setCompletionHandler
				(
					tween => 
					{
						star.enabled = false;
					}
				)
				.setEaseType(EaseType.QuartOut)
				.start();
			}
		});
	}
}
