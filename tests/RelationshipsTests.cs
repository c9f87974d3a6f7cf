/*
 * Tests that the relationships page builds a table from the loaded save: one row per person
 * holding at least one track value, sorted by name, with blanks for missing or mistyped values and
 * a mark for whether they have met. It also tests that a missing save or missing global variables
 * gives an empty list with its message.
 */
using Il2CppArticy.Unity;
using Xunit;

namespace Tests;

public sealed class RelationshipsTests : ModTest
{
    [Fact]
    public void ListsEachPersonWithATrackValueByName()
    {
        Click("Relationships");
        Assert.Equal(new[] { "Person", "Friendship", "Trust", "Rivalry", "Romance", "Met" }, Row("Person"));
        // Anneli's Trust has the wrong type and stays blank; Oskar holds neither Friendship nor Romance.
        Assert.Equal(new[] { "Anneli", "70", "", "5", "", "✓" }, Row("Anneli"));
        Assert.Equal(new[] { "Elder Mara", "40", "", "", "", "✓" }, Row("Elder Mara"));
        // A dash in the last column marks a person not yet met, against the check mark for the
        // others.
        Assert.Equal(new[] { "Tomas", "", "12", "", "25", "—" }, Row("Tomas"));
        // Row order is checked by vertical position, so the table must draw names alphabetically.
        Assert.True(Find("Anneli").y < Find("Elder Mara").y && Find("Elder Mara").y < Find("Tomas").y);
        Assert.False(Shows("Oskar"));
        // The bracketed 3 matches the three listed rows, as the 0 does in the empty case.
        Assert.True(Shows("1 / 1 (3)"));
        Assert.True(Shows("Relationship values from the save."));
    }

    [Fact]
    public void WithNoSaveOrNoVariablesNothingIsListed()
    {
        Do("unload");
        Click("Relationships");
        Assert.True(Shows("No relationships: load a save first."));
        Assert.False(Shows("Anneli"));

        Do("load");
        // Clearing the variables after reloading leaves a save without variables; Back then
        // Relationships reopens the page so it reads them again.
        ArticyDatabase.DefaultGlobalVariables = null;
        Click("Back");
        Click("Relationships");
        Assert.True(Shows("No relationships: load a save first."));
        Assert.True(Shows("1 / 1 (0)"));
    }
}
