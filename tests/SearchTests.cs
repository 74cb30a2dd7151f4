/*
 * Tests the search view: terms and tags filling the grid, clearing, the portrait layout's own
 * field, the on-screen keyboard on a pro workstation, opening a result and a failed request.
 */
using System.Text.RegularExpressions;
using Xunit;
using static Player;

public class SearchTests
{
    [Fact]
    public void ATermFillsTheGridAndNoMatchLeavesTheEmptyHint()
    {
        // Each search gets a 1 s wait for its results before the screen.
        var s = Play("type searchInputField cube\nwait 1\nscreen\ntype searchInputField zzz\nwait 1\nscreen").Split("> screen");
        Assert.Contains("Search/gridRoot/cube-demo/titleText: Cube Demo", s[1]);
        Assert.Contains("Search/titleText: Showing results for: cube", s[1]);
        Assert.DoesNotContain("emptyHintAreaRoot", s[1]);
        Assert.Contains("Search/emptyHintAreaRoot", s[2]);
        Assert.DoesNotContain("gridRoot/", s[2]);
    }

    [Fact]
    public void ATagSearchLooksInTheTagsAlone()
    {
        string output = Play("type searchInputField #red\nwait 1\nscreen");
        Assert.Contains("gridRoot/dust-planet", output);
        Assert.DoesNotContain("gridRoot/red-nebula", output);
    }

    [Fact]
    public void AnEmptyTermClearsTheGrid()
    {
        // type with no text sets an empty term, and the grid is already clear without a wait.
        var s = Play("type searchInputField a\nwait 1\nscreen\ntype searchInputField\nscreen").Split("> screen");
        Assert.Contains("gridRoot/cube-demo", s[1]);
        Assert.DoesNotContain("gridRoot/", s[2]);
    }

    [Fact]
    public void InPortraitTheViewsOwnFieldSearches()
    {
        // These arguments give a portrait screen of 1080 x 1920.
        var s = Play("screen\ncall Search OnSearchTermChanged cube\nscreen\ntype Search/inputField cube\nwait 1\nscreen\ncall Search OnClear\nscreen", null, null, "-screen-width", "1080", "-screen-height", "1920").Split("> screen");
        Assert.DoesNotContain("clearButtonRootObject", s[1]);
        Assert.Contains("Search/clearButtonRootObject", s[2]);
        Assert.Contains("gridRoot/cube-demo", s[3]);
        Assert.Contains("Search/inputField: \n", s[4]);
    }

    [Fact]
    public void OnAProWorkstationTheKeyboardHandsTheTermOverOnce()
    {
        string output = Play(Settings + "call Settings OnDebugDisplayAreaTouch true\ncall Settings OnBackAreaTouch\nclick searchInputField\ntype searchInputField cube\nwait 1\nscreen\ncall Search OnClear", null, null, "-proworkstation");
        Assert.Contains("On-screen keyboard open for searchInputField", output);
        // Exactly one logged search request: the keyboard hands the term to the search once.
        Assert.Single(Regex.Matches(output, "Request http://library.renvoza.com/search/"));
        Assert.Contains("gridRoot/cube-demo", output);
        Assert.Contains("On-screen keyboard open for inputField", output);
    }

    [Fact]
    public void AResultCardOpensItsPage() =>
        Assert.Contains("Info/titleText: Ocean Waves", Play("type searchInputField ocean\nwait 1\nclick gridRoot/ocean-waves\nscreen"));

    [Fact]
    public void AFailedRequestWarnsAndListsNothing()
    {
        // A free port with nothing listening serves as the proxy, so the request fails.
        string output = Play("type searchInputField cube\nwait 1\nscreen", null, "http://127.0.0.1:" + FreePort());
        Assert.Contains("Warning: Request failed: http://library.renvoza.com/search/?q=cube", output);
        Assert.DoesNotContain("gridRoot/", output);
    }
}
