/*
 * Tests the settings view and its overlays: the audio and kill toggles kept across restarts, debug
 * logging, the version text, link areas, memory management folders and quitting. Tests sharing a
 * home run the player twice to check what was stored.
 */
using System.IO;
using System.Text.RegularExpressions;
using Xunit;
using static Player;

public class SettingsTests
{
    [Fact]
    public void TheAudioToggleMutesAndIsRemembered()
    {
        string home = NewHome();
        // Piece 0 covers muting and the click played after it, so no sound line may appear.
        var s = Play(Settings + "click audioToggle\ncall Settings PlayClick\ncall Settings OnBackAreaTouch\n" + Settings + "screen", home).Split("> screen");
        Assert.DoesNotContain("Sound:", s[0]);
        Assert.Contains("audioToggle [off]", s[1]);
        // The restart shows the stored off state; turning audio on again lets the click sound.
        string restarted = Play(Settings + "screen\nclick audioToggle\ncall Settings PlayClick", home);
        Assert.Contains("audioToggle [off]", restarted);
        Assert.Contains("Sound: Click", restarted);
    }

    [Fact]
    public void KillOnCloseIsRememberedAndStopsTheProgramWhenThePageCloses()
    {
        string home = NewHome();
        Install(home, "Apps/demo.sh", "#!/bin/sh\nsleep 30\n");
        Play(Settings + "click killToggle", home);
        // The script would run 30 s; leaving the page must stop it, which also keeps the output
        // from staying open.
        string output = Play(Settings + "screen\n" + Open("cube-demo") + "click actionButton\ncall Info OnBackAreaTouch", home);
        Assert.Contains("killToggle [on]", output);
        Assert.Contains("Stopped cube-demo", output);
    }

    [Fact]
    public void DebugDisplayLogsRequestsWhileOnAndTheDebugCanvasCollectsTheLog()
    {
        // The first debug switch logs requests and the second collects the log in the debug
        // canvas; the ocean search runs after logging is off.
        string output = Play(Settings + "call Settings OnDebugDisplayAreaTouch true\ncall Settings OnDebugDisplayAreaTouch2 true\ntype searchInputField cube\nwait 1\nscreen\ncall Settings OnDebugDisplayAreaTouch false\ntype searchInputField ocean\nwait 1");
        Assert.Contains("Received 1 items for http://library.renvoza.com/search/?q=cube", output);
        Assert.Contains("Startup/debugCanvas/debugText: Request http://library.renvoza.com/search/?q=cube", output);
        Assert.DoesNotContain("Request http://library.renvoza.com/search/?q=ocean", output);
    }

    [Fact]
    public void TheVersionShowsAndTheDebugControlsAreHidden()
    {
        string output = Play(Settings + "screen");
        // The version appears as major.minor.build, taken from the assembly holding
        // VersionManager.
        Assert.Contains("Settings/versionText: v" + typeof(VersionManager).Assembly.GetName().Version.ToString(3), output);
        Assert.DoesNotContain("debugRootObject", output);
    }

    [Fact]
    public void LinkAreasOpenTheirAddresses()
    {
        string output = Play(Settings + "call Settings OnTermsOfServiceAreaTouch\ncall Settings OnPrivacyPolicyAreaTouch\ncall Settings OnFeedbackAreaTouch\ncall Settings OnWebsiteAreaTouch\ncall Settings OnTwitterAreaTouch\ncall Settings OnInstagramAreaTouch\ncall Settings OnSubmitAreaTouch");
        // One address is opened per link area, seven in all, and one of the touches plays the
        // feedback sound.
        Assert.Equal(7, Regex.Matches(output, "OpenURL: https?://").Count);
        Assert.Contains("Sound: Feedback", output);
    }

    [Fact]
    public void OverlaysStayOverSettingsAndExitQuits()
    {
        // The quit button ends the player, so the wait and the last screen never run and the
        // output ends with the click.
        string output = Play(Settings + "call Settings OnMemoryManagementAreaTouch\nscreen\ncall MemoryManagement OnBackAreaTouch\ncall Settings OnLaunchRendererAreaTouch\ncall Settings OnQuitAreaTouch\ncall Exit OnBackAreaTouch\ncall Settings OnQuitAreaTouch\nscreen\nclick quitButton\nwait 1\nscreen");
        var s = output.Split("> screen");
        Assert.Contains("MainCanvas/MemoryManagement/appDirectoryPathText", s[1]);
        Assert.Contains("MainCanvas/Settings/versionText", s[1]);
        Assert.Contains("Display shows the screen saver", s[1]);
        // Exit was opened, closed and opened again, and exactly one quit button shows.
        Assert.Single(Regex.Matches(s[2], @"Exit/quitButton \["));
        Assert.EndsWith("> click quitButton\n", output);
    }

    [Fact]
    public void FoldersMigrateTheirFilesAndRestore()
    {
        string home = NewHome();
        // A 60-character folder name, so the path is shown shortened.
        string apps = Path.Combine(home, new string('a', 60));
        Install(home, "Apps/demo.sh", "");
        Install(home, "Cache/cube-2d.png", "");
        const string memory = Settings + "call Settings OnMemoryManagementAreaTouch\n";
        // In order: move the apps folder to the long path, pick prefs.json, a file, as the cache
        // folder, then cancel an apps choice by answering with no folder, which leaves an empty
        // message.
        var s = Play(memory + "call MemoryManagement OnUpdateAppDirectoryAreaTouch\nfolder " + apps + "\nwait 0.3\nscreen\ncall MemoryManagement OnUpdateCacheDirectoryAreaTouch\nfolder " + Data(home, "prefs.json") + "\ncall MemoryManagement OnUpdateAppDirectoryAreaTouch\nfolder\nwait 0.2\nscreen", home).Split("> screen");
        // The shortened path keeps the first 25 and the last 25 characters around " ... "; the
        // last 25 all fall in the 60 a's.
        Assert.Contains("appDirectoryPathText: " + apps.Substring(0, 25) + " ... " + new string('a', 25) + "\n", s[1]);
        Assert.Contains("appDirectoryMessageText: MIGRATED", s[1]);
        Assert.True(File.Exists(Path.Combine(apps, "demo.sh")));
        Assert.Contains("cachedirectoryMessageText: INVALID PATH", s[2]);
        Assert.Contains("appDirectoryMessageText: \n", s[2]);
        // A second run clears the cache and restores both default folders, moving demo.sh back.
        string restored = Play(memory + "call MemoryManagement OnClearCacheAreaTouch\ncall MemoryManagement OnRestoreDefaultsAreaTouch\nwait 0.3\nscreen", home);
        Assert.Equal(2, Regex.Matches(restored, "MessageText: MIGRATED").Count);
        Assert.True(File.Exists(Data(home, "Apps/demo.sh")));
        Assert.Empty(Directory.GetFiles(Data(home, "Cache")));
    }
}
