/*
 * Draws and drives an IMGUI trainer panel for a MelonLoader mod: a layer of drawing helpers, a
 * recipes page that lists, filters, pages and toggles the game's meal recipes, and the loader for
 * a relationships page built from global variables. Each page method runs once per GUI event; most
 * helpers draw only when `repaint` is set and leave clicks to the other events, so one method
 * serves both passes. Static mirrors `guiColor` and `guiEnabled` shadow `GUI.color` and
 * `GUI.enabled` so that repeated identical writes skip the engine call. The recipe list is cached
 * in `recipeFiltered` and rebuilt only after `recipeFilterDirty` is set by a search, filter or
 * known-state change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Il2CppArticy.Unity;
using Il2CppInterop.Runtime.InteropTypes.Arrays;
using Il2CppNivalis.CraftingSystem;
using Il2CppNivalis.InventorySystem;
using MelonLoader;
using UnityEngine;

namespace NivalisTrainer;

public sealed partial class TrainerMod : MelonMod
{
    /// <summary>
    /// Alpha defaults to 1, so three arguments give an opaque colour.
    /// </summary>
    private static Color C(float r, float g, float b, float a = 1f) => new(r, g, b, a);

    /// <summary>
    /// Color is a struct, so this changes only the parameter copy and returns it; the caller's
    /// variable keeps its old alpha.
    /// </summary>
    private static Color WithAlpha(Color color, float alpha)
    {
        color.a = alpha;
        return color;
    }

    /// <summary>
    /// Half-open test: the left and top edges count as inside, the right and bottom edges do not,
    /// so rects that touch never both claim a point. For example, with xMin 10 and width 20, x = 10
    /// is inside and x = 30 is not.
    /// </summary>
    private static bool Inside(Rect rect, Vector2 point)
        => point.x >= rect.xMin && point.x < rect.xMin + rect.width &&
           point.y >= rect.yMin && point.y < rect.yMin + rect.height;

    /// <summary>
    /// Scales x and y by `scale` and leaves z and w unchanged; the other entries stay zero, so
    /// there is no translation.
    /// </summary>
    private static Matrix4x4 ScaleMatrix(float scale) => new()
    {
        m00 = scale, m11 = scale, m22 = 1f, m33 = 1f,
    };

    /// <summary>
    /// The mirror stays accurate only while every change to GUI.enabled goes through this setter or
    /// ResetGuiState.
    /// </summary>
    private static bool Enabled
    {
        get => guiEnabled;
        set
        {
            if (value == guiEnabled) return;
            guiEnabled = value;
            GUI.enabled = value;
        }
    }

    private static void SetColor(Color color)
    {
        // Exact float comparison per channel; any difference at all triggers a real GUI.color
        // write.
        if (color.r == guiColor.r && color.g == guiColor.g && color.b == guiColor.b && color.a == guiColor.a) return;
        guiColor = color;
        GUI.color = color;
    }

    /// <summary>
    /// Writes both the engine state and the mirrors unconditionally, so they agree again even if
    /// GUI state was changed elsewhere.
    /// </summary>
    private static void ResetGuiState()
    {
        GUI.color = guiColor = White;
        GUI.enabled = guiEnabled = true;
    }

    private static GUIStyle NoStyle => noStyle ??= GUIStyle.none;

    /// <summary>
    /// Returns one shared GUIContent per string. Null or empty text maps to EmptyContent. When the
    /// cache reaches MaxCachedContents it is cleared wholesale rather than trimmed, so the next
    /// strings are simply created again.
    /// </summary>
    private static GUIContent Content(string text)
    {
        if (string.IsNullOrEmpty(text)) return EmptyContent;
        if (contents.TryGetValue(text, out GUIContent c)) return c;
        if (contents.Count >= MaxCachedContents) contents.Clear();
        return contents[text] = new GUIContent(text);
    }

    /// <summary>
    /// Draws only on repaint; on input events it does nothing, so labels never take clicks.
    /// </summary>
    private static void Label(Rect rect, string text, GUIStyle style)
    {
        if (!repaint) return;
        SetColor(White);
        DrawFitted(rect, text, Content(text), style);
    }

    private static void Label(Rect rect, string text, GUIStyle style, Color tint)
    {
        if (!repaint) return;
        SetColor(tint);
        DrawFitted(rect, text, Content(text), style);
    }

    private static bool PlainButton(Rect rect, string text, GUIStyle style)
    {
        // On input events the real GUI.Button detects the click. On repaint only the fitted text
        // is drawn with the button style, and false is returned because no click is reported
        // during repaint.
        if (!repaint) return GUI.Button(rect, Content(text), style);
        SetColor(White);
        DrawFitted(rect, text, Content(text), style);
        return false;
    }

    /// <summary>
    /// Shrinks single-line text that is too wide for its rect by temporarily lowering the style's
    /// font size, for languages other than English. Per style it caches the base size and wrap
    /// flag; per text it caches the width measured at that base size.
    /// </summary>
    private static void DrawFitted(Rect rect, string text, GUIContent content, GUIStyle style)
    {
        // When the language is English, or the text is empty, the text is drawn without fitting.
        if (Lang.Current == Lang.English || string.IsNullOrEmpty(text))
        {
            GUI.Label(rect, content, style);
            return;
        }
        // The base size is recorded the first time a style is seen; the finally block below
        // restores it, so the cached value stays the unshrunk size. Later edits to style.fontSize
        // made elsewhere are not picked up.
        if (!fitStyles.TryGetValue(style, out FitInfo info)) fitStyles[style] = info = new FitInfo
        {
            Size = style.fontSize,
            Wrap = style.wordWrap,
        };
        int baseFixed = info.Size;
        // Wrapped styles and styles with fontSize 0 (Unity's default size) are drawn unchanged,
        // because fitting needs an explicit size to start from.
        if (info.Wrap || baseFixed <= 0)
        {
            GUI.Label(rect, content, style);
            return;
        }

        if (!info.Widths.TryGetValue(text, out float natural))
        {
            // fitCount counts cached widths across every style. At the cap all styles are dropped,
            // and the current style's entry is rebuilt because the old `info` went with the clear.
            if (fitCount >= MaxCachedContents)
            {
                fitStyles.Clear();
                fitCount = 0;
                fitStyles[style] = info = new FitInfo { Size = baseFixed, Wrap = false };
            }
            // Measured with the style at its base size, since the size is restored after each
            // shrunken draw.
            info.Widths[text] = natural = style.CalcSize(content).x;
            fitCount++;
        }
        float width = rect.width;
        if (natural <= width)
        {
            GUI.Label(rect, content, style);
            return;
        }

        (int size, _) = TextFit.FontSize(baseFixed, natural, width);
        if (size == baseFixed)
        {
            GUI.Label(rect, content, style);
            return;
        }
        // The style object is shared, so the finally block restores its size even if GUI.Label
        // throws. Otherwise later draws with this style would stay small.
        style.fontSize = size;
        try { GUI.Label(rect, content, style); }
        finally { style.fontSize = baseFixed; }
    }

    private static void DrawTexture(Rect rect, Texture texture) => DrawTinted(rect, texture, White);

    /// <summary>
    /// Stretches to fill, alpha-blends, uses the texture's own aspect (0), tints with `color`, and
    /// draws no border or rounded corners.
    /// </summary>
    private static void DrawTinted(Rect rect, Texture texture, Color color)
        => GUI.DrawTexture(rect, texture, ScaleMode.StretchToFill, true, 0f, color, 0f, 0f);

    // ---------------------------------------------------------------- Recipes page

    private void OpenRecipes()
    {
        focusedField = NumberField.None;
        page = Page.Recipes;
        // The stamp is incremented on every open of this page.
        iconOpenStamp++;
        recipePage = 0;
        recipeTypeDropdown.Open = false;
        // The status text depends on whether BuildRecipeCatalog reports success.
        status = BuildRecipeCatalog() ? T.RecipesHint : T.RecipesUnavailable;
    }

    private void CloseRecipes()
    {
        focusedField = NumberField.None;
        recipeTypeDropdown.Open = false;
        page = Page.Main;
        status = T.Ready;
    }

    /// <summary>
    /// The first Escape only closes an open type list; a second Escape leaves the page.
    /// </summary>
    private void RecipesEscape()
    {
        if (recipeTypeDropdown.Open) { recipeTypeDropdown.Open = false; return; }
        CloseRecipes();
    }

    private static MealDatabase GetMealDatabase()
    {
        MealDatabase meals = MealDatabase.Instance;
        // Returns a plain null whenever `meals` compares equal to null, so callers' `?.` and `is
        // null` checks agree with `==`.
        return meals != null ? meals : null;
    }

    /// <summary>
    /// Recomputes Known and Starting for every catalog entry from the game's known list and
    /// DefaultRecipes. Recipes are matched by native Pointer, so different wrapper objects for the
    /// same native recipe count as one. It also updates recipeKnownCount and marks the filter
    /// dirty, because the Known status filter depends on these flags.
    /// </summary>
    private void RefreshRecipeKnown(MealDatabase meals)
    {
        HashSet<nint> known = new();
        Il2CppSystem.Collections.Generic.List<MealRecipeDefinition> knownList = meals.knownRecipes;
        if (knownList != null)
            for (int i = 0; i < knownList.Count; i++)
            {
                MealRecipeDefinition recipe = knownList[i];
                if (recipe != null) known.Add(recipe.Pointer);
            }
        HashSet<nint> starting = new();
        // With DefaultRecipes null, no entry is marked Starting.
        if (DefaultRecipes != null)
            foreach (MealRecipeDefinition recipe in DefaultRecipes)
                if (recipe != null) starting.Add(recipe.Pointer);

        int knownCount = 0;
        foreach (RecipeEntry e in recipeCatalog)
        {
            e.Known = known.Contains(e.Recipe.Pointer);
            e.Starting = starting.Contains(e.Recipe.Pointer);
            if (e.Known) knownCount++;
        }

        recipeKnownCount = knownCount;
        recipeFilterDirty = true;
    }

    /// <summary>
    /// Built once. Label 0 is the all-types entry, so label i + 1 belongs to enum value i. The
    /// labels keep the text they had on the first call and are not rebuilt here.
    /// </summary>
    private static void EnsureRecipeTypes()
    {
        if (RecipeTypeValues != null) return;
        RecipeTypeValues = Enum.GetValues<RecipeTypes>();
        recipeTypeLabels = new string[RecipeTypeValues.Length + 1];
        recipeTypeLabels[0] = T.AllTypes;
        for (int i = 0; i < RecipeTypeValues.Length; i++)
            recipeTypeLabels[i + 1] = PrettifyName(RecipeTypeValues[i].ToString());
    }

    /// <summary>
    /// Linear search over the enum values; a number that matches none is shown as its decimal text.
    /// </summary>
    private static string RecipeTypeLabel(int type)
    {
        EnsureRecipeTypes();
        for (int i = 0; i < RecipeTypeValues.Length; i++)
            if ((int)RecipeTypeValues[i] == type) return recipeTypeLabels[i + 1];
        return type.ToString();
    }

    /// <summary>
    /// Returns the cached list unless it is dirty. Type -1 means any type; it is used when index 0
    /// (all types) is chosen or the type table is not built yet. For example, index 3 selects
    /// RecipeTypeValues[2].
    /// </summary>
    private List<RecipeEntry> FilteredRecipes()
    {
        if (!recipeFilterDirty) return recipeFiltered;
        recipeFiltered.Clear();
        string query = RecipeFilter.NormalizeSearch(recipeSearch);
        int type = recipeTypeIndex <= 0 || RecipeTypeValues == null ? -1 : (int)RecipeTypeValues[recipeTypeIndex - 1];
        foreach (RecipeEntry e in recipeCatalog)
            if (RecipeFilter.Matches(e.Known, e.Type, e.SearchKey, recipeStatus, type, query))
                recipeFiltered.Add(e);
        recipeFilterDirty = false;
        return recipeFiltered;
    }

    private void SetRecipeSearch(string text)
    {
        // Setting the same text again keeps the current page; a new query jumps to page 0 because
        // the old page may lie past the end of the new results.
        if (text == recipeSearch) return;
        recipeSearch = text;
        recipeFilterDirty = true;
        recipePage = 0;
    }

    /// <summary>
    /// Asks the game to discover the recipe, then re-reads the known list to check the result. The
    /// entry's own Known flag, refreshed by RefreshRecipeKnown, decides between success and
    /// failure, so a call that silently does nothing is still reported.
    /// </summary>
    private void UnlockRecipe(RecipeEntry entry)
    {
        MealDatabase meals = GetMealDatabase();
        if (GetPlayer() is null || meals == null)
        {
            status = T.LoadSave;
            return;
        }
        try
        {
            meals.DiscoverRecipe(entry.Recipe);
            RefreshRecipeKnown(meals);
            // RefreshRecipeKnown has just rewritten entry.Known from the game's list.
            if (!entry.Known)
            {
                status = T.RecipeChangeFailed(entry.Name);
                LoggerInstance.Warning(entry.Name + ": still not known after DiscoverRecipe.");
                return;
            }
            StatusAndLog(() => T.RecipeUnlocked(entry.Name, meals.NumberOfKnownRecipes));
        }
        catch (Exception ex)
        {
            status = T.RecipeChangeFailed(entry.Name);
            LoggerInstance.Warning("Could not unlock " + entry.Name + ": " + ex.Message);
        }
    }

    /// <summary>
    /// Removes the recipe from the known list and its discover-time record, then re-reads the list
    /// to confirm it is gone.
    /// </summary>
    private void LockRecipe(RecipeEntry entry)
    {
        MealDatabase meals = GetMealDatabase();
        Il2CppSystem.Collections.Generic.List<MealRecipeDefinition> knownList = meals?.knownRecipes;
        if (GetPlayer() is null || meals == null || knownList == null)
        {
            status = T.LoadSave;
            return;
        }
        try
        {
            // Each Remove call drops at most one occurrence, so the loop clears duplicates too.
            while (knownList.Remove(entry.Recipe)) { }
            meals._recipeDiscoverTimes?.Remove(entry.Recipe);

            RefreshRecipeKnown(meals);
            if (entry.Known)
            {
                status = T.RecipeChangeFailed(entry.Name);
                LoggerInstance.Warning(entry.Name + ": still known after removing it.");
                return;
            }
            StatusAndLog(() => T.RecipeLocked(entry.Name, meals.NumberOfKnownRecipes));
        }
        catch (Exception ex)
        {
            status = T.RecipeChangeFailed(entry.Name);
            LoggerInstance.Warning("Could not lock " + entry.Name + ": " + ex.Message);
        }
    }

    // The Details part of a recipe tooltip: its ingredients and the recipes it needs first.
    private static string RecipeDetails(RecipeEntry entry)
    {
        if (entry.Details != null) return entry.Details;
        List<string> lines = new();

        try
        {
            Il2CppReferenceArray<MealRecipeDefinition.InputDefinition> inputs = entry.Recipe.Inputs;
            List<string> names = new();
            if (inputs != null)
                for (int i = 0; i < inputs.Length; i++)
                {
                    string name = null;
                    // Each input has its own try, so one unreadable input drops only its own name.
                    // A DefaultItem name is preferred; otherwise the first allowed tag's display
                    // name is used with rich text stripped.
                    try
                    {
                        MealRecipeDefinition.InputDefinition input = inputs[i];
                        ItemType it = input.DefaultItem;
                        if (it != null) name = it.Name;
                        else
                        {
                            Il2CppReferenceArray<ObjectTag> tags = input.AllowedTags;
                            if (tags != null && tags.Length > 0 && tags[0] != null)
                                name = StripRichText(tags[0].DisplayName);
                        }
                    }
                    catch { }
                    if (!string.IsNullOrWhiteSpace(name)) names.Add(name.Trim());
                }
            if (names.Count > 0) lines.Add(T.RecipeIngredients(string.Join(", ", names)));
        }
        catch { }

        try
        {
            Il2CppSystem.Collections.Generic.List<MealRecipeDefinition> reqs = entry.Recipe.unlockPrerequisites;
            List<string> names = new();
            if (reqs != null)
                for (int i = 0; i < reqs.Count; i++)
                {
                    MealRecipeDefinition req = reqs[i];
                    ItemType t = req?.Output.type;
                    if (t != null && !string.IsNullOrWhiteSpace(t.Name)) names.Add(t.Name.Trim());
                }
            if (names.Count > 0) lines.Add(T.RecipeNeedsFirst(string.Join(", ", names)));
        }
        catch { }
        // The assignment both caches the text and returns it.
        return entry.Details = string.Join("\n", lines);
    }

    // The icon's hover string: name, category + known state, and the status-dependent action hint.
    private static string RecipeTooltip(RecipeEntry entry)
    {
        if (entry.Known && entry.TipKnown != null) return entry.TipKnown;
        if (!entry.Known && entry.TipLocked != null) return entry.TipLocked;
        string details = RecipeDetails(entry);
        // Known and starting gives the starting label, known alone gives Known, and anything else
        // gives Locked.
        string state = entry.Known ? entry.Starting ? T.RecipeStateStarting : T.Known : T.Locked;
        string result = entry.Name + "\n" + entry.TypeLabel + ", " + state.ToLowerInvariant() +
            (details.Length > 0 ? "\n" + details : "") + "\n" + (entry.Known ? T.TipRecipeLock : T.TipRecipeUnlock);
        return entry.Known ? entry.TipKnown = result : entry.TipLocked = result;
    }

    /// <summary>
    /// Created lazily during GUI drawing, because Unity's GUI.skin can only be read inside OnGUI.
    /// The null check on dropdownStyle guards all three styles.
    /// </summary>
    private void EnsureRecipeStyles()
    {
        if (dropdownStyle != null) return;
        dropdownStyle = new GUIStyle(GUI.skin.label)
        {
            fontSize = 13,
            fontStyle = FontStyle.Bold,
            alignment = TextAnchor.MiddleLeft,
            padding = new RectOffset(10, 24, 0, 0),
            wordWrap = false,
            clipping = TextClipping.Clip,
        };
        dropdownStyle.normal.textColor = White;
        dropdownItemStyle = new GUIStyle(GUI.skin.label)
        {
            fontSize = 13,
            alignment = TextAnchor.MiddleLeft,
            padding = new RectOffset(10, 8, 0, 0),
            wordWrap = false,
            clipping = TextClipping.Clip,
        };
        dropdownItemStyle.normal.textColor = White;
        dropdownCaretStyle = new GUIStyle(dropdownItemStyle)
        {
            alignment = TextAnchor.MiddleCenter,
            padding = new RectOffset(0, 0, 0, 0),
        };
        dropdownCaretStyle.normal.textColor = White;
    }

    private void DrawRecipesPage()
    {
        // Style setup must come before any drawing below that uses these styles.
        EnsureRelationshipStyles();
        EnsureSpawnerStyles();
        EnsureRecipeStyles();
        EnsureRecipeTypes();
        float w = Width;
        bool loaded = panelPlayer is not null;

        // Dropdown clicks are taken first, before any button below, because the open list overlaps
        // the rows and DropdownInput consumes the event. This rect matches typeSlot below.
        int typeChoice = DropdownInput(recipeTypeDropdown, R(252, 94, 166, 28), recipeTypeLabels.Length);
        if (typeChoice >= 0 && typeChoice != recipeTypeIndex)
        {
            recipeTypeIndex = typeChoice;
            recipeFilterDirty = true;
            recipePage = 0;
        }

        Label(R(22f, 17f, 420f, 28f), T.RecipesTitle, titleStyle);
        DrawLanguageButton(LanguageButtonRect());
        if (Button(R(w - 40f, 14f, 26f, 28f), "x", Surface)) SetVisible(false);
        if (Button(R(22f, 56f, 80f, 28f), T.Back, Surface)) { CloseRecipes(); return; }

        DrawSearchField(R(110f, 56f, w - 110f - 58f, 28f), recipeSearch, T.RecipeSearchPlaceholder);
        if (Button(R(w - 22f - 28f, 56f, 28f, 28f), "x", Surface)) { SetRecipeSearch(""); focusedField = NumberField.None; }

        float fx = 22f;
        // Buttons are 70 px wide at a 74 px step. Clicking the filter that is already active
        // changes nothing and keeps the page.
        for (int i = 0; i < RecipeStatusFilters.Length; i++)
        {
            float width = 70f;
            if (Button(R(fx, 94f, width, 28f), RecipeStatusLabel(RecipeStatusFilters[i]),
                    recipeStatus == RecipeStatusFilters[i] ? Accent : Surface) && recipeStatus != RecipeStatusFilters[i])
            {
                recipeStatus = RecipeStatusFilters[i];
                recipeFilterDirty = true;
                recipePage = 0;
            }
            fx += width + 4f;
        }

        Rect typeSlot = R(252, 94, 166, 28);
        // The choice label is rebuilt only when the selected index changes.
        if (recipeTypeChoiceIndex != recipeTypeIndex)
        {
            recipeTypeChoiceIndex = recipeTypeIndex;
            recipeTypeChoice = T.TypeChoice(recipeTypeLabels[recipeTypeIndex]);
        }
        DrawDropdownBox(recipeTypeDropdown, typeSlot, recipeTypeChoice);

        // Header counts over the whole catalog; the formatted label caches on its key.
        int countKey = recipeKnownCount * 10000 + recipeCatalog.Count;
        if (countKey != recipeCountKey)
        {
            recipeCountKey = countKey;
            recipeCountLabel = T.KnownCount(recipeKnownCount, recipeCatalog.Count);
        }
        if (loaded) Label(R(428f, 99f, 112f, 22f), recipeCountLabel, smallStyle);

        // Without a loaded player the list is not refiltered; the last filtered list is shown as
        // it is.
        List<RecipeEntry> rows = loaded ? FilteredRecipes() : recipeFiltered;
        // Ceiling division at 10 rows per page, with at least one page: 23 rows give 3 pages, and
        // 0 rows give 1.
        int pages = FastMath.Max(1, (rows.Count + 10 - 1) / 10);

        // Mouse wheel anywhere over the list changes the page.
        if (!repaint && ev.type == EventType.ScrollWheel && Inside(R(0, 130, w, 340), mouse))
        {
            // Positive delta y moves to the next page and negative to the previous one; the clamp
            // below catches overshoot.
            recipePage += ev.delta.y > 0 ? 1 : -1;
            ev.Use();
        }
        // The clamp also pulls the page back when a new filter leaves fewer pages.
        recipePage = FastMath.Clamp(recipePage, 0, pages - 1);

        FeatureLabel(R(22f, 132f, 200f, 22f), T.RecipeHeader, T.TipRecipesList);
        Label(R(318f, 132f, 80f, 22f), T.SpawnType, spawnCategoryStyle);
        Label(R(400f, 132f, 60f, 22f), T.RecipeStatusHeader, spawnCategoryStyle);

        // Disables the row buttons while no save is loaded.
        Enabled = loaded;
        int first = recipePage * 10;
        const float iconX = 22, nameX = iconX + DropdownItemHeight + 8, nameW = 260f,
                    typeX = 318f, typeW = 80f, statusX = 400f, statusW = 60f,
                    actionW = 84f;
        float y = 158f;
        for (int i = 0; i < 10 && first + i < rows.Count; i++)
        {
            RecipeEntry entry = rows[first + i];
            Rect strip = R(14f, y - 3f, w - 28f, 29f);
            if (i % 2 == 0) Fill(strip, C(0.075f, 0.083f, 0.088f, 1f));
            HoverBar(strip);
            if (repaint)
            {
                // Icons are resolved lazily, and only for rows drawn on repaint. A getter that
                // throws is treated as having no sprite.
                if (!entry.Icon.Resolved)
                {
                    Sprite sprite = null;
                    try { sprite = entry.Item?.Icon; }
                    catch { }
                    entry.Icon.Resolve(sprite);
                }
                DrawIcon(R(iconX, y - 1, DropdownItemHeight, DropdownItemHeight), entry.Icon);

                if (entry.Known) Label(R(nameX, y - 5.2f, nameW - 10f, 26f), entry.Name, rowNameStyle);
                else Label(R(nameX, y - 5.2f, nameW - 10f, 26f), entry.Name, rowNameStyle, LockedNameTint);
                if (entry.Starting)
                {
                    // A negative width means not yet measured; it is measured once and kept on the
                    // entry.
                    if (entry.NameWidth < 0) entry.NameWidth = MeasureWidth(recipeNameWidths, rowNameStyle, entry.Name);
                    float tag = nameX + entry.NameWidth + 10f;
                    // The starting tag is drawn only if at least 50 px of it fits before the end
                    // of the name column.
                    if (tag + 50f <= nameX + nameW) Label(R(tag, y - 1, 60f, DropdownItemHeight), T.StartingRecipe, spawnCategoryStyle);
                }
                Label(R(typeX, y - 1, typeW, DropdownItemHeight), entry.TypeLabel, spawnCategoryStyle);
                Label(R(statusX, y - 1, statusW, DropdownItemHeight), entry.Known ? T.Known : T.Locked, spawnCategoryStyle, entry.Known ? Accent : White);
            }

            Rect action = R(w - 22f - actionW, y - 1, actionW, DropdownItemHeight);
            if (entry.Known)
            {
                if (Button(action, T.Lock, Surface)) LockRecipe(entry);
            }
            else if (Button(action, T.Unlock, Accent)) UnlockRecipe(entry);

            // The hover area stops 100 px short of the strip's right end, so the action button
            // area shows no recipe tooltip.
            if (Inside(R(14f, y - 3f, w - 28f - 100f, 29f), mouse))
                hoveredTooltip = RecipeTooltip(entry);
            y += DropdownItemHeight + 7;
        }
        Enabled = true;
        if (rows.Count == 0) Label(R(22f, 162f, w - 44f, 40f), loaded ? T.NoRecipeMatches : T.LoadSave, smallStyle);

        // The arrow buttons are disabled at the first and last page.
        Enabled = recipePage > 0;
        if (Button(R(w / 2f - 90f, 476f, 28f, 28f), "<", Surface)) { recipePage--; }
        Enabled = recipePage < pages - 1;
        if (Button(R(w / 2f + 62f, 476f, 28f, 28f), ">", Surface)) { recipePage++; }
        Enabled = true;
        // Same int-keyed label cache as the counts row.
        int pageKey = (recipePage * 1000 + pages) * 10000 + rows.Count;
        if (pageKey != recipePageLabelKey)
        {
            recipePageLabelKey = pageKey;
            recipePageLabel = T.PageOf(recipePage + 1, pages, rows.Count);
        }
        Label(R(w / 2f - 60f, 476f, 120f, 28f), recipePageLabel, headerStyle);

        Label(R(22f, 520f, w - 44f, 60f), status, smallStyle);
        DrawFooter(w, 594f);
        // The dropdown list on top.
        if (recipeTypeDropdown.Open)
        {
            hoveredTooltip = null;
            DrawDropdownList(typeSlot, recipeTypeLabels, recipeTypeIndex);
        }
    }

    private static string RecipeStatusLabel(RecipeStatusFilter filter)
    {
        switch (filter)
        {
            case RecipeStatusFilter.Locked: return T.Locked;
            case RecipeStatusFilter.Known: return T.Known;
            default: return T.AllRecipes;
        }
    }

    private static Rect DropdownListRect(Rect box, int count)
        => R(box.xMin, box.yMin + box.height + 2f, box.width, count * DropdownItemHeight + 4f);

    /// <summary>
    /// Returns the chosen row index or -1. While the list is open it swallows the scroll wheel, so
    /// the page does not turn underneath it. Any mouse press closes the list and consumes the
    /// event; only a press inside the list selects a row. The row is (mouse.y - top - 2) / item
    /// height, clamped so the bottom padding maps to the last row.
    /// </summary>
    private static int DropdownInput(Dropdown dropdown, Rect box, int count)
    {
        if (!dropdown.Open || repaint) return -1;
        EventType type = ev.type;
        if (type == EventType.ScrollWheel)
        {
            ev.Use();
            return -1;
        }
        if (type != EventType.MouseDown) return -1;
        Rect list = DropdownListRect(box, count);
        int choice = -1;
        if (Inside(list, mouse))
            choice = FastMath.Clamp((int)((mouse.y - list.yMin - 2f) / DropdownItemHeight), 0, count - 1);
        dropdown.Open = false;
        ev.Use();
        return choice;
    }

    private void DrawDropdownBox(Dropdown dropdown, Rect box, string text)
    {
        if (repaint)
        {
            // Hover highlighting is shown only while GUI is enabled.
            bool hover = guiEnabled && Inside(box, mouse);
            Fill(box, dropdown.Open || hover ? Accent : C(0.24f, 0.26f, 0.28f, 1f));
            Fill(Inset(box, 1f), hover && !dropdown.Open ? Lighten(Surface) : Surface);
            Label(box, text, dropdownStyle);
            Label(R(box.xMin + box.width - 22f, box.yMin, 16f, box.height), "▼", dropdownCaretStyle, Accent);
            return;
        }
        // Outside repaint an invisible button opens the list; once it is open, clicks are handled
        // by DropdownInput.
        if (!dropdown.Open && GUI.Button(box, EmptyContent, NoStyle)) dropdown.Open = true;
    }

    private void DrawDropdownList(Rect box, string[] items, int selected)
    {
        if (!repaint) return;
        Rect list = DropdownListRect(box, items.Length);
        // A translucent shadow is offset 3 px right and 5 px down before the bordered list is
        // drawn.
        Fill(R(list.xMin + 3f, list.yMin + 5f, list.width, list.height), C(0f, 0f, 0f, 0.45f));
        Fill(list, Accent);
        Fill(Inset(list, 1f), C(0.043f, 0.051f, 0.055f, 1f));
        for (int i = 0; i < items.Length; i++)
        {
            Rect row = R(list.xMin + 1f, list.yMin + 2f + i * DropdownItemHeight, list.width - 2f, DropdownItemHeight);
            if (Inside(row, mouse)) Fill(row, C(0.12f, 0.14f, 0.155f, 1f));
            if (i == selected) Fill(R(row.xMin, row.yMin + 3f, 3f, row.height - 6f), Accent);
            Label(row, items[i], dropdownItemStyle, i == selected ? Accent : White);
        }
    }

    // ---------------------------------------------------------------- Relationships page

    private static BaseGlobalVariables GetGlobals()
    {
        // Any exception from the database lookup yields null, which callers treat as unavailable.
        try { return ArticyDatabase.DefaultGlobalVariables; }
        catch { return null; }
    }

    private void OpenRelationships()
    {
        focusedField = NumberField.None;
        page = Page.Relationships;
        relationshipPage = 0;
        status = LoadRelationships() ? T.RelationshipsHint : T.RelationshipsUnavailable;
    }

    private void CloseRelationships()
    {
        focusedField = NumberField.None;
        page = Page.Main;
        bulkConfirmTrack = -1;
        status = T.Ready;
    }

    /// <summary>
    /// Groups global variables named "&lt;person&gt;.&lt;field&gt;" into one entry per person,
    /// split at the last dot, so "A.B.Met" belongs to person "A.B". Only fields listed in Tracks
    /// and the field "Met" are kept. Person names are grouped case-insensitively. Returns false
    /// with an empty list when there is no player, no variable table or no kept person.
    /// </summary>
    private bool LoadRelationships()
    {
        relationships.Clear();
        if (GetPlayer() is null) return false;
        Il2CppSystem.Collections.Generic.Dictionary<string, Il2CppSystem.Object> variables = GetGlobals()?.Variables;
        if (variables == null) return false;

        Dictionary<string, RelationshipEntry> people = new(StringComparer.OrdinalIgnoreCase);
        foreach (Il2CppSystem.Collections.Generic.KeyValuePair<string, Il2CppSystem.Object> pair in variables)
        {
            string key = pair.Key;
            int dot = key.LastIndexOf('.');
            // Skips keys that have no dot or that start with one.
            if (dot <= 0) continue;
            string person = key.Substring(0, dot);
            string field = key.Substring(dot + 1);
            int track = Array.IndexOf(Tracks, field);
            if (track < 0 && field != "Met") continue;
            // A value that fails to unbox as int or bool is skipped; the person entry created just
            // before stays in the map.
            try
            {
                if (!people.TryGetValue(person, out RelationshipEntry entry)) people[person] = entry = new RelationshipEntry(person);
                if (track >= 0) entry.Values[track] = pair.Value.Unbox<int>();
                else entry.Met = pair.Value.Unbox<bool>();
            }
            catch { }
        }

        // Only persons with a value in track 0 or track 3 are listed.
        relationships.AddRange(people.Values.Where(e => e.Values[0].HasValue || e.Values[3].HasValue));
        ApplyPersonNames(people);
        // Sorted after ApplyPersonNames, so the order follows the names it sets.
        relationships.Sort((a, b) => string.Compare(a.Name, b.Name, StringComparison.OrdinalIgnoreCase));
        visibleRelationshipsDirty = true;
        return relationships.Count > 0;
    }
}
