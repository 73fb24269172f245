using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The tests share one engine, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One run of the example program, as a player starts it: a fresh save folder (or the one of an
/// earlier run), the main menu, then typed commands; Do returns the screen after them.
/// </summary>
public sealed class Game
{
    public readonly string Dir;

    public Game(string dir = null, int width = 720, int height = 1280)
    {
        Dir = dir ?? Directory.CreateTempSubdirectory("bubbles").FullName;
        EngineHost.SetScreen(width, height);
        Host.Start(Dir);
    }

    public string Do(params string[] commands)
    {
        foreach (string c in commands) Host.Do(c);
        return Host.Screen();
    }

    public static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

    /// <summary>The board rows of the screen, without the frame.</summary>
    public static string[] Board(string screen) =>
        screen.Split('\n').Where(l => l.StartsWith("|")).Select(l => l.Trim('|')).ToArray();

}
