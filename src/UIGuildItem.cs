/*
 * Fills a guild summary card from a Guild and wires its request and visit buttons. Init stores the
 * guild and sets the rank icon from the player's last-week battle term and the guild's last-week
 * ranking. It then writes each field through a setter that does nothing when its label is
 * unassigned, so a prefab may omit any of the text fields.
 */
using Jalsato.Service.Noraneco.GameData;
using UnityEngine;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Noraneco.GameData;
using System;

namespace Jalsato.Service.Noraneco
{
	public class UIGuildItem : MonoBehaviour
	{
		public GuildRankIconWidget guildRankIconWidget;
		public CommonButtonWidget requestButtonWidget;
		public CommonButtonWidget visitButtonWidget;
		public UIText guildIdValue;
		public UIText guildNameValue;
		public UIText guildRankValue;
		public UIText guildRankLastWeekValue;
		public UIText guildStyleValue;
		public UIText guildOwnerNameValue;
		public UIText guildMemberNumValue;
		public UIText guildApproveValue;
		public UIText guildCommentValue;
		
		/// <summary>
		/// The button closures read this field when tapped, so calling Init again makes both
		/// buttons report the new guild.
		/// </summary>
		Guild guildData;

		public void Init(GuildScene.VisitType visitType, Guild guild, Action<Guild> onRequest, Action<Guild, GuildScene.VisitType> onVisit)
		{
			guildData = guild;
			
			guildRankIconWidget.InitializeByRanking(GameDataManager.Instance.player.guildBattle.lastWeekGuildBattleTermId, guild.lastWeekRanking);
			SetGuildId( guild.id );
			SetGuildName( guild.name );

			// A guild with no owner shows an empty owner name.
			string ownerName = guild.GetOwner() != null ? guild.GetOwner().name : string.Empty;
			SetGuildOwnerName( ownerName );
			SetGuildRank(guild.guildBattleRanking);
			SetGuildLastWeekRank(guild.lastWeekRanking);
			SetGuildComment( guild.comment );
			SetGuildStyle( (int)guild.playStyle );
			SetGuildMemberNum( guild.memberCount );
			SetGuildApprove( guild.joinApproval );
			// The callbacks are null-checked at tap time, so passing null leaves that button
			// inert.
			requestButtonWidget.button.onUpAction = () => {
				if (onRequest != null)
				{
					onRequest(guildData);
				}
			};
			visitButtonWidget.button.onUpAction = () => {
				if (onVisit != null)
				{
					onVisit(guildData, visitType);
				}
			};
		}

		void SetGuildId( int guildId )
		{
			if( guildIdValue != null )
			{
				guildIdValue.text = guildId.ToString();
			}
		}

		void SetGuildName( string name )
		{
			if( guildNameValue != null )
			{
				guildNameValue.text = name;
			}
		}

		void SetGuildOwnerName( string name )
		{
			if( guildOwnerNameValue != null )
			{
				guildOwnerNameValue.text = name;
			}
		}

		void SetGuildRank( int rank )
		{
			if( guildRankValue != null )
			{
				guildRankValue.text = string.Empty;
				// A rank of zero or below shows "-- " as unranked. Other ranks use N0 group
				// separators for the current culture, e.g. 12345 as "12,345".
				var rankingText = ( rank <= 0 ) ? "-- " : rank.ToString( "N0" );
                guildRankValue.text = string.Format( MasterText.Localize("guild_desc_0001"), rankingText );
			}
		}

		void SetGuildLastWeekRank( int rank )
		{
			if( guildRankLastWeekValue != null )
			{
				guildRankLastWeekValue.text = string.Empty;
				var rankingText = ( rank <= 0 ) ? "-- " : rank.ToString( "N0" );
                guildRankLastWeekValue.text = string.Format( MasterText.Localize("guild_desc_0001"), rankingText );
			}
		}

		void SetGuildComment( string comment )
		{
			if( guildCommentValue != null )
			{
				guildCommentValue.text = comment;
			}
		}

		void SetGuildStyle( int style )
		{
			if( guildStyleValue != null )
			{
				// The play style enum is passed as an int and turned into display text by
				// UIGuildUtility.
				guildStyleValue.text = UIGuildUtility.GetStyleString(style);
			}
		}

		void SetGuildMemberNum( int num )
		{
			if( guildMemberNumValue != null )
			{
				guildMemberNumValue.text = num.ToString();
			}
		}

		void SetGuildApprove(Guild.JoinApproval approval)
		{
			if( guildApproveValue != null )
			{
				guildApproveValue.text = UIGuildUtility.GetApproveString( approval );
			}
		}
	}
}
