/*
 * A mission tab button with a count badge. Init sets the press action and the badge, Switch swaps
 * the on and off visuals, and ClearBadge and UpdateBadge show or hide the badge. Unlike the friend
 * tab, it stores no count and has no cap. Awake finds the button, the badge and its value by name
 * when they are not assigned, so a child named badge must exist.
 */
namespace Jalsato.Service.Noraneco
{
    using UnityEngine;
    using Jalsato.Service.Common;

    /// <summary>
    /// ミッション内にある、タブのクラス
    /// </summary>
    public class UIMissionTab : MonoBehaviour
    {
        public UIButton button;

        public RectTransform onTab;
        public RectTransform offTab;
        public RectTransform badge;
        public UIText badgeValue;


        private void Awake()
        {
            if(button == null) button = GetComponent<UIButton>();
            if (badge == null) badge = transform.FindChild("badge").GetComponent<RectTransform>();
            // This lookup depends on badge being found on the line before, because value is
            // searched under the badge.
            if (badgeValue == null) badgeValue = badge.transform.FindChild("value").GetComponent<UIText>();
        }


        /// <summary>
        /// 起動時のパーツの準備
        /// </summary>
        public void Init(int badgeNum, System.Action onFinish)
        {
            this.button.onUpAction = onFinish;

            //バッジがあるなら表示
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

        /// <summary>
        /// ボタンアクティブ(押されているタブ)を切り替える
        /// </summary>
        public void Switch(bool enable)
        {
            this.onTab.gameObject.SetActive(enable);
            this.offTab.gameObject.SetActive(!enable);
        }

        /// <summary>
        /// バッジをなしにする
        /// </summary>
        public void ClearBadge()
        {
            badge.gameObject.SetActive(false);
        }

        /// <summary>
        /// バッジの数を編集
        /// </summary>
        public void UpdateBadge(int num)
        {
            // Zero or negative counts hide the badge, and positive counts are shown as they are,
            // with no cap.
            if (num > 0)
            {
                badge.gameObject.SetActive(true);
                badgeValue.text = num.ToString();
            }
            else
            {
                badge.gameObject.SetActive(false);
            }
        }
    }
}
