/*
 * Builds the options modal: Init reloads saved settings, then wires the sound sliders, the
 * graphics mode buttons, the full-data download button, the purchase alert toggle and the story
 * skip toggle. Most values are read from and written to the Settings singleton. Each on/off pair
 * shows the current state by activating one button and hiding the other, and tapping the visible
 * one flips the state. The purchase alert setting comes from a server: it is queried
 * asynchronously, cached in currentSetting, and changed through an update call whose success
 * queries it again.
 */
namespace Jalsato.Service.Noraneco
{
    using UnityEngine;
    using UnityEngine.UI;
    using Jalsato.Service.Noraneco.Master;

    /// <summary>
    /// オプション界面
    /// </summary>
    public class ModalWindowLOptionWidget : Jalsato.Service.Common.Widget
    {
        /// <summary>
        /// データダウンロード開始ボタンを取得します。
        /// </summary>
        public CommonButtonWidget startDownload = null;

        /// <summary>
        /// データダウンロードボタンの説明を取得します。
        /// </summary>
        public Jalsato.Service.Common.UIText downloadDescription = null;

        /// <summary>
        /// データダウンロードボタンのレイベルを取得します。
        /// </summary>
        public Jalsato.Service.Common.UIText downloadLabel = null;

        /// <summary>
        /// データダウンロードの文字だけ用Layer
        /// </summary>
        /// <value>The data download.</value>
        public RectTransform dataDownload = null;

        /// <summary>
        /// 課金Alert説明
        /// </summary>
        /// <value>The alert description.</value>
        public Jalsato.Service.Common.UIText alertDescription = null;

        /// <summary>
        /// 課金Alertレベル
        /// </summary>
        /// <value>The alert label.</value>
        public Jalsato.Service.Common.UIText alertLabel = null;

        /// <summary>
        /// 課金Alert
        /// </summary>
        /// <value>The too match alert.</value>
        public RectTransform tooMatchAlert = null;

        /// <summary>
        /// 課金Alert２つ目の線
        /// </summary>
        /// <value>The line col2.</value>
        public Jalsato.Service.Common.UIImage lineCol2 = null;

        /// <summary>
        /// 課金Alert１つ目の線
        /// </summary>
        /// <value>The line col1.</value>
        public Jalsato.Service.Common.UIImage lineCol1 = null;

        /// <summary>
        /// 課金Alert二つめ線
        /// </summary>
        /// <value>The line2.</value>
        public Jalsato.Service.Common.UIImage line2 = null;

        /// <summary>
        /// ストーリースキップ説明
        /// </summary>
        public Jalsato.Service.Common.UIText skipDescription = null;

        /// <summary>
        /// ストーリースキップレベル
        /// </summary>
        public Jalsato.Service.Common.UIText skipLabel = null;

        /// <summary>
        /// ストーリースキップ
        /// </summary>
        public RectTransform storySkip = null;

        /// <summary>
        /// グラフィック説明
        /// </summary>
        public Jalsato.Service.Common.UIText graphicDescription = null;

        /// <summary>
        /// グラフィックレベル
        /// </summary>
        public Jalsato.Service.Common.UIText graphicLabel = null;

        /// <summary>
        ///グラフィック修正
        /// </summary>
        public RectTransform graphicEdit = null;

        /// <summary>
        /// 上線
        /// </summary>
        public Jalsato.Service.Common.UIImage line1 = null;

        /// <summary>
        /// ボイス音量
        /// </summary>
        public RectTransform volumeVoice = null;

        /// <summary>
        /// SE
        /// </summary>
        public RectTransform volumeSe = null;

        /// <summary>
        /// サウンド調整バー
        /// </summary>
        public Jalsato.Service.Common.UIImage bar = null;

        /// <summary>
        /// サウンド調整ボタン
        /// </summary>
        public Jalsato.Service.Common.UIImage btn = null;

        /// <summary>
        /// サウンド調整数字
        /// </summary>
        public Jalsato.Service.Common.UIText label = null;

        /// <summary>
        /// BGM音量
        /// </summary>
        public RectTransform volumeBgm = null;

        /// <summary>
        /// サウンド調整最大値
        /// </summary>
        public Jalsato.Service.Common.UIText max = null;

        /// <summary>
        /// サウンド調整最小値
        /// </summary>
        public Jalsato.Service.Common.UIText off = null;

        /// <summary>
        /// サウンド修正
        /// </summary>
        public RectTransform soundEdit = null;

        /// <summary>
        /// BGM音量量スライド
        /// </summary>
        public Slider bgmSlider = null;

        /// <summary>
        /// SE音量量スライド
        /// </summary>
        public Slider seSlider = null;

        /// <summary>
        /// Voice音量量スライド
        /// </summary>
        public Slider voiceSlider = null;

        /// <summary>
        /// ストーリースキップbuttonOn
        /// </summary>
        public Jalsato.Service.Common.UIButton storySkipButtonOn = null;

        /// <summary>
        /// ストーリースキップbuttonOff
        /// </summary>
        public Jalsato.Service.Common.UIButton storySkipButtonOff = null;

        /// <summary>
        /// 課金Alertボタン1
        /// </summary>
        public Jalsato.Service.Common.UIButton moneyAlertOn = null;

        /// <summary>
        /// 課金Alertボタン2
        /// </summary>
        public Jalsato.Service.Common.UIButton moneyAlertOff = null;

        /// <summary>
        /// グラフィックボタン省エネ
        /// </summary>
        public Jalsato.Service.Common.UIButton graphicsSimple = null;

        /// <summary>
        /// グラフィックボタン通常
        /// </summary>
        public Jalsato.Service.Common.UIButton graphicsDetail = null;

        /// <summary>
        /// 課金アラートの状態
        /// </summary>
        private JalsatoGameLib.PurchaseAlertSetting currentSetting;

        /// <summary>
        /// OnEntryAnimation
        /// </summary>
        public void OnEntryAnimation()
        {
            // Plays the "ShowStart" state on this object's Animator; without an Animator component
            // GetComponent returns null and the call throws.
            gameObject.GetComponent<Animator>().Play("ShowStart");
        }

        /// <summary>
        /// OnExitAnimation
        /// </summary>
        public void OnExitAnimation()
        {
            // Plays the "HideStart" state on the same Animator, with the same requirement that the
            // component exists.
            gameObject.GetComponent<Animator>().Play("HideStart");
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public void Init()
        {
            // PlayerPrefsを読み込んで、設定を反映する
            Settings.SharedInstance().Load();
            // The Init steps run after Load so each reads the values just loaded; their order
            // among themselves does not matter because each touches its own buttons and settings.
            this.InitSounds();
            this.InitGraphics();
            this.InitDownload();
            // InitAlert only starts a query, so the alert buttons' visibility is set later in a
            // callback, not by the time Init returns.
            this.InitAlert();
            this.InitStorySkip();
        }

        /// <summary>
        /// Shows storySkipButtonOn when the stored setting is true and storySkipButtonOff when it
        /// is false; both buttons share one handler because only the visible one can be tapped and
        /// either tap inverts the value.
        /// </summary>
        private void InitStorySkip()
        {
            bool status = Settings.SharedInstance().GetStoryPlaySetting();
            this.storySkipButtonOn.gameObject.SetActive(status);
            this.storySkipButtonOff.gameObject.SetActive(!status);
            this.storySkipButtonOn.onUpAction = this.ToggleSkipButton;
            this.storySkipButtonOff.onUpAction = this.ToggleSkipButton;
        }

        private void ToggleSkipButton()
        {
            // The current state is read from Settings rather than from which button is visible,
            // then inverted, shown and saved; for example a stored true becomes false, hiding On,
            // showing Off and storing false.
            bool status = Settings.SharedInstance().GetStoryPlaySetting();
            status = !status;
            this.storySkipButtonOn.gameObject.SetActive(status);
            this.storySkipButtonOff.gameObject.SetActive(!status);
            Settings.SharedInstance().SetStoryPlaySetting(status);
        }

        /// <summary>
        /// Writes the new flag into the cached setting and sends it to the server; on success
        /// InitAlert queries again so the buttons show the server's value. When nothing is cached
        /// yet, because the first query has not returned or has failed, the tap only queries again
        /// and changes nothing.
        /// </summary>
        private void SwitchAlertMode(bool flag)
        {
            if (null != this.currentSetting)
            {
                this.currentSetting.AlertPurchase = flag;
                JalsatoGameLib.Payment.updatePurchaseAlertSetting(
                    this.currentSetting,
                    () =>
                    {
                        // Unity's overloaded equality makes a destroyed widget compare equal to
                        // null, so the callback does nothing if the modal was closed before the
                        // server replied.
                        if (this != null)
                        {
                            InitAlert();
                        }
                    },
                    (code, error) =>
                    {
                        if (this != null)
                        {
                            // A failed update shows the error string under a localized title; the
                            // cached setting keeps the flag that was just written.
                            UIUtility.ShowMessage(MasterText.Localize("ggl_pa_migration_wrong_code_title"), error, null);
                        }
                    });
            }
            else
            {
                this.InitAlert();
            }
        }

        /// <summary>
        /// InitAlert
        /// 課金Alert初期化
        /// </summary>
        private void InitAlert()
        {
            // Same destroyed-object check as in the callbacks, since InitAlert is also reached
            // from the update callback.
            if (null == this)
            {
                return;
            }

            // 課金Alertボタン1
            this.moneyAlertOn.onUpAction = () =>
                {
                    // moneyAlertOn is visible while alerts are enabled, so tapping it sends false;
                    // moneyAlertOff sends true. Both handlers are assigned with "=", so calling
                    // InitAlert again replaces them instead of adding more.
                    this.SwitchAlertMode(false);
                };

            // 課金Alertボタン2
            this.moneyAlertOff.onUpAction = () =>
                {
                    this.SwitchAlertMode(true);
                };

            // The result arrives in one of the two delegates, and both methods they call return
            // early if the widget has been destroyed.
            GGLP.queryPurchaseAlertSetting(
                delegate(JalsatoGameLib.PurchaseAlertSetting setting)
                {
                    this.SuccessQueryPurchaseAlertSetting(setting);
                },
                delegate(int code, string error) { this.FailedQueryPurchaseAlertSetting(code, error); });
        }

        /// <summary>
        /// SuccessQueryPurchaseAlertSetting
        /// </summary>
        /// <param name="setting">Setting.</param>
        private void SuccessQueryPurchaseAlertSetting(JalsatoGameLib.PurchaseAlertSetting setting)
        {
            if (null == this)
            {
                return;
            }

            // Caching here is what allows SwitchAlertMode to send an update; until a query
            // succeeds currentSetting stays null.
            this.currentSetting = setting;
            if (setting.AlertPurchase == true)
            {
                this.moneyAlertOn.gameObject.SetActive(true);
                this.moneyAlertOff.gameObject.SetActive(false);
            }
            else
            {
                this.moneyAlertOn.gameObject.SetActive(false);
                this.moneyAlertOff.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// FailedQueryPurchaseAlertSetting
        /// </summary>
        /// <param name="code">Code.</param>
        /// <param name="error">Error.</param>
        private void FailedQueryPurchaseAlertSetting(int code, string error)
        {
            if (null == this)
            {
                return;
            }

            // On failure the On button is shown and nothing is cached, so a later tap on it only
            // retries the query.
            this.moneyAlertOn.gameObject.SetActive(true);
            this.moneyAlertOff.gameObject.SetActive(false);

            UIUtility.ShowMessage(MasterText.Localize("ggl_pa_migration_wrong_code_title"), error, null);
        }

        /// <summary>
        /// サウンド音量量の初期画
        /// </summary>
        private void InitSounds()
        {
            // BGMの音量スライドを初期化する
            this.bgmSlider.minValue = 0.0f;
            // A 0 to 1 range lets the slider value be passed straight to the volume setter and
            // taken straight from the percent getter.
            this.bgmSlider.maxValue = 1.0f;

            // Applies the stored BGM allowed flag through SetBGM before the slider is filled.
            Settings.SharedInstance().SetBGM(Settings.SharedInstance().AllowedBGM());
            // The value is set before the listener is added, so this assignment does not run the
            // handler below.
            this.bgmSlider.value = Settings.SharedInstance().GetBGMVolumePercent();

            // Stores the volume, then enables BGM for any value above 0 and disables it at exactly
            // 0; dragging to 0.0 stores 0 and turns BGM off, and 0.01 turns it back on.
            this.bgmSlider.onValueChanged.AddListener(delegate(float volume)
                {
                    Settings.SharedInstance().SetBGMVolume(volume);

                    if (volume > 0.0f)
                    {
                        Settings.SharedInstance().SetBGM(true);
                    }
                    else
                    {
                        Settings.SharedInstance().SetBGM(false);
                    }
                }
            );

            // SEの音量スライドを初期化する
            this.seSlider.minValue = 0.0f;
            this.seSlider.maxValue = 1.0f;

            // SE follows the same steps as BGM: apply the stored flag, fill the slider, then
            // listen.
            Settings.SharedInstance().SetSE(Settings.SharedInstance().AllowedSE());
            this.seSlider.value = Settings.SharedInstance().GetSEVolumePercent();

            // Any SE volume above 0 enables SE and exactly 0 disables it, as with BGM.
            this.seSlider.onValueChanged.AddListener(delegate(float volume)
            {
                Settings.SharedInstance().SetSEVolume(volume);

                if (volume > 0.0f)
                {
                    Settings.SharedInstance().SetSE(true);
                }
                else
                {
                    Settings.SharedInstance().SetSE(false);
                }
            }
            );

            // Voiceの音量スライドを初期化する
            this.voiceSlider.minValue = 0.0f;
            this.voiceSlider.maxValue = 1.0f;

            Settings.SharedInstance().SetVoice(Settings.SharedInstance().AllowedVoice());
            this.voiceSlider.value = Settings.SharedInstance().GetVoiceVolumePercent();

            // Voice uses the same rule: the volume is stored, and the voice flag is true only
            // while the value is above 0.
            this.voiceSlider.onValueChanged.AddListener(delegate(float volume)
            {
                Settings.SharedInstance().SetVoiceVolume(volume);

                if (volume > 0.0f)
                {
                    Settings.SharedInstance().SetVoice(true);
                }
                else
                {
                    Settings.SharedInstance().SetVoice(false);
                }
            }
            );
        }

        /// <summary>
        /// グラフィック回帰
        /// </summary>
        private void InitGraphics()
        {
            // Applies the stored energy-saving flag once, which also pushes it to both 3D
            // managers. graphicsSimple is visible while saving is on, so tapping it turns saving
            // off, and graphicsDetail turns it on.
            this.SwitchSaveGraphicsMode(Settings.SharedInstance().AllowedEnegySave());

            // グラフィックボタン省エネ
            this.graphicsSimple.onUpAction = () =>
                {
                    this.SwitchSaveGraphicsMode(false);
                };

            // グラフィックボタン通常
            this.graphicsDetail.onUpAction = () =>
                {
                    this.SwitchSaveGraphicsMode(true);
                };
        }

        /// <summary>
        /// InitDownload
        /// 全データダウンロードSM
        /// </summary>
        private void InitDownload()
        {
            // The button only starts DownloadAll; the size check and the choice of dialog happen
            // on each tap.
            this.startDownload.button.onUpAction = this.DownloadAll;
        }

        /// <summary>
        /// SwitchSaveGraphicsMode
        /// </summary>
        private void SwitchSaveGraphicsMode(bool flag)
        {
            // graphicsSimple is shown when saving is on and graphicsDetail when it is off; the
            // flag is then saved and sent to the home and guild home 3D managers.
            this.graphicsSimple.gameObject.SetActive(flag);
            this.graphicsDetail.gameObject.SetActive(!flag);

            Settings.SharedInstance().SetEnegySave(flag);

            Jalsato.Service.Noraneco.Home3DManager.Instance.SetSaveEnergyMode(flag);
            Jalsato.Service.Noraneco.GuildHome3DManager.Instance.SetSaveEnergyMode(flag);
        }

        /// <summary>
        /// DownloadAll
        /// </summary>
        private void DownloadAll()
        {
            // The list of bundles to load must be built before GetLoadingSize and GetLoadingCount
            // read it.
            AllAssetLoader.SharedInstance().CreateLoadingAssetBundleNameList();

            // The small modal is opened first and then filled in one of two modes depending on
            // whether anything needs downloading.
            ModalWindowSController download = (ModalWindowSController)Common.UIManager.instance.AddView("modalWindowS", "download");

            ulong size = AllAssetLoader.SharedInstance().GetLoadingSize();

            if (size > 0UL)
            {
                // Bytes are converted to whole megabytes with integer division and a floor of 1;
                // 524,288,000 bytes gives 500, and 300 KB gives 0, which is raised to 1.
                int sizeByM = Mathf.Max((int)(size / 1024 / 1024), 1);
                int assetCount = AllAssetLoader.SharedInstance().GetLoadingCount();

                // The estimate is divided by 60 with integer division, so 150 becomes 2.
                long timeOfWifiByMinute =
                    AssetLoader.Instance.GetDownloadTimeOfWifiByMByte(sizeByM, assetCount) / 60;

                long timeOfMobileByMinute =
                    AssetLoader.Instance.GetDownloadTimeOfMobileByMByte(sizeByM, assetCount) / 60;

                // Minimum shown times are 1 for wifi and 2 for mobile, so a 30-second estimate is
                // shown as 1 and 2.
                int estimatedMinutesOfWifi = Mathf.Max((int)timeOfWifiByMinute, 1);
                int estimatedMinutesOfMobile = Mathf.Max((int)timeOfMobileByMinute, 2);

                // The size and the two minute counts fill format arguments 0, 1 and 2. Confirm
                // closes the modal and then changes to the asset download scene; cancel destroys
                // the loader instance, discarding the list built above.
                download.SetDataDownloadMode(
                    MasterText.Localize("modal_title_download_all"),
                    MasterText.Localize("option_download_attention"),
                    MasterText.Localize("option_download_description"),
                    string.Format(MasterText.Localize("option_download_filesize"), sizeByM, estimatedMinutesOfWifi, estimatedMinutesOfMobile),
                    () =>
                    {
                        // ダウンロード開始
                        download.Close(() => { SceneChangeUtility.ChangeAssetDownloadScene(true); });
                    },
                    () =>
                    {
                        // キャンセル
                        AllAssetLoader.DestroyInstance();
                        // Cancel closes the modal without leaving the scene.
                        download.Close();
                    });
            }
            else
            {
                // With nothing to download only a message is shown, and both OK and cancel destroy
                // the loader instance before closing.
                download.SetMessageOKMode(
                    MasterText.Localize("modal_s_opening_download"),
                    MasterText.Localize("data_download_desc_0005"),
                    "OK",
                    CommonButtonWidget.CommonButtonType.Confirmation,
                    () =>
                    {
                        AllAssetLoader.DestroyInstance();
                        download.Close();
                    },
                    () =>
                    {
                        // キャンセル
                        AllAssetLoader.DestroyInstance();
                        download.Close();
                    }, null);
            }
        }
    }
}
