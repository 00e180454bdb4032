using System;
using System.IO;
using System.Linq;
using SimpleJSON;
using UnityEngine;
using Xunit;

/// <summary>
/// The fiches through BrirelioApp in the player, on the test content tests/data/fiches (a service fiche with three
/// photos, one without media, a static fiche, a ski domain with two stations, three slopes and a ski lift).
/// </summary>
public class FicheTests : IDisposable
{
    /// <summary>
    /// Prefix of every path that the screen dump prints for the menu's contents.
    /// </summary>
    private const string cMenu = "Brirelio/BrirelioMenu/MenuPart/";

    private readonly PlayerHost mPlayer = new PlayerHost();
    private StandInServer mServer;

    public void Dispose()
    {
        mServer?.Dispose();
    }

    /// <summary>The site with the photos, a video and the slope map in Media, these modules, the app started.</summary>
    private string Start(string pModules, int pRoutingPort = 0)
    {
        // Every photo is 300 x 200, and the full-screen check expects a width of 300. The PDF
        // declares /Count 2 with two /Page objects, which the viewer reports as "2 page(s)".
        string lRoot = TerrainFolder.WriteSite("fiches");
        string lMedia = MediaManager.GetInstance().MediaFolder;
        foreach (string lName in new[] { "photo1", "photo2", "photo3" })
        {
            File.WriteAllBytes(Path.Combine(lMedia, lName + ".png"), new Texture2D(300, 200).EncodeToPNG());
        }
        File.WriteAllText(Path.Combine(lMedia, "film.mp4"), "");
        File.WriteAllText(Path.Combine(lMedia, "plan.pdf"), "%PDF-1.4\n1 0 obj << /Type /Pages /Count 2 >> endobj\n2 0 obj << /Type /Page >> endobj\n3 0 obj << /Type /Page >> endobj\n%%EOF");
        JSONNode lConfig = JSON.Parse(File.ReadAllText(Path.Combine(lRoot, Config.cFileName)));
        lConfig["modules"]["activation"] = JSON.Parse(pModules);
        lConfig["modules"]["routing"] = JSON.Parse("{\"ors_url\":\"http://127.0.0.1:" + pRoutingPort + "/\",\"ors_key\":\"" + RoutingTests.cKey + "\"}");
        File.WriteAllText(Path.Combine(lRoot, Config.cFileName), lConfig.ToString());
        return mPlayer.Start("BrirelioApp", lRoot) + mPlayer.Execute("wait 10");
    }

    private string Click(string pTarget)
    {
        // The result is the output of all three commands joined together, so any log from the
        // click is included.
        return mPlayer.Execute("click " + pTarget) + mPlayer.Execute("wait 1") + mPlayer.Execute("screen");
    }

    /// <summary>The text of the QR code that the image shows, read from its pixels by ZXing.</summary>
    private static string DecodeQRCode(GameObject pImage)
    {
        // GetPixels reads the whole texture, so the sprite is expected to show the QR code alone.
        Texture2D lTexture = pImage.GetComponent<UnityEngine.UI.Image>().sprite.texture;
        Color[] lPixels = lTexture.GetPixels();
        byte[] lLuminances = new byte[lPixels.Length];
        // The code is black and white, so the green channel alone is enough for luminance. Gray8
        // needs one byte per pixel. For a 4 x 3 texture, i = 0 (bottom left) lands at (3 - 1 - 0)
        // * 4 + 0 = 8, the start of the last row.
        for (int i = 0; i < lPixels.Length; i++)
        {
            // The texture's rows start at the bottom, the image's at the top.
            lLuminances[(lTexture.height - 1 - i / lTexture.width) * lTexture.width + i % lTexture.width] = (byte)(lPixels[i].g * 255f);
        }
        ZXing.LuminanceSource lSource = new ZXing.RGBLuminanceSource(lLuminances, lTexture.width, lTexture.height, ZXing.RGBLuminanceSource.BitmapFormat.Gray8);
        return new ZXing.QrCode.QRCodeReader().decode(new ZXing.BinaryBitmap(new ZXing.Common.HybridBinarizer(lSource))).Text;
    }

    [Fact]
    public void TheServiceFicheShowsItsBlocsPhotosTravelTimesAndQRCodes()
    {
        mServer = RoutingTests.StartServer(out int lPort);
        Start("{\"JourneyModule\":true,\"IsochroneModule\":true}", lPort);
        Click("Lieux");
        string lFiche = Click("Musée de la montagne");
        const string cFiche = cMenu + "FicheServiceBase(Clone)/";
        Assert.Contains(cFiche + "TitleLine/typeLine/type \"Musée\"", lFiche);
        // Split gives one more part than there are matches, so this counts exactly three notation
        // images.
        Assert.Equal(3, lFiche.Split(cFiche + "TitleLine/typeLine/notation/Image").Length - 1);
        Assert.Contains(cFiche + "DescriptionBloc/Text \"Trois siècles d'alpinisme.\"", lFiche);
        Assert.Contains("ContactBloc/AddressLine/Text \"1 place Verdun\"", lFiche);
        Assert.DoesNotContain("ContactBloc/WebLine", lFiche);
        Assert.Contains("PaymentsEntries/payment \"● Espèces\"", lFiche);
        Assert.Contains("Ouverture_TitleAndTextBloc/Text \"10h-18h\"", lFiche);
        Assert.DoesNotContain("InfoSup_TitleAndTextBloc", lFiche);
        Assert.Contains("Equipment_TitleAndGridTextBloc/Grid/Text \"● Parking\"", lFiche);
        // The first label, "LabelInconnu", names no style: skipped, the rest of the fiche set up.
        Assert.Contains("Labels/Grid/Famille Plus/Text \"Famille Plus\"", lFiche);
        // The screen dump writes line breaks as a literal \n, which is why this is "\\n" in the
        // source.
        Assert.Contains(cFiche + "TimeToGo/Text \"5 min à pied\\n5 min en vélo\\n5 min en voiture\"", lFiche);

        GameObject lFicheObject = GameObject.Find("FicheServiceBase(Clone)");
        Assert.Equal("https://musee.example/billets", DecodeQRCode(lFicheObject.transform.Find("QRCode/QR").gameObject));
        // The invariant culture keeps a decimal point in the geo: URI even under a French locale.
        GPSCoords lGps = Conversion.Lambert93ToWGS84((DataManager.GetInstance().GetNode("musee").MapObject as Point).GPSCoord);
        Assert.Equal("geo:" + lGps.latitude.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + lGps.longitude.ToString(System.Globalization.CultureInfo.InvariantCulture),
            DecodeQRCode(lFicheObject.transform.Find("GoTo/Wrapper/QRCode").gameObject));

        // Holding the right arrow scrolls the three photos.
        RectTransform lItems = (RectTransform)lFicheObject.transform.Find("Medias/ImageViewer/Scroll/Items");
        Assert.Equal(3, lItems.childCount);
        RectTransform lRight = (RectTransform)lFicheObject.transform.Find("Medias/ImageViewer/Right");
        // The centre of the rect in its local space, whatever the pivot, turned into world
        // coordinates for the drag.
        Vector3 lCenter = lRight.TransformPoint(new Vector3(lRight.rect.x + lRight.rect.width / 2f, lRight.rect.y + lRight.rect.height / 2f, 0f));
        float lStart = lItems.anchoredPosition.x;
        // A drag that starts and ends at the same point holds the arrow down.
        mPlayer.Execute("drag " + lCenter.x + " " + lCenter.y + " " + lCenter.x + " " + lCenter.y);
        Assert.True(lItems.anchoredPosition.x < lStart - 20, lStart + " -> " + lItems.anchoredPosition.x);

        string lFullScreen = Click("© Ville");
        Assert.Contains("Brirelio/FullScreenView(Clone)/Title \"Salle 2\"", lFullScreen);
        Assert.Contains("Brirelio/FullScreenView(Clone)/Credits \"© Ville\"", lFullScreen);
        Assert.Contains("Brirelio/FullScreenView(Clone)/Title \"Salle 3\"", Click("Brirelio/FullScreenView(Clone)/Image/Right"));
        // The full-screen view loads the image at its full size, as written in Start.
        Assert.Equal(300, GameObject.Find("FullScreenView(Clone)").GetComponent<FullScreenImages>().imageView.texture.width);
        Assert.DoesNotContain("FullScreenView", Click("Brirelio/FullScreenView(Clone)/Image/Close"));
    }

    [Fact]
    public void TheStripGivenItsMediasAgainShowsThemOnce()
    {
        Start("{}");
        Click("Lieux");
        Click("Musée de la montagne");
        DataNode lMuseum = DataManager.GetInstance().GetNode("musee");
        var lMedias = new System.Collections.Generic.List<MediaInfo>();
        for (int i = 0; i < 3; i++)
        {
            // These are the three medias the fiche already shows, given to the strip a second
            // time.
            lMedias.Add(new MediaInfo(lMuseum.ContentNode["medias"][i]));
        }
        ImageViewer lViewer = UnityEngine.Object.FindObjectOfType<ImageViewer>();
        lViewer.SetItems(lMedias, lMuseum.Behaviour.MainStyle);
        mPlayer.Execute("wait 1");
        // The old items are replaced, not appended. The wait lets Unity's deferred Destroy take
        // effect before the count.
        Assert.Equal(3, lViewer.itemsFather.childCount);
    }

    [Fact]
    public void AVideoPlayerPlayingWhenSetPausesOnOneClickAndFreesItsImageWhenDestroyed()
    {
        Start("{}");
        UIVideoPlayer lPlayer = UIVideoPlayer.CreateVideoPlayer(new GameObject("Strip").AddComponent<RectTransform>());
        lPlayer.Init(true);
        lPlayer.SetVideo("film.mp4");
        Assert.True(lPlayer.Player.isPlaying);
        lPlayer.PlayButton.onClick.Invoke();
        Assert.False(lPlayer.Player.isPlaying);
        RenderTexture lImage = lPlayer.Player.targetTexture;
        // Destroy is deferred to the end of the frame, hence the wait that follows.
        UnityEngine.Object.Destroy(lPlayer.gameObject);
        mPlayer.Execute("wait 0.1");
        // Unity's == is true for a destroyed object, while the C# reference itself stays non-null.
        // That is why this is not Assert.Null.
        Assert.True(lImage == null);
    }

    [Fact]
    public void LanguagesAndPaymentsKeepTheirSizeUnderAScaledCanvas()
    {
        Start("{}");
        // As a canvas scaler does on a screen half the reference size.
        BaseApplication.GetInstance().MainCanvas.transform.localScale = Vector3.one * 0.5f;
        Click("Lieux");
        Click("Musée de la montagne");
        Transform lColumn = UnityEngine.Object.FindObjectOfType<InfosServiceBloc>().transform.Find("Colonne2");
        Transform[] lEntries = lColumn.Find("LanguesBloc/LanguesEntries").Cast<Transform>().Concat(lColumn.Find("PaymentsBloc/PaymentsEntries").Cast<Transform>()).ToArray();
        // Languages and payments together give two entries.
        Assert.Equal(2, lEntries.Length);
        Assert.All(lEntries, pEntry => Assert.Equal(Vector3.one, pEntry.localScale));
    }

    [Fact]
    public void AFicheWithoutMediaShowsNoPhotoAndNoError()
    {
        string lFiche = Start("{}") + Click("Lieux") + Click("Refuge");
        const string cFiche = cMenu + "FicheServiceBase(Clone)/";
        Assert.Contains(cFiche + "DescriptionBloc/Text \"Sans photo.\"", lFiche);
        Assert.DoesNotContain(cFiche + "Medias/ImageViewer", lFiche);
        Assert.DoesNotContain(cFiche + "Photo", lFiche);
        Assert.DoesNotContain(cFiche + "GoTo", lFiche);
        Assert.DoesNotContain(cFiche + "TimeToGo", lFiche);
        Assert.DoesNotContain(cFiche + "InfosServiceBloc/Colonne", lFiche);
        // Any logged error or exception fails the test, not just a missing bloc.
        Assert.DoesNotContain("Error", lFiche);
        Assert.DoesNotContain("Exception", lFiche);
    }

    [Fact]
    public void TheStaticFicheOpensAndSlidesOutOnBack()
    {
        Start("{}");
        Click("Lieux");
        Assert.Contains(cMenu + "FicheStatique(Clone)", Click("À propos"));
        string lBack = Click("Brirelio/BrirelioMenu/NavButtons/Back");
        Assert.DoesNotContain("FicheStatique", lBack);
        Assert.Contains("ItemName \"Refuge\"", lBack);
    }

    [Fact]
    public void TheSkiDomainCountsItsSlopesOpensItsMapAndFiltersItsList()
    {
        // OpenCloseModule gives the open counts and states, and ViewerPDFModule gives the PDF
        // button.
        Start("{\"OpenCloseModule\":true,\"ViewerPDFModule\":true}");
        string lDomain = Click("Domaine du Col");
        const string cDomain = cMenu + "FicheDomaine(Clone)/DomainePart/";
        Assert.Contains(cDomain + "Snow/SnowTop/Text \"2050 m\"", lDomain);
        Assert.Contains(cDomain + "SkiLift/Text \"1/1\"", lDomain);
        Assert.Contains(cDomain + "Slopes/Green/Text \"1/1\"", lDomain);
        Assert.Contains(cDomain + "Slopes/Blue/Text \"0/1\"", lDomain);
        Assert.DoesNotContain(cDomain + "Slopes/Red", lDomain);
        Assert.Contains(cDomain + "Slope/Text \"25 km\"", lDomain);
        Assert.Contains(cDomain + "Activities_TitleAndGridTextBloc/Grid/Text \"● Raquettes\"", lDomain);
        Assert.Contains("map Point /home/domaine/col", lDomain);
        Assert.DoesNotContain("map Track", lDomain);

        string lPdf = Click("Brirelio/Button");
        // The page count comes from the /Count in the plan.pdf written by Start.
        Assert.Contains("Ouverture du PDF plan.pdf : 2 page(s)", lPdf);
        Assert.Contains("Brirelio/ViewerPDF(Clone)/Title \"Domaine du Col\"", lPdf);
        Assert.Contains("Brirelio/ViewerPDF(Clone)/Pages/Page 2", lPdf);
        Assert.DoesNotContain("ViewerPDF(Clone)", Click("Brirelio/ViewerPDF(Clone)/Close"));

        // The list: one folded pack per activity, the slopes by name, each with its opening state.
        string lList = Click(cDomain + "SeeSlopes");
        Assert.Contains("ListPart/SkiSeparator(Clone)/Text \"remontee\"", lList);
        // The packs start folded, so no slope name shows until one is opened.
        Assert.DoesNotContain("ItemName", lList);
        Assert.Contains("map Track /home/domaine/gentianes", lList);
        Assert.Contains("FiltersPart/Stations/Items/StationFilter(Clone)/Text \"Station du Col\"", lList);
        lList = Click("alpin");
        // The slopes are sorted by name: La Combe, then Le Mur, then Les Gentianes.
        Assert.True(lList.IndexOf("\"La Combe\"") < lList.IndexOf("\"Le Mur\"") && lList.IndexOf("\"Le Mur\"") < lList.IndexOf("\"Les Gentianes\""));
        Assert.DoesNotContain("\"Télésiège\"", lList);
        Transform lListPart = GameObject.Find("ListPart").transform;
        // Children 2 to 4 of the list are the three slopes, in the order checked above.
        Assert.Equal(new[] { Color.red, new Color(1f, 150f / 255f, 0f), Color.green }, new[] { 2, 3, 4 }.Select(i => lListPart.GetChild(i).Find("OpenClose").GetComponent<UnityEngine.UI.Image>().color));

        const string cFilters = "Brirelio/BrirelioMenu/MenuPart/FiltersPart/";
        // A colour filter hides that colour's slopes from both the list and the map.
        string lNoGreen = Click(cFilters + "Colors/Green");
        Assert.DoesNotContain("Les Gentianes", lNoGreen);
        Assert.DoesNotContain("map Track /home/domaine/gentianes", lNoGreen);
        string lOpen = Click(cFilters + "Open");
        Assert.DoesNotContain("\"La Combe\"", lOpen);
        Assert.DoesNotContain("\"Le Mur\"", lOpen);
        Assert.Contains("map Track /home/domaine/telesiege", lOpen);
        // A second click turns each filter off again, so the station filter is tried on the full
        // list.
        Click(cFilters + "Colors/Green");
        Click(cFilters + "Open");
        string lStation = Click("Station du Col");
        // CloseWrap appears on a station filter once it is selected.
        Assert.Contains("Stations/Items/StationFilter(Clone)/CloseWrap", lStation);
        Assert.Contains("\"Les Gentianes\"", lStation);
        Assert.DoesNotContain("\"La Combe\"", lStation);

        string lBack = Click("Brirelio/FakeBack");
        Assert.Contains(cDomain + "Title \"Domaine du Col\"", lBack);
        Assert.DoesNotContain("FiltersPart", lBack);
    }

    [Fact]
    public void ATouchedStationOpensItsPopupWhoseButtonShowsOnlyItsSlopes()
    {
        Start("{}");
        Click("Domaine du Col");
        // Each case gives: node id, station name, a slope shown, and a slope hidden by that
        // station's filter.
        foreach (string[] lCase in new[] { new[] { "col", "Station du Col", "gentianes", "combe" }, new[] { "sud", "Station Sud", "combe", "gentianes" } })
        {
            Vector3 lPoint = BaseApplication.GetInstance().CameraMgr.WorldToScreenPoint(DataManager.GetInstance().GetNode(lCase[0]).MapObject.WorldCoordinates);
            string lPopup = mPlayer.Execute("tap " + (int)lPoint.x + " " + (int)lPoint.y) + mPlayer.Execute("wait 1") + mPlayer.Execute("screen");
            Assert.Contains(cMenu + "StationPopup(Clone)/Name \"" + lCase[1] + "\"", lPopup);
            string lList = Click(cMenu + "StationPopup(Clone)/Button");
            Assert.DoesNotContain("StationPopup", lList);
            // The station's filter text followed on the next line by its CloseWrap means this
            // station is the selected one.
            Assert.Contains("StationFilter(Clone)/Text \"" + lCase[1] + "\"" + Environment.NewLine + cMenu + "FiltersPart/Stations/Items/StationFilter(Clone)/CloseWrap", lList);
            Assert.Contains("map Track /home/domaine/" + lCase[2], lList);
            Assert.DoesNotContain("map Track /home/domaine/" + lCase[3], lList);
            // Back to the domain fiche, so the next case starts from the same place.
            Click("Brirelio/FakeBack");
        }
    }

    [Fact]
    public void TheSkiFicheLinksItsConnectedSlopesInTheirColourAndBackKeepsTheDomainsFilters()
    {
        Start("{\"OpenCloseModule\":true}");
        Click("Domaine du Col");
        Click(cMenu + "FicheDomaine(Clone)/DomainePart/SeeSlopes");
        Click("alpin");
        Click("Brirelio/BrirelioMenu/MenuPart/FiltersPart/Colors/Blue");
        string lSlope = Click("Les Gentianes");
        const string cSlope = cMenu + "FicheSki(Clone)/";
        Assert.Contains(cSlope + "TitleLine/Title \"Les Gentianes\"", lSlope);
        Assert.Contains(cSlope + "DescriptionBloc/Text \"Piste large.\"", lSlope);
        Assert.Contains(cSlope + "FromLabels/Buttons/FicheSkiButton(Clone)/Text \"Le Mur\"", lSlope);
        Assert.DoesNotContain(cSlope + "ToLabels", lSlope);
        Assert.Contains("map Track /home/domaine/combe", lSlope);
        // The link takes the connected slope's colour. Le Mur is drawn black.
        Assert.Equal(Color.black, GameObject.Find("FicheSkiButton(Clone)").GetComponent<UnityEngine.UI.Image>().color);

        string lWall = Click("Le Mur");
        Assert.Contains(cSlope + "TitleLine/Title \"Le Mur\"", lWall);
        Assert.DoesNotContain(cSlope + "DescriptionBloc", lWall);
        Click("Brirelio/BrirelioMenu/NavButtons/Back");
        // Two steps back: from Le Mur to Les Gentianes, then to the list.
        Click("Brirelio/BrirelioMenu/NavButtons/Back");
        string lDomain = Click("alpin");
        Assert.Contains("ItemName \"Les Gentianes\"", lDomain);
        // The blue filter set before opening the fiche is still on.
        Assert.DoesNotContain("\"La Combe\"", lDomain);
        // Leaving the domain forgets its filters (they are kept while one of its slopes is open).
        Click("Brirelio/BrirelioMenu/NavButtons/Home");
    }
}
