using System;

namespace NivalisTrainer;

internal enum RecipeStatusFilter { All, Locked, Known }

/// <summary>Which recipes the recipes page lists for its status, type and search.</summary>
internal static class RecipeFilter
{
    /// <summary>Blanks around the text don't count and case never does; the same rule makes a recipe's SearchKey.</summary>
    internal static string NormalizeSearch(string text)
        => string.IsNullOrWhiteSpace(text) ? "" : text.Trim().ToLowerInvariant();

    /// <summary>typeFilter -1 is any type; an empty query matches every key.</summary>
    internal static bool Matches(bool known, int type, string searchKey, RecipeStatusFilter status, int typeFilter, string query)
        => (status == RecipeStatusFilter.All || known == (status == RecipeStatusFilter.Known))
           && (typeFilter < 0 || type == typeFilter)
           && searchKey.Contains(query, StringComparison.Ordinal);
}
