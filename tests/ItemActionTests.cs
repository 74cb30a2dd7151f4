/*
 * Tests what the item page's action buttons do. Each test scripts a separate player process and
 * checks its printed screens, files and logs, except the last, which runs a download inside the
 * test process against a hand-written HTTP response. Output is split on "> screen", so piece n
 * holds the n-th screen plus whatever the commands after it printed until the next one.
 */
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Player;

public class ItemActionTests
{
    [Fact]
    public void AProgramDownloadsLaunchesTakesTheFocusAndStops()
    {
        string home = NewHome();
        // Piece 3 runs from the third screen, taken while the program runs, through the page
        // change, the focus call and the kill, so the Cancel sound, "Focus on" and "Stopped" lines
        // land there; piece 4 is the page after the kill.
        var s = Play("type searchInputField Ada\nwait 1\nclick gridRoot/cube-demo\nclick actionButton\nscreen\nwait 1\nscreen\nclick actionButton\nwait 0.3\nscreen\ncall Info LoadNewBrowserItem stage-show\ncall Info FocusOnContent\nclick killAppButton\nscreen", home).Split("> screen");
        Assert.Contains("actionButton/Text: Launch", s[2]);
        // The download must leave the script with the user's execute bit set, so it can be
        // launched.
        Assert.True(File.GetUnixFileMode(Data(home, "Apps/demo.sh")).HasFlag(UnixFileMode.UserExecute));
        Assert.Contains("actionButton/Text: Running", s[3]);
        foreach (string line in new[] { "Info/focusHintRootObject", "backButton [button, not interactable]", "nextButton [button, not interactable]", "previousButton [button, not interactable]" })
        {
            Assert.Contains(line, s[3]);
        }
        Assert.DoesNotContain("focusHintController/hintRootObject", s[3]);
        Assert.Contains("Sound: Cancel", s[3]);
        Assert.Contains("Focus on cube-demo", s[3]);
        Assert.Contains("Stopped cube-demo", s[3]);
        Assert.Contains("Info/backButton [button]", s[4]);
        Assert.Contains("focusHintController/hintRootObject", s[4]);
    }

    [Fact]
    public void AProgramThatExitsGivesTheFocusBack()
    {
        string home = NewHome();
        // The script exits on its own after half a second, well inside the 1.5 s wait, so the exit
        // line falls in piece 1 and piece 2 shows the back button usable again.
        Install(home, "Apps/demo.sh", "#!/bin/sh\nsleep 0.5\n");
        var s = Play(Open("cube-demo") + "click actionButton\nscreen\nwait 1.5\nscreen", home).Split("> screen");
        Assert.Contains("Info/backButton [button, not interactable]", s[1]);
        Assert.Contains("cube-demo exited", s[1]);
        Assert.Contains("Info/backButton [button]", s[2]);
    }

    [Fact]
    public void UpdateDownloadsTheProgramAgainWhileOnline()
    {
        string home = NewHome();
        Install(home, "Apps/demo.sh", "old");
        // The stored value is itself JSON text, hence the doubled escapes; it lists cube-demo
        // under UpdateItems, and the update is expected to remove it.
        Install(home, "prefs.json", "{\"UpdateItems\":\"{\\\"l\\\":[\\\"cube-demo\\\"]}\"}");
        string output = Play(Open("cube-demo") + "call Info OnUpdateAreaTouch\nwait 1\nscreen", home);
        Assert.Contains("demo program running", File.ReadAllText(Data(home, "Apps/demo.sh")));
        Assert.DoesNotContain("cube-demo", File.ReadAllText(Data(home, "prefs.json")));
        // The expected button state follows the test machine's own network status, so this check
        // holds either way.
        Assert.Contains("updateButton [button" + (NetworkInterface.GetIsNetworkAvailable() ? "]" : ", not interactable]"), output);
    }

    [Fact]
    public void AVideoDownloadsThenPlaysOnTheDisplay()
    {
        string home = NewHome();
        string output = Play(Open("ocean-waves") + "click actionButton\nwait 1\nscreen", home);
        // The downloaded video is handed to the display, whose line names the file under the data
        // folder, and the button returns to Launch.
        Assert.Contains("Display shows " + Data(home, "Apps/ocean.mp4"), output);
        Assert.Contains("actionButton/Text: Launch", output);
    }

    [Fact]
    public void UninstallDeletesTheDownload()
    {
        string home = NewHome();
        Install(home, "Apps/demo.sh", "");
        var s = Play(Open("cube-demo") + "screen\ncall Info OnUninstallAreaTouch\nscreen", home).Split("> screen");
        Assert.Contains("Info/uninstallButton [button]", s[1]);
        Assert.Contains("messageText: <i>Cube Demo</i> is uninstalled!", s[2]);
        foreach (string button in new[] { "uninstallButton", "browserFileButton", "createShortcutButton" })
        {
            Assert.Contains(button + " [button, not interactable]", s[2]);
        }
        Assert.False(File.Exists(Data(home, "Apps/demo.sh")));
    }

    [Fact]
    public void AShortcutIsMadeOnTheDesktopThenRevealed()
    {
        string home = NewHome();
        Install(home, "Apps/demo.sh", "");
        // The second touch, once the shortcut exists, opens the desktop folder at once (piece 1);
        // the third, on dust-planet, which has no download, fails, and its message shows at the
        // next screen (piece 2).
        var s = Play(Open("cube-demo") + "call Info OnCreateShortcutAreaTouch\nscreen\ncall Info OnCreateShortcutAreaTouch\nwait 0.3\n" + Open("dust-planet") + "call Info OnCreateShortcutAreaTouch\nscreen", home).Split("> screen");
        Assert.Contains("messageText: The Shortcut of <i>Cube Demo</i> has been created at your desktop!", s[1]);
        Assert.Contains("createShortcutButton/Text: Browser shortcut", s[1]);
        // The desktop entry is a symbolic link to the file in the data folder.
        Assert.Equal(Data(home, "Apps/demo.sh"), new FileInfo(Path.Combine(home, "Desktop/demo.sh")).LinkTarget);
        Assert.Contains("xdg-open: " + Path.Combine(home, "Desktop"), s[1]);
        Assert.Contains("messageText: Failed to find <i>Dust Planet</i> in local computer", s[2]);
    }

    [Fact]
    public void AShortcutThatCantBeMadeSaysSo()
    {
        string home = NewHome();
        Install(home, "Apps/demo.sh", "");
        Directory.Delete(Path.Combine(home, "Desktop"));
        Assert.Contains("messageText: The Shortcut of <i>Cube Demo</i> fails to be created", Play(Open("cube-demo") + "call Info OnCreateShortcutAreaTouch\nscreen", home));
    }

    [Fact]
    public void LocalFileOpensTheDownloadsFolderOrCancelsWithoutOne()
    {
        string home = NewHome();
        // Split on the touch command: piece 1 runs from the first touch, made before anything is
        // downloaded, and piece 2 from the second, after the action button fetched the program.
        var s = Play(Open("cube-demo") + "call Info OnLocalFileAreaTouch\nclick actionButton\nwait 1\ncall Info OnLocalFileAreaTouch\nwait 0.3", home).Split("> call Info OnLocalFileAreaTouch");
        Assert.Contains("Sound: Cancel", s[1]);
        Assert.Contains("Sound: Click", s[2]);
        Assert.Contains("xdg-open: " + Data(home, "Apps"), s[2]);
    }

    [Fact]
    public void ProgressIsNothingMissingTheFractionReceivedPartialAndWholeComplete()
    {
        // Runs in the test process: data goes to a fresh folder through XDG_CONFIG_HOME, and a
        // bare TCP listener on a free loopback port acts as the HTTP proxy, so the test writes the
        // response itself.
        System.Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Directory.CreateTempSubdirectory().FullName);
        var server = new TcpListener(IPAddress.Loopback, 0);
        server.Start();
        HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)server.LocalEndpoint).Port);
        var item = new DownloadableItem { platformType = "Linux", url = "http://library.renvoza.com/files/part.sh" };
        Assert.Equal(0, item.GetProgress());
        var card = new GameObject("Card").AddComponent<CardBridge>();
        ViewManager.Layout(card);
        card.StartCoroutine(DownloadManager.Download(item, true));
        card.StartActionProgressUpdate(item);
        using var stream = server.AcceptTcpClient().GetStream();
        // Content-Length promises 4 bytes but only 2 arrive: progress must read 2/4 = 0.5, shown
        // as 50%, and the file must not yet exist at its final path.
        stream.Write("HTTP/1.1 200 OK\r\nContent-Length: 4\r\n\r\nab"u8);
        RunUntil(() => card.actionButton.GetComponentInChildren<Text>().text == "50%");
        Assert.Equal(0.5f, item.GetProgress());
        Assert.False(File.Exists(item.GetPath()));
        // The last 2 bytes complete the body, so the download ends with progress 1 and the whole
        // text in the file.
        stream.Write("cd"u8);
        RunUntil(() => !DownloadManager.IsDownloading(item));
        Assert.Equal(1, item.GetProgress());
        Assert.Equal("abcd", File.ReadAllText(item.GetPath()));
    }

    static void RunUntil(System.Func<bool> done)
    {
        // At most 500 frames with 10 ms sleeps, about 5 s plus frame time; reaching the limit
        // fails nothing by itself, the assertions after it do.
        for (int i = 0; i < 500 && !done(); i++)
        {
            Host.RunFrame();
            Thread.Sleep(10);
        }
    }
}
