using Il2CppNivalis.CraftingSystem;
using Il2CppNivalis.InventorySystem;
using UnityEngine;

namespace NivalisTrainer;

/// <summary>One meal recipe as the recipes page lists it. Its texts are built on first use.</summary>
internal sealed class RecipeEntry
{
    internal MealRecipeDefinition Recipe;
    internal ItemType Item;
    internal string Name, SearchKey, TypeLabel;
    internal int Type;
    internal bool Known, Starting;
    /// <summary>Null until RecipeDetails and RecipeTooltip build them.</summary>
    internal string Details, TipKnown, TipLocked;
    /// <summary>Below 0 until measured.</summary>
    internal float NameWidth = -1f;
    internal readonly RecipeIcon Icon = new();
}

/// <summary>A recipe's icon, looked up once; a failed look-up stays resolved as no sprite.</summary>
internal sealed class RecipeIcon
{
    internal bool Resolved { get; private set; }
    internal Sprite Sprite { get; private set; }

    internal void Resolve(Sprite sprite)
    {
        Sprite = sprite;
        Resolved = true;
    }
}
