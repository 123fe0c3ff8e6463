/*
 * Fills one row of the guild ranking list from a guild, its current rank and its points, and wires
 * the row's visit button. Init calls a private setter for each part in turn, and every setter
 * writes into the shared item widget. Two setters compare the row against the player's own guild
 * id: SetBg adds the self background, and SetVisit hides the visit button for that guild. The rank
 * icon comes from the term id and the guild's lastWeekRanking, while the rank number shown comes
 * from the ranking argument.
 */
using System;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Noraneco.GameData;

namespace Jalsato.Service.Noraneco
{
//-----------------------------------------------------------------------
// <summary>
// ギルドランキングリストのItemの実装クラス
// </summary>
//-----------------------------------------------------------------------
public class UIGuildRankingListNode : UnityEngine.MonoBehaviour
{
	/// <summary>
	/// Widget holding every label, background and button this row writes to; each setter switches
	/// its children on or off, so it must be assigned before Init runs.
	/// </summary>
	public GuildListItemWidget item;

	/// <summary>
	/// 初期化を行います。
	/// </summary>
	public void Init(int termId, int ranking, int point, GameData.Guild guild, Action<GameData.Guild, GuildScene.VisitType> onVisit)
	{
		// 自分のギルドか否かで背景を変更する
		SetBg(ranking, guild.id);

		// ギルドメンバー数
		SetGuildMember(guild.memberCount);

		// ギルドマスター
		Guild.Member owner = guild.GetOwner();
		// When the owner lookup finds nobody, the master name stays blank instead of failing, so a
		// guild without a listed owner still renders.
		string masterName = string.Empty;
		if (owner != null)
		{
			masterName = owner.name;
		}
		SetGuildMasterName(masterName);

		// ギルドポイント
		SetGuildPoint(point);

		// ギルド名
		SetGuildName(guild.name);

		// ランクアイコン
		SetRankIcon(termId, guild.lastWeekRanking);

		// 順位
		SetRanking(ranking);

		// プレイスタイル
		item.guildStyleValue.text = UIGuildUtility.GetStyleString(guild.playStyle);

		// 訪問
		SetVisit(guild, onVisit);
	}

	/// <summary>
	/// 自分のギルドの場合は金色、上位3ギルドは光沢、それ以外は水色
	/// </summary>
	/// <param name="ranking">Ranking.</param>
	private void SetBg(int ranking, int guildId)
	{
		// The player's own guild gets the self background on top of its rank background, so if the
		// player's guild is second, both rankUnitBgSelf and rankUnitBg2 are shown.
		int my_guild_id = GameDataManager.Instance.player.guild.id;

		// Every background is hidden first so that calling Init again on the same row leaves no
		// earlier background visible.
		item.rankUnitBgSelf.gameObject.SetActive(false);
		item.rankUnitBgOther.gameObject.SetActive(false);
		item.rankUnitBg3.gameObject.SetActive(false);
		item.rankUnitBg2.gameObject.SetActive(false);
		item.rankUnitBg1.gameObject.SetActive(false);

		// 自分のギルド
		if (guildId == my_guild_id)
		{
			item.rankUnitBgSelf.gameObject.SetActive(true);
		}

		// ラメ背景
		if (ranking == 1)
		{
			item.rankUnitBg1.gameObject.SetActive(true);
		}
		else if (ranking == 2)
		{
			item.rankUnitBg2.gameObject.SetActive(true);
		}
		else if (ranking == 3)
		{
			item.rankUnitBg3.gameObject.SetActive(true);
		}
		else
		{
			// それ以外
			item.rankUnitBgOther.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// ギルドメンバー数を設定します。
	/// </summary>
	/// <param name="memberNum">メンバー数.</param>
	private void SetGuildMember(int memberNum)
	{
		// The localized text receives the member count as argument {0} and the
		// guild_member_capacity parameter as {1}.
		item.guildMemberNumValue.text = string.Format(
			MasterText.Localize("guild_desc_0002")
			, memberNum
			, MasterParameter.GetValue<int>("guild_member_capacity", 0)
		);
	}

	/// <summary>
	/// ギルドマスターの表示名を設定します。
	/// </summary>
	/// <param name="guildMasterName">ギルドマスターの表示名.</param>
	private void SetGuildMasterName(string guildMasterName)
	{
		item.guildMasterValue.text = guildMasterName;
	}

	/// <summary>
	/// ギルドポイントを設定します。
	/// </summary>
	/// <param name="point">ギルドポイント.</param>
	private void SetGuildPoint(int point)
	{
		// N0 prints the integer with the current culture's group separators and no decimals, e.g.
		// 1234567 as 1,234,567 under an English culture.
		item.guildPointValue.text = point.ToString("N0");
	}

	/// <summary>
	/// ギルド名を設定します。
	/// </summary>
	/// <param name="guildName">ギルド名.</param>
	private void SetGuildName(string guildName)
	{
		item.guildName.text = guildName;
	}

	/// <summary>
	/// ランクアイコンを設定します。
	/// </summary>
	/// <param name="termId">Term identifier.</param>
	/// <param name="ranking">ランキング.</param>
	private void SetRankIcon(int termId, int ranking)
	{
		// ギルドの順位からアイコンを出し分ける
		item.rankIcon.InitializeByRanking(termId, ranking);
	}

	/// <summary>
	/// 友情Ptランキングの順位を設定します。
	/// </summary>
	/// <param name="ranking">Ranking.</param>
	private void SetRanking(int ranking)
	{
		// 1-3位はメダルで、それ以降は数値表示とする
		item.rankNum1.gameObject.SetActive(false);
		item.rankNum2.gameObject.SetActive(false);
		item.rankNum3.gameObject.SetActive(false);
		item.rankNumDigit1.gameObject.SetActive(false);
		item.rankNumDigit10.gameObject.SetActive(false);
		item.rankNumDigit100.gameObject.SetActive(false);
		item.rankNumDigit1000.gameObject.SetActive(false);
		item.rankNumDigit10000.gameObject.SetActive(false);

		// Ranks 1 to 3 show a medal object only, and other ranks pick a digit label by width: 42
		// shows rankNumDigit10 with text 42, and 12345 shows rankNumDigit10000 as 12,345. Zero or
		// negative values also reach the last label, because no branch above matches them.
		if (ranking == 1)
		{
			item.rankNum1.gameObject.SetActive(true);
			return;
		}
		else if (ranking == 2)
		{
			item.rankNum2.gameObject.SetActive(true);
			return;
		}
		else if (ranking == 3)
		{
			item.rankNum3.gameObject.SetActive(true);
			return;
		}
		else if (4 <= ranking && ranking <= 9)
		{
			item.rankNumDigit1.gameObject.SetActive(true);
			item.rankNumDigit1.text = ranking.ToString("N0");
			return;
		}
		else if (10 <= ranking && ranking <= 99)
		{
			item.rankNumDigit10.gameObject.SetActive(true);
			item.rankNumDigit10.text = ranking.ToString("N0");
			return;
		}
		else if (100 <= ranking && ranking <= 999)
		{
			item.rankNumDigit100.gameObject.SetActive(true);
			item.rankNumDigit100.text = ranking.ToString("N0");
			return;
		}
		else if (1000 <= ranking && ranking <= 9999)
		{
			item.rankNumDigit1000.gameObject.SetActive(true);
			item.rankNumDigit1000.text = ranking.ToString("N0");
			return;
		}

		// それ以降は四桁まで
		item.rankNumDigit10000.gameObject.SetActive(true);
		item.rankNumDigit10000.text = ranking.ToString("N0");
	}

	/// <summary>
	/// 訪問ボタンの挙動を設定します。
	/// </summary>
	/// <param name="guild">ギルド.</param>
	/// <param name="onVisit">訪問からのコールバック.</param>
	private void SetVisit(GameData.Guild guild, Action<GameData.Guild, GuildScene.VisitType> onVisit)
	{
		// 自分のギルドは表示を消す
		item.visit.gameObject.SetActive(guild.id != GameDataManager.Instance.player.guild.id);

		// 訪問ボタン
		item.visit.button.onUpAction = () =>
		{
			// Runs on tap with the guild captured at Init and tags the visit as coming from the
			// ranking; onVisit is called without a null check, so Init needs a non-null callback.
			onVisit(guild, GuildScene.VisitType.Ranking);
		};
	}
}
}
