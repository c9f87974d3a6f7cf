using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Example;
using NivalisTrainer;
using UnityEngine;
using Xunit;

// The mod and its stand-ins keep static state: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests;

/// <summary>Each test starts on a new world, with no preferences file, in English, with the window shown.</summary>
public abstract class ModTest
{
    protected Host Host;
    protected List<(string Text, Rect Rect, int Size)> Drawn;

    protected ModTest()
    {
        if (Directory.Exists("UserData")) Directory.Delete("UserData", true);
        CultureInfo.CurrentUICulture = CultureInfo.InvariantCulture;
        Lang.Set(Lang.English);
        World.Build();
        Host = new Host();
        Do("key F8");
    }

    protected void Do(string line) => Drawn = Host.Run(line);

    protected bool Shows(string text) => Drawn.Any(d => d.Text == text);

    protected Rect Find(string text) => Drawn.First(d => d.Text == text).Rect;

    /// <summary>Clicks the middle of a text drawn at about y, or of its first drawing.</summary>
    protected void Click(string text, float y = -1f)
    {
        Rect r = Drawn.First(d => d.Text == text && (y < 0 || Math.Abs(d.Rect.y - y) < 8f)).Rect;
        Do($"click {(int)(r.x + r.width / 2)} {(int)(r.y + r.height / 2)}");
    }

    /// <summary>The texts drawn on a row, by their y, left to right.</summary>
    protected string[] Row(string name)
    {
        float y = Find(name).y;
        return Drawn.Where(d => Math.Abs(d.Rect.y - y) < 8f).OrderBy(d => d.Rect.x).Select(d => d.Text).ToArray();
    }
}
