/*
 * Starts the built player as a separate dotnet process for each run, feeds it a command script on
 * standard input and returns all it printed. Each run gets its own home folder or a given one, and
 * that path decides where the player keeps its data. Its HTTP traffic goes through a proxy: by
 * default a catalogue server that is started once and shared by all runs.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the player as a user would, one process a run, against the catalogue server stand-in.
/// </summary>
static class Player
{
    /// <summary>
    /// The parent of the test output folder, which holds the Player and CatalogServer builds.
    /// </summary>
    static readonly string bin = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, ".."));
    static readonly Lazy<string> catalogue = new Lazy<string>(StartCatalogue);
    public const string Settings = "call Managers PushView Settings\n";

    /// <summary>
    /// A deep link command followed by a one-second wait for the page to load.
    /// </summary>
    public static string Open(string id) => "link lgf://lib/browseritem" + id + "\nwait 1\n";

    public static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        // Port 0 lets the system pick a free port; the listener is stopped so that another process
        // can take the port.
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    static string StartCatalogue()
    {
        string url = "http://127.0.0.1:" + FreePort();
        var server = Process.Start(new ProcessStartInfo("dotnet", new[] { Path.Combine(bin, "CatalogServer/CatalogServer.dll"), "--urls", url }) { RedirectStandardOutput = true });
        AppDomain.CurrentDomain.ProcessExit += (_, _) => server.Kill();
        // Blocks until the server says it listens, so no run starts before requests can be served.
        while (!server.StandardOutput.ReadLine().Contains("Now listening")) { }
        return url;
    }

    /// <summary>A home folder with a desktop; the player keeps its data under it.</summary>
    public static string NewHome()
    {
        string home = Directory.CreateTempSubdirectory().FullName;
        Directory.CreateDirectory(Path.Combine(home, "Desktop"));
        return home;
    }

    /// <summary>
    /// Unity's data folder on Linux for the default company and a product named Library, under HOME
    /// because Play removes XDG_CONFIG_HOME.
    /// </summary>
    public static string Data(string home, string path = "") => Path.Combine(home, ".config/unity3d/DefaultCompany/Library", path);

    /// <summary>Puts an executable file into the player's data, as a finished download.</summary>
    public static void Install(string home, string path, string text)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(Data(home, path)));
        File.WriteAllText(Data(home, path), text);
        // 0b111_101_101 is mode 755: all rights for the owner, read and execute for the rest.
        File.SetUnixFileMode(Data(home, path), (UnixFileMode)0b111_101_101);
    }

    public static string Play(string commands, string home = null, string proxy = null, params string[] args)
    {
        var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true };
        start.ArgumentList.Add(Path.Combine(bin, "Player/Player.dll"));
        foreach (string arg in args) start.ArgumentList.Add(arg);
        start.Environment["HOME"] = home ?? NewHome();
        start.Environment.Remove("XDG_CONFIG_HOME");
        // Every HTTP request of the player, whatever its host, reaches the catalogue server or the
        // given proxy.
        start.Environment["http_proxy"] = proxy ?? catalogue.Value;
        // Programs in stubs/bin take the place of system programs of the same name.
        start.Environment["PATH"] = Path.Combine(bin, "../stubs/bin") + ":" + start.Environment["PATH"];
        using var player = Process.Start(start);
        // Reading starts before any input is written, so a full output pipe cannot stall the
        // player.
        var output = player.StandardOutput.ReadToEndAsync();
        player.StandardInput.Write(commands + "\n");
        // Closing input ends the command stream, and the player quits once its last command has
        // run.
        player.StandardInput.Close();
        if (!player.WaitForExit(60000)) player.Kill();
        // A launched program left running would hold the output open.
        return output.Wait(5000) ? output.Result : throw new TimeoutException("the output stays open");
    }
}
