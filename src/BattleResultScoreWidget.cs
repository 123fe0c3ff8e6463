/*
 * Drives the battle result score panel: Initialize loads the server result into from/to value
 * pairs, sets up the experience gauge for the current rank and fills the party icons. Init then
 * shows the starting values, and the public Play* methods count each number up with LeanTween.
 * While any count-up runs, countupCount stays above zero and the looping PlayCountupSound
 * coroutine ticks a sound. CoroutinePlayExpGaugeAmount fills the gauge one rank at a time and
 * waits on onRankUpAction at each rank-up. It enables and fades in the next button at the end.
 */
namespace Jalsato.Service.Noraneco {

	using UnityEngine;
	using UnityEngine.UI;
	using System.Collections;
	using System.Collections.Generic;
	using Jalsato.Service.Common;
	using Jalsato.Service.Noraneco.Master;
	using Jalsato.Service.Noraneco.Map;

	public class BattleResultScoreWidget : Widget {

		/// <summary>
		/// 背景
		/// </summary>
		public UIImage bg;

		/// <summary>
		/// 次のレベルまで
		/// </summary>
		public UIText nextLevelExp;

		/// <summary>
		/// 次まで
		/// </summary>
		public UIText nextText;

		/// <summary>
		/// 次のレベルまで枠
		/// </summary>
		public RectTransform nextLevel;

		/// <summary>
		/// ゲージバー
		/// </summary>
		public UIImage expGaugeBar;

		/// <summary>
		/// ゲージ
		/// </summary>
		public UIGauge expGauge;

		/// <summary>
		/// プレイヤーランク
		/// </summary>
		public UIText playerRankValue;

		/// <summary>
		/// プレイヤーランクタイトル
		/// </summary>
		public UIText playerRankTItle;

		/// <summary>
		/// プレイヤーランク
		/// </summary>
		public RectTransform playerRank;

		/// <summary>
		/// 獲得経験値
		/// </summary>
		public UIText totalExpValue;

		/// <summary>
		/// Exp
		/// </summary>
		public UIText totalExpTItle;

		/// <summary>
		/// 獲得経験値
		/// </summary>
		public RectTransform totalExp;

		/// <summary>
		/// 合計ボーナス数
		/// </summary>
		public UIText totalBonusValue;

		/// <summary>
		/// ボーナス
		/// </summary>
		public UIText totalBonusTitle;

		/// <summary>
		/// 合計ボーナス
		/// </summary>
		public RectTransform totalBonus;

		/// <summary>
		/// クリア時間ボーナス
		/// </summary>
		public UIText clearTimeBonusValue;

		/// <summary>
		/// Shows the clear time as hh:mm:ss while PlayClearTimeBonusValue tweens fromClearTime to
		/// toClearTime through GetClearTimeString.
		/// </summary>
		public UIText clearTimeNum;

		/// <summary>
		/// クリア時間ボーナスタイトル
		/// </summary>
		public UIText clearTimeBonusTitle;

		/// <summary>
		/// クリア時間ボーナス
		/// </summary>
		public RectTransform clearTimeBonus;

		/// <summary>
		/// 生存ボーナス
		/// </summary>
		public UIText charaLiveBonusValue;

		/// <summary>
		/// 援軍アイコン
		/// </summary>
		public CommonIconWidget charaIconHelper;

		/// <summary>
		/// 援軍枠
		/// </summary>
		public RectTransform helper;

		/// <summary>
		/// キャラアイコン3
		/// </summary>
		public CommonIconWidget charaIcon3;

		/// <summary>
		/// キャラアイコン2
		/// </summary>
		public CommonIconWidget charaIcon2;

		/// <summary>
		/// キャラアイコン1
		/// </summary>
		public CommonIconWidget charaIcon1;

		/// <summary>
		/// 生存ボーナスタイトル
		/// </summary>
		public UIText charaLiveBonusTitle;

		/// <summary>
		/// 生存ボーナス
		/// </summary>
		public RectTransform charaLiveBonus;

		/// <summary>
		/// スコア
		/// </summary>
		public UIText scoreValue;

		/// <summary>
		/// トータルスコアタイトル
		/// </summary>
		public UIText scoreTitle;

		/// <summary>
		/// トータルスコア
		/// </summary>
		public RectTransform score;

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
		/// 2倍アイテム使用中
		/// </summary>
		public UIText increaseItemActivate;

		/// <summary>
		/// Each from/to pair below is a tween's start and end value; Init shows the from values and
		/// the Play* methods count toward the to values. The Set* calls in Initialize replace these
		/// initial numbers.
		/// </summary>
		private int fromScoreValue;

		private int toScoreValue = 123456;

		private int fromCharaLiveBonusValue;

		private int toCharaLiveBonusValue = 10;

		private int fromClearTimeBonusValue;

		private int toClearTimeBonusValue = 10;

		private int fromTotalBonusValue;

		private int toTotalBonusValue = 20;

		private int fromTotalExpValue;

		private int toTotalExpValue = 1000;

		private int fromNextLevelExp = 123456;

		private int toNextLevelExp = 122456;

		private float fromExpGaugeAmount = 0.7f;

		private float toExpGaugeAmount = 0.9f;

		/// <summary>
		/// Set and incremented by OnShowIdleEnd, so the owner can poll whether, and how often, that
		/// point has been reached.
		/// </summary>
		public bool didShowIdleEnd;

		public int loopCount;

		public System.Action onShowIdleEnd;

		public System.Action onHideStartEnd;

		public System.Action onPlayCharaLiveBonus;

		/// <summary>
		/// Handle of the PlayCountupSound loop; OnExitAnimation stops it, so OnEntryAnimation must
		/// have run first.
		/// </summary>
		private Coroutine countupCoroutine;

		/// <summary>
		/// Number of count-up tweens still running; each Play* method adds one per tween and its
		/// completion callback removes it. While above zero the count-up sound repeats.
		/// </summary>
		private int countupCount;

		/// <summary>
		/// Set during a rank-up so the count-up sound stays silent while the rank-up callback is
		/// pending.
		/// </summary>
		private bool pauseCountupSE;

		public BattleResultRankUpDetailWidget rankUpDetail;

		/// <summary>
		/// Seconds between the visibility toggles of the boost label in SetActiveIncreaseItem,
		/// which makes it blink.
		/// </summary>
		public const float BOOST_ANIMATION = 0.6f;

		private int fromClearTime;

		private int toClearTime;

		private int currentRank;
		
		private int targetRank;

		private float expBefore;

		private float expAfter;
		
		/// <summary>
		/// Ordered as party slots 1 to 3 followed by the helper icon; InitializeCharacter builds it
		/// and both character loops index it.
		/// </summary>
		private List<CommonIconWidget> charaIcons;

		private BattleInfo battleInfo;

		/// <summary>
		/// Position of nextText captured in Initialize; UpdateNextTextPosition always offsets from
		/// it rather than from the current position, so repeated calls do not drift.
		/// </summary>
		private Vector3 firstNextPosition;

		private Canvas canvas;

		/// <summary>
		/// Read from the master parameter "player_rank_max" (0 if absent); at this rank the gauge
		/// stops advancing and OnRankMax is shown.
		/// </summary>
		private int maxRank;

		/// <summary>
		/// Receives a continuation to call when the rank-up display is done;
		/// CoroutinePlayExpGaugeAmount waits until that continuation runs.
		/// </summary>
		private System.Action<System.Action> onRankUpAction;
		
		/// <summary>
		/// Shows the entry animation.
		/// </summary>
		public void OnEntryAnimation() {
			// Init goes first so the texts show their starting values before the show animation
			// reveals them.
			Init();
			GetComponent<Animator>().Play("ShowStart", 0, 0);

			countupCount = 0;
			pauseCountupSE = false;
			// Runs for the widget's whole life and only makes sound while countupCount is
			// positive.
			countupCoroutine = StartCoroutine(PlayCountupSound());

			increaseItemActivate.gameObject.SetActive(false);
		}

		/// <summary>
		/// Shows the exit animation.
		/// </summary>
		public void OnExitAnimation() {
			// Stops the count-up sound loop before the hide animation starts.
			StopCoroutine(countupCoroutine);
			GetComponent<Animator>().Play("HideStart", 0, 0);
		}

		public void OnShowIdleEnd() {
			didShowIdleEnd = true;
			loopCount++;
			if(onShowIdleEnd != null) onShowIdleEnd();
		}

		public void OnHideStartEnd() {
			if(onHideStartEnd != null) onHideStartEnd();
		}

		IEnumerator PlayCountupSound() {
			while (true) {
				// Plays one tick every 0.05 seconds while a count-up is active; otherwise it
				// checks again next frame.
				if (0 < countupCount && !pauseCountupSE) {
					NoranecoSoundEngine.GetInstance().Play("se_common_counter_increase", false, 0.5f);
					yield return new WaitForSeconds(0.05f);
				}
				else {
					yield return null;
				}
			}
		}

		/// <summary>
		/// Init this instance.
		/// </summary>
		private void Init() {
			// The "N0" format adds group separators and no decimals; the bonus texts wrap the
			// value as "+n%".
			scoreValue.text = fromScoreValue.ToString("N0");
			charaLiveBonusValue.text = "+" + fromCharaLiveBonusValue.ToString("N0") + "%";
			clearTimeBonusValue.text = "+" + fromClearTimeBonusValue.ToString("N0") + "%";
			totalBonusValue.text = "+" + fromTotalBonusValue.ToString("N0") + "%";
			totalExpValue.text = fromTotalExpValue.ToString("N0");
			expGauge.value = fromExpGaugeAmount;
			// Keeps the next button invisible until ShowNextButton fades it in.
			next.GetComponent<CanvasGroup>().alpha = 0;
		}

		/// <summary>
		/// Plaies the score value.
		/// </summary>
		public void PlayScoreValue()
		{
			countupCount++;
			LeanTween.value(gameObject, fromScoreValue, toScoreValue, 0.4f)
				.setEase(LeanTweenType.linear)
				.setOnUpdate((float val, object obj) =>
				{
					scoreValue.text = val.ToString("N0");
				})
				.setOnComplete(()=>
				{ 
					countupCount--;
				});
		}
		
		/// <summary>
		/// Plaies the chara live bonus.
		/// </summary>
		public void PlayCharaLiveBonusValue()
		{
			// Fires the icon reveal that InitializeCharacter assigned to this callback, alongside
			// the percentage count-up.
			if(onPlayCharaLiveBonus != null) onPlayCharaLiveBonus();

			countupCount++;
			LeanTween.value(gameObject, fromCharaLiveBonusValue, toCharaLiveBonusValue, 0.4f)
				.setEase(LeanTweenType.linear)
				.setOnUpdate((float val, object obj) =>
				{
					charaLiveBonusValue.text = "+" + val.ToString("N0") + "%";
				})
				.setOnComplete(()=>
				{ 
					countupCount--;
				});
		}
		
		/// <summary>
		/// Plaies the clear time bonus value.
		/// </summary>
		public void PlayClearTimeBonusValue()
		{
			// Starts two tweens, so countupCount rises by two and drops back only when both
			// complete.
			countupCount++;
			LeanTween.value(gameObject, fromClearTime, toClearTime, 0.4f)
				.setEase(LeanTweenType.linear)
				.setOnUpdate((float value, object obj) =>
				{
					// The tween yields a float; it is truncated to whole seconds before
					// formatting.
					this.clearTimeNum.text = this.GetClearTimeString((int)value);
				})
				.setOnComplete(()=>
				{ 
					countupCount--;
				});
			countupCount++;
			LeanTween.value(gameObject, fromClearTimeBonusValue, toClearTimeBonusValue, 0.4f)
				.setEase(LeanTweenType.linear)
				.setOnUpdate((float val, object obj) =>
				{
					clearTimeBonusValue.text = "+" + val.ToString("N0") + "%";
				})
				.setOnComplete(()=>
				{ 
					countupCount--;
				});
		}
		
		/// <summary>
		/// Plaies the total bonus value.
		/// </summary>
		public void PlayTotalBonusValue()
		{
			countupCount++;
			LeanTween.value(gameObject, fromTotalBonusValue, toTotalBonusValue, 0.4f)
				.setEase(LeanTweenType.linear)
				.setOnUpdate((float val, object obj) =>
				{
					totalBonusValue.text = "+" + val.ToString("N0") + "%";
				})
				.setOnComplete(()=>
				{ 
					countupCount--;
				});
		}
		
		/// <summary>
		/// Plaies the total exp value.
		/// </summary>
		public void PlayTotalExpValue()
		{
			countupCount++;
			LeanTween.value(gameObject, fromTotalExpValue, toTotalExpValue, 0.4f)
				.setEase(LeanTweenType.linear)
				.setOnUpdate((float val, object obj) =>
				{
					totalExpValue.text = val.ToString("N0");
				})
				.setOnComplete(()=>
				{ 
					countupCount--;
				});
		}

		public void ShowNextButton() {
			// Starts after a 0.2 second delay and eases the CanvasGroup alpha from 0 to 1 over 0.4
			// seconds.
			LeanTween.value(gameObject, 0, 1, 0.4f)
				.setDelay(0.2f)
				.setEase(LeanTweenType.easeOutCubic)
				.setOnUpdate((float val, object obj) =>
				{
					next.GetComponent<CanvasGroup>().alpha = val;
				});
		}

		public void HideNextButton() {
			LeanTween.value(gameObject, 1, 0, 0.2f)
				.setEase(LeanTweenType.easeOutCubic)
				.setOnUpdate((float val, object obj) =>
				{
					next.GetComponent<CanvasGroup>().alpha = val;
				});
		}

		/// <summary>
		/// Initialize the specified battleInfo, resultData, canvas, charaStatus, onUpAction and onRankUpAction.
		/// </summary>
		/// <param name="battleInfo">Battle info.</param>
		/// <param name="resultData">Result data.</param>
		/// <param name="canvas">Canvas.</param>
		/// <param name="charaStatus">Chara status.</param>
		/// <param name="onUpAction">On up action.</param>
		/// <param name="onRankUpAction">On rank up action.</param>
		public void Initialize(BattleInfo battleInfo, BattleScene.ServerResult resultData, Canvas canvas, List<MapEngine.FieldObjectStatus> charaStatus, System.Action onUpAction, System.Action<System.Action> onRankUpAction)
		{
			// Presumably keeps the gauge from taking input, since it only displays values.
			expGauge.interactable = false;
			this.battleInfo = battleInfo;
			this.canvas = canvas;

			// 報酬を持っていなければ 次へ ではなく OK にする
			if(resultData.result.treasures.Count <= 0) {
				next.buttonLabel.text = "OK";
				next.button.SetSe("se_common_ui_admit1");
			}

			this.onRankUpAction = onRankUpAction;

			SetActiveIncreaseItem(resultData.result.isBoostedExp); // レアメダル使用情報

			// クエスト
			if(battleInfo.masterStoryEpisode != null) questTitle.text = MasterText.Localize(battleInfo.masterStoryEpisode.episodeTitle);
			
			// スコアテキストあたり
			this.expBefore = resultData.player.expBefore;
			this.expAfter = resultData.player.expAfter;
			// The total experience gained is the difference of the player's experience before and
			// after, truncated to an int; for example 700 to 1200 shows 1,200 - 700 = 500.
			int total = (int)(this.expAfter - this.expBefore);
			this.currentRank = resultData.player.rankBefore;
			this.targetRank = resultData.player.rankAfter;
            // Every count-up starts at zero and ends at the server value.
            SetScore(0, resultData.result.exp);
            SetCharaLiveBonus(0, resultData.result.deadCountBonus);
            SetClearTimeBonus(0, resultData.result.timeBonus);
			SetClearTime(0, resultData.result.time);
			SetTotalBonus(0, resultData.result.deadCountBonus + resultData.result.timeBonus);
            SetTotalExp(0, total);
            SetPlayerRank(currentRank);
			
            var player = GameDataManager.Instance.player;

			// The gauge range runs from the experience needed for the current rank to the
			// experience needed for the next, so its value is absolute experience, not a fraction.
			expGauge.minValue = player.GetRequiredExpToRank(currentRank);
			expGauge.maxValue = player.GetRequiredExpToRank(currentRank + 1);
			SetExpGauge(this.expBefore);

			maxRank = MasterParameter.GetValue<int>("player_rank_max", 0);

			if(currentRank == maxRank) {
				// ランク最大時
				OnRankMax();
			}
			else {
				int max = player.GetRequiredExpToRank(currentRank + 1);
				// Remaining experience before the battle; for example next rank at 1000 with
				// expBefore 700 gives 300. The end value 1000 - expAfter may be negative, and
				// SetNextLevelExp clamps it to 0.
				int remainExp = (int)Mathf.Abs(max - this.expBefore);
				SetNextLevelExp(remainExp, (int)(max - this.expAfter));

				// With percent 1 this shows the starting values: the remaining experience from
				// fromNextLevelExp and the gauge at expBefore.
				UpdateExpGaugeAnimation(1f, this.expBefore, this.expBefore);

				// Must be captured before UpdateNextTextPosition, which offsets from it.
				firstNextPosition = nextText.transform.position;
				UpdateNextTextPosition(remainExp);
			}

			// Clears interactable after the first press so a second press cannot fire onUpAction
			// again.
			next.button.onUpAction = ()=>
			{
				if(onUpAction != null) onUpAction();
				next.button.interactable = false;
			};
			// Stays disabled until CoroutinePlayExpGaugeAmount finishes and enables it.
			next.Disable();

			InitializeCharacter(charaStatus, battleInfo.serverData.player.characters);
		}

		void UpdateNextTextPosition(int remainExp) {
			// Shifts the label left by 25 units per digit of remainExp, scaled by the canvas; for
			// 300 that is 3 × 25 = 75 × scaleFactor.
			nextText.transform.position = firstNextPosition - new Vector3(25 * remainExp.ToString().Length * canvas.scaleFactor, 0, 0);
		}

		void OnRankMax() {
			// A 0 to 1 range with nextLevelExp "0" displays a maxed rank.
			expGauge.minValue = 0;
			expGauge.maxValue = 1;
			nextLevelExp.text = "0";
		}

		void InitializeCharacter(List<MapEngine.FieldObjectStatus> charaStatus, GameData.Battle.Character[] serverCharacters) {
			charaIcons = new List<CommonIconWidget>() { charaIcon1, charaIcon2, charaIcon3, charaIconHelper };

			int i = 0;
			// Non-helper characters take icon slots 0, 1 and 2 in order, while a helper always
			// goes to charaIconHelper and does not advance i. Null entries and entries past the
			// last slot are skipped.
			foreach(var chara in serverCharacters) {
				if(chara == null) continue;
				if(charaIcons.Count <= i) continue;

				CommonIconWidget charaIcon = null;
				if(chara.helper) {
					charaIcon = this.charaIconHelper;
				}
				else {
					charaIcon = charaIcons[i];

				}
				if(charaIcon != null) {
					
					charaIcon.InitializeCharacterMode(chara.masterObjectId, true);
					charaIcon.HideExtraInfo();
					// Grays out the icon when the status at the same index i reports HP at or
					// below zero.
					charaIcon.grayout.gameObject.SetActive(charaStatus[i].hpPercent <= 0);
				}

				if(!chara.helper) i++;
			}
			// All icons start hidden so CoroutinePlayCharaLiveIcon can reveal them one by one; the
			// helper's frame is two parents up.
			for(int j = 0; j < 3; j++) {
				charaIcons[j].transform.parent.gameObject.SetActive(false);
			}
			charaIconHelper.transform.parent.parent.gameObject.SetActive(false);

			// Ties the reveal of the icons to PlayCharaLiveBonusValue.
			this.onPlayCharaLiveBonus = new System.Action(this.PlayCharaLiveIcon);
		}

		/// <summary>
		/// Sets the exp gauge.
		/// </summary>
		/// <param name="current">Current.</param>
		private void SetExpGauge(float current) {
			fromExpGaugeAmount = current;
			expGauge.value = fromExpGaugeAmount;
		}

		/// <summary>
		/// クリア時間を返す
		/// </summary>
		/// <param name="unixTime">Unix time.</param>
		private string GetClearTimeString(int unixTime)
		{
			// Treats the value as a count of seconds. Hours is only the hours component, so a day
			// or more drops the days; for example 3725 gives 01:02:05.
			System.TimeSpan ts = new System.TimeSpan(0, 0, unixTime);
			var clearTime = string.Format("{0:00}:", ts.Hours);
			clearTime += string.Format("{0:00}:", ts.Minutes);
			clearTime += string.Format("{0:00}", ts.Seconds);

			return clearTime;
		}

		void SetActiveIncreaseItem(bool active) {
			increaseItemActivate.gameObject.SetActive(active);
			if(active) {
				increaseItemActivate.text = MasterText.Localize("ui_battle_result_boost");
				// Toggles the label every BOOST_ANIMATION seconds indefinitely (repeat -1), which
				// makes it blink. The null check returns early once the text object has been
				// destroyed.
				LeanTween.delayedCall(BOOST_ANIMATION, () => {
					if(increaseItemActivate == null)
					{
						return;
					}
					increaseItemActivate.gameObject.SetActive(!increaseItemActivate.gameObject.activeSelf);
				}).setRepeat(-1);
			}
		}

		/// <summary>
		/// Sets the score.
		/// </summary>
		/// <param name="from">From.</param>
		/// <param name="to">To.</param>
		private void SetScore(int from, int to) {
			fromScoreValue = from;
			toScoreValue = to;
		}

		/// <summary>
		/// Sets the chara live bonus.
		/// </summary>
		/// <param name="from">From.</param>
		/// <param name="to">To.</param>
		private void SetCharaLiveBonus(int from, int to) {
			fromCharaLiveBonusValue = from;
			toCharaLiveBonusValue = to;
		}

		private void SetClearTime(int from, int to) {
			this.fromClearTime = from;
			this.toClearTime = to;
		}

		/// <summary>
		/// Sets the clear time bonus.
		/// </summary>
		/// <param name="from">From.</param>
		/// <param name="to">To.</param>
		private void SetClearTimeBonus(int from, int to) {
			fromClearTimeBonusValue = from;
			toClearTimeBonusValue = to;
		}

		/// <summary>
		/// Sets the total bonus.
		/// </summary>
		/// <param name="from">From.</param>
		/// <param name="to">To.</param>
		private void SetTotalBonus(int from, int to) {
			fromTotalBonusValue = from;
			toTotalBonusValue = to;
		}

		/// <summary>
		/// Sets the total exp.
		/// </summary>
		/// <param name="from">From.</param>
		/// <param name="to">To.</param>
		private void SetTotalExp(int from, int to) {
			fromTotalExpValue = from;
			toTotalExpValue = to;
		}

		private void SetNextLevelExp(int from, int to) {
			fromNextLevelExp = from;
			toNextLevelExp = to;
			// Clamps a negative end value to 0, so overshooting the next rank shows zero
			// remaining.
			if(toNextLevelExp <= 0) toNextLevelExp = 0;
		}

		private void SetExpGaugeAmount(float from, float to) {
			fromExpGaugeAmount = from;
			toExpGaugeAmount = to;
		}

		private void SetPlayerRank(int rank) {
			playerRankValue.text = rank.ToString();
		}

		private void PlayExpGaugeAmout() {
			StartCoroutine(CoroutinePlayExpGaugeAmount());
		}

		private void PlayCharaLiveIcon() {
			StartCoroutine(CoroutinePlayCharaLiveIcon());
		}

		private IEnumerator CoroutinePlayCharaLiveIcon() {
			yield return new WaitForSeconds(0.1f);

			int i = 0;
			// Walks the characters in the same order and with the same slot rule as
			// InitializeCharacter, revealing one icon every 0.1 seconds.
			foreach(var chara in this.battleInfo.serverData.player.characters) {
				if(chara == null) continue;
				if(this.charaIcons.Count <= i) continue;

				if(chara.helper) {
					charaIconHelper.transform.parent.parent.gameObject.SetActive(true);
				}
				else {
					charaIcons[i].transform.parent.gameObject.SetActive(true);
					i++;
				}
				yield return new WaitForSeconds(0.1f);
			}
		}

		/// <summary>
		/// Fills the gauge one rank per pass. Each pass animates from expBefore toward expAfter,
		/// clamped to the next rank's threshold. For example, with thresholds 1000, 1500 and 2100
		/// for ranks 5, 6 and 7 and experience going from 1200 to 1800, pass one goes 1200 to 1500
		/// and ranks up to 6. Pass two then goes 1500 to 1800 in the 1500 to 2100 range and ends
		/// the loop.
		/// </summary>
		private IEnumerator CoroutinePlayExpGaugeAmount() {
			float TIME = 0.5f;

			bool shouldLevelUp = false;
			
			float interval = 1f;

			var player = GameDataManager.Instance.player;
			NoranecoSoundEngine.GetInstance().Play("se_common_gauge_increase", false, 0.5f);
			// Holds countupCount above zero for the whole gauge fill, so the tick sound keeps
			// playing except while paused.
			countupCount++;
			do {
				if(this.currentRank >= maxRank) {
					OnRankMax();
					break;
				}
				int maxExp = player.GetRequiredExpToRank(this.currentRank + 1);
				expGauge.minValue = player.GetRequiredExpToRank(this.currentRank);
				expGauge.maxValue = maxExp;
				SetExpGauge(this.expBefore);
				float fromExp = this.expBefore;
				float toExp = this.expAfter;
				SetNextLevelExp((int)Mathf.Abs(maxExp - this.expBefore), (int)(maxExp - this.expAfter));
				
				shouldLevelUp = false;

				interval = TIME;
				// Reaching the threshold marks a rank-up and caps this pass at the threshold; the
				// button stays disabled until the loop ends.
				if(toExp >= maxExp) {
					shouldLevelUp = true;
					toExp = maxExp;
					next.Disable();
				}

				// Interval counts down from TIME, so percent runs from 1 to 0 and the display
				// moves from the from values to the to values over 0.5 seconds. The call after the
				// loop lands exactly on the end values.
				while(interval > 0) {
					UpdateExpGaugeAnimation(interval / TIME, fromExp, toExp);
					interval -= Time.deltaTime;
					yield return null;
				}
				UpdateExpGaugeAnimation(0, fromExp, toExp);

				// The next pass starts at the threshold just reached; without a rank-up the loop
				// ends here anyway.
				this.expBefore = maxExp;
				if(shouldLevelUp) {
					pauseCountupSE = true;
					NoranecoSoundEngine.GetInstance().Stop("se_common_gauge_increase", true);
					this.currentRank++;
					playerRankValue.text = this.currentRank.ToString();

					// Without a rank-up callback, ok stays true and the loop continues at once.
					// Otherwise the callback's continuation sets ok, resumes the sound and hides
					// rankUpDetail.
					var ok = true;
					if(this.onRankUpAction != null) {
						ok = false;

						if(this.rankUpDetail != null) {
							this.rankUpDetail.Initialize(this.currentRank - 1, this.currentRank);
						}

						this.onRankUpAction(()=>{
							ok = true;
							pauseCountupSE = false;
							NoranecoSoundEngine.GetInstance().Play("se_common_gauge_increase", false, 0.5f);
							rankUpDetail.Hide();
						});
					}
					while(!ok) {
						yield return null;
					}

					// Repositions the label for the remaining experience to the new rank's next
					// threshold.
					this.UpdateNextTextPosition((int)Mathf.Abs(player.GetRequiredExpToRank(this.currentRank + 1) - toExp));
				}
			} while(shouldLevelUp);
			NoranecoSoundEngine.GetInstance().Stop("se_common_gauge_increase", true);
			countupCount--;

			next.Enable();

			ShowNextButton();
		}

		/// <summary>
		/// Updates the exp gauge animation.
		/// </summary>
		/// <param name="percent">Percent.</param>
		private void UpdateExpGaugeAnimation(float percent, float fromExp, float toExp) {
			if(percent < 0) percent = 0;
			if(1 < percent) percent = 1;

			// Linear blend: percent 1 gives the from value and 0 gives the to value. For example,
			// from 500 and to 100 at 0.5 gives 300.
			int nextLevelExp = (int)(percent * fromNextLevelExp + (1 - percent) * toNextLevelExp);
			this.nextLevelExp.text = nextLevelExp.ToString("N0");
			float expGaugeAmount = (percent * fromExp + (1 - percent) * toExp);
			SetExpGauge(expGaugeAmount);
		}
	}
}
