using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts with no objects, the game's statics as a new run has them, and an empty save
/// folder.
/// </summary>
public abstract class GameTest : IDisposable
{
    private static readonly List<(FieldInfo field, object value)> statics = typeof(SaveManager).Assembly.GetTypes()
        .Where(t => !t.IsGenericTypeDefinition)
        .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
        .Where(f => !f.IsLiteral && !f.IsInitOnly)
        .Select(f => (f, Copy(f.GetValue(null))))
        .ToList();

    protected readonly string dataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        EngineHost.Reset();
        foreach (var (field, value) in statics)
        {
            field.SetValue(null, Copy(value));
        }
        Application.persistentDataPath = dataDir;
    }

    private static object Copy(object value) => value is Array array ? array.Clone() : value;

    protected string DataFile(string name) => Path.Combine(dataDir, name);

    public void Dispose()
    {
        if (Directory.Exists(dataDir))
        {
            Directory.Delete(dataDir, true);
        }
    }
}
