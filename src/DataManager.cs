/*
 * Holds the current pack's worlds and levels, tracks the selected world and level, measures world
 * progress and picks where to go after a level. A pack-update signal loads worlds and last-played
 * indices from IOManager, labels and colours each world, selects the saved position and raises
 * UpdateCurrentWorldPackComplete. UpdateCurrentWorld rebuilds the per-world tile flag table that
 * IsTileLockedAlready and UpdateCurrentWorldProgress use.
 */
using System.Collections.Generic;
using UnityEngine;
using Prime31.ZestKit;
using System;

public class DataManager : MonoBehaviour
{

	private static DataManager instance;
	public static DataManager Instance
	{
		get
		{
			if(instance == null) { instance = FindObjectOfType<DataManager>(); }

			return instance;
		}
	}

	public int CurrentPackIndex { get; set; }

	public WorldData CurrentWorld { get; set; }
	public int CurrentWorldIndex { get; set; }
	public List<WorldData> Worlds { get; set; }

	public LevelData CurrentLevel { get; set; }
	public int CurrentLevelIndex { get; set; }
	public List<LevelData> Levels { get; set; }

	/// <summary>
	/// Holds one flag per counted tile in the current world, indexed by the tile's uniqueId.
	/// </summary>
	private List<bool> currentWorldUniqueTileIds;

	private PackWorldLevelIndicesData autoAdvanceData;

	/// <summary>
	/// The position saved before the first world change since the cache was last cleared. A value
	/// of -1 means the cache is empty.
	/// </summary>
	private int previousWorldIndex;
	private int previousLevelIndex;

	public void Awake()
	{

		// Signals
		Signals.OnUpdateCurrentWorldPack += OnUpdateCurrentWorldPack;

	}

	public PackWorldLevelIndicesData GetPreviousWorldAndLevelIndices()
	{
		return new PackWorldLevelIndicesData(CurrentPackIndex, previousWorldIndex, previousLevelIndex);
	}

	/// <summary>
	/// Saves the old position only when the cache is empty, so a chain of world changes still
	/// returns to the first position. It also selects level 0 and renumbers the world's tiles.
	/// </summary>
	public void UpdateCurrentWorld(int indexId)
	{

		if(previousWorldIndex == -1)
		{
			previousWorldIndex = CurrentWorldIndex;
			previousLevelIndex = CurrentLevelIndex;
		}

		CurrentWorldIndex = indexId;
		CurrentWorld = Worlds[CurrentWorldIndex];

		Levels = CurrentWorld.levels;

		UpdateCurrentLevel(0);

		UpdateCurrentWorldUniqueTileIds();

	}

    /// <summary>
    /// Restoring through UpdateCurrentWorld does not overwrite the cache, because it is not -1 at
    /// that point. The cache is cleared afterwards.
    /// </summary>
    public void ResetCurrentWorld()
    {

		if(previousWorldIndex > -1)
		{

			UpdateCurrentWorld(previousWorldIndex);
			UpdateCurrentLevel(previousLevelIndex);

			ResetPreviousCache();

		}

    }

    public void UpdateCurrentLevel(int indexId)
    {

        CurrentLevelIndex = indexId;
		CurrentLevel = Levels[CurrentLevelIndex];

	}

	public void ResetPreviousCache()
	{

		previousWorldIndex = -1;
		previousLevelIndex = -1;

    }

    /// <summary>
    /// A world at exactly 1 complete searches the other worlds from level 0. Otherwise the search
    /// first tries the later levels of this world, then falls back to other worlds. The result is
    /// -1/-1 when nothing qualifies.
    /// </summary>
    public PackWorldLevelIndicesData GetAutoAdvanceData()
	{

		autoAdvanceData.worldIndex = -1;
		autoAdvanceData.levelIndex = -1;

		if (CurrentWorld.percentComplete == 1f)
		{

			UpdateAutoAdvanceWorldIndex();
			UpdateAutoAdvanceLevelIndex(0);

		} else {

			UpdateAutoAdvanceLevelIndex(CurrentLevelIndex + 1);

            if (autoAdvanceData.levelIndex == -1)
			{

				UpdateAutoAdvanceWorldIndex();
				UpdateAutoAdvanceLevelIndex(0);

			}

		}

		return autoAdvanceData;

    }

	/// <summary>
	/// Works as test-and-set: it returns the old flag and marks the tile, so only the first call
	/// for a tile returns false.
	/// </summary>
	public bool IsTileLockedAlready(int uniqueId)
	{

		bool isLocked = currentWorldUniqueTileIds[uniqueId];

		if (!isLocked) { currentWorldUniqueTileIds[uniqueId] = true; }

		return isLocked;

    }

	/// <summary>
	/// Counts the true flags, so 3 of 12 stores 0.25. An empty table gives 0/0, which is NaN for
	/// floats.
	/// </summary>
	public float UpdateCurrentWorldProgress()
	{

		float currentWorldPercentComplete = 0;

		foreach(bool lockedId in currentWorldUniqueTileIds)
		{

			if(lockedId) { currentWorldPercentComplete++; }

		}

		CurrentWorld.percentComplete = currentWorldPercentComplete / currentWorldUniqueTileIds.Count;

		return CurrentWorld.percentComplete;

	}

	private void UpdateCurrentWorldPack()
	{

		Worlds = IOManager.Instance.GetLoadedWorlds();

		autoAdvanceData = new PackWorldLevelIndicesData();

        PackWorldLevelIndicesData currWorldLevelPackIndices = IOManager.Instance.GetLastPlayedIndices();

		CurrentPackIndex = currWorldLevelPackIndices.packIndex;
		CurrentWorldIndex = currWorldLevelPackIndices.worldIndex;
		CurrentLevelIndex = currWorldLevelPackIndices.levelIndex;

		ResetPreviousCache();

		// Pack 1 labels its worlds 101-110, then 111-120, and so on.
		int wordLevelLabelNum = 1 + (CurrentPackIndex * 100);

		// Pick initial gradients to ensure contrast
		int colorFirstIndex = 6;
		int colorSecondIndex = 12;

		int colorsCount = Constants.COLORS.Count;

		foreach (WorldData world in Worlds)
		{

			// Assign Note
			world.note = "Puzzles " + wordLevelLabelNum + "-" + (wordLevelLabelNum + 9);
			wordLevelLabelNum += 10;

			// Assign Gradient Colors
			colorFirstIndex++;
			// The indices are advanced before use, so with sixteen colours the first world gets 7
			// and 13, and the fourth world wraps its second index from 16 to 0.
			colorSecondIndex++;

			if (colorFirstIndex == colorsCount) { colorFirstIndex = 0; }
			if (colorSecondIndex == colorsCount) { colorSecondIndex = 0; }

			world.setColorFirstConverted(Constants.COLORS[colorFirstIndex]);
			world.setColorSecondConverted(Constants.COLORS[colorSecondIndex]);

		}

		UpdateCurrentWorld(currWorldLevelPackIndices.worldIndex);
		UpdateCurrentLevel(currWorldLevelPackIndices.levelIndex);

		Signals.UpdateCurrentWorldPackComplete();

    }

    /// <summary>
    /// Numbers the tiles of each piece in Levels from 0 upward, skipping pieces listed as starting
    /// locked, and seeds each tile's flag with isComplete. Pieces of 3 and 2 tiles get ids 0-2 and
    /// 3-4.
    /// </summary>
    private void UpdateCurrentWorldUniqueTileIds()
    {

		// Reset Cache
		if (currentWorldUniqueTileIds != null) { currentWorldUniqueTileIds.Clear(); }

		int uniqueIdIncrement = 0;

		currentWorldUniqueTileIds = new List<bool>();

		List<int> lockedPieceIds;

		foreach (LevelData level in Levels)
		{

			lockedPieceIds = level.startingLockedPieceIds;

			foreach (PieceData piece in level.pieces)
			{

				if (lockedPieceIds.IndexOf(piece.id) > -1) { continue; }

				foreach (TileData tile in piece.tiles)
				{

					currentWorldUniqueTileIds.Add(tile.isComplete);
					tile.uniqueId = uniqueIdIncrement;

					uniqueIdIncrement++;

				}

			}

		}

	}

	/// <summary>
	/// Checks each world once in wrap-around order after the current one, and points Levels at the
	/// first unlocked, unfinished world it finds. With 3 worlds and current world 2, it checks 0, 1
	/// and 2. If none qualifies, the result is -1 and Levels stays unchanged.
	/// </summary>
	private void UpdateAutoAdvanceWorldIndex()
	{

		int autoAdvanceWorldIndex = CurrentWorldIndex + 1;
		int worldsCount = Worlds.Count;

		if (autoAdvanceWorldIndex >= worldsCount) { autoAdvanceWorldIndex = 0; }

		for (int i = 0; i <= worldsCount; i++)
		{

			if (i == worldsCount) { autoAdvanceData.worldIndex = -1; break; }

			if (Worlds[autoAdvanceWorldIndex].percentComplete < 1 && Worlds[autoAdvanceWorldIndex].isUnlocked)
			{

				autoAdvanceData.worldIndex = autoAdvanceWorldIndex;

                Levels = Worlds[autoAdvanceData.worldIndex].levels;

                break;

			}

			autoAdvanceWorldIndex++;
            if (autoAdvanceWorldIndex >= worldsCount) { autoAdvanceWorldIndex = 0; }

		}

	}

	/// <summary>
	/// Checks levels 0-9 in wrap-around order from startFromIndex, so starting at 8 it checks 8, 9,
	/// 0 and onward. If every level is complete, levelIndex keeps its -1.
	/// </summary>
	private void UpdateAutoAdvanceLevelIndex(int startFromIndex)
	{

		int autoAdvanceLevelIndex = startFromIndex;

		if (autoAdvanceLevelIndex > 9) { autoAdvanceLevelIndex = 0; }

        int attempts = 0;

		for (int j = 0; j < 10; j++)
		{

			if (attempts == 10) { autoAdvanceData.levelIndex = -1; break; }

			if (!Levels[autoAdvanceLevelIndex].isComplete)
			{
				autoAdvanceData.levelIndex = autoAdvanceLevelIndex;
				break;
			}

			autoAdvanceLevelIndex++;
			if (autoAdvanceLevelIndex > 9) { autoAdvanceLevelIndex = 0; }

            attempts++;
        }

	}

	private void OnUpdateCurrentWorldPack() {

		UpdateCurrentWorldPack();

	}

}
