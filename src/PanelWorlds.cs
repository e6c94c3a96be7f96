/*
 * Builds one world button per world in the data manager and controls when the world list may
 * scroll. Start creates the buttons, and a world-pack update refreshes them in place by index.
 * Scrolling turns on after the transition when the game pauses.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static States;
using Prime31.ZestKit;

public class PanelWorlds : MonoBehaviour
{
	[SerializeField] private ButtonWorld prefabButtonWorld;
	[SerializeField] private ScrollRect scrollRectWorld;

	private List<ButtonWorld> buttons = null;
	private ActionTask allowScrollingTask;

	public void Start()
	{
		UpdateWorldButtons(true);
		scrollRectWorld.verticalNormalizedPosition = 1f;

		Signals.OnGameStateChanged += OnGameStateChanged;
		Signals.OnUpdateCurrentWorldPackComplete += OnUpdateCurrentWorldPackComplete;
	}

	public void OnEnable()
	{
		// OnEnable runs before Start on first activation, so this signal can fire before the
		// buttons exist.
		Signals.SelectWorld();
	}

	private void UpdateWorldButtons(bool isFirstLaunch)
	{
		if (isFirstLaunch)
		{
			buttons = new List<ButtonWorld>(10);
		}

		List<WorldData> data = DataManager.Instance.Worlds;

		ButtonWorld button;
		foreach (WorldData world in data)
		{
			// IndexOf returns the first match, so a world object listed twice gets the earlier
			// index.
			world.indexId = data.IndexOf(world);

			if (isFirstLaunch)
			{
				button = (ButtonWorld)Instantiate(prefabButtonWorld, Vector3.one, Quaternion.identity);
				button.transform.SetParent(gameObject.transform, false);
				buttons.Add(button);
			}
			else
			{
				// The refresh path reuses buttons by index, so the world list must be no longer
				// than at first launch.
				button = buttons[world.indexId];
			}
			
			button.UpdateData(world);
		}
	}

	private void AllowScrolling()
	{
		scrollRectWorld.vertical = true;
	}

	private void OnGameStateChanged(GameState newState, float transitionTime)
	{
		if (newState == GameState.Paused)
		{
			// Scrolling turns on only after the transition time; any other state cancels that and
			// turns it off at once.
			allowScrollingTask = ActionTask.afterDelay(transitionTime, this, task => 
			{
				PanelWorlds panelWorlds = task.context as PanelWorlds;
				panelWorlds.AllowScrolling();
			});
		}
		else
		{
			if (allowScrollingTask != null)
			{
				allowScrollingTask.stop();
			}
			scrollRectWorld.vertical = false;
		}
	}

	private void OnUpdateCurrentWorldPackComplete()
	{
		UpdateWorldButtons(false);
	}
}
