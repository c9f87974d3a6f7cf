/*
 * Runs the trainer window. OnInitializeMelon reads the toggle key and language from the settings
 * file once. OnGUI, called for every IMGUI event, toggles visibility, refreshes texts after a
 * language change and draws the page named by page. The static ev, mouse and repaint hold the
 * current event for the draw helpers, which paint only on Repaint and read clicks and keys on the
 * other events. So each page runs the same drawing code for both kinds of event, and a tooltip
 * collected while it draws is painted last, over it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using MelonLoader;
using NivalisTrainer;
using UnityEngine;

[assembly: MelonInfo(typeof(TrainerMod), "NivalisTrainer", "1.0.0", "")]
[assembly: MelonGame]

namespace NivalisTrainer;

internal enum Page { Main, Recipes, Relationships }

/// <summary>The text field that has the keyboard.</summary>
internal enum NumberField { None, Search }

internal sealed class Dropdown
{
    internal bool Open;
}

// The start, the window, its main page and the draw helpers every page uses.
public sealed partial class TrainerMod
{
    private const float Width = 560f, Height = 626f, DropdownItemHeight = 22f;
    private const int MaxCachedContents = 2000;

    private static readonly Color White = C(1f, 1f, 1f), Accent = C(0.96f, 0.62f, 0.25f), Surface = C(0.16f, 0.18f, 0.2f),
        LockedNameTint = C(0.55f, 0.58f, 0.6f);
    // Mirrors of GUI.color and GUI.enabled; see SetColor and Enabled.
    private static Color guiColor = White;
    private static bool guiEnabled = true;

    private static GUIStyle noStyle;
    private static readonly GUIContent EmptyContent = new("");
    private static readonly Dictionary<string, GUIContent> contents = new();
    private static readonly Dictionary<GUIStyle, FitInfo> fitStyles = new();
    private static int fitCount;

    // The frame's event, as OnGUI sees it.
    private static Event ev;
    private static Vector2 mouse;
    /// <summary>
    /// True only in the Repaint event. Fill draws only then, while button clicks and key handling
    /// act on the input events.
    /// </summary>
    private static bool repaint;

    private KeySettings settings;
    private KeySetting languageSetting;
    private KeyCode toggleKey = KeyCode.F8;
    private bool visible;
    private Page page;
    private NumberField focusedField;
    private string status = "";
    private string hoveredTooltip;
    private string footerLabel;
    private GameObject panelPlayer;
    // -1 so that the first frame builds every text.
    private int langVersion = -1;

    private GUIStyle titleStyle, headerStyle, smallStyle, spawnCategoryStyle, rowNameStyle;

    public override void OnInitializeMelon()
    {
        settings = new KeySettings("NivalisTrainer", "Nivalis Trainer");
        KeySetting toggleSetting = settings.Entry("ToggleKey", "F8", "Key that shows or hides the trainer window");
        languageSetting = settings.Entry("Language", "", "Language code (en, ru, ...); empty follows the system");
        // Enum.TryParse ignores case, so "f8" works. On failure it leaves toggleKey at its
        // default, KeyCode.None, hence the reset to F8.
        if (!Enum.TryParse(toggleSetting.Value, true, out toggleKey))
        {
            toggleKey = KeyCode.F8;
            LoggerInstance.Warning("Unknown toggle key \"" + toggleSetting.Value + "\", using F8.");
        }
        // Set before the first Lang.Set, so whatever Lang reports from here on, such as a missing
        // translation file, goes to the mod's log.
        Lang.Log = TrainerLog.Warning;
        int saved = Lang.Parse(languageSetting.Value);
        // Lang.Parse gives -1 for a blank or unknown code. An empty setting therefore follows the
        // UI culture's Windows language id, which Lang.FromWindows maps to a language index.
        Lang.Set(saved >= 0 ? saved : Lang.FromWindows((ushort)CultureInfo.CurrentUICulture.LCID));
        // Writes the defaults on a first start, so the file shows what can be set.
        settings.Save();
    }

    public override void OnGUI()
    {
        ev = Event.current;
        // Checked before the visible test so the key also opens a hidden window; using the event
        // keeps it from reaching anything else.
        if (ev.type == EventType.KeyDown && ev.keyCode == toggleKey)
        {
            SetVisible(!visible);
            ev.Use();
        }
        if (!visible) return;
        ResetGuiState();
        // The layout is in pixels of a 1080-high screen, scaled to the real height: at 2160
        // everything is drawn twice as large.
        GUI.matrix = ScaleMatrix(Screen.height / 1080f);
        repaint = ev.type == EventType.Repaint;
        mouse = ev.mousePosition;
        panelPlayer = GetPlayer();
        hoveredTooltip = null;
        if (langVersion != Lang.Version) RefreshTexts();
        // Escape on the main page does nothing here. On Recipes, RecipesEscape decides, closing an
        // open type list before leaving, as RecipesTests shows.
        if (ev.type == EventType.KeyDown && ev.keyCode == KeyCode.Escape && page != Page.Main)
        {
            if (page == Page.Recipes) RecipesEscape();
            else CloseRelationships();
            ev.Use();
        }

        Fill(R(0f, 0f, Width, Height), C(0.043f, 0.051f, 0.055f, 0.97f));
        if (page == Page.Recipes) DrawRecipesPage();
        else if (page == Page.Relationships) DrawRelationshipsPage();
        else DrawMainPage();

        if (repaint && hoveredTooltip != null)
        {
            // Height grows 17 px per line break from 29: a tooltip of five lines (four breaks) is
            // 97 px tall and 300 px wide.
            Rect tip = R(mouse.x + 16f, mouse.y + 16f, 300f, hoveredTooltip.Count(c => c == '\n') * 17f + 29f);
            Fill(tip, Accent);
            Fill(Inset(tip, 1f), C(0.09f, 0.1f, 0.11f));
            Label(Inset(tip, 6f), hoveredTooltip, smallStyle);
        }
    }

    private void SetVisible(bool value)
    {
        visible = value;
        // Dropping the search focus means a reopened window takes no typed keys until the field is
        // clicked again.
        focusedField = NumberField.None;
    }

    private void DrawMainPage()
    {
        EnsureRelationshipStyles();
        Label(R(22f, 17f, 420f, 28f), T.Title, titleStyle);
        DrawLanguageButton(LanguageButtonRect());
        if (Button(R(Width - 40f, 14f, 26f, 28f), "x", Surface)) SetVisible(false);
        if (Button(R(22f, 70f, Width - 44f, 40f), T.RecipesTitle, Surface)) OpenRecipes();
        if (Button(R(22f, 118f, Width - 44f, 40f), T.RelationshipsTitle, Surface)) OpenRelationships();
        Label(R(22f, 520f, Width - 44f, 60f), status, smallStyle);
        DrawFooter(Width, 594f);
    }

    /// <summary>Texts cached in the old language are dropped, each page's own built again on its next use.</summary>
    private void RefreshTexts()
    {
        langVersion = Lang.Version;
        RecipeTypeValues = null;
        // -1 matches no real index or count, so each of these cached recipe texts is built again
        // on its next use.
        recipeTypeChoiceIndex = recipeCountKey = recipePageLabelKey = -1;
        foreach (RecipeEntry e in recipeCatalog)
        {
            e.TypeLabel = RecipeTypeLabel(e.Type);
            e.Details = e.TipKnown = e.TipLocked = null;
        }
        visibleRelationshipsDirty = true;
        footerLabel = T.Footer(toggleKey.ToString());
        // The status is reset to the page's hint, which also drops a message shown in the old
        // language.
        status = page switch
        {
            Page.Recipes => recipeCatalog.Count > 0 ? T.RecipesHint : T.RecipesUnavailable,
            Page.Relationships => relationships.Count > 0 ? T.RelationshipsHint : T.RelationshipsUnavailable,
            _ => T.Ready,
        };
    }

    private static Rect LanguageButtonRect() => R(Width - 140f, 14f, 92f, 28f);

    /// <summary>Moves to the next language and saves the choice; the texts follow from the next frame.</summary>
    private void DrawLanguageButton(Rect rect)
    {
        if (!Button(rect, Lang.All[Lang.Current].NativeName, Surface)) return;
        // The index wraps to 0 after the last language, and the code is saved at once so the
        // choice holds after a restart.
        Lang.Set((Lang.Current + 1) % Lang.All.Length);
        languageSetting.Value = Lang.All[Lang.Current].Code;
        settings.Save();
    }

    private void DrawFooter(float w, float y) => Label(R(22f, y, w - 44f, 20f), footerLabel, smallStyle);

    private static GameObject GetPlayer() => GameObject.FindWithTag("Player");

    /// <summary>The status in the current language, the log line in English.</summary>
    private void StatusAndLog(Func<string> text)
    {
        // text is called twice, once in the current language and once under Lang.InEnglish. It
        // must therefore build its message from T on each call rather than return a finished
        // string.
        status = text();
        TrainerLog.Msg(Lang.InEnglish(text));
    }

    // ---------------------------------------------------------------- Draw helpers

    private static Rect R(float x, float y, float w, float h) => new(x, y, w, h);

    /// <summary>
    /// Shrinks by the same amount on every side: a 300 × 97 rect inset by 1 is 298 × 95, which
    /// leaves a 1 px border when filled over the first.
    /// </summary>
    private static Rect Inset(Rect rect, float by) => R(rect.xMin + by, rect.yMin + by, rect.width - 2f * by, rect.height - 2f * by);

    private static Color Lighten(Color color) => C(Math.Min(1f, color.r + 0.08f), Math.Min(1f, color.g + 0.08f), Math.Min(1f, color.b + 0.08f), color.a);

    private static void Fill(Rect rect, Color color)
    {
        if (repaint) DrawTinted(rect, Texture2D.whiteTexture, color);
    }

    private static void HoverBar(Rect rect)
    {
        if (repaint && guiEnabled && Inside(rect, mouse)) Fill(rect, C(1f, 1f, 1f, 0.05f));
    }

    /// <summary>A filled button that lightens under the mouse; true on its click.</summary>
    private bool Button(Rect rect, string text, Color color)
    {
        // The fill and its hover shade paint on Repaint and the click is answered on input events;
        // a disabled button never lightens.
        Fill(rect, guiEnabled && Inside(rect, mouse) ? Lighten(color) : color);
        return PlainButton(rect, text, headerStyle);
    }

    private static void DrawIcon(Rect rect, RecipeIcon icon)
    {
        // A missing sprite, or a sprite with no texture, shows a plain Surface square.
        if (icon.Sprite?.texture != null) DrawTexture(rect, icon.Sprite.texture);
        else Fill(rect, Surface);
    }

    private static float MeasureWidth(Dictionary<string, float> widths, GUIStyle style, string text)
    {
        // The caller owns widths, so each text is measured once per cache; the key is the text
        // alone, not the style.
        if (!widths.TryGetValue(text, out float width)) widths[text] = width = style.CalcSize(Content(text)).x;
        return width;
    }

    /// <summary>A column header that explains itself in the tooltip.</summary>
    private void FeatureLabel(Rect rect, string text, string tooltip)
    {
        Label(rect, text, spawnCategoryStyle);
        // Hover is checked in every event, and the last label under the mouse in a frame gives the
        // tooltip.
        if (Inside(rect, mouse)) hoveredTooltip = tooltip;
    }

    /// <summary>A click focuses the field, typed characters go into the search and Backspace deletes the last.</summary>
    private void DrawSearchField(Rect rect, string value, string placeholder)
    {
        bool focused = focusedField == NumberField.Search;
        // On Repaint the field only draws, with a caret mark after the value while focused; input
        // is read on the other events.
        if (repaint)
        {
            Fill(rect, focused ? Accent : C(0.24f, 0.26f, 0.28f));
            Fill(Inset(rect, 1f), Surface);
            if (value.Length > 0 || focused) Label(rect, focused ? value + "|" : value, dropdownItemStyle);
            else Label(rect, placeholder, dropdownItemStyle, LockedNameTint);
            return;
        }
        if (GUI.Button(rect, EmptyContent, NoStyle)) focusedField = NumberField.Search;
        if (!focused || ev.type != EventType.KeyDown) return;
        // value[..^1] drops the last character, so "SOUPs" becomes "SOUP". Backspace on an empty
        // value falls through to the character test below.
        if (ev.keyCode == KeyCode.Backspace && value.Length > 0) SetRecipeSearch(value[..^1]);
        else if (!char.IsControl(ev.character)) SetRecipeSearch(value + ev.character);
        else return;
        ev.Use();
    }

    /// <summary>Splits a code name into words: "MainDish" and "Main_Dish" read "Main Dish".</summary>
    private static string PrettifyName(string name) => Regex.Replace(name.Replace('_', ' '), "(?<=[a-z0-9])(?=[A-Z])", " ");

    /// <summary>
    /// Removes anything from &lt; to the next &gt;, so "&lt;b&gt;Pie&lt;/b&gt;" gives "Pie"; null
    /// stays null.
    /// </summary>
    private static string StripRichText(string text) => text == null ? null : Regex.Replace(text, "<[^>]*>", "");

    private void EnsureSpawnerStyles()
    {
        if (spawnCategoryStyle != null) return;
        spawnCategoryStyle = new GUIStyle(GUI.skin.label)
        {
            fontSize = 12,
            alignment = TextAnchor.MiddleLeft,
            wordWrap = false,
            clipping = TextClipping.Clip,
        };
        spawnCategoryStyle.normal.textColor = C(0.62f, 0.66f, 0.7f);
        // Copies spawnCategoryStyle and only raises the size to 14, the size RecipesTests uses to
        // pick out row names.
        rowNameStyle = new GUIStyle(spawnCategoryStyle) { fontSize = 14 };
        rowNameStyle.normal.textColor = White;
    }
}

/// <summary>A style's own size and wrap, and the natural widths of the texts drawn in it.</summary>
internal sealed class FitInfo
{
    internal int Size;
    internal bool Wrap;
    internal readonly Dictionary<string, float> Widths = new();
}
