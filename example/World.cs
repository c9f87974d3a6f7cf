using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Il2CppArticy.Unity;
using Il2CppInterop.Runtime.InteropTypes.Arrays;
using Il2CppNivalis.CraftingSystem;
using Il2CppNivalis.InventorySystem;
using MelonLoader;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Example;

/// <summary>The game's part: a player, twelve meal recipes of four types and a few people in the articy variables.</summary>
public static class World
{
    public static MealDatabase Meals { get; private set; }
    private static GameObject player;

    public static void Build()
    {
        foreach (Object old in Resources.FindObjectsOfTypeAll<Object>()) Object.Destroy(old);
        Meals = new MealDatabase();
        string[][] names =
        {
            new[] { "Mushroom Soup", "Fish Soup", "Onion Soup" },
            new[] { "Roast Hare", "Fish Stew", "Herb Omelette" },
            new[] { "Berry Pie", "Honey Cake", "Apple Crumble" },
            new[] { "Spiced Tea", "Pine Cider", "Warm Milk" },
        };
        Dictionary<string, MealRecipeDefinition> recipes = new();
        for (int type = 0; type < names.Length; type++)
            foreach (string name in names[type])
                recipes[name] = new MealRecipeDefinition
                {
                    name = name.Replace(" ", ""),
                    recipeType = (RecipeTypes)type,
                    Output = new() { type = new ItemType { Name = name, Icon = new Sprite() } },
                };
        recipes["Berry Pie"].Inputs = new(new MealRecipeDefinition.InputDefinition[]
        {
            new() { DefaultItem = new ItemType { Name = "Berries" } },
            new() { AllowedTags = new(new[] { new ObjectTag { DisplayName = "<b>Flour</b>" } }) },
        });
        recipes["Berry Pie"].unlockPrerequisites.Add(recipes["Honey Cake"]);
        foreach (string known in new[] { "Mushroom Soup", "Roast Hare", "Spiced Tea" }) Meals.DiscoverRecipe(recipes[known]);
        Meals.DefaultRecipes.Add(recipes["Mushroom Soup"]);

        ArticyDatabase.DefaultGlobalVariables = new BaseGlobalVariables();
        // Oskar holds neither track 0 nor track 3; Anneli's Trust has the wrong type; QuestStarted has no person.
        (string Key, object Value)[] variables =
        {
            ("Village.ElderMara.Friendship", 40), ("Village.ElderMara.Met", true), ("Village.ElderMara.Mood", 2),
            ("Harbor.Tomas.Trust", 12), ("Harbor.Tomas.Romance", 25), ("Harbor.Tomas.Met", false),
            ("Bakery.Anneli.Friendship", 70), ("Bakery.Anneli.Rivalry", 5), ("Bakery.Anneli.Trust", true), ("Bakery.Anneli.Met", true),
            ("Smithy.Oskar.Trust", 3), ("Smithy.Oskar.Met", true), ("QuestStarted", true),
        };
        foreach ((string key, object value) in variables) ArticyDatabase.DefaultGlobalVariables.Variables[key] = new Il2CppSystem.Object(value);
        Load();
    }

    /// <summary>The save goes away: no player and no meal database.</summary>
    public static void Unload()
    {
        MealDatabase.Instance = null;
        Object.Destroy(player);
    }

    public static void Load()
    {
        MealDatabase.Instance = Meals;
        player = new GameObject("Player") { tag = "Player" };
    }
}

/// <summary>MelonLoader's part: loads the mod and runs one frame for each input line.</summary>
public sealed class Host
{
    private readonly MelonMod mod;
    private readonly StringWriter log = new();
    private Vector2 mouse;

    /// <summary>As the loader does: the assembly's MelonInfo names the mod's type, which is created and started.</summary>
    public Host()
    {
        MelonLogger.Out = log;
        MelonInfoAttribute info = Assembly.Load("NivalisTrainer").GetCustomAttribute<MelonInfoAttribute>();
        mod = (MelonMod)Activator.CreateInstance(info.SystemType);
        mod.OnInitializeMelon();
    }

    /// <summary>The log lines written since the last call.</summary>
    public string TakeLog()
    {
        string text = log.ToString();
        log.GetStringBuilder().Clear();
        return text;
    }

    /// <summary>One input line: key NAME, click X Y, type TEXT, wheel X Y D, hover X Y, unload or load.</summary>
    public List<(string Text, Rect Rect, int Size)> Run(string line)
    {
        string[] words = line.Trim().Split(' ', 2);
        float[] numbers = words[0] is "click" or "wheel" or "hover" ? words[1].Split(' ').Select(n => float.Parse(n, CultureInfo.InvariantCulture)).ToArray() : null;
        if (numbers != null) mouse = new Vector2(numbers[0], numbers[1]);
        switch (words[0])
        {
            case "key": return Frame(new Event { type = EventType.KeyDown, keyCode = Enum.Parse<KeyCode>(words[1], true) });
            case "click": return Frame(new Event { type = EventType.MouseDown });
            case "type": return Frame(words[1].Select(c => new Event { type = EventType.KeyDown, character = c }).ToArray());
            case "wheel": return Frame(new Event { type = EventType.ScrollWheel, delta = new Vector2(0f, numbers[2]) });
            case "hover": return Frame(new Event { type = EventType.MouseMove });
            case "unload": World.Unload(); return Frame();
            case "load": World.Load(); return Frame();
            default: throw new FormatException("Unknown input: " + line);
        }
    }

    /// <summary>OnUpdate, then OnGUI for Layout, each event and Repaint; returns the labels the Repaint drew.</summary>
    public List<(string Text, Rect Rect, int Size)> Frame(params Event[] events)
    {
        mod.OnUpdate();
        foreach (Event e in events.Prepend(new Event { type = EventType.Layout }).Append(new Event { type = EventType.Repaint }))
        {
            e.mousePosition = mouse;
            if (e.type == EventType.Repaint) GUI.Drawn.Clear();
            Event.current = e;
            mod.OnGUI();
        }
        return GUI.Drawn.ToList();
    }
}
