/*
 * Tests the item page: what it shows, paging through search results, bookmarks, share links and
 * the hints for hidden settings. Each test scripts a player process and reads its output split on
 * "> screen".
 */
using Xunit;
using static Player;

public class ItemPageTests
{
    [Fact]
    public void APageShowsTheItemAndClosingItLogsTheView()
    {
        string home = NewHome();
        // Piece 0 ends before the first screen, so it holds the display line from opening
        // cube-demo; piece 1 also holds what opening stage-show printed, the view log for
        // cube-demo and the screen saver, and piece 2 is stage-show's page.
        var s = Play(Open("cube-demo") + "screen\n" + Open("stage-show") + "screen", home).Split("> screen");
        Assert.Contains("Display shows " + Data(home, "Cache/cube-3d.png"), s[0]);
        foreach (string line in new[] { "cardBridge/titleText: Cube Demo", "Info/titleText: Cube Demo", "descriptionText: A cube to turn and throw.",
            "creatorsText: Ada Lane", "pageNumberText: 1/1", "madeWithText: Unity", "buttonDescriptionTexts1: Turn left",
            "<b>1536 x 2048</b>", "cardBridge/compatibleContainter", "cardBridge/previewImage [image]" })
        {
            Assert.Contains(line, s[1]);
        }
        Assert.Contains("Analytics: ContentViewed id=cube-demo, duration=", s[1]);
        Assert.Contains("Display shows the screen saver", s[1]);
        Assert.Contains("<b>Best Available</b>", s[2]);
        Assert.Contains("<b>High</b>", s[2]);
    }

    [Fact]
    public void PagingMovesThroughTheResultsWithinTheirBounds()
    {
        // The search for e gives five results, ocean-waves second: next, RightArrow and LeftArrow
        // move one page each (1, 2, 3, 2), and three more nexts reach 5/5, where next is disabled.
        var s = Play("type searchInputField e\nwait 1\nclick gridRoot/cube-demo\nscreen\nclick nextButton\nscreen\nwait 0.3\nkey RightArrow\nscreen\nclick actionButton\nwait 0.3\nkey LeftArrow\nscreen\nclick nextButton\nclick nextButton\nclick nextButton\nscreen").Split("> screen");
        Assert.Contains("pageNumberText: 1/5", s[1]);
        Assert.Contains("previousButton [button, not interactable]", s[1]);
        Assert.Contains("Info/titleText: Ocean Waves", s[2]);
        Assert.Contains("pageNumberText: 3/5", s[3]);
        // Piece 3 also covers the action button and LeftArrow, so neither may print an exception.
        Assert.DoesNotContain("Exception", s[3]);
        Assert.Contains("pageNumberText: 2/5", s[4]);
        Assert.Contains("pageNumberText: 5/5", s[5]);
        Assert.Contains("nextButton [button, not interactable]", s[5]);
        Assert.Contains("<b>Best Available</b>", s[5]);
    }

    [Fact]
    public void ABookmarkTogglesAndOutlivesARestart()
    {
        string home = NewHome();
        var s = Play(Open("cube-demo") + "click bookmarkButton\nscreen\nclick bookmarkButton\nscreen\nclick bookmarkButton", home).Split("> screen");
        Assert.Contains("bookmarkButton/Text: Bookmarked", s[1]);
        // The newline keeps "Bookmarked" from matching.
        Assert.Contains("bookmarkButton/Text: Bookmark\n", s[2]);
        // A second process with the same home must find the state left by the third click.
        Assert.Contains("bookmarkButton/Text: Bookmarked", Play(Open("cube-demo") + "screen", home));
    }

    [Fact]
    public void AValidLinkIsSharedAndCopiedAndAnInvalidOneShowsNoMore()
    {
        // Piece 1 covers the shares and the copy, piece 2 prints the copied link as the clipboard
        // line, and piece 3 is red-nebula's page.
        var s = Play(Open("cube-demo") + "screen\nclick shareButtons0\nclick shareButtons1\nclick linkButton\nscreen\n" + Open("red-nebula") + "screen").Split("> screen");
        Assert.Contains("cardBridge/moreButtonObject", s[1]);
        Assert.Contains("OpenURL: https://twitter.com/intent/tweet?url=https%3A%2F%2Fshare.example%2Fcube-demo&text=Cube+Demo", s[1]);
        Assert.Contains("OpenURL: https://www.facebook.com/sharer/sharer.php?u=https%3A%2F%2Fshare.example%2Fcube-demo", s[1]);
        Assert.Contains("Analytics: ContentShared id=cube-demo", s[1]);
        Assert.Contains("Clipboard: http://showcase.example/app/cube-demo/", s[2]);
        Assert.DoesNotContain("moreButtonObject", s[3]);
    }

    [Fact]
    public void HiddenSettingsHintsAreRememberedPerItemAndTheMatchHintToggles()
    {
        string home = NewHome();
        Install(home, "Apps/demo.sh", "#!/bin/sh\nsleep 30\n");
        // Hiding is kept per item, so stage-show still shows the settings while cube-demo does
        // not; the script sleeps 30 s, so the closing kill keeps a running program from holding
        // the output open.
        var s = Play(Open("cube-demo") + "click hideSettingsNextTimeToggle\n" + Open("stage-show") + "screen\n" + Open("cube-demo") + "screen\nclick actionButton\nscreen\ncall Info OnHideMatchSettingsAreaTouch\nscreen\nclick killAppButton", home).Split("> screen");
        Assert.Contains("Info/resolutionDialogSettingsContainerRootObject", s[1]);
        Assert.DoesNotContain("resolutionDialogSettingsContainerRootObject", s[2]);
        Assert.Contains("hideSettingsNextTimeToggle [on]", s[2]);
        Assert.Contains("Info/resolutionDialogHintRootObject", s[3]);
        Assert.Contains("matchSettingButton/Text: Show match setting", s[4]);
        Assert.DoesNotContain("resolutionDialogHintRootObject", s[4]);
    }
}
