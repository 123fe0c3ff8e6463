/*
 * Shows the mission-start banner with a localized win-condition line. Init picks the text from the
 * battle type and time limit. The banner's animation follows the same pattern as the other
 * banners: a delayed ShowStart, HideStart on exit, and OnShowIdleEnd, OnHideStartEnd and
 * OnTypeWriterText forwarding to optional callbacks.
 */
using System;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData.Battle;
using Jalsato.Service.Noraneco.Master;
using UnityEngine;
using UnityEngine.UI;


namespace Jalsato.Service.Noraneco
{
    public class BattleMissionStartWidget : Widget 
    {
        public RectTransform outside;
        public RectTransform sight;
        public UIText missionTextValue;
        public RectTransform missionText;
        public UIImage text;
        public UIImage title;
        public bool didShowIdleEnd;
        public Action onShowIdleEnd;
        public Action onHideStartEnd;
        public Action onTypeWriterText;

        public UIText bonusTextValue;

        public void OnEntryAnimation()
        {
            // Invoke finds showStart by its name, so renaming that method stops the show animation
            // without any compile error.
            this.Invoke("showStart", 0.1665f);
        }

        public void OnShowIdleEnd()
        {
            didShowIdleEnd = true;
            if (onShowIdleEnd != null)
            {
                onShowIdleEnd();
            }
        }

        public void OnEixtAnimation()
        {
            GetComponent<Animator>().Play("HideStart");
        }

        public void OnHideStartEnd()
        {
            if (onHideStartEnd != null)
            {
                onHideStartEnd();
            }
        }

        public void OnTypeWriterText()
        {
            if (onTypeWriterText != null)
            {
                onTypeWriterText();
            }
        }

        private void showStart()
        {
            GetComponent<Animator>().Play("ShowStart");
        }
            
        public void Init(BattleInfo battleInfo)
        {
            // Only the battle type and time limit are read from battleInfo.
            SetupMissionText(battleInfo.battleType, battleInfo.timeLimit);
        }

        // 表示ミッションの変更
        void SetupMissionText(int battleType, int timeLimit)
        {
            // Builds a four-digit, zero-padded key: battleType 2 gives battle_win_condition_0002,
            // and with a time limit it becomes battle_win_condition_0002_time.
            string text = string.Format("battle_win_condition_{0:D4}", battleType);
            switch (battleType)
            {
                // 「敵を倒せ」バトル
                case 0:
                // 「倒した敵の数」バトル
                case 2:
                // 「拠点を守れ」バトル
                case 5:
                    {
                        // Only types 0, 2 and 5 get a timed variant of the key; every other type
                        // keeps the base key even when it has a time limit.
                        if (timeLimit > 0)
                        {
                            text += "_time";
                        }
                    }
                    break;
                default:
                    break;
            }
            string str = MasterText.Localize(text);
            this.missionTextValue.text = str;
        }

        // 特殊ミッションの報酬表示
        void SetupBonusText(ServerData data)
        {
            bool displayBonus = false;
            string text = string.Empty;

            // The bonus label is cleared, and onTypeWriterText is pointed at StartTypeWriter, so a
            // later OnTypeWriterText call runs it.
            this.bonusTextValue.text = string.Empty;
            if (displayBonus)
            {
                // 表示の調整
                bonusTextValue.text = text;
                float textWidth = bonusTextValue.preferredWidth;
                var rt = bonusTextValue.GetComponent<RectTransform>();
                var orgWidth = rt.sizeDelta.x;
                rt.anchoredPosition = new Vector2(rt.anchoredPosition.x + (orgWidth - textWidth)*0.5f, rt.anchoredPosition.y); 
            }

            this.onTypeWriterText = StartTypeWriter;
        }


        void StartTypeWriter()
        {
        }
    
    }
}
