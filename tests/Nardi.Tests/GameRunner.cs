using System;
using System.IO;
using ru.galnenex.logic;
using UnityEngine;

// Starts the game as the example does: the scene list, then frames (simulated time), clicks and the
// printed screen.
public static class GameRunner
{
    public static string NewDataFolder()
    {
        return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "nardi-tests-" + Guid.NewGuid().ToString("N"))).FullName;
    }

    // A fresh start of the program on the data folder (a restart when it was used before). Of the
    // game's static state, the connection's is what a new process starts without.
    public static void Start(string data)
    {
        Engine.Reset();
        MainSettings.MPState = State.Idle;
        Application.persistentDataPath = data;
        var game = typeof(GameMainLogic).Assembly;
        using (var scene = new StreamReader(game.GetManifestResourceStream("Scene.txt")))
            SceneLoader.Load(scene.ReadToEnd(), game);
        Run(1f);
    }

    public static void Run(float seconds)
    {
        for (float t = 0; t < seconds; t += 1f / 30f)
            Engine.Frame(1f / 30f);
    }

    public static void Click(string name)
    {
        if (!Engine.Click(name))
            throw new InvalidOperationException("nothing to click: " + name + "\n" + Screen());
        Run(1f);
    }

    public static string Screen() { return UnityEngine.Screen.Print(); }
}
