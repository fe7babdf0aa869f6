using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using StandIn.Server;
using Xunit;

// A player of online games: the example program in its own process (its own data folder and device),
// pointed at the test's server, driven by typed commands; each answer is one printed screen.
public sealed class GameProcess : IDisposable
{
    readonly Process process;
    readonly BlockingCollection<string> answers = new BlockingCollection<string>();
    public string Device { get; private set; }
    public string Screen { get; private set; }

    // The example, built beside the tests (the same configuration).
    static string Example()
    {
        var dir = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd('/', '\\'));
        string tfm = dir.Name, config = dir.Parent.Name;
        while (!File.Exists(Path.Combine(dir.FullName, "Nardi.sln"))) dir = dir.Parent;
        return Path.Combine(dir.FullName, "example", "bin", config, tfm, "Example.dll");
    }

    public GameProcess(string device, GameServer server, int httpPort)
    {
        Device = device;
        var start = new ProcessStartInfo("dotnet")
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false
        };
        foreach (string a in new[] { Example(), "--data", GameRunner.NewDataFolder(), "--device", device,
            "--http-port", httpPort.ToString(), "--pvp-port", server.PvpPort.ToString() })
            start.ArgumentList.Add(a);
        process = Process.Start(start);
        process.ErrorDataReceived += (s, e) => { };
        process.BeginErrorReadLine();
        var text = new StringBuilder();
        process.OutputDataReceived += (s, e) =>
        {
            if (e.Data == null) answers.CompleteAdding();
            else if (e.Data.Length == 0 || text.Length == 0 && Regex.IsMatch(e.Data, "^(nothing to |commands:|wait SECONDS)"))
            {
                answers.Add(text.Length == 0 ? e.Data : text.ToString());
                text.Clear();
            }
            else text.Append(e.Data).Append('\n');
        };
        process.BeginOutputReadLine();
        Next();
    }

    string Next()
    {
        string answer;
        if (!answers.TryTake(out answer, TimeSpan.FromSeconds(60)))
            throw new TimeoutException(Device + ": no screen");
        if (!answer.StartsWith("nothing to"))
            Screen = answer;
        return answer;
    }

    public string Do(string command)
    {
        process.StandardInput.WriteLine(command);
        return Next();
    }

    // Clicks the button once it is shown and enabled.
    public void Click(string name)
    {
        WaitFor("\\[Button " + name + "\\]", 10);
        string answer = Do("click " + name);
        Assert.False(answer.StartsWith("nothing to"), Device + ": " + answer + "\n" + Screen);
    }

    // Runs the game until its screen matches (a regular expression), for at most `seconds`.
    public bool WaitFor(string pattern, float seconds = 15f)
    {
        var clock = Stopwatch.StartNew();
        while (!Regex.IsMatch(Screen, pattern))
        {
            if (clock.Elapsed.TotalSeconds > seconds)
                return false;
            Do("wait 0.3");
        }
        return true;
    }

    public void Expect(string pattern, float seconds = 15f)
    {
        Assert.True(WaitFor(pattern, seconds), Device + " never showed " + pattern + ":\n" + Screen);
    }

    public bool ToMove { get { return Screen.Contains("[Button RollBtn]"); } }

    // Its turn: to roll, or rolled with a chip to pick.
    public bool HasTurn { get { return ToMove || BoardPlayer.Marked(Screen, "pick").Count > 0; } }

    // The dice shown last ("Dice: 3 5").
    public string Dice { get { return Regex.Matches(Screen, "\"Dice: \\d \\d\"").Select(m => m.Value).LastOrDefault(); } }

    // Rolls, if not yet (the player holds the cube, so it chooses), and plays the turn by clicks.
    public void PlayTurn()
    {
        if (ToMove)
            Click("RollBtn");
        for (int i = 0, tries = 0; i < 16; i++)
        {
            var to = BoardPlayer.Marked(Screen, "to");
            var pick = BoardPlayer.Marked(Screen, "pick");
            if (to.Count > 0) Click("Point" + to[0]);
            else if (pick.Count > 0) Click("Point" + pick[tries++ % pick.Count]);
            else return;
        }
    }

    public void Dispose()
    {
        try
        {
            if (!process.HasExited)
            {
                process.StandardInput.WriteLine("quit");
                if (!process.WaitForExit(5000)) process.Kill();
            }
        }
        catch (Exception) { }
        process.Dispose();
    }

    public bool Quit()
    {
        process.StandardInput.WriteLine("quit");
        return process.WaitForExit(10000);
    }
}

// A game between two players at the first money table (Moscow, stake 50) of a new server.
public sealed class OnlineGame : IDisposable
{
    public const int Stake = 50;
    public readonly GameServer Server = new GameServer { Log = s => { } };
    readonly IDisposable running;
    public readonly GameProcess A, B;

    public OnlineGame()
    {
        int http = GameRunner.FreePort();
        running = Server.Start(http, 0);
        string id = Guid.NewGuid().ToString("N").Substring(0, 8);
        A = new GameProcess("a" + id, Server, http);
        B = new GameProcess("b" + id, Server, http);
    }

    public string Name(GameProcess p) { lock (Server.Sync) return Server.GetOrAddPlayer(GameRunner.Uid(p.Device)).Name; }

    public int Balance(GameProcess p) { lock (Server.Sync) return Server.GetOrAddPlayer(GameRunner.Uid(p.Device)).Balance; }

    // Both choose the table and get matched.
    public void Match()
    {
        foreach (var p in new[] { A, B })
            p.Expect("\"Bet " + Stake + "\"");
        A.Click("Moscow");
        B.Click("Moscow");
        foreach (var p in new[] { A, B })
            p.Expect("\\[Button Rdy\\]");
    }

    // Both press Ready; the game starts, and the one to move may roll or double.
    public void Ready()
    {
        A.Click("Rdy");
        B.Click("Rdy");
        foreach (var p in new[] { A, B })
            p.Expect("\\[Button Point0\\]");
        Assert.True(A.WaitFor("\\[Button RollBtn\\]", 8) || B.WaitFor("\\[Button RollBtn\\]", 8), A.Screen + "\n" + B.Screen);
    }

    public void Start()
    {
        Match();
        Ready();
    }

    // The one to move offers a double, which the other refuses.
    public void Refuse()
    {
        GameProcess mover = Mover, other = Other(mover);
        mover.Click("DoubleBet");
        mover.Click("PositiveBtn");
        other.Expect("\\[Button RejectDouble\\]");
        other.Click("RejectDouble");
    }

    public GameProcess Mover { get { return A.ToMove ? A : B.ToMove ? B : null; } }

    public GameProcess Other(GameProcess p) { return p == A ? B : A; }

    public void Dispose()
    {
        A.Dispose();
        B.Dispose();
        running.Dispose();
    }
}
