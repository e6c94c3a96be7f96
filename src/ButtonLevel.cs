/*
 * Drives one level button: UpdateData stores the level, derives its display number and refreshes
 * text and background alpha, and a click either resumes play or loads this level.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static States;
using TMPro;
using Prime31.ZestKit;

public class ButtonLevel : MonoBehaviour, IPointerClickHandler
{
	[SerializeField] private Image imageBg;
	[SerializeField] private TextMeshProUGUI textViewNumber;
	[SerializeField] private TextMeshProUGUI textViewLabel;
	[SerializeField] private TextMeshProUGUI textViewStatus;

	LevelData model;

	public int indexId { get; set;}

	public void OnPointerClick(PointerEventData eventData)
	{
		// Let house music continue.
		bool shouldUnpause = false;
		// Resume is chosen only when paused on this same level and, if a previous world index is
		// recorded, that previous level also has this name; otherwise the level becomes current,
		// SelectLevel fires and the state moves to Playing.
		if (State == GameState.Paused)
		{
			if (DataManager.Instance.CurrentLevel.name.Equals(model.name))
			{
				// The current level is clicked... see if this is the last we were playing.
				var worldLevelIndices = DataManager.Instance.GetPreviousWorldAndLevelIndices();
				shouldUnpause = true;
				if (worldLevelIndices.worldIndex > -1)
				{
					if (model.name.Equals(DataManager.Instance.Worlds[worldLevelIndices.worldIndex].levels[worldLevelIndices.levelIndex].name))
						shouldUnpause = true;
					else
						shouldUnpause = false;
				}
			}
		}

		if (shouldUnpause)
		{
			Signals.Unpause();
		}
		else
		{
			DataManager.Instance.UpdateCurrentLevel(indexId);
			Signals.SelectLevel();
			States.UpdateState(GameState.Playing, Constants.TRANSITION_DOT_5);
		}
	}

	public void UpdateData(LevelData levelData, float transitionTime)
	{
		model = levelData;
		// Index plus one, plus pack times 100 and world times 10: index 2 in pack 1, world 3 gives
		// 3 + 100 + 30 = 133.
		model.levelNumber = (indexId + 1) + DataManager.Instance.CurrentPackIndex * 100 + DataManager.Instance.CurrentWorldIndex * 10;
		UpdateText(transitionTime);
		UpdateColor();
	}

	#region HELPERS
	   
	public void UpdateText(float transitionTime)
	{
        textViewNumber.text = model.levelNumber + "";
		textViewLabel.text = model.name;
		if (model.isComplete)
		{
			textViewStatus.text = Constants.COMPLETE;
		}
		else
		{
			// The lock label depends on the current world's unlocked flag, not on this level.
			textViewStatus.text = DataManager.Instance.CurrentWorld.isUnlocked ? "" : Constants.LOCKED;
		}
	}

	void UpdateColor()
	{
		// Recolor level button.
		var colorButton = imageBg.color;
		// Completed levels fade to half alpha.
		colorButton.a = model.isComplete ? 0.5f : 1.0f;
		imageBg.color = colorButton;
	}

	#endregion
}
