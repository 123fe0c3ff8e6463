/*
 * Holds the five friend tabs and keeps exactly one of them active. Each Set...Tab method turns its
 * own tab on and the other four off, then asks FriendManager to refresh the badges. SetBadgeCount
 * takes a friend-count result and puts the approvals number on the approval tab's badge.
 */
namespace Jalsato.Service.Noraneco
{
    using UnityEngine;
    using Jalsato.Service.Noraneco.Master;
    using Jalsato.Service.Noraneco.GameData;

    /// <summary>
    /// フレンドのタブメニュー
    /// </summary>
    public class UIFriendTabMenu : MonoBehaviour
    {
        public UIFriendTab inviteTab;
        public UIFriendTab approvalTab;
        public UIFriendTab applyingTab;
        public UIFriendTab searchTab;
        public UIFriendTab friendTab;

        //フレンド申請の表示、非表示の設定メソッド
        private void ShowInvite(bool flag, bool on)
        {
            //ここではスクリプトの非アクティブ化を行わない。
            inviteTab.onTab.gameObject.SetActive(flag);
            inviteTab.offTab.gameObject.SetActive(flag);
            inviteTab.badge.gameObject.SetActive(false);
            // When flag is false, Switch is not called and both the on and off visuals stay
            // hidden, so the invite tab disappears.
            if (flag)
            {
                inviteTab.Switch(on);
            }
        }
        
        //タブ切り替え処理　ボタンがアクティブ
        //-- 別クラスから参照されているメソッド --
        public void SetInviteTab()
        {
            inviteTab.Switch(true);
            approvalTab.Switch(false);
            applyingTab.Switch(false);
            searchTab.Switch(false);
            friendTab.Switch(false);
            UpdateBadge();
        }

        public void SetApprovalTab()
        {
            inviteTab.Switch(false);
            approvalTab.Switch(true);
            applyingTab.Switch(false);
            searchTab.Switch(false);
            friendTab.Switch(false);
            UpdateBadge();
        }

        public void SetApplyingTab()
        {
            inviteTab.Switch(false);
            approvalTab.Switch(false);
            applyingTab.Switch(true);
            searchTab.Switch(false);
            friendTab.Switch(false);
            UpdateBadge();
        }

        public void SetSearchTab()
        {
            inviteTab.Switch(false);
            approvalTab.Switch(false);
            applyingTab.Switch(false);
            searchTab.Switch(true);
            friendTab.Switch(false);
            UpdateBadge();
        }

        public void SetFriendTab()
        {
            inviteTab.Switch(false);
            approvalTab.Switch(false);
            applyingTab.Switch(false);
            searchTab.Switch(false);
            friendTab.Switch(true);
            UpdateBadge();
        }
        //-------------------------------------
        
        //-- フレンドマネージャーで使われるUIイベントリスナのようなもの
        private void UpdateBadge()
        {
            // This only passes the request to FriendManager; no tab is changed here.
            Singleton<FriendManager>.Instance.UpdateBadge();
        }

        public void SetBadgeCount(ErrorCode errorCode, Player.FriendCount friendCount)
        {
            // If the request fails, the approval badge keeps its previous count. No other tab's
            // badge is set here.
            if (errorCode == ErrorCode.Ok) {
                approvalTab.UpdateBadge(friendCount.approvals);
            }
        }
    }
}
