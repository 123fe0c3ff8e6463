/*
 * A tab button with an optional count badge. Init stores the count and the press action, Switch
 * swaps the on and off visuals, and ClearBadge and UpdateBadge change the stored count. The badge
 * object may be unassigned, so each badge step first checks it for null, but the count is stored
 * either way.
 */
namespace Jalsato.Service.Noraneco
{
    using UnityEngine;
    using Jalsato.Service.Common;
    using System;

    /// <summary>
    /// フレンドタブのバッジ付きのパーツ
    /// </summary>
    public class UIFriendTab : MonoBehaviour
    {
        public UIButton button;

        public RectTransform onTab;
        public RectTransform offTab;
        public RectTransform badge;
        public UIText badgeValue;

        /// <summary>
        /// Switch uses this stored count to decide whether to show the badge again, so the badge
        /// reappears with the last count after the tab is switched.
        /// </summary>
        private int badgeNum;


        private void Awake()
        {
            if(button == null) button = GetComponent<UIButton>();
        }

        /// <summary>
        /// 起動時のパーツの準備
        /// </summary>
        public void Init(int badgeNum, Action onPush)
        {
            this.badgeNum = badgeNum;
            this.button.onUpAction = onPush;

            //バッジがあるなら表示
            if(badge != null) {
                // A count of zero or less hides the badge. Init shows any positive count as it is,
                // without the cap that UpdateBadge applies.
                if (badgeNum > 0)
                {
                    badge.gameObject.SetActive(true);
                    badgeValue.text = badgeNum.ToString();
                }
                else
                {
                    badge.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// ボタンアクティブ(押されているタブ)を切り替える
        /// </summary>
        public void Switch(bool enable)
        {
            this.onTab.gameObject.SetActive(enable);
            this.offTab.gameObject.SetActive(!enable);

            if(badge != null) {
                this.badge.gameObject.SetActive(badgeNum > 0);
            }
        }

        public void ClearBadge() {
            if(badge != null) {
                badge.gameObject.SetActive(false);
            }
            badgeNum = 0;
        }

        /// <summary>
        /// バッジの数を編集
        /// </summary>
        public void UpdateBadge(int num)
        {
            this.badgeNum = num;
            if(badge != null) {
                // Counts above 99 are stored and shown as 99, so 150 becomes 99. The cap applies
                // only when a badge exists; without one the raw count is kept.
                if (num > 99)
                {
                    badgeNum = 99;
                    num = 99;
                }

                this.badgeValue.text = num.ToString();

                this.badge.gameObject.SetActive(num > 0);
            }
        }
    }
}
