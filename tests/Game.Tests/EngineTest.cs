using System;
using System.IO;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a reset engine and its own temporary persistentDataPath.
/// </summary>
public abstract class EngineTest : IDisposable
{
    protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    protected EngineTest()
    {
        Engine.Reset();
        Directory.CreateDirectory(DataPath);
        Engine.PersistentDataPath = DataPath;
    }

    public void Dispose()
    {
        Engine.Reset();
        Directory.Delete(DataPath, true);
    }

    /// <summary>The value the studio system holds for a global parameter.</summary>
    protected static float Global(string name)
    {
        FMODUnity.RuntimeManager.StudioSystem.getParameterByName(name, out float value);
        return value;
    }

    /// <summary>Adds T on a new object, as a scene holds it, after setting its fields.</summary>
    protected static T Make<T>(string name = null, Action<T> setup = null) where T : Component
    {
        var go = new GameObject(name ?? typeof(T).Name);
        go.SetActive(false);
        T component = go.AddComponent<T>();
        setup?.Invoke(component);
        go.SetActive(true);
        return component;
    }
}
