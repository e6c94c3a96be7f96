/*
 * Fades the splash logo in from transparent on Start; Remove fades the whole canvas group out and,
 * once that tween completes, destroys this panel and the splash camera object.
 */
using UnityEngine;
using UnityEngine.UI;
using Prime31.ZestKit;

public class PanelSplash : MonoBehaviour
{
	[SerializeField] private Image splashLogo;
	[SerializeField] private CanvasGroup canvasGroup;
	[SerializeField] private GameObject splashCamera;

	public void Start()
	{
		updateAnimation(true);
	}

	public void Remove()
	{
		updateAnimation(false);
	}

	private void updateAnimation(bool isReveal)
	{
		int targetVal = isReveal ? 1 : 0;

		if (isReveal)
		{
			splashLogo.ZKalphaTo(1, Constants.TRANSITION_1).setFrom(0).setEaseType(EaseType.QuartOut).start();
		}
		else
		{
			// Destruction waits for the completion handler so the fade-out is seen in full.
			canvasGroup.ZKalphaTo(targetVal, Constants.TRANSITION_1).setContext(this).setCompletionHandler
			(
				tween => 
				{
					if (!isReveal)
					{
						Destroy(gameObject);
						Destroy(splashCamera);
					}
				}
			)
			.setEaseType(EaseType.QuartIn).start();
		}
	}
}
