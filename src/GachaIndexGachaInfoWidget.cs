/*
 * Fills the simpler gacha index info panel. Init stores the master gacha and draw data, writes the
 * description, both prices and the end date, starts loading the banner and wires the legal and
 * rate buttons. Both buttons open a large modal webview whose address carries the master gacha id,
 * which is why masterGacha is kept after Init.
 */
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;
using UnityEngine;
using UnityEngine.UI;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{
    public class GachaIndexGachaInfoWidget : Widget
    {
        public UIImage gachaInfoBg;
        public UIText lawLabel;
        public UIButton law;
        public UIText gacha11PriceValue;
        public UIButton gacha11;
        public UIText gacha1PriceValue;
        public UIButton gacha1;
        public UIImage line;
        public CommonButtonWidget openGachaDetail;
        public UIText periodValue;
        public UIText periodLabel;
        public RectTransform period;
        public UIText descriptioin;
        public UIImage banner;

        public GameData.Gacha.GachaData singleGacha { get; private set; }
        public GameData.Gacha.GachaData multipleGacha { get; private set; }

        private Jalsato.Service.Noraneco.Master.Gacha.Element masterGacha;

        /// <summary>
        /// Both single and multiple are dereferenced for their prices, so neither may be null here,
        /// unlike GachaGachaInfoWidget.Init.
        /// </summary>
        public void Init(Jalsato.Service.Noraneco.Master.Gacha.Element masterGacha, GameData.Gacha.GachaData single, GameData.Gacha.GachaData multiple)
        {
            this.masterGacha = masterGacha;
            this.singleGacha = single;
            this.multipleGacha = multiple;

            descriptioin.text = masterGacha.description.Localize();


            gacha1PriceValue.text = single.requiredHc.ToString();

            gacha11PriceValue.text = multiple.requiredHc.ToString();


            // The period row is always filled here, with no 60-day cutoff.
            var endAt = ServerTime.UtcToJstDateTime(masterGacha.closeAt);
            periodValue.text = UIUtility.GetDateString2(endAt) + "まで";

            string bundlePath = UIUtility.GetGachaAssetBundlePath(masterGacha.assetName);
            // The banner sprite is named by the asset name itself, with no prefix, and is set when
            // the asynchronous load calls back.
            AssetLoader.GetSprite(bundlePath, masterGacha.assetName, (sprite) =>
            {
                banner.sprite = sprite;
            });

            law.onUpAction = ShowLegislation;
            openGachaDetail.button.onUpAction = ShowProbability;
        }

        private void ShowLegislation()
        {
            var view = (ModalWindowLController)UIManager.instance.AddView("modalWindowL", "webview");
            // The legal page address also carries the master gacha id as the master_gacha_id query
            // parameter.
            var url = string.Format("{0}?master_gacha_id={1}", "https://legal.example/gem/fta.html",
                masterGacha.id);
            view.SetWebViewMode("modal_title_currency".Localize(), url, null);
        }

        private void ShowProbability()
        {
            var view = (ModalWindowLController)UIManager.instance.AddView("modalWindowL", "webview");
            var url = string.Format("{0}?master_gacha_id={1}", UIUtility.NORANECO_GACHA_RATE_URL, masterGacha.id);
            view.SetWebViewMode("modal_xl_title_gacha_rate".Localize(), url, null);
        }
    }
}
