using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using Server;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A server stand-in on a free port and a PlayerPrefs file of its own; the example runs against
/// them as its own process, fed the player's commands.
/// </summary>
sealed class Session : IDisposable
{
    static readonly HttpClient client = new HttpClient();

    public readonly GameServer Server;
    public readonly string Prefs = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".json");
    public string ServerUrl;
    Process process;
    readonly StringBuilder errors = new StringBuilder();

    public Session()
    {
        Server = new GameServer(FreePort());
        Server.Start();
        ServerUrl = Server.Url;
    }

    public static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    public string Errors
    {
        get { lock (errors) { return errors.ToString(); } }
    }

    /// <summary>
    /// A GET on the server stand-in, as the game would send it.
    /// </summary>
    public string Get(string request)
    {
        return client.GetStringAsync(Server.Url + request).Result;
    }

    public void Seed(string title, string first, string second, string info = "")
    {
        Assert.Equal("success", Get("postquestion?title=" + title + "&first=" + first + "&second=" + second + "&info=" + info));
    }

    /// <summary>
    /// Runs the example through the given commands and returns what it printed.
    /// </summary>
    public string Run(params string[] commands)
    {
        Start();
        foreach (var command in commands)
        {
            Send(command);
        }
        return Finish();
    }

    public void Start()
    {
        var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Example.dll"))
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true
        };
        start.Environment["SERVER_URL"] = ServerUrl;
        start.Environment["PLAYERPREFS_PATH"] = Prefs;
        process = Process.Start(start);
        process.ErrorDataReceived += (sender, e) => { lock (errors) { errors.AppendLine(e.Data); } };
        process.BeginErrorReadLine();
    }

    public void Send(string command)
    {
        process.StandardInput.WriteLine(command);
    }

    /// <summary>
    /// Reads what the example prints until a line holds the fragment, and returns that line.
    /// </summary>
    public string ReadUntil(string fragment)
    {
        string line;
        while ((line = process.StandardOutput.ReadLine()) != null)
        {
            if (line.Contains(fragment))
            {
                return line;
            }
        }
        throw new Xunit.Sdk.XunitException("The example ended before printing " + fragment);
    }

    public string Finish()
    {
        process.StandardInput.Close();
        var output = process.StandardOutput.ReadToEndAsync();
        Assert.True(process.WaitForExit(120000), "The example did not end.");
        process.WaitForExit();
        return output.Result;
    }

    /// <summary>
    /// The screens printed by each show, split at the scene's root line.
    /// </summary>
    public static string[] Screens(string output)
    {
        return output.Split("Scene (0, 0)").Skip(1).ToArray();
    }

    /// <summary>
    /// The first option of the question panel at the centre of a screen.
    /// </summary>
    public static string Current(string screen)
    {
        var lines = screen.Split('\n');
        var panel = Array.FindIndex(lines, l => l.Trim() == "QuestionPanel (0, 0)");
        return lines.Skip(panel).First(l => l.Contains("TopText") || l.Contains("TopSmallText")).Split('"')[1];
    }

    /// <summary>
    /// The first line of a screen that shows the named object, or null.
    /// </summary>
    public static string Line(string screen, string name)
    {
        return screen.Split('\n').FirstOrDefault(l => l.TrimStart().StartsWith(name + " ("));
    }

    public void Dispose()
    {
        if (process != null && !process.HasExited)
        {
            process.Kill();
        }
        Server.Stop();
        File.Delete(Prefs);
    }
}
