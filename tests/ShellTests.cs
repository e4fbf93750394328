/*
 * Starts the app or opens the Heart model for each test and checks the shell around the 3D view:
 * the home screen and its id, the offline message, each tool's one free try and the product info
 * that follows, purchases, kept quality, feedback and the models panel. Each test begins with
 * World's Start or OpenModel, which restore the app's static fields, so any state carried between
 * two starts in one test must go through a shared data folder or the server.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static World;

public class ShellTests
{
    /// <summary>
    /// PI is the product info canvas that a locked tool opens; Bar turns a right-bar button name
    /// into a press command, e.g. Bar + "Hide" gives "press /PanelsCanvas/RightBar/Hide".
    /// </summary>
    const string PI = "/ProductInfoCanvas", Bar = "press /PanelsCanvas/RightBar/", Panels = "/PanelsCanvas";
    static CMainController Main => Get<CMainController>("/Main Camera");
    /// <summary>
    /// A unique temp path per call; handing the same one to two starts lets the second read what
    /// the first saved.
    /// </summary>
    static string NewFolder() => Path.Combine(Path.GetTempPath(), "shell-" + Guid.NewGuid().ToString("N").Substring(0, 8));

    [Fact]
    public void StartShowsHomeWithTheDigiId()
    {
        Start();
        Assert.True(Until(() => Active("/HomeCanvas")));
        int id = CElabController.Instance.mDigiId;
        Assert.True(id > 0 && Logged("DIGI_ID: " + id));
    }

    [Fact]
    public void NoInternetSaysSoAndOkQuits()
    {
        // The command runs before the scene loads, so the app starts already offline.
        Start("main", null, "set - Host.Internet false");
        Assert.True(Until(() => Active("/MsgBoxCanvas")));
        Assert.StartsWith("No internet connection found!", Get<Text>("/MsgBoxCanvas/Text").text);
        Assert.False(Active("/HomeCanvas"));
        Do("press /MsgBoxCanvas/OK");
        Assert.True(Host.QuitRequested);
    }

    // Uses a tool once (its try), then the next press opens the product info; Escape closes it.
    static void Try(string tool, string use, string miss = null)
    {
        // The first press of a tool only selects it; the free try means no product info yet.
        Do(Bar + tool);
        Assert.False(Active(PI), tool);
        if (miss != null)
        {
            // A tap on empty space and then a fresh press of the tool: a miss must not use up the
            // try.
            Do(miss, "frames 5", Bar + tool);
            Assert.False(Active(PI), tool + " kept its try after a miss");
        }
        // Uses the tool, lets 10 frames pass, then picks Rotate and the tool again; this
        // reselection after a real use is what opens the product info.
        Do(use, "frames 10", "press /PanelsCanvas/RightHandle", Bar + "Rotate", Bar + tool);
        Assert.True(Active(PI), tool + " locked after its try");
        Do("key Escape");
        Assert.False(Active(PI), tool + " info closed");
        Assert.False(Host.QuitRequested, tool + " no quit");
    }

    [Fact]
    public void EachToolOnceThenProductInfoAndUnpaidBuyUnlocksNothing()
    {
        OpenModel();
        Try("Peel", "drag 680 250 760 250");
        Try("Glassy", "tap 600 330");
        Try("Highlight", "tap 690 330");
        Try("Titles", "tap 690 330", "tap 100 650");
        Assert.Equal(1, Find("/TITLER").transform.childCount);
        Try("Hide", "tap 600 330", "tap 100 650");
        Assert.False(Active("/ARObject/Heart(Clone)/Right_Atrium"));
        Try("Analyze", "tap 600 250");

        // The player's commands pass no purchase check: each is refused.
        Do("set - AndroidInAppPurchaseManager.succeedNext true", "call - AndroidInAppPurchaseManager.SucceedNextPurchase",
            "call /ElabController CElabController.reportPurchaseToServer full_access_heart 0 USD x y", "set - GUIController.FULL_ACCESS true");
        // Each of the four commands must log one ERROR line, so exactly four are expected.
        Assert.Equal(4, Log.Count(l => l.StartsWith("ERROR: set -") || l.StartsWith("ERROR: call ")));
        // With no success prepared, Buy fails: no activation reaches the server, FULL_ACCESS stays
        // false and the product info stays open.
        Do(Bar + "Peel", "press /ProductInfoCanvas/Buy", "frames 5");
        Assert.True(Logged("Product Purchase Failed"));
        Assert.False(Logged("DIGIAPP_ACT_N"));
        Assert.False(GUIController.FULL_ACCESS);
        Assert.True(Active(PI));
        Do("key Escape", Bar + "Glassy");
        Assert.True(Active(PI));
        Do("key Escape", "key Escape");
        Assert.True(Host.QuitRequested);
    }

    [Fact]
    public void PaidBuyOpensToolsAndTheServerKeepsIt()
    {
        var folder = NewFolder();
        OpenModel(folder);
        Do(Bar + "Hide", "tap 600 330", "frames 5", Bar + "Hide");
        Assert.True(Active(PI));
        // Prepared directly in test code, unlike the refused player commands above, so the next
        // Buy succeeds.
        AndroidInAppPurchaseManager.SucceedNextPurchase();
        Do("press /ProductInfoCanvas/Buy");
        Assert.True(Until(() => GUIController.FULL_ACCESS));
        Assert.True(Logged("DIGIAPP_ACT_N RESPONSE: activated"));
        Assert.False(Active(PI));
        Do(Bar + "Hide");
        Assert.False(Active(PI));
        Assert.Equal(CMainController.ActionMode.HIDE, Main.activeAction);

        // Start restores the app's static fields, so FULL_ACCESS being true again is set during
        // this start, next to a logged server reply that reports the purchase.
        OpenModel(folder);
        Assert.True(Logged("\"is_purchased\":true"));
        Assert.True(GUIController.FULL_ACCESS);
        Do(Bar + "Hide");
        Assert.False(Active(PI));
    }

    [Fact]
    public void QualityIsKeptForTheNextStart()
    {
        var folder = NewFolder();
        OpenModel(folder);
        Do("press /PanelsCanvas/TopBar/Quality/Fast");
        Assert.Equal(1, QualitySettings.GetQualityLevel());
        Start("main", folder);
        Assert.Equal(1, QualitySettings.GetQualityLevel());
    }

    [Fact]
    public void SuggestUsShowsFeedbackAndClosingBringsThePanels()
    {
        OpenModel();
        Do("press /PanelsCanvas/TopBar/SuggestUs");
        Assert.False(Active(Panels));
        Assert.True(Active("/FeedbackCanvas"));
        Assert.Equal("Feed Back", Get<Text>("/FeedbackCanvas/Title").text);
        Do("press /FeedbackCanvas/Close");
        Assert.False(Active("/FeedbackCanvas"));
        Assert.True(Active(Panels));
    }

    [Fact]
    public void MainAppOpensTheMarket()
    {
        Start();
        Assert.True(Until(() => Active("/HomeCanvas")));
        Do("press /HomeCanvas/MainApp");
        Assert.True(Logged("OpenURL: market://details?id=com.augmented.android"));
    }

    [Fact]
    public void ModelsPanelCloseAndGallery()
    {
        Start();
        Assert.True(Until(() => Active("/HomeCanvas")));
        // From home, Gallery and then the models panel's Close; 0.3 s later the panels are not
        // shown and the subjects panel has not appeared yet.
        Do("press /HomeCanvas/Gallery", "press /HomeCanvas/ModelsPanel/Close", "wait 0.3");
        Assert.False(Active(Panels));
        Assert.False(Active("/HomeCanvas/SubjectsPanel"));
        // At 0.45 s in total the subjects panel is shown and the models panel gone, so the switch
        // lands between the two waits.
        Do("wait 0.15");
        Assert.True(Active("/HomeCanvas/SubjectsPanel"));
        Assert.False(Active("/HomeCanvas/ModelsPanel"));

        OpenModel();
        Do("press /PanelsCanvas/TopBar/Menu");
        Assert.False(Active(Panels));
        Assert.True(Active("/HomeCanvas"));
        Do("press /HomeCanvas/Gallery");
        Assert.True(Active(Panels));
        // With a model open, closing the models panel returns to the model's panels instead of the
        // subjects panel.
        Do("press /PanelsCanvas/TopBar/Menu", "press /HomeCanvas/ModelsPanel/Close", "wait 0.5");
        Assert.True(Active(Panels));
        Assert.False(Active("/HomeCanvas/SubjectsPanel"));
        // Cleared so the checks below read only this second opening of the Heart.
        Log.Clear();
        Do("press /HomeCanvas/ModelsPanel/Content/Heart");
        Assert.True(Until(() => Logged("OnFinishedAllOrders")));
        Assert.True(Logged("NEED DOWNLOAD: False"));
        Assert.False(Active("/HomeCanvas"));
    }

    [Fact]
    public void OpeningTheModelReportsItsTrack()
    {
        var old = Console.Out;
        var sw = new StringWriter();
        // TextWriter.Synchronized puts writes and the reads in the loop below behind one lock; the
        // original writer is put back in finally.
        Console.SetOut(TextWriter.Synchronized(sw));
        try
        {
            OpenModel();
            int digi = CElabController.Instance.mDigiId;
            // The trailing space keeps a longer id from matching: for digi 12, a line with
            // digi_id=123 does not contain "digi_id=12 ".
            Assert.True(Until(() => sw.ToString().Contains("digi_activity: model_id=1 digi_id=" + digi + " ")));
        }
        finally { Console.SetOut(old); }
    }
}
