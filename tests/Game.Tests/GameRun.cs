// Test helper: one run of the game through the host, with its own data folder, seed and story, and its printed lines.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class GameRun
{
    public static readonly string Repo = FindRepo();
    public readonly List<string> Out = new List<string>();
    public readonly string DataDir;

    /// <summary>Starts the program as the README does: the scene is built and the title screen shows.</summary>
    public GameRun(string story = null, int seed = 1, string dataDir = null, bool auto = false)
    {
        DataDir = dataDir ?? Directory.CreateTempSubdirectory("game").FullName;
        Engine.DataPath = DataDir;
        Engine.Reset();
        // GameSave is static and gains a load handler per ControllerAct.Init: a new run starts without the last run's.
        typeof(GameSave).GetField("SaveDataEvent", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        // The table is loaded once per program: a new run reads its language again from its own PlayerPrefs.
        typeof(Util).GetField("_loc", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        Engine.ResourcesPath = Path.Combine(Repo, "data", "Resources");
        string storyFile = Path.Combine(Repo, "data", "story.yarn");
        if (story != null) File.WriteAllText(storyFile = Path.Combine(DataDir, "story.yarn"), story);
        SceneBuilder.StoryFiles = new List<string> { storyFile };
        SceneBuilder.AutoTest = auto;
        Engine.Output = line => Out.Add(line);
        Host.Begin(seed);
    }

    public GameRun Do(params string[] commands)
    {
        foreach (var c in commands) Host.Do(c);
        return this;
    }

    /// <summary>Runs frames until the printed output holds the text, or the time is up.</summary>
    public bool WaitFor(string text, float seconds = 30)
    {
        for (float t = 0; t < seconds && !Saw(text); t += 0.1f) Engine.Run(0.1f);
        return Saw(text);
    }

    /// <summary>Presses Space until the output holds the text (lines wait for a key to go on).</summary>
    public bool ReadUntil(string text, int keys = 40)
    {
        for (int i = 0; i < keys && !Saw(text); i++) Host.Do("key Space");
        return Saw(text);
    }

    public bool Saw(string text) => Out.Any(l => l.Contains(text));

    public static Yarn.Value Var(string name) => VariableAct.diff.GetValue(name);

    /// <summary>Above the build output, or (built under another --artifacts-path) above this source file.</summary>
    static string FindRepo([System.Runtime.CompilerServices.CallerFilePath] string source = "")
    {
        var dir = AppContext.BaseDirectory;
        while (dir != null && !File.Exists(Path.Combine(dir, "Game.slnx"))) dir = Path.GetDirectoryName(dir);
        return dir ?? Path.GetFullPath(Path.Combine(Path.GetDirectoryName(source), "..", ".."));
    }
}
