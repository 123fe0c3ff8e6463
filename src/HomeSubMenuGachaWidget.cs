/*
 * Builds a scrollable list of gacha banners and keeps it current. ShowGachaList starts a coroutine
 * that waits for OnGachaInfoReady, destroys the old banners and creates one prefab copy per entry
 * from UIUtility.GetGachaInfoList. The coroutine then fills the banners through UpdateBanner,
 * slides the panel in and sets up scrolling. Once the build sets ready, Update calls UpdateBanner
 * about every two seconds so countdowns and closed states refresh. Init must run first to create
 * bannerList and fetch rectTransform.
 */
using Jalsato.Master;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.Master;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
	public class HomeSubMenuGachaWidget : Widget
	{
		public UIImage bg;
		public UIButton subMenuGachaListItem;
		public RectTransform subMenuGachaListContainer;
		public UIScrollView subMenuGachaList;
		public UIImage subMenuGachaTitleBg;
		public UIText subMenuGachaTitle;

		public RectTransform wrapper;
		public CanvasGroup canvasGroup;

		private const float INTERVAL = 2.0f;
		private const float TIME = 0.1f;

		public CommonButtonWidget openLordGacha;
		public CommonButtonWidget openWeaponGacha;

		// プレハブの親
		public RectTransform container;
		// プレハブ
		public UIGachaBannerListItem prefab;

		// ガチャ情報
		private List<GachaIndexController.GachaInfo> gachaInfoList;
		// バナー生成配列
		private List<UIGachaBannerListItem> bannerList = null;

		private RectTransform rectTransform = null;
		/// <summary>
		/// Seconds since the last refresh; it keeps counting before ready is set, so the first
		/// refresh can come on the first frame after the list is built.
		/// </summary>
		private float time = 0.0f;
		// 実行トリガー
		private bool ready = false;

		/// <summary>
		/// Set by OnGachaInfoReady and never cleared here, so later ShowGachaList calls skip the
		/// wait.
		/// </summary>
		private bool  isGachaInfoReady = false;

		/// <summary>
		/// Banner whose gacha id equals the tutorial id, returned by GetTutorialGachaBanner; null
		/// until such a banner is built.
		/// </summary>
		private GameObject tutorialGachaBanner = null;

		private float width = 1000;
		private readonly Vector2 bottomPos = new Vector2(-730f, 30f);
		private readonly Vector2 topPos = new Vector2(-730f, 70f);

		public void Awake()
		{
			wrapper.anchoredPosition = new Vector2(width, 0f);
			canvasGroup.alpha = 0f;
			canvasGroup.blocksRaycasts = false;
		}

		public void OnShowAnimation(Action onFinish = null)
		{
			wrapper.anchoredPosition = new Vector3(width, 0f);
			canvasGroup.alpha = 0f;
			// Input stays off until the slide completes.
			canvasGroup.blocksRaycasts = false;

			var result = LeanTween.value(wrapper.gameObject, (float value) =>
			{
				Vector2 v = wrapper.anchoredPosition;
				v.x = value;
				wrapper.anchoredPosition = v;
			}, width, 0f, 0.2f).setEase(LeanTweenType.easeInOutExpo);
			result.setOnComplete(() =>
			{
				canvasGroup.blocksRaycasts = true;
				if(onFinish != null)
				{
					onFinish();
				}
			});

			LeanTween.value(gameObject, (float val) =>
			{
				canvasGroup.alpha = val;
			}, 0f, 1f, 0.2f).setEase(LeanTweenType.easeInOutExpo);
		}

		public void OnHideAnimation()
		{
			// Input is cut at once, before the 0.2 s slide and fade out begin.
			canvasGroup.blocksRaycasts = false;

			LeanTween.value(wrapper.gameObject, (float value) =>
			{
				Vector2 v = wrapper.anchoredPosition;
				v.x = value;
				wrapper.anchoredPosition = v;
			}, 0f, width, 0.2f).setEase(LeanTweenType.easeInOutExpo);

			LeanTween.value(gameObject, (float val) =>
			{
				canvasGroup.alpha = val;
			}, 1f, 0f, 0.2f).setEase(LeanTweenType.easeInOutExpo);
		}

		public void Init()
		{
			bannerList = new List<UIGachaBannerListItem>();
			rectTransform = GetComponent<RectTransform>();
			canvasGroup = GetComponent<CanvasGroup>();
			canvasGroup.alpha = 0f;
			canvasGroup.blocksRaycasts = false;
			prefab.gameObject.SetActive(false);
			ready = false;
		}

		// プレハブ削除
		private void Clear()
		{
			// Destroys every built banner, so a rebuild never stacks new banners on top of old
			// ones.
			foreach (var b in bannerList)
			{
				Destroy(b.gameObject);
			}
			bannerList.Clear();
		}

		public void OnGachaInfoReady()
		{
			isGachaInfoReady = true;
		}

		private IEnumerator ShowGachaListCoroutine(Action onComplete)
		{
			// The communication indicator is shown only when the coroutine has to wait; it is
			// stopped after the wait in either case.
			if(!isGachaInfoReady)
			{
				GameSceneManager.Instance.PlayUnderCommunication(true);
			}

			while(!isGachaInfoReady)
			{
				yield return null;
			}

			GameSceneManager.Instance.StopUnderCommunication();

			Clear();

			gachaInfoList = UIUtility.GetGachaInfoList(ServerTime.now);

			prefab.gameObject.SetActive(false);

			var now = ServerTime.now;

			foreach (var info in gachaInfoList)
			{
				var masterGacha = MasterWrapperBase<Master.Gacha, Master.Gacha.Element, int>.Get(info.masterGachaId);
				var closeTime = ServerTime.UtcToUnixTime(masterGacha.closeAt);

				var button = GameObject.Instantiate(prefab) as UIGachaBannerListItem;
				var rect = button.GetComponent<RectTransform>();
				// コンテンツ配下に生成
				button.transform.SetParent(container, false);
				rect.localScale = Vector3.one;
				rect.anchoredPosition = Vector2.zero;

				button.Init(now, closeTime, info);

				if(info.masterGachaId == GachaIndexController.TUTORIAL_GACHA_ID)
				{
					tutorialGachaBanner = button.gameObject;
				}

				// 格納
				bannerList.Add(button);

				button.gameObject.SetActive(true);
			}

			// Texts and tap handlers are filled before the panel appears.
			UpdateBanner(now);

			OnShowAnimation();

			// Waits for the vertical scroll setup; only after it do onComplete run and ready get
			// set, which lets Update start refreshing.
			yield return UIUtility.InitializeVerticalScroll(subMenuGachaList, container);

			if(onComplete != null)
			{
				onComplete();
			}

			ready = true;
		}

		public void ShowGachaList(Action onComplete = null)
		{
			StartCoroutine(ShowGachaListCoroutine(onComplete));
		}

		private void UpdateBanner(int now)
		{
			// Does nothing before Init has created bannerList or a build has filled gachaInfoList.
			if (gachaInfoList == null || bannerList == null)
			{
				return;
			}

			var gachaLength = gachaInfoList.Count;
			var hasBannerLength = bannerList.Count;

			for (var i = 0; i < gachaLength; i++)
			{
				var info = gachaInfoList[i];

				// bannerList is built in the same order as gachaInfoList and paired with it by
				// index; entries past the end of bannerList have no banner and are skipped.
				if (hasBannerLength <= i)
				{
					continue;
				}

				var button = bannerList[i];
				var masterGacha = MasterWrapperBase<Master.Gacha, Master.Gacha.Element, int>.Get(info.masterGachaId);
				var closeTime = ServerTime.UtcToUnixTime(masterGacha.closeAt);
				var timeLeft = button.timeLeft;
				var banner = button.banner;
				var btn = button.button;

				var openTime = ServerTime.ToJstDateTime(closeTime);
				// The countdown row shows only within the last seven days before closeTime: for a
				// gacha closing at t, it appears once now passes t minus 7 days.
				var timeToDisplay = ServerTime.UtcToUnixTime(openTime.AddDays(-1 * 7));

				if (now < closeTime)
				{
					timeLeft.rectTransform.parent.gameObject.SetActive((timeToDisplay < now));
					
					timeLeft.text = string.Format(MasterText.Localize("gacha_menu_description_0001"), UIUtility.GetRemainingTimeSimple(now, closeTime));

					// Each refresh replaces the tap handler rather than adding another; the lambda
					// captures this iteration's info, so every banner opens its own gacha.
					btn.onUpAction = () =>
					{
						SceneChangeUtility.ChangeGachaScene(GachaScene.State.Gacha, info.masterGachaId, true);
					};
				}
				else
				{
					// For a closed gacha the banner turns grey, and a tap shows a notice whose two
					// callbacks both rebuild the whole list through ShowGachaList.
					timeLeft.text = MasterText.Localize("gacha_menu_description_0002");
					banner.color = Color.gray;
					btn.onUpAction = () =>
					{
						var modalWindow = UIManager.instance.AddView("modalWindowS", null) as ModalWindowSController;
						modalWindow.SetMessageOKMode(
							MasterText.Localize("modal_title_gacha_close_period"),
							string.Format(MasterText.Localize("gacha_menu_description_0003"), MasterText.Localize(masterGacha.name)),
							MasterText.Localize("button_label_0001"),
							CommonButtonWidget.CommonButtonType.Normal,
							() =>
							{
								ShowGachaList();
							},
							() =>
							{
								ShowGachaList();
							},
							null);
					};
				}
			}
		}

		public void Open(Action onFinish)
		{
			gameObject.SetActive(true);

			rectTransform.anchoredPosition = bottomPos;
			canvasGroup.alpha = 0;
			canvasGroup.interactable = false;
			canvasGroup.blocksRaycasts = false;

			LeanTween.moveY(rectTransform, topPos.y, TIME).setOnComplete(() =>
			{
				canvasGroup.interactable = true;
				canvasGroup.blocksRaycasts = true;
				if (onFinish != null)
				{
					onFinish();
				}
			});

			LeanTween.alphaCanvas(canvasGroup, 1, TIME);
		}

		public void Close(Action onFinish)
		{
			// Close makes the object active rather than hiding it, and the object stays active
			// after the drop ends.
			gameObject.SetActive(true);

			rectTransform.anchoredPosition = topPos;
			canvasGroup.alpha = 1;
			canvasGroup.interactable = false;
			canvasGroup.blocksRaycasts = false;

			LeanTween.moveY(rectTransform, bottomPos.y, TIME).setOnComplete(() =>
			{
				canvasGroup.interactable = false;
				canvasGroup.blocksRaycasts = false;
				canvasGroup.alpha = 0;

				if (onFinish != null)
				{
					onFinish();
				}
			});

			LeanTween.alphaCanvas(canvasGroup, 0, TIME);
		}

		public GameObject GetTutorialGachaBanner()
		{
			return this.tutorialGachaBanner;
		}

		private void Update()
		{
			// 一定時間毎にバナーを再描画
			if (INTERVAL < time && ready)
			{
				UpdateBanner(ServerTime.now);
				time = 0;
			}

			// 実行時間をカウント
			time += Time.deltaTime;
		}
	}
}
