using System;
using System.Collections.Generic;
using Il2CppNivalis.CraftingSystem;
using Il2CppNivalis.InventorySystem;
using UnityEngine;

namespace NivalisTrainer;

// The recipes page's state and its catalog of every meal recipe.
public sealed partial class TrainerMod
{
    private static readonly RecipeStatusFilter[] RecipeStatusFilters = { RecipeStatusFilter.All, RecipeStatusFilter.Locked, RecipeStatusFilter.Known };
    // Built by EnsureRecipeTypes in the current language; RefreshTexts drops them.
    private static RecipeTypes[] RecipeTypeValues;
    private static string[] recipeTypeLabels;

    private List<RecipeEntry> recipeCatalog = new();
    private readonly List<RecipeEntry> recipeFiltered = new();
    private bool recipeFilterDirty = true;
    private int recipeKnownCount, recipePage, recipeTypeIndex, iconOpenStamp;
    private string recipeSearch = "";
    private RecipeStatusFilter recipeStatus;
    private readonly Dropdown recipeTypeDropdown = new();
    private int recipeTypeChoiceIndex = -1, recipeCountKey = -1, recipePageLabelKey = -1;
    private string recipeTypeChoice, recipeCountLabel, recipePageLabel;
    private readonly Dictionary<string, float> recipeNameWidths = new();
    private GUIStyle dropdownStyle, dropdownItemStyle, dropdownCaretStyle;

    /// <summary>The recipes a new game starts with.</summary>
    private static IEnumerable<MealRecipeDefinition> DefaultRecipes => GetMealDatabase()?.DefaultRecipes;

    /// <summary>
    /// Lists every meal recipe by name. Without a save the last catalog stays, and false is returned.
    /// </summary>
    private bool BuildRecipeCatalog()
    {
        MealDatabase meals = GetMealDatabase();
        if (GetPlayer() is null || meals == null) return false;
        recipeCatalog = new List<RecipeEntry>();
        foreach (MealRecipeDefinition recipe in Resources.FindObjectsOfTypeAll<MealRecipeDefinition>())
        {
            ItemType item = recipe.Output?.type;
            string name = StripRichText(item?.Name ?? recipe.name) ?? "";
            recipeCatalog.Add(new RecipeEntry
            {
                Recipe = recipe,
                Item = item,
                Name = name,
                SearchKey = RecipeFilter.NormalizeSearch(name),
                Type = (int)recipe.recipeType,
                TypeLabel = RecipeTypeLabel((int)recipe.recipeType),
            });
        }
        recipeCatalog.Sort((a, b) => string.Compare(a.Name, b.Name, StringComparison.OrdinalIgnoreCase));
        RefreshRecipeKnown(meals);
        return recipeCatalog.Count > 0;
    }
}
