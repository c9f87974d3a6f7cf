using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace NivalisTrainer;

/// <summary>
/// The language system for every string the mod itself shows.
///
/// The fallback is a string in the source code, always English. A language that has no table yet, or a translation file
/// that failed to load, shows the fallback, which keeps the mod fully usable at every step.
///
/// The translation file is Lang/*.tsv embedded in the assembly, one tab between the key and the text. A missing
/// file or a line that does not parse is reported in the log and skipped, the fallback shows in its place.
/// </summary>
internal static class Lang
{
    /// <summary>The languages offered. English is the fallback.</summary>
    internal const int English = 0;
    /// <summary>
    /// Order is part of the contract: Current, Set and FromWindows all use positions in this array,
    /// and English must stay at index 0.
    /// </summary>
    internal static readonly LangInfo[] All = new[]
    {
        new LangInfo("en", "English", "English", 'A'),
        new LangInfo("ru", "Русский", "Russian", 'Я'),
        new LangInfo("ua", "Українська", "Ukrainian", 'ї'),
        new LangInfo("cn", "简体中文", "Chinese", '语'),
        new LangInfo("ko", "한국어", "Korean", '한'),
        new LangInfo("fr", "Français", "French", 'é'),
        new LangInfo("de", "Deutsch", "German", 'ß'),
        new LangInfo("es", "Español", "Spanish", 'ñ'),
        new LangInfo("tr", "Türkçe", "Turkish", 'ş'),
        new LangInfo("pl", "Polski", "Polish", 'ł'),
        new LangInfo("pt", "Português", "Portuguese", 'ã'),
    };

    internal static int Current { get; private set; } = 0;
    internal static int Version { get; private set; }

    /// <summary>
    /// A negative or out-of-range index selects English. Version only grows on a real change, so a
    /// holder of an older Version knows its texts are stale.
    /// </summary>
    internal static void Set(int index)
    {
        var value = index > 0 && index < All.Length ? index : English;
        if (value == Current) return;
        Current = value;
        Version++;
    }

    /// Accepts the language code in any case, surrounding blanks ignored.
    internal static int Parse(string? text)
    {
        // Returns -1 for a blank or unknown code rather than English, so the caller can tell "no
        // match" from a valid choice.
        if (string.IsNullOrWhiteSpace(text)) return -1;
        var wanted = text.Trim();
        for (var i = 0; i < All.Length; i++)
            if (string.Equals(All[i].Code, wanted, System.StringComparison.OrdinalIgnoreCase)) return i;
        return -1;
    }

    internal static int FromWindows(ushort langId)
    {
        // A Windows language id keeps the primary language in its low 10 bits and the sublanguage
        // in the top 6: 0x0419 gives primary 0x19, sub 1, so Russian.
        var primary = langId & 0x3FF;
        var sub = langId >> 10;
        switch (primary)
        {
            case 0x19: return 1;
            case 0x22: return 2;
            // Only sublanguages 0x02 and 0x04 map to Chinese. Any other sublanguage of this
            // primary gets English.
            case 0x04: return sub is 0x02 or 0x04 ? 3 : English;
            case 0x12: return 4;
            case 0x0C: return 5;
            case 0x07: return 6;
            case 0x0A: return 7;
            case 0x1F: return 8;
            case 0x15: return 9;
            case 0x16: return 10;
            default: return English;
        }
    }

    /// Installs a table for a language in place of its embedded file.
    internal static void UseTable(int lang, Dictionary<string, string> table)
    {
        // English and out-of-range indexes are ignored. Marking the language loaded means its
        // embedded file is never read afterwards.
        if (lang <= 0 || lang >= All.Length) return;
        tables[lang] = table;
        loaded[lang] = true;
    }

    internal static System.Action<string>? Log = null;

    /// <summary>
    /// Nested calls work because this is a counter. The finally restores it even if text throws.
    /// </summary>
    internal static string InEnglish(System.Func<string> text)
    {
        forceEnglish++;
        try { return text(); }
        finally { forceEnglish--; }
    }

    private static int forceEnglish;

    /// <summary>
    /// A table stays null after a missing or broken file. The loaded flag keeps that failure from
    /// being retried on every lookup.
    /// </summary>
    private static readonly Dictionary<string, string>?[] tables = new Dictionary<string, string>?[All.Length];
    private static readonly bool[] loaded = new bool[All.Length];

    /// A translation may not add a placeholder the English text lacks. Checking that is what keeps one bad line from taking a whole line of the interface away with it.
    private static readonly Regex IndexPattern = new(@"(?<!\{)\{(\d+)", RegexOptions.Compiled);

    /// <summary>
    /// No formatting happens here, so braces in a translation show literally.
    /// </summary>
    internal static string Text(string key, string english)
    {
        if (Current == English) return english;
        return Resolve(key, english);
    }

    internal static string Format(string key, string english, params object?[] args)
    {
        return FormatResolved(key, english, args);
    }

    private static string FormatResolved(string key, string english, object?[] args)
    {
        var template = Resolve(key, english);
        // Only a real translation is checked. The English template is formatted outside the try,
        // so its own FormatException reaches the caller.
        if (template != english)
        {
            // A translation is written by a person. One placeholder out of line must not take the whole line down with it, English is shown instead of a FormatException that would be.
            try
            {
                if (UsesOnlyIndexesOf(template, english)) return string.Format(System.Globalization.CultureInfo.InvariantCulture, template, args);
            }
            catch (FormatException) { /* back to English */ }
        }
        return string.Format(System.Globalization.CultureInfo.InvariantCulture, english, args);
    }

    /// Compares which indexes appear, not their order: a translation may put {1} before {0}.
    private static bool UsesOnlyIndexesOf(string template, string english)
    {
        var allowed = new HashSet<string>();
        foreach (Match m in IndexPattern.Matches(english)) allowed.Add(m.Groups[1].Value);
        foreach (Match m in IndexPattern.Matches(template))
            if (!allowed.Contains(m.Groups[1].Value)) return false;
        return true;
    }

    private static string Resolve(string key, string english)
    {
        if (Current == English || forceEnglish > 0) return english;

        var table = Table(Current);
        // An empty value, possible in a table from UseTable, also falls back to English.
        return table != null && table.TryGetValue(key, out var translated) && translated.Length > 0
            ? translated
            : english;
    }

    private static Dictionary<string, string>? Table(int lang)
    {
        if (loaded[lang]) return tables[lang];
        // Set before reading so each language is attempted at most once, even when the read fails.
        loaded[lang] = true;
        var code = All[lang].Code;
        try
        {
            // For "ru" this is "NivalisTrainer.Lang.ru.tsv".
            using var stream = typeof(Lang).Assembly.GetManifestResourceStream("NivalisTrainer.Lang." + code + ".tsv");
            if (stream == null)
            {
                Log?.Invoke("Language " + code + ": translation file not found, showing English.");
                return null;
            }
            // A byte-order mark, if present, selects the encoding and is dropped from the text.
            using var reader = new StreamReader(stream, new UTF8Encoding(false), true);
            var problems = new List<string>();
            tables[lang] = ParseTsv(reader.ReadToEnd(), problems);
            foreach (var problem in problems) Log?.Invoke("Language " + code + ", " + problem);
        }
        catch (System.Exception e)
        {
            tables[lang] = null;
            Log?.Invoke("Language " + code + ": translation file could not be read (" + e.GetType().Name + "), showing English.");
        }
        return tables[lang];
    }

    /// One key, a tab, the text. Blank lines and lines starting with # are left out, escapes \n \t \\ are read back. Never throws on a bad line.
    internal static Dictionary<string, string> ParseTsv(string content, List<string> problems)
    {
        var result = new Dictionary<string, string>(System.StringComparer.Ordinal);
        // ParseTsv can be called with raw text. A leading U+FEFF left in place would become part
        // of the first key, and that key would never match.
        if (content.Length > 0 && content[0] == 0xFEFF) content = content[1..];
        var lines = content.Split('\n');
        for (var i = 0; i < lines.Length; i++)
        {
            // Splitting on '\n' and trimming '\r' accepts both LF and CRLF files.
            var line = lines[i].TrimEnd('\r');
            if (line.Length == 0 || line[0] == '#') continue;
            // Only the first tab splits: "a\tb\tc" gives key "a", text "b\tc".
            var tab = line.IndexOf('\t');
            if (tab < 0) { problems.Add("line " + (i + 1) + ": no tab between key and text"); continue; }
            var key = line[..tab];
            if (key.Length == 0) { problems.Add("line " + (i + 1) + ": empty key"); continue; }
            var text = Unescape(line[(tab + 1)..]);
            // An empty translated line is treated as no translation at all, English is shown instead, never a blank line.
            if (text.Length == 0) continue;
            // The first occurrence of a key wins, and later ones are only reported.
            if (!result.TryAdd(key, text)) problems.Add("line " + (i + 1) + ": duplicate key \"" + key + "\"");
        }
        return result;
    }

    private static string Unescape(string s)
    {
        if (s.IndexOf('\\') < 0) return s;
        var builder = new StringBuilder(s.Length);
        for (var i = 0; i < s.Length; i++)
        {
            var c = s[i];
            // A trailing lone backslash, or one before any other character, is kept as written.
            if (c == '\\' && i + 1 < s.Length)
            {
                var next = s[i + 1];
                if (next == 'n') { builder.Append('\n'); i++; continue; }
                if (next == 't') { builder.Append('\t'); i++; continue; }
                if (next == '\\') { builder.Append('\\'); i++; continue; }
            }
            builder.Append(c);
        }
        return builder.ToString();
    }
}
