/*
 * Drives the recipes page through the window and the game's meal database. It covers listing and
 * paging, the tooltip, unlocking and locking, the search field, the status and type filters, the
 * order of Escape and a missing save, plus the filter helpers on their own.
 */
using System.Linq;
using Example;
using NivalisTrainer;
using UnityEngine;
using Xunit;

namespace Tests;

public sealed class RecipesTests : ModTest
{
    public RecipesTests() => Click("Recipes");

    /// <summary>
    /// Row names are the only texts drawn at size 14, the font of rowNameStyle.
    /// </summary>
    private string[] Names() => Drawn.Where(d => d.Size == 14).Select(d => d.Text).ToArray();

    private bool Knows(string name) => World.Meals.knownRecipes.Any(r => r.Output.type.Name == name);

    [Fact]
    public void ListsEveryRecipeTenAPageWithItsTooltip()
    {
        Assert.True(Shows("3 of 12 known"));
        // Of the 12 recipes, 3 are known at the start. Mushroom Soup is a starting recipe, so its
        // row has the extra starting cell.
        Assert.Equal(new[] { "Mushroom Soup", "starting", "Soup", "Known", "Lock" }, Row("Mushroom Soup"));
        Assert.Equal(new[] { "Berry Pie", "Dessert", "Locked", "Unlock" }, Row("Berry Pie"));
        Assert.Equal(10, Names().Length);
        Assert.True(Shows("1 / 2 (12)"));

        // One wheel notch over the list turns to page 2, which holds the last two of twelve.
        Do("wheel 200 300 1");
        Assert.Equal(new[] { "Spiced Tea", "Warm Milk" }, Names());
        Click("<");
        Assert.Equal("Apple Crumble", Names()[0]);

        Rect row = Find("Berry Pie");
        Do($"hover {(int)row.x} {(int)row.y + 10}");
        Assert.True(Shows("Berry Pie\nDessert, locked\nIngredients: Berries, Flour\nNeeds first: Honey Cake\nUnlock teaches it to the game."));
    }

    [Fact]
    public void UnlockTeachesTheRecipeAndLogsIt()
    {
        // The row's y picks that row's Unlock button among all of them.
        Click("Unlock", Find("Berry Pie").y);
        Assert.True(Knows("Berry Pie"));
        Assert.Equal(new[] { "Berry Pie", "Dessert", "Known", "Lock" }, Row("Berry Pie"));
        Assert.True(Shows("4 of 12 known"));
        Assert.True(Shows("Unlocked Berry Pie; 4 recipes known."));
        Assert.Contains("[Msg] Unlocked Berry Pie; 4 recipes known.", Host.TakeLog());
    }

    [Fact]
    public void LockForgetsTheRecipeAndItsDiscoverTime()
    {
        var hare = World.Meals.knownRecipes.First(r => r.Output.type.Name == "Roast Hare");
        Click("Lock", Find("Roast Hare").y);
        Assert.False(Knows("Roast Hare"));
        // Locking removes the recipe from _recipeDiscoverTimes as well as from knownRecipes.
        Assert.False(World.Meals._recipeDiscoverTimes.ContainsKey(hare));
        Assert.Equal(new[] { "Roast Hare", "Main Dish", "Locked", "Unlock" }, Row("Roast Hare"));
        Assert.True(Shows("Locked Roast Hare; 2 recipes known."));
    }

    [Fact]
    public void SearchNarrowsTheListAndItsXClearsIt()
    {
        Click("Search recipes");
        // Typing " SOUPs" matches nothing; after one Backspace the search normalizes to "soup" and
        // matches three names.
        Do("type  SOUPs");
        Assert.Empty(Names());
        Do("key Backspace");
        Assert.Equal(new[] { "Fish Soup", "Mushroom Soup", "Onion Soup" }, Names());
        // The x at y 56 is the search field's clear button, not the close button at the top.
        Click("x", 56f);
        Assert.Equal(10, Names().Length);
        Assert.True(Shows("Search recipes"));
    }

    [Fact]
    public void StatusFilterShowsLockedOrKnown()
    {
        Click("Known", 94f);
        Assert.Equal(new[] { "Mushroom Soup", "Roast Hare", "Spiced Tea" }, Names());
        Click("Locked", 94f);
        // Locked shows the other nine, 12 minus the 3 known, all on one page.
        Assert.Equal(9, Names().Length);
        Assert.DoesNotContain("Roast Hare", Names());
    }

    [Fact]
    public void TypeDropdownFiltersAndEscapeClosesItFirst()
    {
        Click("Type: All types");
        Click("Drink", 214f);
        Assert.Equal(new[] { "Pine Cider", "Spiced Tea", "Warm Milk" }, Names());
        Assert.True(Shows("Type: Drink"));

        Click("Type: Drink");
        Assert.True(Shows("Soup"));
        // The first Escape only closes the open type list; the second leaves the page.
        Do("key Escape");
        Assert.False(Shows("Soup"));
        Assert.True(Shows("Type: Drink"));
        Do("key Escape");
        Assert.True(Shows("Trainer"));
    }

    [Fact]
    public void WithNoSaveNothingChanges()
    {
        Do("unload");
        // With the save unloaded the click changes nothing. Reopening then shows the unavailable
        // status until a load and another reopen.
        Click("Unlock", Find("Berry Pie").y);
        Assert.False(Knows("Berry Pie"));

        Click("Back");
        Click("Recipes");
        Assert.True(Shows("No recipes: load a save first."));
        Do("load");
        Click("Back");
        Click("Recipes");
        Assert.True(Shows("3 of 12 known"));
    }

    [Fact]
    public void FilterRules()
    {
        Assert.Equal("fish soup", RecipeFilter.NormalizeSearch("  Fish SOUP "));
        Assert.Equal("", RecipeFilter.NormalizeSearch(null));
        // Matches takes known, the type index, the normalized name, the status filter, a type
        // filter where -1 means any, and the search text, which matches as a substring.
        Assert.True(RecipeFilter.Matches(true, 2, "honey cake", RecipeStatusFilter.All, -1, ""));
        Assert.True(RecipeFilter.Matches(false, 2, "honey cake", RecipeStatusFilter.Locked, 2, "cake"));
        Assert.False(RecipeFilter.Matches(true, 2, "honey cake", RecipeStatusFilter.Locked, -1, ""));
        Assert.False(RecipeFilter.Matches(false, 2, "honey cake", RecipeStatusFilter.Known, -1, ""));
        Assert.False(RecipeFilter.Matches(true, 2, "honey cake", RecipeStatusFilter.All, 1, ""));
        Assert.False(RecipeFilter.Matches(true, 2, "honey cake", RecipeStatusFilter.All, -1, "pie"));
    }
}
