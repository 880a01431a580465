/*
 * Drives the engine frame by frame for the tests. Scene resets the engine, clears the saved-data
 * file and the trace, seeds Random and loads one scene built by the given action. The input
 * helpers set the pointer state and then run frames. Every traced line lands in lines for the
 * asserts to search. All of this is static shared state, which is why the assembly attribute turns
 * off parallel test runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Plays a scene built from the level's pieces, as the start does, with saved data of its own.</summary>
public static class Play
{
    public static List<string> lines = new List<string>();
    /// <summary>
    /// The place where the pointer rests; Click moves it back here after pressing a button.
    /// </summary>
    static readonly Vector3 dragSpot = new Vector3(540, 600, 0);

    public static void Scene(Action build, params (string key, int value)[] saved)
    {
        Engine.Reset();
        // Saved data goes to a fixed temp file that is emptied on every Scene, so no values leak
        // from one test to the next.
        PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "snake-tests-prefs.txt");
        PlayerPrefs.DeleteAll();
        foreach (var (key, value) in saved) PlayerPrefs.SetInt(key, value);
        lines.Clear();
        Engine.Trace = lines.Add;
        // A fixed seed makes the random draws the same on every run.
        UnityEngine.Random.InitState(3);
        Engine.mousePosition = dragSpot;
        Engine.AddScene(build);
        Engine.Load(0);
    }

    /// <summary>The player on a long ground, with the basics of every scene and the given pieces.</summary>
    public static void Track(Action pieces, params (string key, int value)[] saved) => Scene(() =>
    {
        var screens = Level.Basics();
        Level.Ground("Ground", new Vector3(0, -0.5f, 40), new Vector3(7, 1, 100));
        pieces?.Invoke();
        Level.Player(screens);
    }, saved);

    public static void Drag(float dx, int frames)
    {
        Engine.mouseHeld = true;
        Engine.mouseX = dx;
        Engine.Run(frames);
    }

    public static void Hold(int frames) => Drag(0, frames);

    public static void Wait(int frames)
    {
        Engine.mouseHeld = false;
        Engine.mouseX = 0;
        Engine.Run(frames);
    }

    public static void Key(KeyCode key)
    {
        Engine.keys.Add(key);
        Wait(1);
    }

    public static void Click(string name)
    {
        // If the pointer is still held from a drag, one released frame comes first, so the hold
        // that follows is a new press on the button.
        if (Engine.mouseHeld) Wait(1);
        Engine.mousePosition = GameObject.Find(name).transform.position;
        // The pointer is pressed on the button for one frame and released for one frame.
        Hold(1);
        Wait(1);
        Engine.mousePosition = dragSpot;
    }

    /// <summary>Starts the run with one drag past the threshold, then holds the pointer still.</summary>
    public static void Run(int frames)
    {
        // A drag of 0.3 in the first frame starts the run. SnakeTests shows that 0.1 held for ten
        // frames does not start it.
        Drag(0.3f, 1);
        Hold(frames - 1);
    }

    public static Transform Head => SnakeController.Player.GetHeadTransform();
    public static List<GameObject> Segments => Field<List<GameObject>>(SnakeController.Player, "segments");
    public static string Text(string name) => GameObject.Find(name).GetComponent<TMPro.TMP_Text>().text;
    public static bool Shown(string name) => GameObject.Find(name) != null;

    /// <summary>
    /// Reads public or private instance fields by reflection; a wrong name makes GetField return
    /// null, and the call then throws.
    /// </summary>
    public static T Field<T>(object target, string name) =>
        (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
}
