using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the host does, each time on a data folder of its own.
/// </summary>
public static class TestGame
{
    public static string NewDataFolder()
    {
        string dir = Path.Combine(Path.GetTempPath(), "knife-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
        return dir;
    }

    /// <summary>Fresh data folder, then the host's start.</summary>
    public static string Start()
    {
        string dir = NewDataFolder();
        GameHost.Start();
        return dir;
    }

    /// <summary>A relaunch on the same data folder, as a new process would do.</summary>
    public static void Relaunch(string dir)
    {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
        GameHost.Start();
    }

    public static void Run(params string[] commands)
    {
        foreach (var c in commands)
        {
            GameHost.Execute(c);
        }
    }

    public static T Find<T>() where T : UnityEngine.Object
    {
        return UnityEngine.Object.FindObjectOfType<T>();
    }
}
