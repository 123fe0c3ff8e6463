/*
 * Drives the purchase panel for one gacha. Init stores the master entry and the single and
 * multiple draw data, then fills the description, end date and banner and wires the legal, history
 * and rate buttons. It then picks one of three layouts from the campaign type: normal (also used
 * for the tutorial gacha) with single and 11-draw buttons, first-time-only with one 11-draw button
 * and a balloon text, or step-up with a priced 11-draw button, a step numeral and a discount or
 * description line. Purchase buttons hand the chosen GachaData back through the onUpAction
 * callback, and Update drives the gem history view while it is open.
 */
using System;
using Jalsato.Service.Noraneco.GameData;
using UnityEngine;
using UnityEngine.UI;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{
    public class GachaGachaInfoWidget : Widget
    {
        public UIImage gachaInfoBg;
        public UIText lawLabel;
        public UIButton law;
        public UIButton history;
        public UIText gacha11PriceValue;
        public UIButton gacha11;
        public UIText gacha1PriceValue;
        public UIButton gacha1;
        public RectTransform normalGacha;
        public UIText specialGachaPriceValue;
        public UIText beforePlice;
        public RectTransform discount;
        public UIButton specialGacha11;
        public UIText contentsDescription2Value;
        public RectTransform contentsDescription;
        public UIText priceDescriptionDiscountValue;
        public UIText priceDescriptionLabel;
        public RectTransform priceDescription;
        public UIImage stepUpNum6;
        public UIImage stepUpNum5;
        public UIImage stepUpNum4;
        public UIImage stepUpNum3;
        public UIImage stepUpNum2;
        public UIImage stepUpNum1;
        public GameObject stepUpGacha;
        public UIText firstGacha11PriceValue;
        public UIButton firstTimeOnlyGacha11;
        public UIText contentsDescription1Value;
        public GameObject firstTimeOnlyGacha;
        public RectTransform balloonFirstTimeOnly;
        public RectTransform firstTimeOnlyDescription;
        public RectTransform gachaButton;
        public UIImage line;
        public CommonButtonWidget openGachaDetail;
        public UIText periodValue;
        public UIText periodLabel;
        public RectTransform period;
        public UIText descriptioin;
        public UIImage banner;

        /// <summary>
        /// The normal-layout buttons read these properties when clicked, so they send whatever data
        /// Init last stored.
        /// </summary>
        public GameData.Gacha.GachaData singleGacha { get; private set; }
        public GameData.Gacha.GachaData multipleGacha { get; private set; }

        private Jalsato.Service.Noraneco.Master.Gacha.Element masterGacha;
        /// <summary>
        /// Non-null only while the gem history view is open; Update advances it and clears it once
        /// it reports exited.
        /// </summary>
        private GemHistory gemHistory;

        /// <summary>
        /// bannerL may be null, in which case the banner is loaded asynchronously. single and
        /// multiple may each be null, and the branches below fill only what is present.
        /// </summary>
        public void Init(Jalsato.Service.Noraneco.Master.Gacha.Element masterGacha, GameData.Gacha.GachaData single, GameData.Gacha.GachaData multiple,  Sprite bannerL,
            Action<GameData.Gacha.GachaData> onUpAction)
        {
            this.masterGacha = masterGacha;
            this.singleGacha = single;
            this.multipleGacha = multiple;

            descriptioin.text = masterGacha.description.Localize();

            // Both times are converted to JST before subtracting, so the comparison and the
            // displayed date use the same zone.
            var endAt = ServerTime.UtcToJstDateTime(masterGacha.closeAt);
            var now = ServerTime.ToJstDateTime(ServerTime.now);

            // The end date is shown only when fewer than 60 days remain: a close 59.5 days away
            // shows the date, and one 60 or more days away hides the period row.
            if((endAt - now).TotalDays >= 60)
            {
                period.gameObject.SetActive(false);
            }
            else
            {
                period.gameObject.SetActive(true);
                periodValue.text = UIUtility.GetDateString2(endAt) + "まで";
            }

            if(bannerL == null)
            {
                // Without a supplied sprite, the banner comes from the gacha's asset bundle under
                // the news_banner_ prefix. The sprite is assigned in the callback, so the old
                // banner stays until loading completes.
                string bundlePath = UIUtility.GetGachaAssetBundlePath(masterGacha.assetName);
                string bannerPath = string.Format("news_banner_{0}", masterGacha.assetName);
                AssetLoader.GetSprite(bundlePath, bannerPath, (sprite) =>
                {
                    banner.sprite = sprite;
                });
            }
            else
            {
                banner.sprite = bannerL;
            }

            law.onUpAction = ShowLegislation;
            history.onUpAction = ShowGemHistory;
            openGachaDetail.button.onUpAction = ShowProbability;

            // The tutorial gacha gets the normal layout whatever its campaign type, because this
            // check runs before the other branches.
            if(masterGacha.campaignType == Master.Gacha.GachaCampaignType.Normal || masterGacha.id == GachaIndexController.TUTORIAL_GACHA_ID)
            {
                SetNormalGachaMode();

                if(single != null)
                {
                    gacha1PriceValue.text = single.requiredHc.ToString();
                }

                if(multiple != null)
                {
                    gacha11PriceValue.text = multiple.requiredHc.ToString();
                }

                // These handlers read the singleGacha and multipleGacha properties at click time
                // rather than the parameters. The single button is wired even when single is null.
                gacha1.onUpAction = () =>
                {
                    onUpAction.Invoke(singleGacha);
                };

                gacha11.onUpAction = () =>
                {
                    onUpAction.Invoke(multipleGacha);
                };

                // The 11-draw button component is enabled only when multiple-draw data exists.
                gacha11.enabled = multiple != null;
            }
            else if(masterGacha.campaignType == Master.Gacha.GachaCampaignType.FirstTimeOnly)
            {
                SetFirstTimeGachaMode();

                // The first-time-only and step-up layouts use only the multiple-draw data. When it
                // is null, the layout is still shown but its price, text and button handler are
                // left as they were.
                if(multiple != null)
                {
                    firstGacha11PriceValue.text = multiple.requiredHc.ToString();
                    contentsDescription1Value.text = multiple.masterGachaService.buttonBalloon.Localize();
                    firstTimeOnlyGacha11.onUpAction = () =>
                    {
                        onUpAction.Invoke(multiple);
                    };
                }
            }
            else if(masterGacha.campaignType == Master.Gacha.GachaCampaignType.StepUp)
            {
                SetStepUpGachaMode();

                if(multiple != null)
                {
                    specialGachaPriceValue.text = multiple.requiredHc.ToString();

                    // A discount is shown when the required gems are below the spec price, with
                    // the spec price as the before value; for example, required 1500 against spec
                    // 3000 shows both numbers.
                    if(multiple.requiredHc < multiple.masterGachaSpec.hc)
                    {
                        discount.gameObject.SetActive(true);
                        beforePlice.text = multiple.masterGachaSpec.hc.ToString();
                    }
                    else
                    {
                        discount.gameObject.SetActive(false);
                    }

                    // The numerals are ordered so that index playCount selects the image:
                    // playCount 0 shows stepUpNum1 and playCount 5 shows stepUpNum6.
                    UIImage[] numList = new UIImage[]
                    {
                        stepUpNum1,
                        stepUpNum2,
                        stepUpNum3,
                        stepUpNum4,
                        stepUpNum5,
                        stepUpNum6,
                    };

                    foreach(var num in numList)
                    {
                        num.gameObject.SetActive(false);
                    }

                    // At playCount 6 or more, every numeral stays hidden instead of indexing past
                    // the array.
                    if(multiple.playCount < numList.Length)
                    {
                        numList[multiple.playCount].gameObject.SetActive(true);
                    }

                    contentsDescription.gameObject.SetActive(false);
                    priceDescription.gameObject.SetActive(false);

                    // Only one of the two description rows is shown: the required price when the
                    // service has no balloon text, otherwise the localized balloon text.
                    if(string.IsNullOrEmpty(multiple.masterGachaService.buttonBalloon))
                    {
                        priceDescription.gameObject.SetActive(true);
                        priceDescriptionDiscountValue.text = multiple.requiredHc.ToString();
                    }
                    else
                    {
                        contentsDescription.gameObject.SetActive(true);
                        contentsDescription2Value.text = multiple.masterGachaService.buttonBalloon.Localize();
                    }

                    // Unlike the normal layout, this handler captures the multiple parameter
                    // directly.
                    specialGacha11.onUpAction = () =>
                    {
                        onUpAction.Invoke(multiple);
                    };
                }

            }
        }

        /// <summary>
        /// Opens a fixed legal page in a large modal webview, titled with the localized currency
        /// title.
        /// </summary>
        private void ShowLegislation()
        {
            var view = (ModalWindowLController)UIManager.instance.AddView("modalWindowL", "webview");
            var url = "https://legal.example/aos/fta.html";
            view.SetWebViewMode("modal_title_currency".Localize(), url, null);
        }

        /// <summary>
        /// Advances the gem history each frame while it is open and drops the reference once it has
        /// exited, which lets ShowGemHistory open a new one.
        /// </summary>
        private void Update()
        {
            if(gemHistory != null)
            {
                gemHistory.Update();

                if(gemHistory.exited)
                {
                    gemHistory = null;
                }
            }
        }

        private void ShowGemHistory()
        {
            // The null check means repeated taps while the history is open do not start a second
            // one.
            if(gemHistory == null)
            {
                gemHistory = new GemHistory();
            }
        }

        private void ShowProbability()
        {
            var view = (ModalWindowLController)UIManager.instance.AddView("modalWindowL", "webview");
            // The rate page address carries the current master gacha id as the master_gacha_id
            // query parameter.
            var url = string.Format("{0}?master_gacha_id={1}", UIUtility.NORANECO_GACHA_RATE_URL,
                masterGacha.id);
            view.SetWebViewMode("modal_xl_title_gacha_rate".Localize(), url, null);
        }

        /// <summary>
        /// Hides all three purchase layouts; each of the other three mode setters shows exactly one
        /// of them.
        /// </summary>
        public void SetTutorialGachaMode()
        {
            normalGacha.gameObject.SetActive(false);
            stepUpGacha.gameObject.SetActive(false);
            firstTimeOnlyGacha.gameObject.SetActive(false);
        }

        public void SetNormalGachaMode()
        {
            normalGacha.gameObject.SetActive(true);
            stepUpGacha.gameObject.SetActive(false);
            firstTimeOnlyGacha.gameObject.SetActive(false);
        }

        public void SetStepUpGachaMode()
        {
            normalGacha.gameObject.SetActive(false);
            stepUpGacha.gameObject.SetActive(true);
            firstTimeOnlyGacha.gameObject.SetActive(false);
        }

        public void SetFirstTimeGachaMode()
        {
            normalGacha.gameObject.SetActive(false);
            stepUpGacha.gameObject.SetActive(false);
            firstTimeOnlyGacha.gameObject.SetActive(true);
        }
    }
}
