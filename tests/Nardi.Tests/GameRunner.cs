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

    // A loopback port that nothing listens on now.
    public static int FreePort()
    {
        var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        listener.Start();
        int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    // The id that the game sends to its servers for a device id (AFJsonRpc's, on this machine).
    public static string Uid(string device)
    {
        return AFJsonRpc.GetMD5(device + SystemInfo.deviceModel + SystemInfo.deviceName);
    }

    // The stand-in server (HTTP and realtime) on free ports, which the game is then pointed at.
    public static StandIn.Server.GameServer Server;
    public static IDisposable StartServer()
    {
        Server = new StandIn.Server.GameServer { Log = s => { } };
        MainSettings.HTTP_PORT = FreePort();
        IDisposable running = Server.Start(MainSettings.HTTP_PORT, 0);
        MainSettings.PVP_PORT = Server.PvpPort;
        return running;
    }

    // A fresh start of the program on the data folder (a restart when it was used before). Of the
    // game's static state, the connection's and the profile held in memory are what a new process
    // starts without. With no server started, the game's server is a port where nothing answers.
    public static void Start(string data, bool server = false)
    {
        Engine.Reset();
        MainSettings.MPState = State.Idle;
        StaticHelpers.User = new UserData();
        if (!server)
        {
            MainSettings.HTTP_PORT = FreePort();
            MainSettings.PVP_PORT = FreePort();
        }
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

    // Runs frames in real time until done() holds, at most the seconds given.
    public static void Until(Func<bool> done, float seconds = 10f)
    {
        for (int i = 0; i < seconds * 20 && !done(); i++)
            WaitFor("never", 0.05f);
    }

    // Runs frames in real time until the screen shows the text (false when it does not in time).
    public static bool WaitFor(string text, float seconds = 10f)
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        while (!Screen().Contains(text))
        {
            if (clock.Elapsed.TotalSeconds > seconds)
                return false;
            System.Threading.Thread.Sleep(10);
            Engine.Frame(1f / 30f);
        }
        return true;
    }

    // What the game logs while run() goes on.
    public static string Logged(Action run)
    {
        TextWriter log = Debug.Out;
        Debug.Out = new StringWriter();
        try
        {
            run();
            return Debug.Out.ToString();
        }
        finally
        {
            Debug.Out = log;
        }
    }

    public static void Click(string name, int n = 1)
    {
        if (!Engine.Click(name, n))
            throw new InvalidOperationException("nothing to click: " + name + "\n" + Screen());
        Run(1f);
    }

    public static string Screen() { return UnityEngine.Screen.Print(); }
}

// Plays the board by its printed screen: a point marked "to" is clicked first, else one marked
// "pick"; returns when the screen shows `until` or the clicks run out.
public static class BoardPlayer
{
    static readonly System.Text.RegularExpressions.Regex Mark = new System.Text.RegularExpressions.Regex("\"(\\d+):[^\"]* (pick|to)\"");

    public static System.Collections.Generic.List<int> Marked(string screen, string mark)
    {
        var points = new System.Collections.Generic.List<int>();
        foreach (System.Text.RegularExpressions.Match m in Mark.Matches(screen))
            if (m.Groups[2].Value == mark)
                points.Add(int.Parse(m.Groups[1].Value));
        return points;
    }

    // A chip offered to pick may have no move: the next click tries the next one.
    public static bool PlayUntil(string until, int maxClicks)
    {
        int tries = 0;
        for (int i = 0; i < maxClicks; i++)
        {
            string screen = GameRunner.Screen();
            if (screen.Contains(until))
                return true;
            var to = Marked(screen, "to");
            var pick = Marked(screen, "pick");
            if (to.Count > 0)
                GameRunner.Click("Point" + to[0]);
            else if (pick.Count > 0)
                GameRunner.Click("Point" + pick[tries++ % pick.Count]);
            else
                GameRunner.Run(0.5f);
        }
        return GameRunner.Screen().Contains(until);
    }
}
