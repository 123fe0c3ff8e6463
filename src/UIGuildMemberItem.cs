/*
 * Fills one guild member row and wires its buttons. Init sets the owner mark, character icon and
 * stats. Each optional button is hidden on the local player's own row and bound to the caller's
 * callback for this member. Tapping the character icon fetches the member's player info and opens
 * the character detail, using the current scene's open and close hooks.
 */
using Jalsato.Service.Noraneco.GameData;
using UnityEngine;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Noraneco.GameData;
using System;

namespace Jalsato.Service.Noraneco
{
	public class UIGuildMemberItem : MonoBehaviour
	{
		public CommonIconWidget guildOwnerIconWidget;
		public CommonButtonWidget visitButtonWidget;
		public UIText memberNameValue;
		public UIText memberRankValue;
		public UIText memberLastloginValue;
		public CommonButtonWidget transferButtonWidget;
		public CommonButtonWidget expulsionButtonWidget;
		public UIText memberComment;
		public UIText highScoreValue;
		public UIText difficultyValue;

		public UIImage   masterMark;	// ギルドマスターを判断できるように追加.

		void SetupIcon(Guild.Member member)
		{
			guildOwnerIconWidget.InitializeCharacterMode(member.masterObjectId, true);
			guildOwnerIconWidget.HideNumberLabel();
		}

		public void Init(string guildName, Guild.Member member, Action<Guild.Member> onTransfer, Action<GameObject, Guild.Member> onExpulsion, Action<string, Guild.Member, Action> onShowDetail)
		{

			if( masterMark != null ){
				masterMark.gameObject.SetActive( member.role == Guild.Member.Role.Owner );	// ギルドマスターならフラグON、そうでなければOFFに。
			}
	
			SetupIcon(member);
			memberNameValue.text = member.name;
			memberRankValue.text = member.rank.ToString();
			memberLastloginValue.text = UIUtility.GetLast(ServerTime.now, member.lastAccessedAt);
			highScoreValue.text = member.guildBattleScore.ToString("N0");
			difficultyValue.text = member.guildBattleLevel.ToString();
			var playerId = NoranecoMain.Instance.UserId;

			if (visitButtonWidget != null)
			{
				// The visit, transfer and expulsion buttons are all hidden on the local player's
				// own row. Their callbacks are invoked without a null check.
				visitButtonWidget.gameObject.SetActive(!(playerId == member.playerId));
				visitButtonWidget.button.onUpAction = () => {
					// onShowDetail gets a continuation that marks this member's friend status as
					// Requesting; the caller decides when to run it.
					onShowDetail(guildName, member, () => {
						member.SetFriendStatus(FriendStatus.Requesting);
					});
				};
			}

			if (transferButtonWidget != null)
			{
				transferButtonWidget.gameObject.SetActive(!(playerId == member.playerId));
				transferButtonWidget.button.onUpAction = () => {
					onTransfer(member);
				};
			}
			
			if (expulsionButtonWidget != null)
			{
				expulsionButtonWidget.gameObject.SetActive(!(playerId == member.playerId));
				expulsionButtonWidget.button.onUpAction = () => {
					// The row's own GameObject is passed so the handler can act on this row.
					onExpulsion(gameObject, member);
				};
			}
			
			if (memberComment != null)
			{
				memberComment.text = member.comment;
			}

			guildOwnerIconWidget.button.onUpAction = () =>
			{
				// The scene is read at tap time; with no current scene, the tap does nothing.
				var scene = SingletonMonoBehaviour<GameSceneManager>.Instance.currentScene;
				if (scene == null)
				{
					return;
				}
				
				ShowCharaDetail(member, () => scene.OnOpenDetail(), () => scene.OnCloseDetail());
			};
		}

		private void ShowCharaDetail(Guild.Member member, Action onEnter, Action onExit)
		{
			// The communication indicator starts before the request and stops in the callback for
			// any result. On an error other than Ok, no detail opens and onEnter and onExit never
			// run.
			SingletonMonoBehaviour<GameSceneManager>.Instance.PlayUnderCommunication(true);
			
			GameDataManager.Instance.player.GetPlayerInfo(member.playerId, (error, info) =>
			{
				SingletonMonoBehaviour<GameSceneManager>.Instance.StopUnderCommunication();

				if (error == ErrorCode.Ok)
				{
					UIUtility.ShowCharaDetail(info.character, onEnter, onExit);
				}
			}
			);
		}
	}
}
