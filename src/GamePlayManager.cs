/*
 * Caps the frame rate and drives level-to-level flow. After a level completes, it waits, asks
 * DataManager for the next target and raises the selection or completion signals.
 */
using System.Collections;
using Prime31.ZestKit;
using UnityEngine;

public class GamePlayManager : MonoBehaviour
{

	public void Awake()
	{

		Application.targetFrameRate = 60;

		// Signal Listeners
		Signals.OnGameStateChanged += OnGameStateChanged;
		Signals.OnLevelComplete += OnLevelComplete;

	}

	private IEnumerator Introduce(float transitionTime)
	{
		yield return new WaitForSeconds(transitionTime);

		Signals.OnUpdateCurrentWorldPackComplete += OnUpdateCurrentWorldPackComplete;
	}

	/// <summary>
	/// Only the first Introducing state is handled, because the handler then unsubscribes itself.
	/// After the transition delay, the coroutine starts listening for pack loads.
	/// </summary>
	private void OnGameStateChanged(States.GameState newState, float transitionTime)
	{

		if(newState == States.GameState.Introducing)
		{
			StartCoroutine(Introduce(transitionTime));
			Signals.OnGameStateChanged -= OnGameStateChanged;
		}

	}

	private void OnLevelComplete()
	{

		// Turn off all input
		Signals.ShowMessage();

		// Both indices at -1 means no playable level remains. A different world index switches the
		// world first; otherwise the current world stays and only the level changes.
		ActionTask.afterDelay(Constants.TRANSITION_2, this, (ActionTask task) =>
		{

			// Turn on all input
			Signals.HideMessage();

			// Auto Advance
			PackWorldLevelIndicesData newPackWorldLevelIndices = DataManager.Instance.GetAutoAdvanceData();

			if(newPackWorldLevelIndices.worldIndex == -1 && newPackWorldLevelIndices.levelIndex == -1)
			{

				Signals.WorldComplete();

                Signals.ShowUnlockMenu();

            }
            else
			{

				if(newPackWorldLevelIndices.worldIndex > -1 && DataManager.Instance.CurrentWorldIndex != newPackWorldLevelIndices.worldIndex)
				{

					DataManager.Instance.UpdateCurrentWorld(newPackWorldLevelIndices.worldIndex);

					Signals.WorldComplete();

					Signals.SelectWorld();

				}

				DataManager.Instance.UpdateCurrentLevel(newPackWorldLevelIndices.levelIndex);

				Signals.SelectLevel();

			}

		});

	}

    private void OnUpdateCurrentWorldPackComplete()
    {
        Signals.SelectWorld();
        Signals.SelectLevel();
    }

}
