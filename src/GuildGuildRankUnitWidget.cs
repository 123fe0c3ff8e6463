/*
 * Shows one guild row in a ranking list: a rank image or rank digits, a background chosen by rank,
 * member count, leader, style, points and rank icon. Initialize fills everything from a ranker and
 * remembers its rank. UpdateAfterRank redraws the row one place lower, and OnUpdateRanking redraws
 * the points from the last stored value. Start and the animation methods read currentState, and
 * only Self rows play the enter and exit animations.
 */
using UnityEngine;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	/// <summary>
	/// 【追加】ギルドランキングユニット。（ギルドランキング画面）
	/// </summary>
	public class GuildGuildRankUnitWidget : Widget
	{
		public enum UnitState
		{
			Self,
			Other,
		}
		public UIImage rankUnitBgSelf;
		public UIImage rankUnitBgOther;
		public UIImage rankUnitBg3;
		public UIImage rankUnitBg2;
		public UIImage rankUnitBg1;
		public RectTransform rankUnitBg;
		public CommonButtonWidget visit;
		public UIText guildMemberNumValue;
		public UIText guildMemberNumLabel;
		public RectTransform guildMemberNum;
		public UIText guildStyleValue;
		public UIText guildStyleLabel;
		public RectTransform guildStyle;
		public UIText guildMasterValue;
		public UIText guildMasterLabel;
		public RectTransform guildMaster;
		public UIImage rankUnitLine;
		public UIText pt;
		public UIText guildPointValue;
		public RectTransform guildPoint;
		public UIText guildName;
		public GuildRankIconWidget rankIcon;
		public UIText rankNumDigit10000;
		public UIText rankNumDigit1000;
		public UIText rankNumDigit100;
		public UIText rankNumDigit10;
		public UIText rankNumDigit1;
		public UIImage rankNum3;
		public UIImage rankNum2;
		public UIImage rankNum1;
		public RectTransform rankNum;
		public CanvasGroup effect;
		/// <summary>
		/// Read by Start to pick the first background and by both animation methods, which do
		/// nothing unless it is Self.
		/// </summary>
		public UnitState currentState = UnitState.Other;

		private Animator animator;

		public bool shouldMove;

		/// <summary>
		/// Last points value, overwritten by SetGuildPoint and printed again by OnUpdateRanking.
		/// </summary>
		private int toGuildPointNum = 90100000;
		/// <summary>
		/// Rank taken from the ranker in Initialize; UpdateAfterRank adds one without storing the
		/// sum, so repeated calls show the same rank.
		/// </summary>
		private int preRank = 1;

		/// <summary>
		/// awake
		/// </summary>
		void Awake() {
			animator = GetComponent<Animator>();
		}

		/// <summary>
		/// start
		/// </summary>
		void Start() {
			rankUnitBgSelf.gameObject.SetActive(false);
			rankUnitBg1.gameObject.SetActive(false);
			rankUnitBg2.gameObject.SetActive(false);
			rankUnitBg3.gameObject.SetActive(false);
			rankUnitBgOther.gameObject.SetActive(false);
			// Every background is hidden first, then one is shown from currentState alone, without
			// looking at the rank.
			if( currentState == UnitState.Self ) {
				rankUnitBgSelf.gameObject.SetActive(true);
			} else {
				rankUnitBgOther.gameObject.SetActive(true);
			}

			effect.alpha = 0.0f;
		}

		//-------------------------------------------------------------
		public void OnUpdateRanking() {
			// "N0" adds group separators and drops decimals in the current culture, e.g. 1234567
			// becomes "1,234,567" under an English culture.
			guildPointValue.text = toGuildPointNum.ToString("N0");
		}

		//-------------------------------------------------------------
		/// <summary>
		/// アニメーションイン
		/// </summary>
		public void StartAnimation() {
			if( currentState == UnitState.Self ) {
				// Layer 0 and normalized time 0 make the state restart from its beginning even
				// when it is already playing.
				animator.Play("StartAnimation",0,0);
			}
		}

		/// <summary>
		/// アニメーションアウト
		/// </summary>
		public void EndAnimation() {
			if( currentState == UnitState.Self ) {
				animator.Play("EndAnimation",0,0);
			}
		}

		/// <summary>
		/// GuildSetting
		/// </summary>
		/// <param name="ranker"></param>
		public void Initialize(BattleScene.GuildRanker ranker) {
			// A null ranker is only logged, and the row keeps whatever it showed before.
			if(ranker == null){ Debug.LogError("ranker is null"); return;}
			preRank = ranker.guildBattleRanking;
			SetRank(ranker.guildBattleRanking);				// ギルドランキングを設定する
			SetGuildMember(ranker.memberCount);
			SetGuildMasterName(ranker.owner.name);
			SetGuildPoint(ranker.guildBattleScore);
			SetGuildName(ranker.name);						// ギルド名を設定する
			SetGuildStyle(ranker.playStyle);
		}

		private void SetGuildStyle(int style) {
			if( guildStyleValue != null ) { 
				guildStyleValue.text = UIGuildUtility.GetStyleString(style);
			}
		}

		private void SetRank(int rank) {
			// SetBg is given -1 as the guild id; the rank-based background is chosen either way.
			SetBg(rank,-1);
			SetRanking(rank);										// ランキングを設定する
			// The icon uses last week's guild battle term id from player data, together with the
			// given rank.
			SetRankIcon(GameDataManager.Instance.player.guildBattle.lastWeekGuildBattleTermId, rank); // ランクアイコン
		}
		/// <summary>
		/// ランク制限後の並び順を先取表示用
		/// </summary>
		public void UpdateAfterRank() {
			// For example, with preRank 3 this calls SetRank(4): the "other" background, digit
			// text "4" and the rank icon for 4.
			SetRank(preRank+1);
		}

		/// <summary>
		/// 背景画像を選択して表示
		/// </summary>
		/// <param name="ranking"></param>
		private void SetBg( int ranking, int guildId) {
			int myGuildId = GameDataManager.Instance.player.guild.id;
			rankUnitBgSelf.gameObject.SetActive(false);
			rankUnitBgOther.gameObject.SetActive(false);
			rankUnitBg3.gameObject.SetActive(false);
			rankUnitBg2.gameObject.SetActive(false);
			rankUnitBg1.gameObject.SetActive(false);

			// The self background sits outside the rank chain below, so it can be visible together
			// with a rank background.
			if ( guildId == myGuildId ) {
				rankUnitBgSelf.gameObject.SetActive(true); ;
			} 

			if( ranking == 1 ) {
				rankUnitBg1.gameObject.SetActive(true);
			} else if( ranking == 2 ) {
				rankUnitBg2.gameObject.SetActive(true);
			} else if( ranking == 3 ) {
				rankUnitBg3.gameObject.SetActive(true);
			} else {
				rankUnitBgOther.gameObject.SetActive(true);
			}
		}

		/// <summary>
		/// ギルド人数設定
		/// </summary>
		/// <param name="memberNum"></param>
		private void SetGuildMember(int memberNum) {
			// The localized format receives the member count and the capacity parameter, which
			// falls back to 0 if it is missing.
			guildMemberNumValue.text = string.Format(Master.MasterText.Localize("guild_desc_0002"), memberNum, Master.MasterParameter.GetValue<int>("guild_member_capacity", 0));
		}
		/// <summary>
		/// リーダー名設定
		/// </summary>
		private void SetGuildMasterName( string guildMasterName) {
			guildMasterValue.text = guildMasterName;
		}
		/// <summary>
		/// ギルドポイント
		/// </summary>
		/// <param name="point"></param>
		private void SetGuildPoint(int point) {
			toGuildPointNum = point;
			guildPointValue.text = point.ToString("N0");
		}
		/// <summary>
		/// ギルド名設定
		/// </summary>
		private void SetGuildName(string guildName) {
			this.guildName.text = guildName;
		}

		/// <summary>
		/// ランクアイコン設定
		/// </summary>
		/// <param name="termId"></param>
		/// <param name="ranking"></param>
		private void SetRankIcon(int termId,int ranking) {
			this.rankIcon.InitializeByRanking(termId, ranking);
		}

		/// <summary>
		/// 順位設定
		/// </summary>
		/// <param name="ranking"></param>
		private void SetRanking(int ranking) {
			// All rank images and digit texts are hidden first, so exactly one of them is visible
			// afterwards.
			rankNum1.gameObject.SetActive(false);
			rankNum2.gameObject.SetActive(false);
			rankNum3.gameObject.SetActive(false);

			rankNumDigit1.gameObject.SetActive(false);
			rankNumDigit10.gameObject.SetActive(false);
			rankNumDigit100.gameObject.SetActive(false);
			rankNumDigit1000.gameObject.SetActive(false);
			rankNumDigit10000.gameObject.SetActive(false);

			if( ranking == 1 ) {
				rankNum1.gameObject.SetActive(true);
			} else if( ranking == 2 ) {
				rankNum2.gameObject.SetActive(true);
			} else if( ranking == 3 ) {
				rankNum3.gameObject.SetActive(true);
			} else if( 4 <= ranking && ranking <= 9 ) {
				rankNumDigit1.gameObject.SetActive(true);
				rankNumDigit1.text = ranking.ToString("N0");
			} else if( 10 <= ranking && ranking <= 99 ) {
				rankNumDigit10.gameObject.SetActive(true);
				rankNumDigit10.text = ranking.ToString("N0");
			} else if( 100 <= ranking && ranking <= 999 ) {
				rankNumDigit100.gameObject.SetActive(true);
				rankNumDigit100.text = ranking.ToString("N0");
			} else if( 1000 <= ranking && ranking <= 9999 ) {
				rankNumDigit1000.gameObject.SetActive(true);
				rankNumDigit1000.text = ranking.ToString("N0");
			} else {
				rankNumDigit10000.gameObject.SetActive(true);
				rankNumDigit10000.text = ranking.ToString("N0");
			}
		}


	}

}
