// The start of the game here: it does what the Unity player does and no more. It builds the scene
// from the game's scene list, runs its frames in real time, and stands in for the screen and the
// touches: typed lines click the buttons, and the screen is printed as text.
//
//   dotnet run --project example [-- --data FOLDER] [--device ID] [--http-port N] [--pvp-port N]
//
// --http-port and --pvp-port point the game at a stand-in server on other ports than its own
// (MainSettings.HTTP_PORT 9010 and PVP_PORT 5055).
//
// Commands, one a line: click NAME [N] | type NAME TEXT | screen | wait SECONDS | quit
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;

static class Program
{
    const float FrameTime = 1f / 30f;

    static int Main(string[] args)
    {
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--data")
                Application.persistentDataPath = Path.GetFullPath(args[i + 1]);
            else if (args[i] == "--device")
                Environment.SetEnvironmentVariable("UNITY_DEVICE_ID", args[i + 1]);
            else if (args[i] == "--http-port" && int.TryParse(args[i + 1], out MainSettings.HTTP_PORT))
                continue;
            else if (args[i] == "--pvp-port" && int.TryParse(args[i + 1], out MainSettings.PVP_PORT))
                MainSettings.MasterServer = MainSettings.HOST + ":" + MainSettings.PVP_PORT;
            else
            {
                Console.Error.WriteLine("usage: Example [--data FOLDER] [--device ID] [--http-port N] [--pvp-port N]");
                return 2;
            }
        }

        // The pushes come from the stand-in server, as the game's requests do.
        OneSignal.ServerUrl = "http://" + MainSettings.HOST_HTTP + ":" + MainSettings.HTTP_PORT + "/onesignal/";

        var game = typeof(ru.galnenex.logic.GameMainLogic).Assembly;
        using (var scene = new StreamReader(game.GetManifestResourceStream("Scene.txt")))
            SceneLoader.Load(scene.ReadToEnd(), game);

        var lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
                lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();

        Run(1f);
        Console.WriteLine(UnityEngine.Screen.Print());
        foreach (string line in lines.GetConsumingEnumerable())
        {
            string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                continue;
            switch (words[0])
            {
                case "click":
                    // click NAME N: the N-th of the buttons NAME that can be pressed (a list's items);
                    // the last word is N only when it is a number after a name ("10 K" is a name).
                    string target = words.Length < 2 ? "" : words[1];
                    int last = target.LastIndexOf(' '), n;
                    if (last > 0 && int.TryParse(target.Substring(last + 1), out n))
                        target = target.Substring(0, last).TrimEnd();
                    else
                        n = 1;
                    if (target.Length == 0 || !Engine.Click(target, n))
                    {
                        Console.WriteLine("nothing to click: " + (words.Length < 2 ? "" : words[1]));
                        continue;
                    }
                    Run(1f);
                    break;
                case "type":
                    string[] field = words.Length < 2 ? new string[0] : words[1].Split(new[] { ' ' }, 2);
                    if (field.Length < 2 || !Engine.Type(field[0], field[1]))
                    {
                        Console.WriteLine("nothing to type into: " + (field.Length == 0 ? "" : field[0]));
                        continue;
                    }
                    Run(0.1f);
                    break;
                case "wait":
                    float seconds;
                    if (words.Length < 2 || !float.TryParse(words[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out seconds))
                    {
                        Console.WriteLine("wait SECONDS");
                        continue;
                    }
                    Run(seconds);
                    break;
                case "screen":
                    Run(0f);
                    break;
                case "quit":
                    // The Unity player pauses an app that leaves the screen.
                    Engine.Pause(true);
                    return 0;
                default:
                    Console.WriteLine("commands: click NAME [N] | type NAME TEXT | screen | wait SECONDS | quit");
                    continue;
            }
            if (Engine.QuitRequested)
                return 0;
            Console.WriteLine(UnityEngine.Screen.Print());
        }
        return 0;
    }

    /// <summary>
    /// Runs the frames of this many seconds in real time.
    /// </summary>
    static void Run(float seconds)
    {
        var clock = Stopwatch.StartNew();
        double last = 0;
        do
        {
            Thread.Sleep((int)(FrameTime * 1000));
            double now = clock.Elapsed.TotalSeconds;
            Engine.Frame((float)(now - last));
            last = now;
        }
        while (last < seconds && !Engine.QuitRequested);
    }
}
