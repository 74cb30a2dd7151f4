/*
 * Tests start-up: the search view, deep links given at launch or later, handing a link to a
 * running instance, and going back from settings.
 */
using System.Threading;
using System.Threading.Tasks;
using Xunit;
using static Player;

public class StartTests
{
    [Fact]
    public void StartShowsTheSearchView() =>
        Assert.Contains("MainCanvas/Search/titleText: What would you like to search for?", Play("screen"));

    [Fact]
    public void DeepLinksOpenTheItemPageAndOtherLinksOnlyWarn()
    {
        // The launch argument opens cube-demo; a foreign scheme and a missing item only warn,
        // leaving Ocean Waves on screen.
        var s = Play("wait 1\nscreen\n" + Open("ocean-waves") + "screen\nlink other://lib/browseritemcube-demo\n" + Open("missing") + "screen", null, null, "lgf://lib/browseritemcube-demo").Split("> screen");
        Assert.Contains("Info/titleText: Cube Demo", s[1]);
        Assert.Contains("Info/cardBridge/descriptionText: A cube to turn and throw.", s[1]);
        Assert.Contains("Info/titleText: Ocean Waves", s[2]);
        Assert.Contains("Warning: unrecognized deep link: other://lib/browseritemcube-demo", s[2]);
        Assert.Contains("Warning: No catalogue item missing", s[2]);
        Assert.Contains("Info/titleText: Ocean Waves", s[3]);
    }

    [Fact]
    public async Task ASecondInstanceHandsItsLinkToTheRunningOne()
    {
        string home = NewHome();
        // The first instance lives about 4 s; the second starts 2 s in with the same home, hands
        // over its link and does not load the main scene itself.
        var first = Task.Run(() => Play("wait 4\nscreen", home));
        Thread.Sleep(2000);
        Assert.DoesNotContain("load main scene", Play("", home, null, "lgf://lib/browseritemstage-show"));
        Assert.Contains("Info/titleText: Stage Show", await first);
    }

    [Fact]
    public void BackPopsTheViewWithCancelAndPlayClickClicks()
    {
        var s = Play(Settings + "call Settings OnBackAreaTouch\nscreen\ncall Search PlayClick").Split("> screen");
        Assert.Contains("Sound: Cancel", s[0]);
        Assert.DoesNotContain("MainCanvas/Settings", s[1]);
        Assert.Contains("Sound: Click", s[1]);
    }
}
