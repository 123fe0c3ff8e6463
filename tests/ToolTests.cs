using System.Linq;
using com.adjust.sdk;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Conversion tracking: Ads on the main root starts Fox and Adjust and turns conversion ids into their events.</summary>
    public class ToolAdsTests : EngineTest
    {
        /// <summary>Ads as scene 0 holds it: the main root with the Fox and Adjust objects it switches on (once a process, as Ads keeps that static).</summary>
        static void StartAds()
        {
            FoxPlugin.sent.Clear();
            Adjust.trackedEvents.Clear();
            var root = new GameObject("Main Root");
            root.SetActive(false);
            var ads = root.AddComponent<Ads>();
            ads.adFox = new GameObject("AdFox");
            ads.adFox.SetActive(false);
            ads.adAdjust = new GameObject("AdAdjust");
            ads.adAdjust.SetActive(false);
            ads.adAdjust.AddComponent<Adjust>();
            root.SetActive(true);
        }

        [Fact]
        public void SendTurnsAConversionIdIntoFoxAndAdjustEvents()
        {
            StartAds();
            Assert.Equal(AdjustEnvironment.Production, Adjust.config.environment);

            Ads.Send(Ads.CVID.TUTORIAL_CLEAR);

            Assert.Equal(new object[] { 9274 }, FoxPlugin.sent[0].args);
            Assert.Equal("sendEvent", FoxPlugin.sent[1].method);
            Assert.Equal("TUTORIAL_CLEAR", FoxPlugin.sent[1].args[0]);
            var e = Assert.Single(Adjust.trackedEvents);
            Assert.Equal("ADJUST_EVENT_TOKEN_4", e.eventToken);
            Assert.Null(e.revenue);
        }

        [Fact]
        public void SendSaleCarriesTheRevenueToBothTrackers()
        {
            StartAds();

            Ads.SendSale("gem_100", "100 gems", 120.0, "JPY");

            var ltv = FoxPlugin.sent.Single(c => c.method == "sendLtv");
            Assert.Equal(9275, ltv.args[0]);
            Assert.Equal("gem_100", ltv.parameters["_sku"]);
            Assert.Equal("120", ltv.parameters["_price"]);
            Assert.Equal("JPY", ltv.parameters["_currency"]);
            var purchase = FoxPlugin.sent.Single(c => c.method == "sendEventPurchase");
            Assert.Equal(new object[] { "SALE", "", "", "", "gem_100", "100 gems", 120.0, 1, "JPY" }, purchase.args);
            var e = Assert.Single(Adjust.trackedEvents);
            Assert.Equal("ADJUST_EVENT_TOKEN_5", e.eventToken);
            Assert.Equal(120.0, e.revenue);
            Assert.Equal("JPY", e.currency);
        }
    }

    /// <summary>Crash reports carry the signed-in player's id.</summary>
    public class ToolHockeyAppTests : EngineTest
    {
        [Fact]
        public void CrashReportCarriesThePlayerIdGameMainHolds()
        {
            new GameObject("Utilities").AddComponent<NoranecoMain>().UserId = 4242;
            HockeyApp.Create();

            UnityEngine.Debug.LogError("tool test crash");

            var log = System.IO.Directory.GetFiles(HockeyAppAndroid.LogFolder).Select(System.IO.File.ReadAllText).Single();
            Assert.Contains("UserID: 4242", log);
            Assert.Contains("tool test crash", log);
        }
    }

    /// <summary>The error reporter collects the game's error logs and uploads them with debug/log.</summary>
    public class ToolErrorReporterTests : CommTest
    {
        [Fact]
        public void ErrorReporterSendsTheDebugLogThroughDebugLog()
        {
            var root = new GameObject("Main Root");
            root.AddComponent<global::Debug>();
            // Debug's first frame hands out the logs queued before (Debug's queue is static); earlier tests' reporters,
            // still subscribed to its static events, write them to this data folder's log file: start without it.
            PlayerLoop.RunFrame();
            var staleLog = Application.persistentDataPath + "/debug/log";
            if (System.IO.File.Exists(staleLog)) System.IO.File.Delete(staleLog);
            var reporter = root.AddComponent<ErrorReporter>();
            PlayerLoop.RunFrame();

            global::Debug.LogError("tool test failure");
            PlayerLoop.RunFrame();
            reporter.Send();

            Assert.True(RunUntil(() => Server.UploadedLogs.Count > 0));
            Assert.Contains("tool test failure", Server.UploadedLogs[0].ToJsonString());
            Assert.False(System.IO.File.Exists(reporter.logFile));
        }
    }

    /// <summary>The debug launcher's menu items run through their own code. (Its stage-select item only instantiates the
    /// Prefabs/DevUI/DebugStageList prefab, art the tree doesn't ship: Unity's Instantiate throws on the missing asset,
    /// so nothing of that item is reachable past the load.)</summary>
    public class ToolDebugLauncherTests : CommTest
    {
        /// <summary>The launcher as its prefab holds it: a canvas, the widget with its button and row templates.</summary>
        static DebugLauncherController OpenLauncher()
        {
            var go = new GameObject("debugLauncher");
            go.AddComponent<Canvas>();
            var launcher = go.AddComponent<DebugLauncherController>();
            var widget = new GameObject("widget").AddComponent<DebugLauncherWidget>();
            widget.gameObject.AddComponent<RectTransform>();
            widget.bgPanel = new GameObject("bg").AddComponent<RectTransform>();
            widget.container = new GameObject("container").AddComponent<RectTransform>();
            widget.lineParent = new GameObject("lines").AddComponent<RectTransform>();
            widget.lineObject = new GameObject("line");
            widget.lineObject.AddComponent<RectTransform>();
            var viewport = new GameObject("Viewport").AddComponent<RectTransform>();
            viewport.SetParent(widget.lineObject.transform);
            new GameObject("Content").AddComponent<RectTransform>().SetParent(viewport);
            widget.item = new GameObject("item").AddComponent<RectTransform>();
            widget.item.gameObject.AddComponent<UIButton>();
            new GameObject("label").AddComponent<UIText>().transform.SetParent(widget.item.transform);
            widget.closeButton = new GameObject("close").AddComponent<UIButton>();
            launcher.debugLauncherWidget = widget;
            launcher.Init();
            return launcher;
        }

        static void Press(DebugLauncherController launcher, string name)
        {
            launcher.debugLauncherWidget.container.GetComponentsInChildren<UIButton>()
                .Single(b => b.GetComponentInChildren<UIText>().text == name).onUpAction();
        }

        [Fact]
        public void ExpeditionResetAsksTheServerToResetTheExpedition()
        {
            LoadMaster();
            LoadPlayer();
            var launcher = OpenLauncher();

            Press(launcher, "遠征リセット");

            Assert.Contains("EXPEDITION RESET", Toast.SharedInstance().messages);
            Assert.True(RunUntil(() => Server.Requests.Any(r => r.Path.EndsWith("dev/expedition/reset"))));
            Assert.Empty(Server.Document["expedition"].AsObject());
        }
    }
}
