/*
 * Holds the player's sound, volume, energy-save, notification, swipe and story options in one
 * lazily created shared object, and writes each change to PlayerPrefs. SharedInstance builds the
 * object with defaults and then calls Load, which overlays any saved values. In Load, a key read
 * back as OPTION_VALUE_NONE counts as never saved and leaves the default in place. The setters
 * update the field, apply side effects on the sound engine or push notifications, then write and
 * save the matching PlayerPrefs key at once. The volume setters turn a 0–1 slider value into
 * decibels through GetDecibel before passing it to the sound engine's mixer.
 */
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
    public class Settings
    {
        /// <summary>
        /// The single shared object behind SharedInstance. It is null until first requested, and
        /// null again after DestroyInstance.
        /// </summary>
        static Settings instance = null;

        /// <summary>
        /// Starts as 0, which equals OPTION_VALUE_OFF, so energy save is off unless Load finds a
        /// saved value.
        /// </summary>
        private int allowEnegySave;

        /// <summary>
        /// The on/off flags are kept as ints so they can be written directly with
        /// PlayerPrefs.SetInt; each starts on.
        /// </summary>
        private int allowBgm = OPTION_VALUE_ON;
        private int allowSe = OPTION_VALUE_ON;
        private int allowVoice = OPTION_VALUE_ON;
        private int allowNotice = OPTION_VALUE_ON;

        /// <summary>
        /// Gain bounds in dB for the top and bottom of the volume slider, used by GetDecibel; the
        /// slider midpoint maps to 0 dB.
        /// </summary>
        private const float MAX_DECIBEL_DEFAULT = 4.5f;
        private const float MIN_DECIBEL_DEFAULT = -20f;

        private float maxDecibel = MAX_DECIBEL_DEFAULT;
        private float minDecibel = MIN_DECIBEL_DEFAULT;

        /// <summary>
        /// Midpoint of the 0–1 volume slider. It is also the fallback when no volume has been
        /// saved.
        /// </summary>
        private const float DEFAULT_SOUND_VOLUME_PERCENT = 0.5f;
        private float bgmVolumePercent;
        private float seVolumePercent;
        private float voiceVolumePercent;

        private const int DEFAULT_SWIPE_THRESHOLD_DISTANCE = 45;
        private int swipeThreshold;

        private const bool DEFAULT_SHOULD_SKIP_STORY = true;
        private bool shouldSkipStory;


        public const int OPTION_VALUE_ON = 1;
        public const int OPTION_VALUE_OFF = 0;
        /// <summary>
        /// Sentinel passed as the PlayerPrefs default in Load, so an unsaved key can be told apart
        /// from a saved on or off value.
        /// </summary>
        public const int OPTION_VALUE_NONE = -1;

        public const float OPTION_SCALE_MIN = 0f;
        public const float OPTION_SCALE_MAX = 2f;

        public Settings()
        {
            bgmVolumePercent = DEFAULT_SOUND_VOLUME_PERCENT;
            seVolumePercent = DEFAULT_SOUND_VOLUME_PERCENT;
            voiceVolumePercent = DEFAULT_SOUND_VOLUME_PERCENT;

            swipeThreshold = DEFAULT_SWIPE_THRESHOLD_DISTANCE;
            shouldSkipStory = DEFAULT_SHOULD_SKIP_STORY;
        }

        // すべてのサウンドがOFFならtrue
        public bool IsSoundOff()
        {
            // True only when BGM, SE and voice are all off; turning any one of them on makes it
            // false.
            return !AllowedBGM() && !AllowedSE() && !AllowedVoice();
        }

        #region BGM
        public bool AllowedBGM()
        {
            return this.allowBgm == OPTION_VALUE_ON;
        }

        public void SetBGM(bool allow)
        {
            var allowInt = allow ? OPTION_VALUE_ON : OPTION_VALUE_OFF;

            // An unchanged value returns before any play, stop or save, so repeated calls with the
            // same value do nothing.
            if (allowBgm == allowInt)
            {
                return;
            }

            allowBgm = allowInt;

            if (allow)
            {
                // 設定画面を開いていたらBGMを再生
                UIUtility.PlaySceneBGM(SingletonMonoBehaviour<GameSceneManager>.Instance.currentScene.sceneType);
            }
            else
            {
                // ONからOFFの場合は鳴ってる音を停止
                NoranecoSoundEngine.GetInstance().StopAll(Sound.SoundParameter.Category.BGM);
            }

            // 設定を保存
            PlayerPrefs.SetInt("ConfigBGM", allowBgm);
            PlayerPrefs.Save();
        }
        #endregion

        #region SE
        public bool AllowedSE()
        {
            return this.allowSe == OPTION_VALUE_ON;
        }

        public void SetSE(bool allow)
        {
            // There is no early return here. Disabling always stops both SE and ME playback, even
            // if SE was already off, and the value is saved on every call.
            if (!allow)
            {
                NoranecoSoundEngine.GetInstance().StopAll(Sound.SoundParameter.Category.SE);
                NoranecoSoundEngine.GetInstance().StopAll(Sound.SoundParameter.Category.ME);
            }

            this.allowSe = allow ? OPTION_VALUE_ON : OPTION_VALUE_OFF;

            // 設定を保存
            PlayerPrefs.SetInt("ConfigSE", allowSe);
            PlayerPrefs.Save();
        }
        #endregion

        #region Voice
        public bool AllowedVoice()
        {
            return allowVoice == OPTION_VALUE_ON;
        }

        public void SetVoice(bool allow)
        {
            // Only stores and saves the flag; nothing that is already playing is stopped.
            this.allowVoice = allow ? OPTION_VALUE_ON : OPTION_VALUE_OFF;

            // 設定を保存
            PlayerPrefs.SetInt("ConfigVoice", allowVoice);
            PlayerPrefs.Save();
        }
        #endregion

        #region Volume

        public void SetBGMVolume(float percent)
        {
            // Clamps to 0–1 first, so -0.2 becomes 0 and 1.3 becomes 1; the equality check that
            // follows compares the clamped value.
            percent = Mathf.Min(1.0f, Mathf.Max(0.0f, percent));

            // Returning here also skips the mixer update and the save.
            if (bgmVolumePercent == percent)
            {
                return;
            }

            bgmVolumePercent = percent;
            float decibel = GetDecibel(percent);
            // The mixer receives both the computed decibel value and the raw clamped percent.
            NoranecoSoundEngine.GetInstance().SetConfigMixerVolume(Sound.SoundParameter.Category.BGM, decibel, percent); 

            PlayerPrefs.SetFloat("ConfigBGMVolume", bgmVolumePercent);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Same clamp, compare, mixer and save steps as SetBGMVolume, applied to the SE category.
        /// </summary>
        public void SetSEVolume(float percent)
        {
            percent = Mathf.Min(1.0f, Mathf.Max(0.0f, percent));

            if (seVolumePercent == percent)
            {
                return;
            }

            seVolumePercent = percent;
            float decibel = GetDecibel(percent);
            NoranecoSoundEngine.GetInstance().SetConfigMixerVolume(Sound.SoundParameter.Category.SE, decibel, percent);

            PlayerPrefs.SetFloat("ConfigSEVolume", seVolumePercent);
            PlayerPrefs.Save();

        }

        /// <summary>
        /// Same clamp, compare, mixer and save steps as SetBGMVolume, applied to the Voice
        /// category.
        /// </summary>
        public void SetVoiceVolume(float percent)
        {
            percent = Mathf.Min(1.0f, Mathf.Max(0.0f, percent));

            if (voiceVolumePercent == percent)
            {
                return;
            }

            voiceVolumePercent = percent;
            float decibel = GetDecibel(percent);
            NoranecoSoundEngine.GetInstance().SetConfigMixerVolume(Sound.SoundParameter.Category.Voice, decibel, percent);

            PlayerPrefs.SetFloat("ConfigVoiceVolume", voiceVolumePercent);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Piecewise linear mapping. The upper half of the slider scales from 0 up to maxDecibel,
        /// and the lower half scales from 0 down to minDecibel. For 0.75, (0.75-0.5)*2 = 0.5 gives
        /// 4.5*0.5 = 2.25 dB; for 0.25, 1-0.25*2 = 0.5 gives -20*0.5 = -10 dB. A value of 0 gives
        /// -20 dB, 0.5 gives 0 dB and 1 gives 4.5 dB.
        /// </summary>
        private float GetDecibel(float percent)
        {
            float decibel = 0;

            if (percent >= DEFAULT_SOUND_VOLUME_PERCENT)
            {
                var extractedPercent = (percent - DEFAULT_SOUND_VOLUME_PERCENT) * 2;
                decibel = maxDecibel * extractedPercent;
            }
            else
            {
                var extractedPercent = (1f - percent * 2);
                decibel = minDecibel * extractedPercent;
            }

            return decibel;
        }

        public float GetBGMVolumePercent()
        {
            return bgmVolumePercent;
        }

        public float GetSEVolumePercent()
        {
            return seVolumePercent;
        }

        public float GetVoiceVolumePercent()
        {
            return voiceVolumePercent;
        }
        #endregion

        #region EnegySave
        public bool AllowedEnegySave()
        {
            return allowEnegySave == OPTION_VALUE_ON;
        }

        public void SetEnegySave(bool allow)
        {
            this.allowEnegySave = allow ? OPTION_VALUE_ON : OPTION_VALUE_OFF;

            // 設定を保存
            PlayerPrefs.SetInt("EnegySaveMode", allowEnegySave);
            PlayerPrefs.Save();
        }
        #endregion

        #region Notice

        /// <summary>
        /// The setter turns local push notifications on or off to match, then saves the value under
        /// ConfigNotification.
        /// </summary>
        public bool AllowNotice
        {
            get
            {
                return this.allowNotice == OPTION_VALUE_ON;
            }
            set
            {
                this.allowNotice = value ? OPTION_VALUE_ON : OPTION_VALUE_OFF;
                // Because the value comes from a bool, exactly one of the two switch cases below
                // runs.
                UpdateNotificationSetting();

                // プッシュ通知
                switch (allowNotice)
                {
                    case OPTION_VALUE_ON:
                        Jalsato.Ville.LocalPushNotification.OptionOn();
                        break;

                    case OPTION_VALUE_OFF:
                        Jalsato.Ville.LocalPushNotification.OptionOff();
                        break;
                }

                // 設定を保存
                PlayerPrefs.SetInt("ConfigNotification", allowNotice);
                PlayerPrefs.Save();
            }
        }
        #endregion

        #region Swipe
        public int GetSwipeThreshold()
        {
            return swipeThreshold;
        }

        public void SetSwipeThreshold(int threshold)
        {
            // Stored and saved as given, with no range check.
            swipeThreshold = threshold;

            PlayerPrefs.SetInt("ConfigSwipeThresholdDistance", swipeThreshold);
            PlayerPrefs.Save();
        }
        #endregion

        #region Story
        public bool GetStoryPlaySetting()
        {
            return shouldSkipStory;
        }

        /// <summary>
        /// Stores the argument directly in shouldSkipStory and saves 0 for true, 1 for false. Load
        /// maps a saved 0 back to true, so the round trip keeps the value that was passed in.
        /// </summary>
        public void SetStoryPlaySetting(bool shouldPlay)
        {
            shouldSkipStory = shouldPlay;

            PlayerPrefs.SetInt("ShouldAlwaysPlayStory", shouldPlay ? 0 : 1);
            PlayerPrefs.Save();
        }
        #endregion


        /// <summary>
        /// Reads every key first, then applies them. The swipe threshold and story flag are
        /// assigned straight from PlayerPrefs, with fallback defaults. A missing story key falls
        /// back to 1, which gives false even though the constructor set true.
        /// </summary>
        public void Load()
        {
            // 保存値の取得
            var confBgm = PlayerPrefs.GetInt("ConfigBGM", OPTION_VALUE_NONE);
            var confSe = PlayerPrefs.GetInt("ConfigSE", OPTION_VALUE_NONE);
            var confVoice = PlayerPrefs.GetInt("ConfigVoice", OPTION_VALUE_NONE);

            var confBGMVolumePercent = PlayerPrefs.GetFloat("ConfigBGMVolume", DEFAULT_SOUND_VOLUME_PERCENT);
            var confSEVolumePercent = PlayerPrefs.GetFloat("ConfigSEVolume", DEFAULT_SOUND_VOLUME_PERCENT);
            var confVoiceVolumePercent = PlayerPrefs.GetFloat("ConfigVoiceVolume", DEFAULT_SOUND_VOLUME_PERCENT);

            var confEnegySave = PlayerPrefs.GetInt("EnegySaveMode", OPTION_VALUE_NONE);
            var confNotice = PlayerPrefs.GetInt("ConfigNotification", OPTION_VALUE_NONE);

            swipeThreshold = PlayerPrefs.GetInt("ConfigSwipeThresholdDistance", DEFAULT_SWIPE_THRESHOLD_DISTANCE);
            shouldSkipStory = PlayerPrefs.GetInt("ShouldAlwaysPlayStory", 1) == 0 ? true : false;

            // 設定していても、何もセーブされていなければデフォルト値を適用
            if (confBgm != OPTION_VALUE_NONE)
            {
                allowBgm = confBgm;
            }

            if (confSe != OPTION_VALUE_NONE)
            {
                allowSe = confSe;
            }

            if (confVoice != OPTION_VALUE_NONE)
            {
                allowVoice = confVoice;
            }

            // Volumes go through the setters rather than the fields, so the loaded percent is also
            // pushed to the mixer and saved.
            SetBGMVolume(confBGMVolumePercent);
            SetSEVolume(confSEVolumePercent);
            SetVoiceVolume(confVoiceVolumePercent);

            if (confEnegySave != OPTION_VALUE_NONE)
            {
                allowEnegySave = confEnegySave;
            }

            // A saved notification value is only assigned to the field; the push notification
            // calls made by the AllowNotice setter are not made here.
            if (confNotice != OPTION_VALUE_NONE)
            {
                allowNotice = confNotice;
            }
            else
            {
                UpdateNotificationSetting();
            }
        }

        public void UpdateNotificationSetting()
        {
        }

        /// <summary>
        /// Creates and loads the shared object on first use; later calls return the same instance
        /// without reloading.
        /// </summary>
        public static Settings SharedInstance()
        {
            if (instance == null)
            {
                instance = new Settings();
                instance.Load();
            }
            return instance;
        }

        /// <summary>
        /// Dropping the reference means the next SharedInstance call builds a fresh object and
        /// reloads it from PlayerPrefs.
        /// </summary>
        public static void DestroyInstance()
        {
            if (instance == null) { return; }
            instance = null;
        }
    }
}
