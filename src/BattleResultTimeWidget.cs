namespace Jalsato.Service.Noraneco {
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.UI;
	using Jalsato.Service.Common;
	using Jalsato.Service.Noraneco.Master;
	
	/// <summary>
	/// BattleResultTimeWidget.
	/// </summary>
	public class BattleResultTimeWidget : Widget
	{
		/// <summary>
		/// 背景
		/// </summary>
		public UIImage bg;
		
		/// <summary>
		/// おこぼれ
		/// </summary>
		public UIText incentive;

		/// <summary>
		/// D判定
		/// </summary>
		public UIImage rankD;
		
		/// <summary>
		/// C判定
		/// </summary>
		public UIImage rankC;
		
		/// <summary>
		/// B判定
		/// </summary>
		public UIImage rankB;
		
		/// <summary>
		/// A判定
		/// </summary>
		public UIImage rankA;
		
		/// <summary>
		/// S判定
		/// </summary>
		public UIImage rankS;

		/// <summary>
		/// ランクコールタイトル
		/// </summary>
		public UIText rankTitle;
		
		/// <summary>
		/// タイムまで
		/// </summary>
		public UIText timeLeftValue;

		/// <summary>
		/// タイムまでラベル
		/// </summary>
		public UIText tImeLeftLabel;

		/// <summary>
		/// タイムまで
		/// </summary>
		public RectTransform timeLeft;

		/// <summary>
		/// クエストタイトル
		/// </summary>
		public UIText questTitle;
		
		/// <summary>
		/// クエスト情報
		/// </summary>
		public RectTransform questInfo;
		
		/// <summary>
		/// タイトル英語
		/// </summary>
		public UIText titleEnglish;
		
		/// <summary>
		/// タイトル日本語
		/// </summary>
		public UIText tItleJapanese;
		
		/// <summary>
		/// タイトル
		/// </summary>
		public RectTransform title;

		/// <summary>
		/// 次へ
		/// </summary>
		public CommonButtonWidget next;

		/// <summary>
		/// Declaration order must match rankList, since Init uses the enum's integer value as the
		/// list index.
		/// </summary>
		public enum Rank {
			D, C, B, A, S,
		}

		public Rank currentRank = Rank.S;

		public List<GameObject> rankList;

		Animator animator;
		
		void Awake() {
			animator = GetComponent<Animator>();

			// Shows only the rank set in the inspector at load; change currentRank before
			// OnEntryAnimation to show another.
			Init();
		}
		
		public void Init() {
			for(int i = 0; i < rankList.Count; i++) {
				if(i == (int)currentRank) {
					rankList[i].SetActive(true);
				}
				else {
					rankList[i].SetActive(false);
				}
			}
		}
		
		public void OnEntryAnimation() {
			Init();
			
			animator.Play("ShowStart", 0, 0);
		}
		
		public void OnExitAnimation() {
			animator.Play("HideStart", 0, 0);
		}
		
		public void HideNextButton() {
			LeanTween.value(gameObject, 1, 0, 0.2f)
				.setEase(LeanTweenType.easeOutCubic)
				.setOnUpdate((float val, object obj) =>
				{
					next.GetComponent<CanvasGroup>().alpha = val;
				});
		}

		public void Init(BattleInfo info, BattleScene.ServerResult result, System.Action onNext) {
			// Needs a non-null masterStoryEpisode, unlike the score widget which checks it.
			int episodeId = info.masterStoryEpisode.id;
			StoryEpisode.Element episodeData = Jalsato.Service.Noraneco.Master.StoryEpisode.Get(episodeId);
			this.questTitle.text = MasterText.Localize(episodeData.episodeTitle);
			next.button.onUpAction = onNext;
		}
	}
}
