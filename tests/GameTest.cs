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
        Relaunch();
    }

    /// <summary>
    /// As a new run of the program: no objects, fresh statics, the same save folder.
    /// </summary>
    protected void Relaunch()
    {
        EngineHost.Reset();
        foreach (var (field, value) in statics)
        {
            field.SetValue(null, Copy(value));
        }
        Application.persistentDataPath = dataDir;
    }

    // Arrays and the game's own data objects are copied, so that a test's changes to them stay
    // in that test.
    private static object Copy(object value) => value is Array array ? array.Clone()
        : value is GlobalSaveData ? typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(value, null)
        : value;

    protected string DataFile(string name) => Path.Combine(Application.persistentDataPath, name);

    protected string JsonRead(string name) => File.ReadAllText(DataFile(name));

    protected const string Settings = "GlobalSettingController/Canvas/settingBox/";
    protected const string Esc = "GlobalSettingController/Canvas/gameEscBox/btnGroup/b";
    protected const string List = "NormalDataListManager/Canvas/";

    /// <summary>
    /// Runs the commands as typed into the example and gives the screen it prints after them.
    /// </summary>
    protected static string Run(params string[] commands)
    {
        foreach (var command in commands)
        {
            Assert.Null(Program.Run(command));
        }
        return Program.Print();
    }

    /// <summary>
    /// New Game, then Ctrl held through the opening dialogue.
    /// </summary>
    protected static string ToHome()
    {
        Program.Start("TitleScene");
        return Run("click Title/start", "down LeftControl", "wait 1500", "up LeftControl");
    }

    /// <summary>
    /// From home, right to door 1, through its dialogue, and in.
    /// </summary>
    protected static string ToStage()
    {
        ToHome();
        return Run("down RightArrow", "wait 45", "up RightArrow", "down LeftControl", "wait 100", "up LeftControl", "press E");
    }

    protected static GameObject Find(string path) => EngineHost.Find(path);

    protected const string Click = "click TextPlayer/TextClickArea";

    /// <summary>
    /// Runs frames till done, and gives the screen.
    /// </summary>
    protected static string Until(System.Func<bool> done)
    {
        for (int i = 0; i < 1000 && !done(); i++)
        {
            Program.Run("wait 1");
        }
        return Program.Print();
    }

    /// <summary>
    /// Waits for a dialogue to start, then holds Ctrl till it ends.
    /// </summary>
    protected static string Skip()
    {
        Run("wait 20", "down LeftControl");
        Until(() => !TextPlayer.playing);
        return Run("up LeftControl");
    }

    /// <summary>
    /// Holds Right till the player reaches x.
    /// </summary>
    protected static string WalkTo(float x)
    {
        Run("down RightArrow");
        var screen = Until(() => PlayerX >= x);
        Run("up RightArrow");
        return screen;
    }

    /// <summary>
    /// Into stage1, through its intro, right into the trap and through the first struggle text.
    /// </summary>
    protected static string Trapped()
    {
        ToStage();
        Skip();
        WalkTo(6.1f);
        return Skip();
    }

    protected static string Walk(string key, int frames) => Run("down " + key, "wait " + frames, "up " + key);

    protected static float PlayerX => Find("Player").transform.position.x;

    public void Dispose()
    {
        if (Directory.Exists(dataDir))
        {
            Directory.Delete(dataDir, true);
        }
    }
}
