// Stand-in for the TouchKit gesture library: recognizers fed each frame from the pointer device
// (Input). Written from the calls in src/.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TKRect
{
    public readonly float x, y, width, height;

    public TKRect(float width, float height, Vector2 center)
    {
        this.width = width;
        this.height = height;
        x = center.x - width / 2;
        y = center.y - height / 2;
    }

    public bool contains(Vector2 point) => point.x >= x && point.x <= x + width && point.y >= y && point.y <= y + height;
}

public abstract class TKAbstractGestureRecognizer
{
    public int zIndex;
    public TKRect boundaryFrame;

    internal abstract void touchBegan(Vector2 position);
    internal abstract void touchMoved(Vector2 position);
    internal abstract void touchEnded(Vector2 position);
}

/// <summary>Entered when a touch begins inside its rect; exited when that touch ends or leaves it.</summary>
public class TKAnyTouchRecognizer : TKAbstractGestureRecognizer
{
    Vector2 location;
    bool inside;

    public event Action<TKAnyTouchRecognizer> onEnteredEvent;
    public event Action<TKAnyTouchRecognizer> onExitedEvent;

    public TKAnyTouchRecognizer(TKRect frame) { boundaryFrame = frame; }

    public Vector2 touchLocation() => location;

    internal override void touchBegan(Vector2 position)
    {
        location = position;
        if (boundaryFrame.contains(position))
        {
            inside = true;
            onEnteredEvent?.Invoke(this);
        }
    }

    internal override void touchMoved(Vector2 position)
    {
        location = position;
        if (inside && !boundaryFrame.contains(position)) { touchEnded(position); }
    }

    internal override void touchEnded(Vector2 position)
    {
        location = position;
        if (inside)
        {
            inside = false;
            onExitedEvent?.Invoke(this);
        }
    }
}

/// <summary>Recognized on each move once the touch has gone its minimum distance; complete on release.</summary>
public class TKPanRecognizer : TKAbstractGestureRecognizer
{
    readonly float minimumDistance;
    Vector2 start;
    Vector2 last;
    bool tracking;
    bool recognized;

    public Vector2 deltaTranslation;
    public event Action<TKPanRecognizer> gestureRecognizedEvent;
    public event Action<TKPanRecognizer> gestureCompleteEvent;

    public TKPanRecognizer(float minimumDistance) { this.minimumDistance = minimumDistance; }

    internal override void touchBegan(Vector2 position)
    {
        tracking = boundaryFrame == null || boundaryFrame.contains(position);
        recognized = false;
        start = last = position;
    }

    internal override void touchMoved(Vector2 position)
    {
        if (!tracking) { return; }
        if (!recognized && (position - start).magnitude < minimumDistance) { return; }
        recognized = true;
        deltaTranslation = position - last;
        last = position;
        if (deltaTranslation.magnitude > 0) { gestureRecognizedEvent?.Invoke(this); }
    }

    internal override void touchEnded(Vector2 position)
    {
        if (tracking && recognized) { gestureCompleteEvent?.Invoke(this); }
        tracking = false;
    }
}

public static class TouchKit
{
    static readonly List<TKAbstractGestureRecognizer> recognizers = new List<TKAbstractGestureRecognizer>();
    static bool wasPressed;

    public static void addGestureRecognizer(TKAbstractGestureRecognizer recognizer)
    {
        if (!recognizers.Contains(recognizer)) { recognizers.Add(recognizer); }
    }

    public static void removeGestureRecognizer(TKAbstractGestureRecognizer recognizer) => recognizers.Remove(recognizer);

    /// <summary>Reads the pointer once a frame and feeds the recognizers, highest zIndex first.</summary>
    internal static void update()
    {
        bool pressed = Input.GetMouseButton(0);
        Vector2 position = Input.mousePosition;
        foreach (var recognizer in recognizers.OrderByDescending(r => r.zIndex).ToArray())
        {
            Engine.Catch(() =>
            {
                if (pressed && !wasPressed) { recognizer.touchBegan(position); }
                else if (pressed) { recognizer.touchMoved(position); }
                else if (wasPressed) { recognizer.touchEnded(position); }
            });
        }
        wasPressed = pressed;
    }

    internal static void clear()
    {
        recognizers.Clear();
        wasPressed = false;
    }
}
