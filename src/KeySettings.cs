/*
 * Creates a MelonLoader preferences category and hands out string entries from it. Each KeySetting
 * wraps one entry, so reading or setting its Value goes through that entry, and Save writes the
 * whole category to its file.
 */
using MelonLoader;

namespace NivalisTrainer;

/// <summary>Owns the mod's preferences category and saves it to its file.</summary>
internal sealed class KeySettings
{
    private readonly MelonPreferences_Category category;

    internal KeySettings(string id, string name)
    {
        category = MelonPreferences.CreateCategory(id, name);
    }

    /// <summary>
    /// The fallback becomes the entry's default value, which applies when the file holds no stored
    /// value for the key.
    /// </summary>
    internal KeySetting Entry(string key, string fallback, string description)
        => new(category.CreateEntry(key, fallback, description, false));

    internal void Save() => category.SaveToFile(false);
}

/// <summary>One setting's stored value.</summary>
internal sealed class KeySetting
{
    private readonly MelonPreferences_Entry<string> entry;
    internal KeySetting(MelonPreferences_Entry<string> entry) => this.entry = entry;
    internal string Value { get => entry.Value; set => entry.Value = value; }
}
