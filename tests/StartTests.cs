/*
 * Starts EmptyApp on a freshly written site, checks what it loads and shows, then checks that each
 * tap restarts the inactivity timeout before the app navigates home.
 */
using Xunit;

public class StartTests
{
    [Fact]
    public void EmptyAppShowsTheContentOnTheTerrainAndGoesHomeAfterTheTimeout()
    {
        string lRoot = TerrainFolder.WriteSite();
        PlayerHost lPlayer = new PlayerHost();

        string lStart = lPlayer.Start("EmptyApp", lRoot) + lPlayer.Execute("wait 10");
        string lScreen = lPlayer.Execute("screen");

        Assert.Contains("Application prête", lStart);
        Assert.Contains("map Point /home/poi at (0.8, 2.1, -0.8)", lScreen);
        Assert.Contains("map Track /home/sentier at (2.3, 1.5, -2.3)", lScreen);
        Assert.Contains("map Zone /home/zone at (3.9, 4.0, -1.2)", lScreen);
        Assert.Contains("terrain World/030000000000", lScreen);

        // Timeout minus 0.1 s, written with a point whatever the culture: each tap followed by
        // this wait stays under the timeout, and the final 0.2 s goes 0.1 s past it.
        string lAlmost = "wait " + (Config.Other.Timeout - 0.1f).ToString(System.Globalization.CultureInfo.InvariantCulture);
        Assert.DoesNotContain("Navigate to : /", lPlayer.Execute("tap 10 10") + lPlayer.Execute(lAlmost));
        Assert.DoesNotContain("Navigate to : /", lPlayer.Execute("tap 10 10") + lPlayer.Execute(lAlmost));
        Assert.Contains("Navigate to : /", lPlayer.Execute("wait 0.2"));
    }
}
