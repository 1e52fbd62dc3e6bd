// The game's own type: the debug overlay's two columns of coloured lines, filled anew each frame by the scripts that show debug values.
using System.Collections.Generic;
using UnityEngine;

public static class DebugTextOverlay
{
    private static readonly List<(string text, Color color)> left = new List<(string, Color)>();
    private static readonly List<(string text, Color color)> right = new List<(string, Color)>();
    /// <summary>
    /// The frame the columns were last filled in; -1 matches no Time.frameCount, so the first call
    /// starts fresh.
    /// </summary>
    private static int frame = -1;

    public static void ShowTextL(params string[] lines) => Add(left, lines, Color.white);
    public static void ShowTextL(string line, Color color) => Add(left, new[] { line }, color);
    public static void ShowTextL(string[] lines, Color color) => Add(left, lines, color);

    public static void ShowTextR(params string[] lines) => Add(right, lines, Color.white);
    public static void ShowTextR(string line, Color color) => Add(right, new[] { line }, color);
    public static void ShowTextR(string[] lines, Color color) => Add(right, lines, color);

    /// <summary>
    /// Lines keep the order they were added in.
    /// </summary>
    private static void Add(List<(string, Color)> column, string[] lines, Color color)
    {
        // The first line added in a new frame clears both columns, not just the one written to, so
        // each frame shows only that frame's lines; in a frame with no calls, the previous lines
        // stay.
        if (frame != Time.frameCount)
        {
            frame = Time.frameCount;
            left.Clear();
            right.Clear();
        }

        foreach (var line in lines)
            column.Add((line, color));
    }
}
