/*
 * Shows mission progress as a read-only gauge with a count label. Both entry points set the gauge
 * range and turn off interaction and raycasts on its child images. They differ only in the text of
 * the label.
 */
namespace Jalsato.Service.Noraneco
{
    using UnityEngine;
    using Jalsato.Service.Common;
    using Jalsato.Service.Noraneco.Master;

    /// <summary>
    /// ミッション進捗ゲージ
    /// </summary>
    public class UIMissionProgressGauge : MonoBehaviour
    {
        public UIGauge gauge;
        public UIText gaugeValue;


        private void Awake()
        {
            // Assigned references are used first. Otherwise the code looks up children named
            // progressGauge and missionProgressValue.
            if(gauge == null) gauge = transform.FindChild("progressGauge").GetComponent<UIGauge>();
            if(gaugeValue == null) gaugeValue = transform.FindChild("missionProgressValue").GetComponent<UIText>();
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        public void Init(int current, int max)
        {
            gauge.maxValue = max;
            gauge.value = current;
            gauge.interactable = false;
            foreach(var image in GetComponentsInChildren<UIImage>()) {
                image.raycastTarget = false;
            }

            // Numbers use thousands separators, so 1234 of 5000 reads 1,234/5,000. Once current
            // reaches max, the localized completion text replaces the numbers.
            string value = string.Format("{0}/{1}", current.ToString("#,0"), max.ToString("#,0"));
            if (current >= max)
            {
                value = MasterText.Localize("mission_desc_0009");
            }
            gaugeValue.text = value;
        }

        /// <summary>
        /// 履歴画面用に初期化
        /// </summary>
        public void InitForHistory(int current, int max)
        {
            gauge.maxValue = max;
            gauge.value = current;
            gauge.interactable = false;
            foreach (var image in GetComponentsInChildren<UIImage>())
            {
                image.raycastTarget = false;
            }
            // The label always shows max/max, so it reads as complete whatever current is.
            gaugeValue.text = string.Format("{0}/{1}", max.ToString("#,0"), max.ToString("#,0"));
        }
    }
}
