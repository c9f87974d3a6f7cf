// Stand-in for MelonLoader, the mod loader that hosts the mod: only the members the mod calls. The example plays the
// loader's part; preferences are kept in UserData/MelonPreferences.cfg (TOML) as the loader keeps them.
using System;
using System.Collections.Generic;
using System.IO;
using Tomlet;
using Tomlet.Models;

namespace MelonLoader;

[AttributeUsage(AttributeTargets.Assembly)]
public sealed class MelonInfoAttribute : Attribute
{
    public MelonInfoAttribute(Type type, string name, string version, string author)
    {
        SystemType = type;
        Name = name;
    }

    public Type SystemType { get; }
    public string Name { get; }
}

[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
public sealed class MelonGameAttribute : Attribute
{
    /// <summary>Both null: any game.</summary>
    public MelonGameAttribute(string developer = null, string name = null) { }
}

public abstract class MelonMod
{
    public MelonLogger.Instance LoggerInstance { get; } = new();
    public virtual void OnInitializeMelon() { }
    public virtual void OnUpdate() { }
    public virtual void OnGUI() { }
}

public static class MelonLogger
{
    /// <summary>Where log lines go; the console unless the host points it elsewhere.</summary>
    public static TextWriter Out { get; set; } = Console.Out;

    public static void Msg(string text) => Out.WriteLine("[Msg] " + text);
    public static void Warning(string text) => Out.WriteLine("[Warning] " + text);

    public sealed class Instance
    {
        public void Msg(string text) => MelonLogger.Msg(text);
        public void Warning(string text) => MelonLogger.Warning(text);
    }
}

public static class MelonPreferences
{
    public static MelonPreferences_Category CreateCategory(string identifier, string displayName) => new(identifier);
}

public sealed class MelonPreferences_Category
{
    private const string FilePath = "UserData/MelonPreferences.cfg";
    private readonly string identifier;
    private readonly List<(string Key, Func<TomlValue> Value)> entries = new();

    internal MelonPreferences_Category(string identifier) => this.identifier = identifier;

    /// <summary>The saved value wins over the default.</summary>
    public MelonPreferences_Entry<T> CreateEntry<T>(string identifier, T defaultValue, string displayName, bool isHidden)
    {
        MelonPreferences_Entry<T> entry = new() { Value = defaultValue };
        if (Load().TryGetValue(this.identifier, out TomlValue table) && table is TomlTable t && t.TryGetValue(identifier, out TomlValue saved))
            entry.Value = TomletMain.To<T>(saved);
        entries.Add((identifier, () => TomletMain.ValueFrom(entry.Value)));
        return entry;
    }

    /// <summary>Rewrites this category's table and keeps the others in the file.</summary>
    public void SaveToFile(bool printMessage)
    {
        TomlDocument document = Load();
        TomlTable table = document.TryGetValue(identifier, out TomlValue old) && old is TomlTable t ? t : new TomlTable();
        table.ForceNoInline = true;
        foreach ((string key, Func<TomlValue> value) in entries) table.PutValue(key, value(), true);
        document.PutValue(identifier, table, true);
        Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
        File.WriteAllText(FilePath, document.SerializedValue);
        if (printMessage) MelonLogger.Msg("Saved " + FilePath);
    }

    private static TomlDocument Load() => File.Exists(FilePath) ? TomlParser.ParseFile(FilePath) : TomlDocument.CreateEmpty();
}

public sealed class MelonPreferences_Entry<T>
{
    public T Value { get; set; }
}
