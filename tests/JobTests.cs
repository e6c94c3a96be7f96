// One test a job of the game, each driving a fresh game as a player does.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class JobTests
{
    [Fact]
    public void StartLoadsThePackAndSlidesInTheFirstLevel()
    {
        Play.Start();
        Assert.Equal(States.GameState.Introducing, States.State);
        Assert.Null(GameObject.FindGameObjectWithTag("Splash"));
        Assert.Equal("clue: animals", Play.Text("Clue"));
        Assert.Equal(5, Play.Tiles.Length);
        // Of the five tiles, the three that are not locked are the movable pieces. Each must sit
        // off its own place on x, which shows that the pieces are still sliding in rather than
        // resting where they belong.
        var piece = Play.Tiles.Where(t => !Play.IsLocked(t)).ToArray();
        Assert.Equal(3, piece.Length);
        Assert.All(piece, t => Assert.NotEqual(Play.Place(t).x, t.transform.position.x));
        // The progress bar starts at zero width because nothing in the world has been locked yet.
        Assert.Equal(0, Play.Find<Transform>("Bar").localScale.x);
        // Play.Log gathers everything the game logged, so this checks that starting raised no
        // logged exception.
        Assert.DoesNotContain("Exception", Play.Log);
    }

    [Fact]
    public void DraggedPieceLocksOntoItsPlace()
    {
        Play.Start();
        var held = Play.Reachable();
        // The pointer is held on a reachable piece for 12 engine steps. Pause is then clicked
        // while the piece is held, the pointer is released while paused, and the game is unpaused.
        // The test expects this order to lower the held piece without error.
        Engine.SetPointer(Play.Screen(held.transform.position), true);
        Engine.Step(12);
        Host.Click("ButtonTogglePause");
        Engine.SetPointer(Play.Screen(held.transform.position), false);
        Play.Pause();
        var locked = Play.Tiles.First(t => t.GetTileData().state == TileData.TileState.Locked);
        // A drag from a locked tile onto its own position checks that locked tiles ignore dragging
        // and log no exception.
        Host.Drag(Play.Screen(locked.transform.position), Play.Screen(locked.transform.position));
        Assert.DoesNotContain("Exception", Play.Log);
        Assert.Contains("Sound: sfxTilesPieceLower", Play.Log);
        // After this single drop every tile must be locked, so this one reachable piece is the
        // last piece of the level.
        Play.Drag(Play.Reachable(), Play.Place(Play.Reachable()));
        Assert.All(Play.Tiles, t => Assert.True(Play.IsLocked(t)));
        Assert.All(Play.Tiles, t => Play.Near(Play.Place(t), (Vector2)t.transform.position));
        // The world has 22 tile slots (indices 0 to 21 in the rule tests), so finishing this level
        // is expected to give 2/22, about 0.0909, to four decimal places.
        Assert.Equal(2f / 22, DataManager.Instance.CurrentWorld.percentComplete, 4);
        Assert.Contains("Sound: sfxTilesPieceRaise", Play.Log);
        Assert.Contains("Particles: emit 2", Play.Log);
        Assert.Contains("Sound: sfxStarEmit pitch 1.05", Play.Log);
        // The bar is read only after a one-second wait, so its width is expected to move towards
        // the new fraction over time rather than at once.
        Engine.Wait(1);
        Assert.Equal(2f / 22, Play.Find<Transform>("Bar").localScale.x, 4);
    }

    [Fact]
    public void FinishedLevelShowsAmazeThenAdvances()
    {
        Play.Start();
        // Solving level one is a single drop of its last reachable piece onto its place.
        Play.Drag(Play.Reachable(), Play.Place(Play.Reachable()));
        Assert.True(DataManager.Instance.Levels[0].isComplete);
        Assert.Equal("Amaze!", Play.Text("Message"));
        // Counting whole log lines makes sure the completion sound plays exactly once, not merely
        // at least once.
        Assert.Equal(1, Play.Log.Split('\n').Count(l => l == "Sound: sfxPuzzleComplete"));
        // The index still reads 0 while the message shows and reads 1 only after two seconds, so
        // advancing waits for the message.
        Assert.Equal(0, DataManager.Instance.CurrentLevelIndex);
        Engine.Wait(2);
        Assert.Equal(1, DataManager.Instance.CurrentLevelIndex);
        Engine.Wait(2);
        // Reads the next level's word by taking the non-collider tiles, ordering them by the x of
        // their places and joining their letters.
        Assert.Equal("DOG", string.Concat(Play.Tiles.Where(t => !t.GetTileData().GetIsCollider()).OrderBy(t => Play.Place(t).x).Select(t => t.GetTileData().letter)));
    }

    [Fact]
    public void FinishedWorldsAdvanceThenOpenTheUnlockMenu()
    {
        Play.Start();
        // Ten solves finish the first world, so play moves to world index 1, level 0, without
        // opening the unlock menu.
        for (int i = 0; i < 10; i++) { Play.SolveLevel(); }
        Assert.Equal(1, DataManager.Instance.CurrentWorldIndex);
        Assert.Equal(0, DataManager.Instance.CurrentLevelIndex);
        Assert.Contains("Analytics: WorldComplete {name=fruits}", Play.Log);
        Assert.Null(Play.Find<PanelUnlockMenu>("PanelUnlockMenu"));
        // Another ten solves finish the second world. The world after it cannot be selected (see
        // the world button test), so the unlock menu opens and the index stays at 1.
        for (int i = 0; i < 10; i++) { Play.SolveLevel(); }
        Assert.NotNull(Play.Find<PanelUnlockMenu>("PanelUnlockMenu"));
        Assert.Equal(1, DataManager.Instance.CurrentWorldIndex);
    }

    [Fact]
    public void PauseTurnsTouchesOffAndResumeResetsTheBrowsedWorld()
    {
        Play.Start();
        // Three toggles in a row, by helper and by button, must leave the game paused.
        Play.Pause();
        Host.Click("ButtonTogglePause");
        Play.Pause();
        Assert.Equal(States.GameState.Paused, States.State);
        Assert.Equal(120, Camera.main.fieldOfView);
        // The worlds panel's scroll view is taken now, while paused, because the panel can no
        // longer be found once play resumes.
        var scroll = Play.Find<UnityEngine.UI.ScrollRect>("PanelWorlds");
        var tile = Play.Reachable();
        // While paused, dropping a piece on its own place must not lock it, because touches are
        // off.
        Play.Drag(tile, Play.Place(tile));
        Assert.False(Play.IsLocked(tile));
        // Button numbers count from 1, so ButtonWorld 2 browses world index 1.
        Host.Click("ButtonWorld", 2);
        Assert.Equal(1, DataManager.Instance.CurrentWorldIndex);
        Play.Pause();
        Assert.Equal(States.GameState.Playing, States.State);
        // Resuming returns to world 0, the world being played, not the world that was only
        // browsed.
        Assert.Equal(0, DataManager.Instance.CurrentWorldIndex);
        Assert.Null(Play.Find<PanelWorlds>("PanelWorlds"));
        // Vertical scrolling is off during play and is turned back on by the next pause.
        Assert.False(scroll.vertical);
        tile = Play.Reachable();
        Play.Drag(tile, Play.Place(tile));
        Assert.True(Play.IsLocked(tile));
        Play.Pause();
        Assert.True(scroll.vertical);
    }

    [Fact]
    public void WorldButtonSelectsAnUnlockedWorldOrOpensTheUnlockMenu()
    {
        Play.Start();
        Play.Pause();
        // Selecting fruits lists level buttons numbered by puzzle across the pack, so its first
        // button reads 11 (FIG) and its tenth reads 20 (PEACH).
        Host.Click("ButtonWorld", 2);
        Assert.Equal("fruits", DataManager.Instance.CurrentWorld.name);
        Assert.Contains("[ButtonLevel 1] 11 | FIG", Host.Show());
        Assert.Contains("[ButtonLevel 10] 20 | PEACH", Host.Show());
        // World 3 is locked: clicking it keeps world index 1 and opens the unlock menu instead.
        Host.Click("ButtonWorld", 3);
        Assert.Equal(1, DataManager.Instance.CurrentWorldIndex);
        Assert.NotNull(Play.Find<PanelUnlockMenu>("PanelUnlockMenu"));
    }

    [Fact]
    public void LevelButtonSlidesThatLevelInAndPlays()
    {
        Play.Start();
        Play.Pause();
        // Choosing a level resumes play at once. The level named COW is read only after a
        // two-second wait, once it has slid in.
        Host.Click("ButtonLevel", 3);
        Assert.Equal(States.GameState.Playing, States.State);
        Engine.Wait(2);
        Assert.Equal("COW", DataManager.Instance.CurrentLevel.name);
        Assert.Equal(5, Play.Tiles.Length);
        Assert.Contains(Play.Tiles, t => t.GetTileData().letter == "W");
    }

    [Fact]
    public void MusicChoiceIsKeptForTheNextStart()
    {
        Play.Start();
        Play.Pause();
        // Music starts off. The first toggle plays bgMusic, and the button then shows
        // Constants.AUDIO_PLAY.
        Host.Click("ButtonToggleMusic");
        Assert.Contains("Sound: music bgMusic", Play.Log);
        Assert.Contains("[ButtonToggleMusic 1] " + Constants.AUDIO_PLAY + "\n", Host.Show());
        // After a restart the music plays again, so the choice is kept. The next toggle stops it.
        Play.Restart();
        Assert.Contains("Sound: music bgMusic", Play.Log);
        Play.Pause();
        Host.Click("ButtonToggleMusic");
        Assert.Contains("Sound: stop bgMusic", Play.Log);
    }

    [Fact]
    public void UnlockMenuShowsPriceOptionsAndCloses()
    {
        Play.Start();
        Play.Pause();
        Host.Click("ButtonUnlock");
        // The 1.5-second waits give the menu time to open or close before it is inspected.
        Engine.Wait(1.5f);
        Assert.Contains("[Option 1 1]", Host.Show());
        // WorldPack2 appears only after a purchase.
        Assert.DoesNotContain("[WorldPack2", Host.Show());
        Host.Click("ButtonClose");
        Engine.Wait(1.5f);
        Assert.Null(Play.Find<PanelUnlockMenu>("PanelUnlockMenu"));
        // Opening, closing and opening again without waiting must still end with the options
        // shown.
        Host.Click("ButtonUnlock");
        Host.Click("ButtonClose");
        Host.Click("ButtonUnlock");
        Engine.Wait(1.5f);
        Assert.Contains("[Option 1 1]", Host.Show());
    }

    [Fact]
    public void PurchaseIsRefusedUnlessTheStoreApprovesIt()
    {
        Play.Start();
        Play.Pause();
        Host.Click("ButtonUnlock");
        // Without ApproveNextPurchase the store refuses the request. The failure is logged,
        // Status.gd is not written and the option stays on offer.
        Host.Click("Option 1");
        Engine.Wait(2.5f);
        Assert.Contains("OnPurchaseFailed: FAIL.", Play.Log);
        Assert.Contains("PaymentDeclined", Play.Log);
        Assert.False(File.Exists(Path.Combine(Play.DataPath, "Status.gd")));
        Assert.Contains("[Option 1 1]", Host.Show());
        // Option 1 is requested before the approval, so that request is refused too. The approval
        // then applies to the Option 2 request that follows it.
        Host.Click("Option 1");
        UnityEngine.Purchasing.UnityPurchasing.ApproveNextPurchase();
        Host.Click("Option 2");
        Engine.Wait(2.5f);
        Assert.True(File.Exists(Path.Combine(Play.DataPath, "Status.gd")));
        Assert.Contains("[WorldPack2 1]", Host.Show());
        // Once Status.gd exists, the purchase options are gone and the WorldPack2 button is shown.
        Assert.DoesNotContain("[Option 1", Host.Show());
    }

    [Fact]
    public void WorldPackButtonLoadsThatPack()
    {
        Play.Start();
        Play.Pause();
        Host.Click("ButtonUnlock");
        // A purchase must go through first so that the WorldPack2 button exists.
        UnityEngine.Purchasing.UnityPurchasing.ApproveNextPurchase();
        Host.Click("Option 1");
        Engine.Wait(2.5f);
        Host.Click("WorldPack2");
        Engine.Wait(0.2f);
        // The first pack's progress file is expected to exist once the switch to pack index 1 has
        // happened.
        Assert.True(File.Exists(Path.Combine(Play.DataPath, "WorldPack1Progress.gd")));
        Assert.Equal(1, DataManager.Instance.CurrentPackIndex);
        Assert.Equal("body", DataManager.Instance.CurrentWorld.name);
        Assert.Equal("Puzzles 101-110", DataManager.Instance.Worlds[0].note);
        Assert.Contains("[ButtonWorld 1] body | Puzzles 101-110", Host.Show());
        // The unlock menu closes by itself after the switch, and the first level of the new pack,
        // ARM, is current.
        Engine.Wait(1.5f);
        Assert.Null(Play.Find<PanelUnlockMenu>("PanelUnlockMenu"));
        Assert.Equal("ARM", DataManager.Instance.CurrentLevel.name);
    }

    [Fact]
    public void ProgressIsSavedInTheBackgroundAndResumed()
    {
        Play.Start();
        Play.SolveLevel();
        // Sending the app to the background writes the progress file without any other save step.
        Engine.PauseApp();
        Assert.True(File.Exists(Path.Combine(Play.DataPath, "WorldPack1Progress.gd")));
        // The restart must restore the position, the completed level and the 2/22 progress from
        // that file, so the G of DOG is on the board.
        Play.Restart();
        Assert.Equal(1, DataManager.Instance.CurrentLevelIndex);
        Assert.True(DataManager.Instance.Levels[0].isComplete);
        Assert.Equal(2f / 22, DataManager.Instance.CurrentWorld.percentComplete, 4);
        Assert.Contains(Play.Tiles, t => t.GetTileData().letter == "G");
    }

    [Fact]
    public void TutorialHandLoopsUntilThreeLevelsAreDone()
    {
        Play.Start();
        Engine.Wait(1);
        var hand = Play.Find<HandHelper>("HandHelper");
        var text = Play.Find<TMPro.TextMeshPro>("Hand");
        // The hand is sampled twice, half a second apart, to show that it moves by itself.
        var before = hand.transform.position;
        Engine.Wait(0.5f);
        Assert.NotEqual(before, hand.transform.position);
        var tile = Play.Reachable();
        Engine.SetPointer(Play.Screen(tile.transform.position), true);
        Engine.Wait(1);
        // While a piece is held, the hand's text is fully transparent, and the hand keeps still
        // for three seconds.
        Assert.Equal(0, text.color.a);
        var held = hand.transform.position;
        Engine.Wait(3);
        Assert.Equal(held, hand.transform.position);
        Engine.SetPointer(Play.Screen(tile.transform.position), false);
        Engine.Wait(0.5f);
        for (int i = 0; i < 3; i++) { Play.SolveLevel(); }
        // Unity's own == reports a destroyed object as null, so this checks that the hand has been
        // destroyed. A plain null assertion would not check that.
        Assert.True(hand == null);
        Play.Restart();
        // After three finished levels a restart creates no tutorial hand.
        Assert.Null(Play.Find<HandHelper>("HandHelper"));
    }

    [Fact]
    public void AnalyticsEventsCarryTheCodesValues()
    {
        Play.Start();
        Play.SolveLevel();
        Play.Pause();
        Host.Click("ButtonUnlock");
        Host.Click("Option 3");
        Engine.Wait(1.5f);
        // Each expected event must be a whole log line. percentComplete=0.09090909 is 2/22 after
        // one level. Option 3 was not approved, so the purchase reports isSuccess=False.
        foreach (var line in new[] { "UpdateCurrentWorldPackComplete {name=animals}", "GameStateChanged {state=Introducing}", "LevelComplete {name=CAT}",
            "SelectLevel {name=DOG, levelNumber=0, isComplete=False}", "GameStateChanged {state=Paused}",
            "SelectWorld {name=animals, percentComplete=0.09090909, isUnlocked=True}", "ShowUnlockMenu {showUnlock=True}",
            "RequestPurchase {optionName=Option 3}", "RequestPurchaseComplete {optionName=Option 3, isSuccess=False}" })
        {
            Assert.Contains("Analytics: " + line + "\n", Play.Log);
        }
    }

    [Fact]
    public void HelpButtonLogs()
    {
        Play.Start();
        Play.Pause();
        Host.Click("ButtonHelp");
        // The help button only writes this text to the log.
        Assert.Contains("Help... Share...\n", Play.Log);
    }
}
