/*
 * Shows one request to join the guild and lets a manager approve it, deny it or open the
 * applicant's detail. Init writes the request's name, rank, comment and last login to the labels,
 * and stores the request along with the approve and deny callbacks. The approve and deny buttons
 * each open a yes/no modal first, and only Yes passes this item's GameObject and the request to
 * the matching callback. The visit button turns the request into a guild member record for the
 * detail view.
 */
using System;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Common;
using UnityEngine;
using UnityEngine.UI;

namespace Jalsato.Service.Noraneco
{
//-----------------------------------------------------------------------
// <summary>
// リクエスト一覧の各アイテムの実装クラス
// </summary>
//-----------------------------------------------------------------------
public class UIGuildRequestUserItem : MonoBehaviour
{
	// 自キャラ画像
	public CommonIconWidget characterIconWidget;

	// 承認ボタン
	public CommonButtonWidget approveButtonWidget;

	// 拒否ボタン
	public CommonButtonWidget denyButtonWidget;

	// 訪問ボタン
	public CommonButtonWidget visitButtonWidget;

	// 名前の値
	public Common.UIText nameValue;

	// ランクの値
	public Common.UIText rankValue;

	// ログインの値
	public Common.UIText lastloginValue;

	// コメントの値
	public Common.UIText commentValue;

	// リクエスト時刻(日付)
	public Common.UIText requestDateValue;

	// リクエスト時刻(時刻)
	public Common.UIText requestTimeValue;

	// 対象データ
	private GameData.GuildJoinRequest request;
	/// <summary>
	/// Kept so the confirmations built later in ShowApprove and ShowDeny can reach them; each
	/// receives this item's GameObject and the stored request.
	/// </summary>
	private Action<GameObject, GuildJoinRequest> onApprove;
	private Action<GameObject, GuildJoinRequest> onDeny;

	/// <summary>
	/// リクエストとコールバック群
	/// </summary>
	/// <param name="req">リクエストのデータ.</param>
	/// <param name="onApprove">Action of approve.</param>
	/// <param name="onDeny">Action of deny.</param>
	/// <param name="onShowDetail">Action of to show player detail.</param>
	public void Init(
		GameData.GuildJoinRequest req,
		Action<GameObject, GuildJoinRequest> onApprove,
		Action<GameObject, GuildJoinRequest> onDeny,
		Action<string, GameData.Guild.Member, Action> onShowDetail
	)
	{
		// Stored for ShowApprove and ShowDeny, which put request.name into the modal text and pass
		// request on after the player confirms.
		this.request = req;

		// 自キャラ画像
		characterIconWidget.InitializeCharacterMode(req.masterObjectId, true);

		// 名前
		nameValue.text = req.name;

		// ランク
		rankValue.text = req.rank.ToString();

		// コメント
		commentValue.text = req.comment;

		// 最終ログイン日時
		lastloginValue.text = UIUtility.GetLast(ServerTime.now, req.lastAccessedAt);

		this.onApprove = onApprove;
		this.onDeny = onDeny;

		// 承認
		approveButtonWidget.button.onUpAction = ShowApprove;

		// 拒否
		denyButtonWidget.button.onUpAction = ShowDeny;

		// 訪問
		visitButtonWidget.button.onUpAction = () =>
		{
			// Builds a fresh member from the request's fields so the detail view can show an
			// applicant who is not yet in the guild; guild battle level and score are set to 0 and
			// the role to None.
			GameData.Guild.Member member = new GameData.Guild.Member();

			member.SetName(req.name);
			member.SetPlayerId(req.playerId);
			member.SetFriendStatus(req.friendStatus);
			member.SetLastAccessedAt(req.lastAccessedAt);
			member.SetMasterObjectId(req.masterObjectId);
			member.SetRank(req.rank);
			member.SetMasterWeaponId(req.masterWeaponId);
			member.SetComment(req.comment);
			member.SetGuildBattleLevel(0);
			member.SetGuildBattleScore(0);
			member.SetRole(GameData.Guild.Member.Role.None);

			string s = string.Empty;

			// The callback marks both this temporary member and the original request as
			// Requesting, so the request keeps that status when its detail is opened again from
			// this item.
			onShowDetail(s, member, () =>
			{
				member.SetFriendStatus(GameData.FriendStatus.Requesting);
				req.SetFriendStatus(GameData.FriendStatus.Requesting);
			});
		};
	}

	/// <summary>
	/// ギルド加入を拒否するモーダルの表示
	/// </summary>
	private void ShowDeny()
	{
		ModalWindowSController controller = Common.UIManager.instance.AddView("modalWindowS") as ModalWindowSController;

		// ギルド管理に紐づく子要素は、ヘッダ右上のIconにも至れないように最大値に設定する
		controller.GetComponent<Canvas>().sortingOrder = 9013;

		// No does nothing; only the Yes callback calls onDeny, and only when one was supplied.
		controller.SetMessageYesNoMode(
			MasterText.Localize("guild_modal_title_0013"),
			string.Format(MasterText.Localize("guild_desc_0015"), request.name),
			string.Empty,
			() =>
			{
				if (onDeny != null)
				{
					onDeny(base.gameObject, request);
				}
			},
			null
		);
	}

	/// <summary>
	/// ギルド加入を承認するモーダルの表示
	/// </summary>
	private void ShowApprove()
	{
		ModalWindowSController controller = Common.UIManager.instance.AddView("modalWindowS") as ModalWindowSController;

		// ギルド管理に紐づく子要素は、ヘッダ右上のIconにも至れないように最大値に設定する
		controller.GetComponent<Canvas>().sortingOrder = 9013;

		// Same flow as ShowDeny with the approval title and text; Yes calls onApprove, if
		// supplied, with this item's GameObject and the request.
		controller.SetMessageYesNoMode(
			MasterText.Localize("guild_modal_title_0014"),
			string.Format(MasterText.Localize("guild_desc_0016"), request.name),
			string.Empty,
			() =>
			{
				if (onApprove != null)
				{
					onApprove(base.gameObject, request);
				}
			},
			null
		);
	}
}

}
