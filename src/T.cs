/*
 * Gives every text the mod shows, as a read-only property or a format method. Each one asks Lang
 * for a key and passes the English text to use when the current language has none. The properties
 * hold no value, so each read calls Lang again. That is why pages keep the texts they build and
 * drop them in TrainerMod.RefreshTexts when Lang.Version changes. Format arguments fill {0}, {1}
 * and so on in the order given.
 */
namespace NivalisTrainer;

/// <summary>Every text the mod shows, in the current language; the key of each is its name here.</summary>
internal static class T
{
    /// <summary>
    /// AllRecipes and AllTypes are separate keys with different English texts, so a translation can
    /// word the two filters apart.
    /// </summary>
    internal static string AllRecipes => Lang.Text("AllRecipes", "All");
    internal static string AllTypes => Lang.Text("AllTypes", "All types");
    internal static string Back => Lang.Text("Back", "Back");
    internal static string Known => Lang.Text("Known", "Known");
    internal static string LoadSave => Lang.Text("LoadSave", "Load a save first.");
    internal static string Lock => Lang.Text("Lock", "Lock");
    internal static string Locked => Lang.Text("Locked", "Locked");
    internal static string Met => Lang.Text("Met", "Met");
    internal static string NoRecipeMatches => Lang.Text("NoRecipeMatches", "No recipe matches.");
    internal static string Person => Lang.Text("Person", "Person");
    internal static string Ready => Lang.Text("Ready", "Ready.");
    internal static string RecipeHeader => Lang.Text("RecipeHeader", "Recipe");
    internal static string RecipeSearchPlaceholder => Lang.Text("RecipeSearchPlaceholder", "Search recipes");
    internal static string RecipeStateStarting => Lang.Text("RecipeStateStarting", "Starting");
    internal static string RecipeStatusHeader => Lang.Text("RecipeStatusHeader", "Status");
    internal static string RecipesHint => Lang.Text("RecipesHint", "Unlock or lock any meal recipe.");
    internal static string RecipesTitle => Lang.Text("RecipesTitle", "Recipes");
    internal static string RecipesUnavailable => Lang.Text("RecipesUnavailable", "No recipes: load a save first.");
    internal static string RelationshipsHint => Lang.Text("RelationshipsHint", "Relationship values from the save.");
    internal static string RelationshipsTitle => Lang.Text("RelationshipsTitle", "Relationships");
    internal static string RelationshipsUnavailable => Lang.Text("RelationshipsUnavailable", "No relationships: load a save first.");
    internal static string SpawnType => Lang.Text("SpawnType", "Type");
    /// <summary>
    /// Drawn as its own cell in a recipe row, between the name and the type, as RecipesTests shows
    /// for Mushroom Soup.
    /// </summary>
    internal static string StartingRecipe => Lang.Text("StartingRecipe", "starting");
    internal static string TipRecipeLock => Lang.Text("TipRecipeLock", "Lock makes the game forget it.");
    internal static string TipRecipeUnlock => Lang.Text("TipRecipeUnlock", "Unlock teaches it to the game.");
    internal static string TipRecipesList => Lang.Text("TipRecipesList", "Every meal recipe of the game, known or not.");
    internal static string Title => Lang.Text("Title", "Trainer");
    internal static string Unlock => Lang.Text("Unlock", "Unlock");

    /// <summary>
    /// key is the toggle key's name as text. RefreshTexts passes toggleKey.ToString(), so the
    /// default reads "F8 shows or hides this window."
    /// </summary>
    internal static string Footer(string key) => Lang.Format("Footer", "{0} shows or hides this window.", key);
    internal static string KnownCount(int known, int total) => Lang.Format("KnownCount", "{0} of {1} known", known, total);
    /// <summary>
    /// page is one-based and rows is the whole count, not the rows on the page: the second page of
    /// 12 rows reads "2 / 2 (12)".
    /// </summary>
    internal static string PageOf(int page, int pages, int rows) => Lang.Format("PageOf", "{0} / {1} ({2})", page, pages, rows);
    internal static string RecipeChangeFailed(string name) => Lang.Format("RecipeChangeFailed", "Could not change {0}.", name);
    internal static string RecipeIngredients(string names) => Lang.Format("RecipeIngredients", "Ingredients: {0}", names);
    /// <summary>
    /// Both take the known count after the change: locking Roast Hare with 3 known reads "Locked
    /// Roast Hare; 2 recipes known."
    /// </summary>
    internal static string RecipeLocked(string name, int known) => Lang.Format("RecipeLocked", "Locked {0}; {1} recipes known.", name, known);
    internal static string RecipeNeedsFirst(string names) => Lang.Format("RecipeNeedsFirst", "Needs first: {0}", names);
    internal static string RecipeUnlocked(string name, int known) => Lang.Format("RecipeUnlocked", "Unlocked {0}; {1} recipes known.", name, known);
    /// <summary>A relationship track's column name; the key is "Track." and the save's field name.</summary>
    internal static string Track(string field) => Lang.Text("Track." + field, field);
    /// <summary>
    /// type is already a translated label such as T.AllTypes, giving "Type: All types".
    /// </summary>
    internal static string TypeChoice(string type) => Lang.Format("TypeChoice", "Type: {0}", type);
}
