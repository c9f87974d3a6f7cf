/*
 * Shows the people from the loaded save in a paged table: four relationship tracks and a met mark,
 * ten rows a page. DrawRelationshipsPage only reads relationships and never changes it. It slices
 * the current page into visibleRelationships and builds the page label once per change rather than
 * every frame.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace NivalisTrainer;

// The relationships page: each person's values from the save's articy variables "Person.Track".
public sealed partial class TrainerMod
{
    /// <summary>The variable names of the relationship tracks, in column order.</summary>
    internal static readonly string[] Tracks = { "Friendship", "Trust", "Rivalry", "Romance" };
    private const int RelationshipRows = 10;

    private readonly List<RelationshipEntry> relationships = new();
    private int relationshipPage;
    private int bulkConfirmTrack = -1;
    // The rows of relationshipPage and its label, built again when dirty or when the page turns.
    private readonly List<RelationshipEntry> visibleRelationships = new();
    private bool visibleRelationshipsDirty;
    /// <summary>
    /// -1 matches no page, so the first draw always builds the rows and the label.
    /// </summary>
    private int visibleRelationshipsPage = -1;
    private string relationshipPageLabel;

    /// <summary>A person is named by the last part of its key, in words: "Village.ElderMara" reads "Elder Mara".</summary>
    private static void ApplyPersonNames(Dictionary<string, RelationshipEntry> people)
    {
        // A key with no dot gives LastIndexOf -1, so +1 makes it 0 and the whole key is used:
        // "Mara" stays "Mara".
        foreach (KeyValuePair<string, RelationshipEntry> pair in people)
            pair.Value.Name = PrettifyName(pair.Key.Substring(pair.Key.LastIndexOf('.') + 1));
    }

    private void EnsureRelationshipStyles()
    {
        // titleStyle stands for all three styles, which are built together. They are made here,
        // inside OnGUI, where Unity lets GUI.skin be read.
        if (titleStyle != null) return;
        titleStyle = new GUIStyle(GUI.skin.label)
        {
            fontSize = 18,
            fontStyle = FontStyle.Bold,
            alignment = TextAnchor.MiddleLeft,
            wordWrap = false,
        };
        titleStyle.normal.textColor = White;
        headerStyle = new GUIStyle(titleStyle) { fontSize = 13, alignment = TextAnchor.MiddleCenter };
        headerStyle.normal.textColor = White;
        smallStyle = new GUIStyle(GUI.skin.label) { fontSize = 12, wordWrap = true };
        smallStyle.normal.textColor = C(0.75f, 0.78f, 0.8f);
    }

    private void DrawRelationshipsPage()
    {
        EnsureRelationshipStyles();
        EnsureSpawnerStyles();
        const float w = Width;
        Label(R(22f, 17f, 420f, 28f), T.RelationshipsTitle, titleStyle);
        DrawLanguageButton(LanguageButtonRect());
        if (Button(R(w - 40f, 14f, 26f, 28f), "x", Surface)) SetVisible(false);
        if (Button(R(22f, 56f, 80f, 28f), T.Back, Surface)) { CloseRelationships(); return; }

        // Ceiling division with at least one page: 12 people give (12 + 9) / 10 = 2 pages, and
        // none give 1, so the clamp below never gets a negative upper bound.
        int pages = FastMath.Max(1, (relationships.Count + RelationshipRows - 1) / RelationshipRows);
        // The wheel turns one page per notch whatever the size of delta, and only over the rows
        // area. The event is used up so nothing else scrolls with it.
        if (!repaint && ev.type == EventType.ScrollWheel && Inside(R(0, 94, w, 376), mouse))
        {
            relationshipPage += ev.delta.y > 0 ? 1 : -1;
            ev.Use();
        }
        relationshipPage = FastMath.Clamp(relationshipPage, 0, pages - 1);
        // RefreshTexts sets visibleRelationshipsDirty, so a language change rebuilds the label
        // even on the same page.
        if (visibleRelationshipsDirty || visibleRelationshipsPage != relationshipPage)
        {
            visibleRelationshipsDirty = false;
            visibleRelationshipsPage = relationshipPage;
            visibleRelationships.Clear();
            // On page index 1 of 12 people this skips 10 and takes the last 2.
            visibleRelationships.AddRange(relationships.Skip(relationshipPage * RelationshipRows).Take(RelationshipRows));
            relationshipPageLabel = T.PageOf(relationshipPage + 1, pages, relationships.Count);
        }

        Label(R(22f, 98f, 200f, 22f), T.Person, spawnCategoryStyle);
        // Track columns are 70 px apart from x 230, so with four tracks the Met column starts at
        // 230 + 4 × 70 = 510.
        for (int t = 0; t < Tracks.Length; t++) Label(R(230f + t * 70f, 98f, 66f, 22f), T.Track(Tracks[t]), spawnCategoryStyle);
        Label(R(230f + Tracks.Length * 70f, 98f, 40f, 22f), T.Met, spawnCategoryStyle);
        float y = 128f;
        for (int i = 0; i < visibleRelationships.Count; i++)
        {
            RelationshipEntry entry = visibleRelationships[i];
            if (i % 2 == 0) Fill(R(14f, y - 3f, w - 28f, 29f), C(0.075f, 0.083f, 0.088f));
            Label(R(22f, y, 200f, 22f), entry.Name, rowNameStyle);
            // Values is read by track index and must have at least Tracks.Length items; a null
            // value leaves the cell blank.
            for (int t = 0; t < Tracks.Length; t++) Label(R(230f + t * 70f, y, 66f, 22f), entry.Values[t]?.ToString() ?? "", rowNameStyle);
            Label(R(230f + Tracks.Length * 70f, y, 40f, 22f), entry.Met ? "✓" : "—", rowNameStyle, entry.Met ? Accent : White);
            y += 29f;
        }

        // Enabled is set before each arrow so neither can move past the first or last page. It is
        // set back to true afterwards so the label, status and footer are not drawn disabled.
        Enabled = relationshipPage > 0;
        if (Button(R(w / 2f - 90f, 476f, 28f, 28f), "<", Surface)) relationshipPage--;
        Enabled = relationshipPage < pages - 1;
        if (Button(R(w / 2f + 62f, 476f, 28f, 28f), ">", Surface)) relationshipPage++;
        Enabled = true;
        Label(R(w / 2f - 60f, 476f, 120f, 28f), relationshipPageLabel, headerStyle);
        Label(R(22f, 520f, w - 44f, 60f), status, smallStyle);
        DrawFooter(w, 594f);
    }
}
