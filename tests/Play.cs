using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The scripts and the engine stand-in keep static state (singletons, events, input), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Drives the game through the start's scenes and typed commands, as a player does.</summary>
public abstract class Play
{
    /// <summary>Scene 0's winning placements: a portal pair into a turned mirror, and a mirror down to the second door.</summary>
    protected static readonly string[] WinBullets =
        { "key 2", "click 3 1", "mouse 4 4", "key r", "click 4 4", "key 1", "mouse 4 5", "key r", "key r", "click 4 5", "mouse 6 3", "key r", "click 6 3" };

    /// <summary>Scene 1's winning placements: a mirror up into a portal facing down, out of one facing right.</summary>
    protected static readonly string[] WinLasers =
        { "click 1 1", "key 2", "mouse 1 4", "key r", "key r", "key r", "click 1 4", "mouse 4 5", "key r", "key r", "key r", "click 4 5" };

    protected static void Run(params string[] commands)
    {
        foreach (var command in commands) Assert.True(Host.Command(command), command);
    }

    protected static T[] All<T>() where T : Object => Object.FindObjectsByType<T>(FindObjectsInactive.Exclude, FindObjectsSortMode.None);

    protected static T At<T>(int x, int y) where T : Component
        => Object.FindObjectsByType<T>(FindObjectsInactive.Include, FindObjectsSortMode.None).SingleOrDefault(c => (Vector2)c.transform.position == new Vector2(x + 0.5f, y + 0.5f));

    protected static float Angle(Component c) => c.transform.rotation.eulerAngles.z;

    /// <summary>How many of a door's bounce dots are lit.</summary>
    protected static int Lit(Door door)
        => Object.FindObjectsByType<SpriteRenderer>(FindObjectsInactive.Include, FindObjectsSortMode.None).Count(r => r.transform.parent == door.transform && r.color == Color.yellow);

    protected static void Until(Func<bool> done, int frames = 400)
    {
        for (int i = 0; i < frames && !done(); i++) Host.Frames(1);
        Assert.True(done());
    }

    protected static GameManager.GameState State => GameManager.Instance.State;

    protected static string Printed(Action act)
    {
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        try { act(); }
        finally { Console.SetOut(console); }
        return output.ToString();
    }
}
