namespace NivalisTrainer;

/// <summary>Writes a mod diagnostic to the mod loader log.</summary>
internal static class TrainerLog
{
    /// <summary>
    /// Warning writes the same text at warning level.
    /// </summary>
    internal static void Msg(string text) => MelonLoader.MelonLogger.Msg(text);
    internal static void Warning(string text) => MelonLoader.MelonLogger.Warning(text);
}
