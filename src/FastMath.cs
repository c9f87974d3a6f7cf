namespace NivalisTrainer;

/// <summary>The integer arithmetic of the paged lists.</summary>
internal static class FastMath
{
    internal static int Max(int a, int b) => a > b ? a : b;

    internal static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;
}
