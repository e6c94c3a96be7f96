// The host's commands: what a player does to the running game, and what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public static class Host
{
    /// <summary>Runs one command line; returns false on quit.</summary>
    public static bool Run(string line)
    {
        var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) { return true; }
        float Number(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
        switch (words[0])
        {
            case "quit": return false;
            case "wait": Engine.Wait(Number(1)); break;
            case "show": Console.Write(Show()); break;
            case "pause": Engine.PauseApp(); Engine.Step(); break;
            case "drag" when words.Length == 5:
                Drag(new Vector2(Number(1), Number(2)), new Vector2(Number(3), Number(4)));
                break;
            case "click":
                bool numbered = words.Length > 2 && int.TryParse(words[^1], out _) && !Clickable(string.Join(" ", words[1..])).Any();
                int n = numbered ? int.Parse(words[^1]) : 1;
                var name = string.Join(" ", words[1..(numbered ? words.Length - 1 : words.Length)]);
                Console.WriteLine(Click(name, n) ? "clicked " + name : "no active " + name + " " + n);
                break;
            default: Console.WriteLine("unknown command: " + line); break;
        }
        return true;
    }

    /// <summary>Press, hold while the piece rises, move over several frames, release.</summary>
    public static void Drag(Vector2 from, Vector2 to)
    {
        Engine.SetPointer(from, true);
        Engine.Step(12);
        const int steps = 20;
        for (int i = 1; i <= steps; i++)
        {
            Engine.SetPointer(from + (to - from) * ((float)i / steps), true);
            Engine.Step();
        }
        Engine.Step(2);
        Engine.SetPointer(to, false);
        Engine.Step();
    }

    public static string BaseName(GameObject go) => go.name.Replace("(Clone)", "");

    static bool IsClickable(GameObject go) => go.GetComponent<IPointerClickHandler>() != null;

    static IEnumerable<GameObject> Clickable(string name) => Engine.LiveObjects().Where(go => IsClickable(go) && BaseName(go) == name);

    /// <summary>Clicks the Nth active object of that name; an inactive or missing one is not clicked.</summary>
    public static bool Click(string name, int n = 1)
    {
        var target = Clickable(name).Skip(n - 1).FirstOrDefault();
        if (target == null) { return false; }
        Engine.Click(target);
        Engine.Step();
        return true;
    }

    static IEnumerable<string> Texts(GameObject go) =>
        go.GetComponent<TMP_Text>() is { color.a: > 0, text: { Length: > 0 } t } ? new[] { t } :
        go.GetComponent<UnityEngine.UI.Text>() is { color.a: > 0, text: { Length: > 0 } u } ? new[] { u } : new string[0];

    public static string Show()
    {
        var lines = new List<string> { "state: " + States.State };
        var live = Engine.LiveObjects().ToList();
        var counts = new Dictionary<string, int>();
        foreach (var go in live.Where(IsClickable))
        {
            counts[BaseName(go)] = counts.GetValueOrDefault(BaseName(go)) + 1;
            var inside = live.Where(o => o != go && IsUnder(o, go)).SelectMany(Texts);
            lines.Add($"[{BaseName(go)} {counts[BaseName(go)]}] " + string.Join(" | ", Texts(go).Concat(inside)));
        }
        foreach (var go in live.Where(o => !IsClickable(o) && !live.Any(c => (IsClickable(c) || c.GetComponent<Tile>() != null) && IsUnder(o, c))))
        {
            foreach (var text in Texts(go)) { lines.Add(go.name + ": " + text); }
        }
        foreach (var tile in live.Select(go => go.GetComponent<Tile>()).Where(t => t != null))
        {
            var point = Camera.main.WorldToScreenPoint(tile.transform.position);
            lines.Add($"tile {tile.name} {tile.GetTileData().state} at {point.x:0} {point.y:0}");
        }
        return string.Join("\n", lines) + "\n";
    }

    static bool IsUnder(GameObject go, GameObject ancestor)
    {
        for (var t = go.transform.parent; t != null; t = t.parent)
        {
            if (t.gameObject == ancestor) { return true; }
        }
        return false;
    }
}
