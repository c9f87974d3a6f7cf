/*
 * Checks Lang and its callers through the running window. The language button cycles and saves the
 * choice, and a new start keeps it. Page texts and status change language while the log stays
 * English, and the parsing, placeholder and font-fit rules hold.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Example;
using NivalisTrainer;
using Xunit;

namespace Tests;

public sealed class LangTests : ModTest
{
    [Fact]
    public void LanguageButtonSwitchesSavesAndTheChoiceIsKept()
    {
        // The language button shows the current language's native name, so clicking "English"
        // moves on to Russian.
        Click("English");
        Assert.True(Shows("Трейнер"));
        Assert.Contains("Language = \"ru\"", File.ReadAllText("UserData/MelonPreferences.cfg"));
        // A column name too wide for its rect is drawn smaller.
        Click("Отношения");
        Assert.True(Drawn.Single(d => d.Text == "Соперничество").Size < 12);

        Lang.Set(Lang.English);
        // A new Host starts the mod again with Lang forced back to English first, so the Russian
        // title can only come from the saved setting.
        Host = new Host();
        Do("key F8");
        Assert.True(Shows("Трейнер"));

        // Ukrainian has no file: English, and the log says so once.
        Click("Русский");
        Do("hover 0 0");
        Assert.True(Shows("Trainer"));
        Assert.Single(Host.TakeLog().Split('\n'), l => l.Contains("Language ua: translation file not found"));
    }

    [Fact]
    public void PageTextsAndStatusFollowTheLanguageWhileTheLogStaysEnglish()
    {
        Click("Recipes");
        Click("English");
        // Texts the page holds are built again in the new language.
        Assert.True(Shows("Тип: Все типы"));
        Assert.True(Shows("3 из 12 изучено"));
        Click("Открыть", Find("Berry Pie").y);
        Assert.True(Shows("Berry Pie открыт; изучено рецептов: 4."));
        Assert.Contains("[Msg] Unlocked Berry Pie; 4 recipes known.", Host.TakeLog());
    }

    [Fact]
    public void ParseAndFromWindows()
    {
        Assert.Equal(1, Lang.Parse(" RU "));
        Assert.Equal(-1, Lang.Parse("xx"));
        Assert.Equal(-1, Lang.Parse(" "));
        Assert.Equal(1, Lang.FromWindows(0x0419));
        Assert.Equal(3, Lang.FromWindows(0x0804));
        Assert.Equal(3, Lang.FromWindows(0x1004));
        Assert.Equal(0, Lang.FromWindows(0x0C04));
        Assert.Equal(0, Lang.FromWindows(0x0409));
    }

    [Fact]
    public void FormatFallsBackToEnglishOnAPlaceholderTheEnglishLacks()
    {
        Lang.UseTable(10, new Dictionary<string, string> { ["Good"] = "{1}, {0}!", ["Bad"] = "{0} {1}" });
        Lang.Set(10);
        Assert.Equal("b, a!", Lang.Format("Good", "{0} {1}", "a", "b"));
        Assert.Equal("a.", Lang.Format("Bad", "{0}.", "a", "b"));
    }

    [Fact]
    public void ParseTsvRules()
    {
        List<string> problems = new();
        // Line numbers count the BOM line, the comment and the blank line. The empty text of B is
        // dropped, and the first A is kept over the duplicate.
        Dictionary<string, string> table = Lang.ParseTsv("\uFEFFA\tone\\ttwo\\nthree\\\\\r\n# note\n\nno tab\n\tempty key\nA\tagain\nB\t\n", problems);
        Assert.Equal("one\ttwo\nthree\\", table["A"]);
        Assert.False(table.ContainsKey("B"));
        Assert.Equal(new[] { "line 4: no tab between key and text", "line 5: empty key", "line 6: duplicate key \"A\"" }, problems);
    }

    [Fact]
    public void TextFitFitsShrinksAndStopsAtItsFloor()
    {
        // A text that fits keeps size 20, and 110 px in 100 gives 18. At 200 px the size would
        // need to be 10, but it stops at 17 and reports false, the text still too wide.
        Assert.Equal((20, true), TextFit.FontSize(20, 90f, 100f));
        Assert.Equal((18, true), TextFit.FontSize(20, 110f, 100f));
        Assert.Equal((17, false), TextFit.FontSize(20, 200f, 100f));
    }
}
