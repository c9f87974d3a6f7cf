// Stand-in for the game's own types (its crafting and inventory systems and its articy database): plain objects with
// only the members the mod calls, filled by the example's world.
using Il2CppInterop.Runtime.InteropTypes.Arrays;
using Il2CppNivalis.InventorySystem;
using Il2CppSystem.Collections.Generic;
using UnityEngine;

namespace Il2CppNivalis.InventorySystem
{
    public sealed class ItemType : Object
    {
        public string Name { get; set; }
        public Sprite Icon { get; set; }
    }

    public sealed class ObjectTag : Object
    {
        public string DisplayName { get; set; }
    }
}

namespace Il2CppNivalis.CraftingSystem
{
    public enum RecipeTypes { Soup, MainDish, Dessert, Drink }

    public sealed class MealRecipeDefinition : Object
    {
        public Il2CppReferenceArray<InputDefinition> Inputs { get; set; }
        public OutputDefinition Output { get; set; }
        public List<MealRecipeDefinition> unlockPrerequisites { get; set; } = new();
        public RecipeTypes recipeType { get; set; }

        public sealed class InputDefinition
        {
            public ItemType DefaultItem { get; set; }
            public Il2CppReferenceArray<ObjectTag> AllowedTags { get; set; }
        }

        public sealed class OutputDefinition
        {
            public ItemType type { get; set; }
        }
    }

    public sealed class MealDatabase : Object
    {
        public static MealDatabase Instance { get; set; }
        public List<MealRecipeDefinition> knownRecipes { get; } = new();
        public Dictionary<MealRecipeDefinition, float> _recipeDiscoverTimes { get; } = new();
        public List<MealRecipeDefinition> DefaultRecipes { get; } = new();
        public int NumberOfKnownRecipes => knownRecipes.Count;

        public void DiscoverRecipe(MealRecipeDefinition recipe)
        {
            if (knownRecipes.Contains(recipe)) return;
            knownRecipes.Add(recipe);
            _recipeDiscoverTimes[recipe] = (float)System.DateTime.Now.TimeOfDay.TotalSeconds;
        }
    }
}

namespace Il2CppArticy.Unity
{
    public static class ArticyDatabase
    {
        public static BaseGlobalVariables DefaultGlobalVariables { get; set; }
    }

    public sealed class BaseGlobalVariables
    {
        public Dictionary<string, Il2CppSystem.Object> Variables { get; } = new();
    }
}
