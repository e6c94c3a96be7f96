// The rules, branches and error paths that the jobs rest on, grouped by part.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class DataManagerRules
{
    /// <summary>
    /// GetAutoAdvanceData returns a world and a level index. Here a world index of -1 with a level
    /// index means staying in the current world.
    /// </summary>
    [Fact]
    public void AutoAdvanceTakesTheNextUnfinishedLevelThenTheNextUnlockedWorld()
    {
        Play.Start();
        var data = DataManager.Instance;
        var next = data.GetAutoAdvanceData();
        Assert.Equal((-1, 1), (next.worldIndex, next.levelIndex));
        // Completed levels are skipped, and from the last level the search wraps round to the
        // unfinished level 0.
        data.Levels[1].isComplete = true;
        Assert.Equal(2, data.GetAutoAdvanceData().levelIndex);
        data.UpdateCurrentLevel(9);
        Assert.Equal(0, data.GetAutoAdvanceData().levelIndex);
        // A finished world moves on to world 1, level 0. With both worlds and all their levels
        // done, the result is (-1, -1): nothing to advance to.
        data.CurrentWorld.percentComplete = 1;
        next = data.GetAutoAdvanceData();
        Assert.Equal((1, 0), (next.worldIndex, next.levelIndex));
        data.Worlds[1].percentComplete = 1;
        foreach (var level in data.Worlds.Take(2).SelectMany(w => w.levels)) { level.isComplete = true; }
        next = data.GetAutoAdvanceData();
        Assert.Equal((-1, -1), (next.worldIndex, next.levelIndex));
    }

    [Fact]
    public void TileLockIsTestAndSetAndProgressIsTheLockedFraction()
    {
        Play.Start();
        var data = DataManager.Instance;
        // IsTileLockedAlready is a test-and-set. The first call for a slot returns false and locks
        // it, and the next call returns true. Slots run from 0 to 21, and 22 throws.
        Assert.False(data.IsTileLockedAlready(5));
        Assert.True(data.IsTileLockedAlready(5));
        Assert.False(data.IsTileLockedAlready(21));
        Assert.Throws<ArgumentOutOfRangeException>(() => data.IsTileLockedAlready(22));
        // Slots 5 and 21 are now locked, so the progress is 2 of 22.
        Assert.Equal(2f / 22, data.UpdateCurrentWorldProgress());
    }

    [Fact]
    public void PackLabelsAndColoursFollowTheWorldOrder()
    {
        Play.Start();
        var worlds = DataManager.Instance.Worlds;
        // Each world's note covers the ten puzzles in its position, and each next world's first
        // colour is the next entry of Constants.COLORS.
        Assert.Equal(new[] { "Puzzles 1-10", "Puzzles 11-20", "Puzzles 21-30" }, worlds.Select(w => w.note));
        Assert.Equal(Constants.COLORS[7], worlds[0].getColorFirstConverted());
        Assert.Equal(Constants.COLORS[13], worlds[0].getColorSecondConverted());
        Assert.Equal(Constants.COLORS[8], worlds[1].getColorFirstConverted());
    }

    [Fact]
    public void OnlyThePositionBeforeTheFirstSwitchIsRestored()
    {
        Play.Start();
        var data = DataManager.Instance;
        data.UpdateCurrentLevel(3);
        // ResetPreviousCache clears the remembered position after level 3 is selected. The first
        // world switch then records (0, 3), and later switches do not overwrite it.
        data.ResetPreviousCache();
        data.UpdateCurrentWorld(1);
        data.UpdateCurrentLevel(4);
        data.UpdateCurrentWorld(2);
        var previous = data.GetPreviousWorldAndLevelIndices();
        Assert.Equal((0, 3), (previous.worldIndex, previous.levelIndex));
        // ResetCurrentWorld returns to the remembered world and level and clears the memory, so
        // the world index then reads -1.
        data.ResetCurrentWorld();
        Assert.Equal((0, 3), (data.CurrentWorldIndex, data.CurrentLevelIndex));
        Assert.Equal("animals", data.CurrentWorld.name);
        Assert.Equal(-1, data.GetPreviousWorldAndLevelIndices().worldIndex);
    }
}

public class GameBoardRules
{
    /// <summary>
    /// Picks the tiles whose letter occurs in the given string.
    /// </summary>
    static Tile[] Letters(string letters) => Play.Tiles.Where(t => letters.Contains(t.GetTileData().letter)).ToArray();

    /// <summary>
    /// Browses to a world and a level by their 1-based button numbers, then waits for the level to
    /// slide in and play.
    /// </summary>
    static void OpenLevel(int world, int level)
    {
        Play.Start();
        Play.Pause();
        Host.Click("ButtonWorld", world);
        Host.Click("ButtonLevel", level);
        Engine.Wait(2.5f);
    }

    [Fact]
    public void PieceDroppedWithoutAMatchIsLowered()
    {
        Play.Start();
        var tile = Play.Reachable();
        // (9, 5) is no piece's place, so the piece stays unlocked and rests there at the unlocked
        // z depth, lowered with a sound.
        Play.Drag(tile, new Vector3(9, 5));
        Assert.Equal(TileData.TileState.Unlocked, tile.GetTileData().state);
        Play.Near(new Vector3(9, 5, GameBoard.Z_POSITION_UNLOCKED), tile.transform.position);
        Assert.Contains("Sound: sfxTilesPieceLower", Play.Log);
        Assert.False(DataManager.Instance.CurrentLevel.isComplete);
    }

    [Fact]
    public void InterlockedPiecesMergeAndLockTogether()
    {
        OpenLevel(2, 6);
        Assert.Equal("APPLE", DataManager.Instance.CurrentLevel.name);
        var e = Letters("E")[0];
        // The partner is another tile whose name starts with "3 (" at a different position.
        // Dropping E on it interlocks the two, and E takes the partner's x and y.
        var partner = Play.Tiles.First(t => t.name.StartsWith("3 (") && t.transform.position != e.transform.position);
        var target = partner.transform.position;
        Play.Drag(e, target);
        Assert.Equal(TileData.TileState.Interlocked, e.GetTileData().state);
        Play.Near((Vector2)target, (Vector2)e.transform.position);
        Assert.Contains("Sound: sfxTilesPieceInterlocked", Play.Log);
        var p = Letters("P")[0];
        // Placing one P locks every tile, and E ends on its own place, so the interlocked pair
        // locks together.
        Play.Drag(p, Play.Place(p));
        Assert.All(Play.Tiles, t => Assert.True(Play.IsLocked(t)));
        Play.Near(Play.Place(e), (Vector2)e.transform.position);
        Assert.True(DataManager.Instance.CurrentLevel.isComplete);
    }

    [Fact]
    public void LevelCompletesOnlyWhenEveryPieceIsLocked()
    {
        OpenLevel(2, 7);
        Assert.Equal("MANGO", DataManager.Instance.CurrentLevel.name);
        var n = Letters("N")[0];
        // N alone leaves the level incomplete. Only the lock of O, the last unlocked piece,
        // completes it.
        Play.Drag(n, Play.Place(n));
        Assert.True(Play.IsLocked(n));
        Assert.False(DataManager.Instance.CurrentLevel.isComplete);
        var o = Letters("O")[0];
        Play.Drag(o, Play.Place(o));
        Assert.True(DataManager.Instance.CurrentLevel.isComplete);
    }

    [Fact]
    public void ShufflerMovesUnlockedGroupsOnBothAxesInsideTheBoard()
    {
        Play.Start();
        // Ordering by the collider flag puts the non-collider tiles first in the locked group.
        var locked = Play.Tiles.Where(Play.IsLocked).OrderBy(t => t.GetTileData().GetIsCollider()).ToList();
        var unlocked = Play.Tiles.Where(t => !Play.IsLocked(t)).ToList();
        var lockedPositions = locked.Select(t => t.transform.position).ToArray();
        var shuffler = new GameTilesShuffler();
        // Each of the 200 rounds puts the unlocked pieces back on their places and shuffles again,
        // so many random offsets are tried.
        for (int i = 0; i < 200; i++)
        {
            unlocked.ForEach(t => t.transform.position = Play.Place(t));
            shuffler.Shuffle(new List<List<Tile>> { locked, unlocked });
            // One offset must fit every unlocked tile, so the group moves as a whole. The offset
            // is nonzero on x and on y and keeps the tiles within x 2 to 12 and y 2 to 19.
            var offset = unlocked[0].transform.position - Play.Place(unlocked[0]);
            Assert.True(offset.x != 0 && offset.y != 0);
            Assert.All(unlocked, t => Play.Near(Play.Place(t) + offset, t.transform.position));
            Assert.All(unlocked, t => Assert.InRange(t.transform.position.x, 2, 12));
            Assert.All(unlocked, t => Assert.InRange(t.transform.position.y, 2, 19));
        }
        // The locked group never moves.
        Assert.Equal(lockedPositions, locked.Select(t => t.transform.position));
    }
}

public class SaveFileRules
{
    static string SaveFile => Path.Combine(Play.DataPath, "WorldPack1Progress.gd");

    [Fact]
    public void FileWithAnotherHeaderIsRefused()
    {
        Play.NewData();
        // Creates a progress file holding an empty world list, overwrites byte 17, then restarts.
        FileCreator.Instance.Create(SaveFile, new List<WorldData>());
        var bytes = File.ReadAllBytes(SaveFile);
        bytes[17] = 7;
        File.WriteAllBytes(SaveFile, bytes);
        Play.Restart();
        // Loading logs the InvalidDataException, and the game stays in Preloading rather than
        // starting.
        Assert.Contains("InvalidDataException: Unexpected save file contents.", Play.Log);
        Assert.Equal(States.GameState.Preloading, States.State);
    }

    [Fact]
    public void SavedPackIsUsedOnlyOnceUnlocked()
    {
        Play.NewData();
        // The saved last-played pack index 2 is ignored while Status.gd is missing, so pack 0
        // loads.
        PlayerPrefs.SetInt("LAST_PLAYED_PACK_INDEX", 2);
        PlayerPrefs.Save();
        Play.Restart();
        Assert.Equal(0, DataManager.Instance.CurrentPackIndex);
        // Once Status.gd exists (written with today's date), a restart loads pack 2 and shows its
        // clue.
        FileCreator.Instance.Create(Path.Combine(Play.DataPath, "Status.gd"), DateTime.Today);
        Play.Restart();
        Assert.Equal(2, DataManager.Instance.CurrentPackIndex);
        Assert.Equal("clue: ocean", Play.Text("Clue"));
    }
}

public class SmallRules
{
    [Fact]
    public void SameStateRaisesNoSignalAndListenersSeeTheOldState()
    {
        Play.Start();
        var seen = new List<(States.GameState, States.GameState)>();
        // Each listener call records the new state together with what States.State reads at that
        // moment.
        Signals.OnGameStateChanged += (state, time) => seen.Add((state, States.State));
        // Setting the state it already has raises no signal.
        States.UpdateState(States.GameState.Introducing, 0);
        Assert.Empty(seen);
        // Setting the property raises the signal once. During the call States.State still reads
        // Introducing, and afterwards it reads Paused.
        States.State = States.GameState.Paused;
        Assert.Equal(new[] { (States.GameState.Paused, States.GameState.Introducing) }, seen);
        Assert.Equal(States.GameState.Paused, States.State);
    }

    [Fact]
    public void HexToColorTakesTheLowest24Bits()
    {
        // 0x123456 splits into red 0x12, green 0x34 and blue 0x56, each divided by 255, with alpha
        // 1. The high byte 0x7F is ignored, so both calls give the same colour.
        var color = new Color(0x12 / 255f, 0x34 / 255f, 0x56 / 255f, 1);
        Assert.Equal(color, Constants.HexToColor(0x123456));
        Assert.Equal(color, Constants.HexToColor(0x7F123456));
    }

    [Fact]
    public void LayerMasksWrap()
    {
        // onlyIncluding(0, 5) is 1 | 32 = 33. An int shift uses only the low five bits of its
        // count, so layer 33 gives 1 << 1 = 2. everythingBut(0) is every bit except bit 0.
        Assert.Equal(33, AutoGeneratedConsts.Layers.onlyIncluding(0, 5));
        Assert.Equal(2, AutoGeneratedConsts.Layers.onlyIncluding(33));
        Assert.Equal(~1, AutoGeneratedConsts.Layers.everythingBut(0));
    }

    [Fact]
    public void CurrentLevelButtonResumesButABrowsedWorldsLevelIsSwitchedTo()
    {
        Play.Start();
        Play.Pause();
        // Choosing the current world's current level only resumes play, so no SelectLevel event is
        // logged.
        Host.Click("ButtonLevel", 1);
        Assert.Equal(States.GameState.Playing, States.State);
        Assert.DoesNotContain("Analytics: SelectLevel", Play.Log);
        Engine.Wait(1);
        Play.Pause();
        Host.Click("ButtonWorld", 2);
        // Level 1 of a browsed world is a real switch: FIG becomes current and SelectLevel logs
        // puzzle number 11.
        Host.Click("ButtonLevel", 1);
        Engine.Wait(1);
        Assert.Equal(States.GameState.Playing, States.State);
        Assert.Equal("FIG", DataManager.Instance.CurrentLevel.name);
        Assert.Contains("Analytics: SelectLevel {name=FIG, levelNumber=11", Play.Log);
    }

    [Fact]
    public void WorldProgressRoundsToAWholePercent()
    {
        Play.Start();
        // 0.996 rounds to 100% and shows Constants.COMPLETE, while 0.994 rounds down to 99%.
        DataManager.Instance.Worlds[0].percentComplete = 0.996f;
        DataManager.Instance.Worlds[1].percentComplete = 0.994f;
        Play.Pause();
        Assert.Contains("[ButtonWorld 1] animals | Puzzles 1-10 | " + Constants.COMPLETE + "\n", Host.Show());
        Assert.Contains("[ButtonWorld 2] fruits | Puzzles 11-20 | 99%\n", Host.Show());
    }

    [Fact]
    public void UnrecognizedProductEscapesThePurchaseFlow()
    {
        Play.Start();
        // Registers a product named Option 9 with the store and approves its purchase, so the
        // request reaches ProcessPurchase.
        var builder = UnityEngine.Purchasing.ConfigurationBuilder.Instance(UnityEngine.Purchasing.StandardPurchasingModule.Instance());
        builder.AddProduct("Option 9", UnityEngine.Purchasing.ProductType.NonConsumable, new UnityEngine.Purchasing.IDs());
        UnityEngine.Purchasing.UnityPurchasing.Initialize(IAPManager.Instance, builder);
        UnityEngine.Purchasing.UnityPurchasing.ApproveNextPurchase();
        var completes = new List<(bool, string)>();
        Signals.OnRequestPurchaseComplete += (success, option) => completes.Add((success, option));
        Signals.RequestPurchase("Option 9");
        Engine.Wait(1.5f);
        Assert.Contains("ProcessPurchase: FAIL. Unrecognized product: 'Option 9'", Play.Log);
        // The unrecognized product is logged, and the completion signal fires once with false and
        // "Escape Purchase Flow". No Status.gd is written.
        Assert.Equal(new[] { (false, "Escape Purchase Flow") }, completes);
        Assert.False(File.Exists(Path.Combine(Play.DataPath, "Status.gd")));
    }
}
