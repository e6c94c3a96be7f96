// Test helper: starts a fresh game through the example's own start and plays it as a player does.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Play
{
    public static StringWriter Output { get; private set; }
    public static string DataPath { get; private set; }

    /// <summary>A fresh game in a fresh data folder, run until the first level has slid in.</summary>
    public static void Start(int seed = 1)
    {
        NewData();
        Restart(seed);
    }

    /// <summary>Unloads the game and points the data folder at a new, empty one.</summary>
    public static void NewData()
    {
        Engine.Reset();
        DataPath = Directory.CreateTempSubdirectory("game-test").FullName;
        Environment.SetEnvironmentVariable(Application.DataPathVariable, DataPath);
    }

    /// <summary>Starts the game again on the same data folder, as the next launch of the app.</summary>
    public static void Restart(int seed = 1)
    {
        Engine.Reset();
        foreach (var field in typeof(Signals).GetFields(BindingFlags.Static | BindingFlags.NonPublic).Where(f => typeof(Delegate).IsAssignableFrom(f.FieldType)))
        {
            field.SetValue(null, null);
        }
        typeof(States).GetField("_state", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, States.GameState.Preloading);
        foreach (var name in new[] { "storeController", "storeExtensionProvider" })
        {
            typeof(IAPManager).GetField(name, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        }
        UnityEngine.Random.InitState(seed);
        Output = new StringWriter();
        Console.SetOut(Output);
        GameScenes.Start();
        Engine.Wait(3);
    }

    public static string Log => Output.ToString();

    public static Tile[] Tiles => Engine.LiveObjects().Select(go => go.GetComponent<Tile>()).Where(t => t != null).ToArray();

    public static bool IsLocked(Tile tile) =>
        tile.GetTileData().state == TileData.TileState.Locked || tile.GetTileData().state == TileData.TileState.ColliderLocked;

    /// <summary>The tile's grid place, from the name the game gives it: "A (4, 17)".</summary>
    public static Vector3 Place(Tile tile)
    {
        var match = Regex.Match(tile.name, @"\(([-\d.]+), ([-\d.]+)\)$");
        return new Vector3(float.Parse(match.Groups[1].Value), float.Parse(match.Groups[2].Value));
    }

    /// <summary>Where a point of the raised piece's plane shows on screen.</summary>
    public static Vector2 Screen(Vector3 world) => Camera.main.WorldToScreenPoint(new Vector3(world.x, world.y, GameBoard.Z_POSITION_PANNING));

    /// <summary>Drags the tile's piece so that the tile lands on the given point.</summary>
    public static void Drag(Tile tile, Vector3 to)
    {
        Host.Drag(Screen(tile.transform.position), Screen(to));
        Engine.Wait(0.5f);
    }

    /// <summary>An unlocked letter tile that a touch on its screen point reaches.</summary>
    public static Tile Reachable() => Tiles.Where(t => !IsLocked(t) && !t.GetTileData().GetIsCollider()).FirstOrDefault(t =>
        Physics.Raycast(Camera.main.ScreenPointToRay(Screen(t.transform.position)), out var hit) && hit.collider.gameObject == t.gameObject);

    /// <summary>Drops every unlocked piece on its place, then waits for the next level.</summary>
    public static void SolveLevel()
    {
        for (var tile = Reachable(); tile != null; tile = Reachable()) { Drag(tile, Place(tile)); }
        Engine.Wait(3.5f);
    }

    public static void Pause()
    {
        Host.Click("ButtonTogglePause");
        Engine.Wait(1);
    }

    public static T Find<T>(string name) where T : Component =>
        Engine.LiveObjects().Where(go => Host.BaseName(go) == name).Select(go => go.GetComponent<T>()).FirstOrDefault(c => c != null);

    public static void Near(Vector3 expected, Vector3 actual) => Assert.True(expected == actual, $"expected {expected}, got {actual}");

    public static string Text(string name) => Find<TMPro.TMP_Text>(name)?.text;
}
