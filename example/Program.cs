using System;
using Example;

// Plays the game and MelonLoader: one frame a line of standard input, then the texts drawn and the log lines.
World.Build();
Host host = new();
Console.Write(host.TakeLog());
string line;
while ((line = Console.ReadLine()) != null)
{
    if (line.Trim().Length == 0) continue;
    Console.WriteLine("> " + line);
    try
    {
        foreach ((string text, UnityEngine.Rect r, int size) in host.Run(line))
            Console.WriteLine(FormattableString.Invariant($"{r.x} {r.y} {r.width} {r.height} {size} {text.Replace("\n", "\\n")}"));
    }
    catch (FormatException e) { Console.WriteLine(e.Message); }
    Console.Write(host.TakeLog());
}
