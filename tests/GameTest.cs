using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of every test: a clean world, clean prefs in a fresh persistentDataPath, and the game's private
/// statics (lazy singletons, static events, remembered views) cleared, since the game reads its prefs once per singleton.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string dataPath;

    protected GameTest()
    {
        Restart();
        EngineHost.SceneBuilder = null;
        EngineHost.Scenes = new string[0];
        dataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Application.persistentDataPath = dataPath;
    }

    public void Dispose()
    {
        EngineHost.Reset();
        try { Directory.Delete(dataPath, true); } catch (IOException) { }
    }

    /// <summary>As a restart of the app: the world and the game's private statics go, saved prefs stay.</summary>
    protected static void Restart()
    {
        EngineHost.Reset();
        foreach (var type in typeof(GameSettingsManager).Assembly.GetTypes())
            foreach (var f in type.GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public))
                if (f.IsPrivate && !f.IsLiteral && !f.IsInitOnly)
                    f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
    }

    /// <summary>A new active object with the component, under the parent if given.</summary>
    protected static T Make<T>(string name = null, Component parent = null) where T : Component
    {
        var go = new GameObject(name ?? typeof(T).Name);
        if (parent != null) go.transform.SetParent(parent.transform, false);
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    /// <summary>The engine logs what a script threw; none may have.</summary>
    protected static void NoErrors()
    {
        var e = EngineHost.Log.FindAll(l => l.StartsWith("Exception") || l.StartsWith("Error"));
        Assert.True(e.Count == 0, string.Join("\n", e));
    }

    /// <summary>Runs frames of 1/60 s until the given seconds have passed.</summary>
    protected static void Run(float seconds, float step = 1f / 60f)
    {
        for (float t = 0; t < seconds - 1e-4f; t += step) EngineHost.Frame(step);
    }
}
