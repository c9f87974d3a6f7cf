// Stand-in for Unity's core and IMGUI: no engine and no renderer, only the members the mod calls. GUI.Label records what
// it is asked to draw during a Repaint (GUI.Drawn), GUI.Button answers a MouseDown inside its rect, GUIStyle.CalcSize
// measures a text by its length and font size, and Resources and GameObject look up the objects that exist.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public class Object : Il2CppSystem.Object
{
    private static readonly List<Object> alive = new();
    public Object() => alive.Add(this);
    public string name { get; set; }
    public static void Destroy(Object obj) => alive.Remove(obj);
    internal static IEnumerable<T> All<T>() => alive.OfType<T>();
}

public sealed class GameObject : Object
{
    public GameObject(string name) => this.name = name;
    public string tag { get; set; }
    /// <summary>
    /// A tag no object carries gives null here, and so does a tag that was never defined, unlike
    /// Unity, which throws for an undefined tag.
    /// </summary>
    public static GameObject FindWithTag(string tag) => All<GameObject>().FirstOrDefault(o => o.tag == tag);
}

public static class Resources
{
    public static T[] FindObjectsOfTypeAll<T>() where T : Object => Object.All<T>().ToArray();
}

public class Texture : Object { }

public sealed class Texture2D : Texture
{
    public static Texture2D whiteTexture { get; } = new();
}

public sealed class Sprite : Object
{
    public Texture2D texture { get; set; }
}

public struct Color
{
    public float r, g, b, a;
    public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
}

public struct Vector2
{
    public float x, y;
    public Vector2(float x, float y) { this.x = x; this.y = y; }
}

public struct Rect
{
    public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    public float x { get; set; }
    public float y { get; set; }
    public float width { get; set; }
    public float height { get; set; }
    public float xMin => x;
    public float yMin => y;
    public bool Contains(Vector2 point) => point.x >= x && point.x < x + width && point.y >= y && point.y < y + height;
}

public struct Matrix4x4
{
    public float m00, m11, m22, m33;
}

public static class Screen
{
    /// <summary>
    /// Always 1080 here, where Unity gives the real screen height, so the window's scale always
    /// stays 1.
    /// </summary>
    public static int height => 1080;
}

public enum EventType { MouseDown, MouseMove, KeyDown, ScrollWheel, Repaint, Layout, Used }

public enum KeyCode { None, Backspace, Escape, F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12 }

public sealed class Event
{
    public static Event current { get; set; }
    public EventType type { get; set; }
    public Vector2 mousePosition { get; set; }
    public Vector2 delta { get; set; }
    public KeyCode keyCode { get; set; }
    public char character { get; set; }
    public void Use() => type = EventType.Used;
}

public enum ScaleMode { StretchToFill }
public enum FontStyle { Normal, Bold }
public enum TextAnchor { MiddleLeft, MiddleCenter }
public enum TextClipping { Overflow, Clip }

public sealed class RectOffset
{
    public RectOffset(int left, int right, int top, int bottom) { }
}

public sealed class GUIContent
{
    public GUIContent(string text) => this.text = text;
    public string text { get; }
}

public sealed class GUIStyleState
{
    public Color textColor { get; set; }
}

public sealed class GUIStyle
{
    public GUIStyle() { }

    /// <summary>
    /// Copies only fontSize and wordWrap, where Unity copies the whole style, so alignment,
    /// fontStyle, clipping and text colour start at their defaults.
    /// </summary>
    public GUIStyle(GUIStyle other)
    {
        fontSize = other.fontSize;
        wordWrap = other.wordWrap;
    }

    public static GUIStyle none { get; } = new();
    public int fontSize { get; set; }
    public bool wordWrap { get; set; }
    public FontStyle fontStyle { get; set; }
    public TextAnchor alignment { get; set; }
    public RectOffset padding { get; set; }
    public TextClipping clipping { get; set; }
    public GUIStyleState normal { get; } = new();

    /// <summary>A plain measure: every character is 0.55 of the font size wide.</summary>
    public Vector2 CalcSize(GUIContent content) => new(content.text.Length * fontSize * 0.55f, fontSize * 1.3f);
}

public sealed class GUISkin
{
    public GUIStyle label { get; } = new();
}

public static class GUI
{
    /// <summary>What the last Repaint drew: each label's text, rect and font size.</summary>
    public static List<(string Text, Rect Rect, int Size)> Drawn { get; } = new();

    public static bool enabled { get; set; } = true;
    public static Color color { get; set; }
    public static Matrix4x4 matrix { get; set; }
    public static GUISkin skin { get; } = new();

    public static void Label(Rect position, GUIContent content, GUIStyle style)
    {
        if (Event.current.type == EventType.Repaint) Drawn.Add((content.text, position, style.fontSize));
    }

    /// <summary>A disabled button takes no click.</summary>
    public static bool Button(Rect position, GUIContent content, GUIStyle style)
    {
        // Answers the MouseDown itself, where Unity's GUI.Button reports its click on the mouse-up
        // that ends a press inside it.
        Event e = Event.current;
        if (!enabled || e.type != EventType.MouseDown || !position.Contains(e.mousePosition)) return false;
        e.Use();
        return true;
    }

    /// <summary>
    /// Draws nothing, unlike Unity's GUI.DrawTexture.
    /// </summary>
    public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend, float imageAspect,
        Color color, float borderWidth, float borderRadius) { }
}
