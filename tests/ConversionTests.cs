/*
 * Checks the Lambert-93 projection both ways against reference points: the projection origin, a
 * point in Paris, and that Paris point's projected coordinates turned back into longitude and
 * latitude.
 */
using Xunit;

public class ConversionTests
{
    [Fact]
    public void Lambert93MatchesIgnReferencePointsBothWays()
    {
        GPSCoords lOrigin = Conversion.WGS84ToLambert93(new GPSCoords(3f, 46.5f));
        GPSCoords lParis = Conversion.WGS84ToLambert93(new GPSCoords(2.3522f, 48.8566f));
        GPSCoords lBack = Conversion.Lambert93ToWGS84(new GPSCoords(652469f, 6862035f));

        // Precision 0 compares whole metres.
        Assert.Equal(700000f, lOrigin.x, 0);
        Assert.Equal(6600000f, lOrigin.y, 0);
        Assert.InRange(lParis.x, 652400f, 652550f);
        Assert.InRange(lParis.y, 6861950f, 6862100f);
        Assert.Equal(2.3522f, lBack.longitude, 2);
        Assert.Equal(48.8566f, lBack.latitude, 2);
    }
}
