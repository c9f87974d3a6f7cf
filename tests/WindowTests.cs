/*
 * Tests the trainer window's controls: the toggle key and the x button hide it, the main page
 * opens both subpages, and Back or Escape returns to the main page. It also tests that the toggle
 * key is kept in the preferences file. Replacing Host stands for a restart, so an edited file is
 * read as at start, and an unknown key name falls back to F8 with a logged warning.
 */
using System.IO;
using Example;
using Xunit;

namespace Tests;

public sealed class WindowTests : ModTest
{
    [Fact]
    public void ToggleKeyShowsAndHidesTheWindowAndItsXHidesIt()
    {
        Assert.True(Shows("Trainer"));
        Do("key F8");
        // An empty Drawn list means the hidden window draws nothing at all.
        Assert.Empty(Drawn);
        Do("key F8");
        // The second press reopens the window, so the x button is tested on a visible window.
        Click("x");
        Assert.Empty(Drawn);
    }

    [Fact]
    public void MainPageOpensBothPagesAndBackOrEscapeReturns()
    {
        Click("Recipes");
        Assert.True(Shows("3 of 12 known"));
        Click("Back");
        Assert.True(Shows("Trainer"));
        Click("Relationships");
        Assert.True(Shows("Elder Mara"));
        // Escape on a subpage acts like Back.
        Do("key Escape");
        Assert.True(Shows("Trainer"));
    }

    [Fact]
    public void ToggleKeyIsSavedAndReadAtTheNextStart()
    {
        string file = "UserData/MelonPreferences.cfg";
        Assert.Contains("ToggleKey = \"F8\"", File.ReadAllText(file));

        File.WriteAllText(file, File.ReadAllText(file).Replace("\"F8\"", "\"F9\""));
        Host = new Host();
        Do("key F8");
        // The old key no longer toggles once the file names F9.
        Assert.Empty(Drawn);
        Do("key F9");
        Assert.True(Shows("Trainer"));

        // A key that doesn't exist is a warning, and F8 stays.
        File.WriteAllText(file, File.ReadAllText(file).Replace("\"F9\"", "\"Nope\""));
        Host = new Host();
        Assert.Contains("[Warning] Unknown toggle key \"Nope\", using F8.", Host.TakeLog());
        Do("key F8");
        Assert.True(Shows("Trainer"));
    }
}
