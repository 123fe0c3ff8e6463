using System.Collections.Generic;
using System.Linq;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco;
using Jalsato.Service.Noraneco.GameData;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The sort rules behind the list screens, through the weapon icon list that the weapon screens show.</summary>
    public class UiListSortTests : ServerTest
    {
        // Three weapons of the shipped master's: (id, masterWeaponId, level, createdAt). 1 and 3 are rarity 3, 2 is rarer.
        static readonly int[][] Rows = { new[] { 1, 2000002, 5, 300 }, new[] { 2, 2000013, 1, 100 }, new[] { 3, 2000001, 9, 200 } };

        public UiListSortTests()
        {
            LoadMaster();
        }

        public override void Dispose()
        {
            Jalsato.Service.Noraneco.Master.MasterManager.Restart();
            base.Dispose();
        }

        static IWeapon[] Weapons()
        {
            return Rows.Select(r =>
            {
                var w = new Weapon();
                w.SetId(r[0]);
                w.SetMasterWeaponId(r[1]);
                w.SetLevel(r[2]);
                w.SetCreatedAt(r[3]);
                return (IWeapon)w;
            }).ToArray();
        }

        /// <summary>Builds the list on a 1x3 pool and returns the weapon ids in the order the list shows them.</summary>
        static int[] Shown(WeaponSortType sort, SortOrder order)
        {
            var go = new GameObject("list", typeof(RectTransform));
            var list = go.AddComponent<UIWeaponIconList>();
            list.scrollView = new GameObject("scroll", typeof(RectTransform)).AddComponent<UIScrollView>();
            // The content sits at the top of the view, as the list prefabs have it.
            list.listContainer = new GameObject("content", typeof(RectTransform)).GetComponent<RectTransform>();
            list.listContainer.SetParent(list.scrollView.transform, false);
            list.listContainer.anchorMin = list.listContainer.anchorMax = list.listContainer.pivot = new Vector2(0.5f, 1f);
            list.scrollView.content = list.listContainer;
            list.padding = new RectOffset();
            list.cellSize = new Vector2(100, 100);
            var nodes = new UIWeaponIconListNode[3, 1];
            for (int i = 0; i < 3; i++) nodes[i, 0] = new GameObject("node" + i, typeof(RectTransform)).AddComponent<UIWeaponIconListNode>();
            var shown = new List<int>();
            list.Initialize(Weapons(), nodes, sort, order, null, (w, node) => shown.Add(w.id));
            return shown.ToArray();
        }

        [Fact]
        public void WeaponListSortsByTheChosenKeyInEitherOrder()
        {
            Assert.Equal(new[] { 2, 1, 3 }, Shown(WeaponSortType.Level, SortOrder.Ascending));
            Assert.Equal(new[] { 3, 1, 2 }, Shown(WeaponSortType.Level, SortOrder.Descending));
            // The menu's "get order" is the time each weapon was obtained.
            Assert.Equal(new[] { 2, 3, 1 }, Shown(WeaponSortType.GetOrder, SortOrder.Ascending));
        }

        [Fact]
        public void WeaponListBreaksTiesOnTheOtherKeysHighFirst()
        {
            // Weapons 1 and 3 share rarity 3; the next key in enum order (level) puts 3 (level 9) before 1 (level 5).
            Assert.Equal(new[] { 3, 1, 2 }, Shown(WeaponSortType.Rarity, SortOrder.Ascending));
        }
    }

    /// <summary>The options window's settings, kept in PlayerPrefs across launches.</summary>
    public class UiOptionTests : EngineTest
    {
        [Fact]
        public void Options_AreReadBackOnTheNextLaunch_AndABadSavedVolumeFallsBackIntoRange()
        {
            Settings.DestroyInstance();
            var options = Settings.SharedInstance();
            options.SetVoice(false);
            options.SetSEVolume(0.25f);
            options.SetEnegySave(true);
            options.SetStoryPlaySetting(true);
            PlayerPrefs.SetFloat("ConfigBGMVolume", 3f);

            // The next launch reads them back, as the options window's Init does.
            Settings.DestroyInstance();
            options = Settings.SharedInstance();

            Assert.False(options.AllowedVoice());
            Assert.True(options.AllowedSE());
            Assert.Equal(0.25f, options.GetSEVolumePercent());
            Assert.True(options.AllowedEnegySave());
            Assert.True(options.GetStoryPlaySetting());
            Assert.Equal(1f, options.GetBGMVolumePercent());
            Assert.Equal(1f, PlayerPrefs.GetFloat("ConfigBGMVolume"));
            Settings.DestroyInstance();
        }

        [Fact]
        public void AReminderSavedOnPauseComesBackUnderItsOwnKeyOnTheNextLaunch()
        {
            var reminders = Jalsato.Ville.LocalPushNotification.dataList;
            long now = 1700000000;
            reminders.Clear();
            reminders[20000001UL] = new Jalsato.Ville.LocalPushData(now + 3600, "full", 20000001UL, Jalsato.Ville.LocalPushData.State.Scheduled);
            Jalsato.Ville.LocalPushNotification.GoToBackground();

            // The next launch starts with no entries and reads the saved ones back.
            reminders.Clear();
            Jalsato.Ville.LocalPushNotification.Initialize(now);

            Assert.Equal(new[] { 20000001UL }, reminders.Keys.ToArray());
            Assert.Equal(20000001UL, reminders[20000001UL].key);
            reminders.Clear();
        }
    }

    /// <summary>The common button's layout, as a screen lays out a button its prefab set up.</summary>
    public class UiButtonTests : EngineTest
    {
        [Fact]
        public void ButtonsOfTypeNoneAndConfirm2_TakeTheirLayout_AndKeepTheirLook()
        {
            foreach (var type in new[] { CommonButtonWidget.CommonButtonType.None, CommonButtonWidget.CommonButtonType.Confirm2 })
            {
                var go = new GameObject("button", typeof(RectTransform));
                go.SetActive(false);
                var widget = go.AddComponent<CommonButtonWidget>();
                widget.button = Part<UIButton>(go);
                widget.buttonLabel = Part<UIText>(go);
                widget.buttonIcon = Part<UIImage>(go);
                widget.buttonCloseIcon = Part<UIImage>(go);
                widget.buttonBackground = Part<UIImage>(go);
                widget.buttonBackgroundPressed = Part<UIImage>(go);
                widget.buttonBackground.color = Color.red;
                widget.buttonType = type;
                widget.buttonSize = CommonButtonWidget.CommonButtonSize.M;
                go.SetActive(true);

                widget.Initialize();

                Assert.Equal(new Vector2(236f, 86f), ((RectTransform)widget.button.transform).sizeDelta);
                Assert.Equal(Color.red, widget.buttonBackground.color);
                Assert.Equal(new Color(1f, 1f, 1f, 0f), widget.buttonBackgroundPressed.color);
                Assert.False(widget.buttonCloseIcon.gameObject.activeSelf);
            }
        }

        static T Part<T>(GameObject parent) where T : Component
        {
            var child = new GameObject(typeof(T).Name, typeof(RectTransform));
            child.transform.SetParent(parent.transform, false);
            return child.AddComponent<T>();
        }
    }

    /// <summary>The UIUtility rules that screens show.</summary>
    public class UiUtilityTests : EngineTest
    {
        [Fact]
        public void CustomUrlKeepsEachNineDigitFriendIdOnce()
        {
            UIUtility.ParseCustomURL("app://open?fr=123456789&fr=12345&x=1");
            UIUtility.ParseCustomURL("app://open?fr=987654321&fr=123456789");
            Assert.Equal(new List<int> { 123456789, 987654321 }, UIPlayerPrefs.GetIntListFromCSV(UIPlayerPrefs.PREFS_REQUEST_FRIEND_EXTERNAL_LIST));
        }

        [Fact]
        public void TimeAndNumberFormatsShownOnScreens()
        {
            Assert.Equal("01:02:05", UIUtility.GetTimeSimpleFullString(3725));
            Assert.Equal("01:05", UIUtility.GetTimeSimpleString(65));
            Assert.Equal("1:02:05", UIUtility.GetTimeSimpleString(3725));
            Assert.Equal("25:01:01", UIUtility.GetLongTimeSimpleString(90061));
            Assert.Equal("+5", UIUtility.GetStringWithOperator(5));
            Assert.Equal("-3", UIUtility.GetStringWithOperator(-3));
            Assert.Equal("5/3", UIUtility.GetQuantityFormatString(5, 3));
            Assert.Equal(UIUtility.AddColorTag("3", UIUtility.NegativeColor) + "/5", UIUtility.GetQuantityFormatString(3, 5));
        }

        [Fact]
        public void UnregisteredBackCallbacks_AreDroppedWithoutRunning()
        {
            // Without prefabs GameSceneManager's Awake stops at its first view; a scene is made current by hand.
            var scenes = new GameObject("GameSceneManager").AddComponent<GameSceneManager>();
            var scene = ShopScene.Create();
            typeof(GameSceneManager).GetProperty("currentScene").SetValue(scenes, scene);
            var ran = new List<int>();
            UIUtility.PushBackButtonCallback(() => ran.Add(1));
            UIUtility.PushBackButtonCallback(() => ran.Add(2));

            UIUtility.UnregisterBackButtonCallback();

            Assert.Empty(ran);
            Assert.Null(UIUtility.PopBackButtonCallback());
        }
    }

    /// <summary>The UI event queue that home, the quest maps and the deck screens preload before their events run.</summary>
    public class UiEventTests : EngineTest
    {
        /// <summary>An event whose preload takes a frame (as an asset load does) and may queue another meanwhile.</summary>
        class SlowEvent : UIEvent
        {
            public bool preloaded;
            readonly System.Action meanwhile;

            public SlowEvent(System.Action meanwhile = null) : base((int)SceneType.Home) { this.meanwhile = meanwhile; }

            public override System.Collections.IEnumerator Preload()
            {
                yield return null;
                if (meanwhile != null) meanwhile();
                preloaded = true;
            }
        }

        static System.Collections.IEnumerator Then(System.Collections.IEnumerator routine, System.Action done)
        {
            yield return routine;
            done();
        }

        [Fact]
        public void AnEventQueuedWhileTheQueuePreloads_LetsThePreloadFinish()
        {
            // Without prefabs GameSceneManager's Awake stops at its first view; the home scene is made current by hand.
            var scenes = new GameObject("GameSceneManager").AddComponent<GameSceneManager>();
            typeof(GameSceneManager).GetProperty("currentScene").SetValue(scenes, HomeScene.Create());
            var events = new GameObject("UIEventManager").AddComponent<UIEventManager>();
            var second = new SlowEvent();
            events.Add(new SlowEvent(() => events.Add(new SlowEvent())));
            events.Add(second);

            bool done = false;
            events.StartCoroutine(Then(events.Preload(), () => done = true));
            Assert.True(RunUntil(() => done, 20));
            Assert.True(second.preloaded && second.IsLoaded());
        }
    }

    /// <summary>UIImage as the asset loader answers its sprite requests (a loaded bundle answers at once, others later).</summary>
    public class UiImageTests : EngineTest
    {
        static Sprite Named(string name)
        {
            return Sprite.Create(new Texture2D(4, 4) { name = name }, new Rect(0, 0, 4, 4), Vector2.zero);
        }

        [Fact]
        public void ALateAnswerForAnEarlierName_LeavesTheCurrentSpriteShown()
        {
            var image = new GameObject("icon").AddComponent<UIImage>();
            int finished = 0;
            typeof(UIImage).GetField("onFinishCallback", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .SetValue(image, (System.Action)(() => finished++));
            // The icon asked for "itemIcon_a", then for "itemIcon_b", whose bundle was loaded and answered at once.
            image.SetImageName("itemIcon_b");
            var b = Named("itemIcon_b");
            image.SetSprite(b);
            image.SetSprite(Named("itemIcon_a"));

            Assert.Same(b, image.sprite);
            Assert.Equal(1, finished);
        }
    }
}
