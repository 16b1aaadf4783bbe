// Stand-in for the TouchKit gesture library (Prime31): the swipe recognizer and the TouchKit
// registry that src/MainMenuPanel.cs uses. There is no touch screen here: the host reports a
// finished swipe with TouchKit.Swipe(direction), which raises gestureRecognizedEvent on every
// registered recognizer that accepts that direction.
using System;
using System.Collections.Generic;

[Flags]
public enum TKSwipeDirection
{
    Left = 1 << 0,
    Right = 1 << 1,
    Up = 1 << 2,
    Down = 1 << 3,
    Horizontal = Left | Right,
    Vertical = Up | Down,
    All = Horizontal | Vertical
}

public class TKSwipeRecognizer
{
    public event Action<TKSwipeRecognizer> gestureRecognizedEvent;

    internal readonly TKSwipeDirection swipesToDetect;

    /// <summary>Distance and variance only matter to real touch tracking, which the host does instead.</summary>
    public TKSwipeRecognizer(TKSwipeDirection direction, float minimumDistanceCm, float allowedVariance)
    {
        swipesToDetect = direction;
    }

    internal void Recognize()
    {
        gestureRecognizedEvent?.Invoke(this);
    }
}

public static class TouchKit
{
    private static readonly List<TKSwipeRecognizer> recognizers = new List<TKSwipeRecognizer>();

    public static void addGestureRecognizer(TKSwipeRecognizer recognizer)
    {
        if (recognizer != null && !recognizers.Contains(recognizer)) recognizers.Add(recognizer);
    }

    public static void removeGestureRecognizer(TKSwipeRecognizer recognizer)
    {
        recognizers.Remove(recognizer);
    }

    /// <summary>Host hook: a swipe in this direction was made; fires the recognizers that accept it.</summary>
    public static void Swipe(TKSwipeDirection direction)
    {
        foreach (var r in recognizers.ToArray())
            if ((r.swipesToDetect & direction) != 0 && recognizers.Contains(r)) r.Recognize();
    }
}
