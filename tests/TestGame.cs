using System;
using System.IO;
using System.Reflection;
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

    const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly;

    /// <summary>A field (else a property) of the object or its base classes, private ones too.</summary>
    public static T Field<T>(object o, string name)
    {
        for (Type t = o.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, Any);
            if (f != null) return (T)f.GetValue(o);
            PropertyInfo p = t.GetProperty(name, Any);
            if (p != null) return (T)p.GetValue(o);
        }
        throw new MissingMemberException(name);
    }

    public static void SetField(object o, string name, object value)
    {
        for (Type t = o.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, Any);
            if (f != null) { f.SetValue(o, value); return; }
        }
        throw new MissingFieldException(name);
    }
}
