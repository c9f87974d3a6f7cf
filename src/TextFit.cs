using System;

namespace NivalisTrainer;

/// <summary>
/// Picks a font size so a line of a measured width fits the room it is given: the size shrinks in proportion to the
/// overflow, never below 85% of the original, and the result tells whether the chosen size fits.
/// </summary>
internal static class TextFit
{
    /// <summary>
    /// Width is assumed to scale with size. For size 20, width 120, room 100: floor 17, wanted 16,
    /// chosen 17, 102 &gt; 100, so it does not fit.
    /// </summary>
    internal static (int Size, bool Fits) FontSize(int size, float width, float room)
    {
        if (width <= room) return (size, true);
        var floor = (int)Math.Ceiling(size * .85);
        var wanted = (int)Math.Floor((double)size * room / width);
        var chosen = Math.Max(floor, wanted);
        return (chosen, (double)width * chosen / size <= room);
    }
}
