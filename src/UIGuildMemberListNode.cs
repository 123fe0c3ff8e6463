/*
 * Shows one row of the guild member ranking: a self or other background, the name, battle level,
 * score, character icon and position. Init runs each setter once, and each writes one widget from
 * the member's fields or the passed ranking.
 */
using Jalsato.Service.Noraneco.GameData;
using UnityEngine;
using UnityEngine.UI;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{
	public class UIGuildMemberListNode : MonoBehaviour
	{
		public UIImage memberBgSelf;
		public UIImage memberBgOther;
		public UIText memberDifficultyValue;
		public UIText memberPointValue;
		public CommonIconWidget memberCharaIcon;
		public UIText memberRankNum;
		public UIText memberName;
		
		public void Init(int ranking, Guild.Member member)
		{
	 		SetBg(member.playerId);
			SetName(member.name);
			SetDifficulty(member.guildBattleLevel);
            SetPoint(member.guildBattleScore);
            SetCharaIcon(member.masterObjectId, member.masterWeaponId);
            SetGuildRanking(ranking); 
		}
		
		void SetName(string name)
		{
			memberName.text = name;
		}

		void SetBg(int memberPlayerId)
		{
			var playerId = NoranecoMain.Instance.UserId;
			// Exactly one background is active, chosen by comparing the member's playerId with the
			// local user id.
			memberBgSelf.gameObject.SetActive(memberPlayerId == playerId);
			memberBgOther.gameObject.SetActive(!(memberPlayerId == playerId));
		}

		void SetDifficulty(int difficulty)
		{
			memberDifficultyValue.text = difficulty.ToString();
		}

		void SetPoint(int point)
		{
			// The score uses N0 group separators, e.g. 1500 as "1,500".
			memberPointValue.text = point.ToString("N0");
		}

		void SetCharaIcon(int masterObjectId, int masterWeaponId)
		{
			memberCharaIcon.InitializeCharacterMode(masterObjectId, true);
			// Tap is disabled so the icon in the ranking row opens nothing.
			memberCharaIcon.DisableTap();
		}

		void SetGuildRanking(int ranking)
		{
			memberRankNum.text = ranking.ToString();
		}
	}
}
