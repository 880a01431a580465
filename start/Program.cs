// The start: plays the host's part for the scripts of src/. It registers the level as scene 0, starts the
// payment-center stand-in on 127.0.0.1 and points PaymentCtrl at it, then runs the frame loop on commands
// read from standard input, one a line, until input ends, printing what a player would see.
using System;
using System.Linq;
using UnityEngine;

public static class Program
{
    // Where the pointer rests while dragging: a part of the screen with no UI on it.
    static readonly Vector3 dragSpot = new Vector3(540, 600, 0);
    static string lastLine;
    static int repeats;

    static void Print(string line)
    {
        if (line == lastLine) { repeats++; return; }
        Flush();
        lastLine = line;
        Console.WriteLine(line);
    }

    // Identical lines in a row are printed once, with their count.
    static void Flush()
    {
        if (repeats > 0) Console.WriteLine($"  (x{repeats + 1})");
        lastLine = null;
        repeats = 0;
    }

    public static void Main()
    {
        using var paymentCenter = new PaymentCenter();
        Level.paymentUrl = paymentCenter.url;
        Engine.Trace = Print;

        var readme = ScriptableObject.CreateInstance<Readme>();
        readme.title = "Snake runner: console start";
        readme.sections = new[]
        {
            new Readme.Section { heading = "Commands", text = "drag DX [N] | hold [N] | wait [N] | click NAME | key R|M|F1" },
            new Readme.Section { heading = "Play", text = "Drag to start; steer with DX (negative is left); release to stop." }
        };
        Console.WriteLine(readme.title);
        foreach (var section in readme.sections) Console.WriteLine(section.heading + ": " + section.text);

        Engine.AddScene(Level.Build);
        Engine.mousePosition = dragSpot;
        Engine.Load(0);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            int count = words.Length > 1 && int.TryParse(words[^1], out var n) ? n : 1;
            Engine.mousePosition = dragSpot;
            Engine.mouseX = 0;
            switch (words[0])
            {
                case "drag" when words.Length > 1 && float.TryParse(words[1], out var dx):
                    Engine.mouseHeld = true;
                    Engine.mouseX = dx;
                    Engine.Run(words.Length > 2 ? count : 1);
                    break;
                case "hold":
                case "wait":
                    Engine.mouseHeld = words[0] == "hold";
                    Engine.Run(count);
                    break;
                case "click" when words.Length > 1:
                    var target = GameObject.Find(words[1]);
                    if (target == null || !(target.transform is RectTransform)) { Console.WriteLine("no UI element named " + words[1]); continue; }
                    // A held pointer is lifted first, where it is.
                    if (Engine.mouseHeld)
                    {
                        Engine.mouseHeld = false;
                        Engine.Run(1);
                    }
                    Engine.mousePosition = target.transform.position;
                    Engine.mouseHeld = true;
                    Engine.Run(1);
                    Engine.mouseHeld = false;
                    Engine.Run(1);
                    break;
                case "key" when words.Length > 1 && Enum.TryParse<KeyCode>(words[1], out var key):
                    Engine.mouseHeld = false;
                    Engine.keys.Add(key);
                    Engine.Run(1);
                    break;
                default:
                    Console.WriteLine("commands: " + readme.sections[0].text);
                    continue;
            }
            Flush();
            Console.WriteLine(Status());
        }
    }

    static string Status()
    {
        var status = $"frame {Engine.frame}";
        if (SnakeController.Player is SnakeController player) status += " head " + Where(player);
        foreach (var rival in UnityEngine.Object.FindObjectsOfType<SnakeController>().Where(s => s != SnakeController.Player))
            status += $" | {rival.name} {Where(rival)}";
        return status;
    }

    // A snake has no head until its Start has run, the frame after a load.
    static string Where(SnakeController snake)
    {
        try { return snake.GetHeadTransform().position.ToString(); }
        catch (NullReferenceException) { return "(not started)"; }
    }
}
