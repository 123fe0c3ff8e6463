/*
 * Drives up to three sub-character buttons in battle. Initialize reads the player's characters
 * from the battle info and hides buttons beyond the party size. It then binds deck entries from
 * index 1 upward to the buttons in order. UpdateCharacter refreshes HP and SP and reports deaths
 * and low HP through the callbacks that SetCallbacksOfChangeHp installs, so those callbacks must
 * be set before it runs. The lookup methods map between a button's sub-frame slot and the deck
 * index it shows, and they skip dead or hidden buttons.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Jalsato.Service.Noraneco
{
    public class BattleCharaButtonWidget : Common.Widget
    {
        public Common.UIImage charaFrame;
        public Common.UIImage thumbnail;
        public Common.UIImage elementColor;

        public Common.UIImage chara1HpGaugeBar;
        public Common.UIGauge chara1HpGauge;
        public Common.UIImage chara1SpGaugeBar;
        public Common.UIGauge chara1SpGauge;
        public Common.UIImage helperIcon;
        public Common.UIImage charaDead;

        public RectTransform chara1;

        // サブキャラ用
        public UIBattleCharaButton chara1Button;
        public UIBattleCharaButton chara2Button;
        public UIBattleCharaButton chara3Button;

        public Common.UIText flyNumberOrigin; // UIParticleのマスター

        /// <summary>
        /// Built in InitWidget as chara1Button, chara2Button and chara3Button in that order, and a
        /// button's position in the list is the slot that SetSubCharacter and Initialize index.
        /// </summary>
        public List<UIBattleCharaButton> buttons;

        // デッキから持ってくる
        private Noraneco.GameData.Battle.Character[] characters;
        // 存在しているキャラの数
        private int memberNum;

        /// <summary>
        /// UpdateCharacter calls this with the deck index of a button whose HP gauge is at or below
        /// zero.
        /// </summary>
        System.Action<int> playerDiedCallback;
        /// <summary>
        /// 1度のバトル中に複数回呼ばれないようにする
        /// </summary>
        System.Action<int> playerPinchedCallback;
        /// <summary>
        /// UpdateCharacter asks this before calling the pinch callback, so a button under 30 is
        /// reported only while this returns false. It is called without a null check, so it must be
        /// set before any button drops under 30.
        /// </summary>
        System.Func<int, bool> wasAlreadyPinch;

        /// <summary>
        /// Slot n (counting from 0) stays active only when the party has more than n + 1 members.
        /// For example, with 2 characters, slot 0 has charaCount 1 and is kept with InitForSub(0),
        /// while slots 1 and 2 have charaCount 2 and 3 and are hidden. Every slot, hidden or not,
        /// gets multiple and double clicks enabled.
        /// </summary>
        private void InitWidget(GameData.Battle.Character[] characters)
        {
            int count = characters.Length;
            buttons = new List<UIBattleCharaButton> { chara1Button, chara2Button, chara3Button };

            int charaCount = 1;
            int deckIndex = 0;
            foreach (UIBattleCharaButton button in buttons)
            {
                if (charaCount >= count)
                {
                    button.gameObject.SetActive(false);
                }
                else
                {
                    button.InitForSub(deckIndex);
                }
                button.button.EnableMultipleClicks();
                button.button.EnableDoubleClicks();
                charaCount++;
                deckIndex++;
            }
        }

        /// <summary>
        /// The loop runs memberNum - 1 times and pairs button i with deck character i + 1 and its
        /// sprite set. With 3 characters, buttons 0 and 1 show deck entries 1 and 2, and a party of
        /// one binds nothing. Each bound button's switch action goes to the deck UI's
        /// SwitchCharacter.
        /// </summary>
        public void Initialize(BattleController controller, UIBattleImagePool battleImagePool)
        {
            BattleInfo battleInfo = controller.battleEngine.battleInfo;
            characters = battleInfo.serverData.player.characters;
            memberNum = battleInfo.serverData.player.characters.Length;
            InitWidget(characters);
            int icon = 1;

            for (int i = 0; i < memberNum - 1; i++)
            {
                UIBattleImagePool.IconSet iconSet = battleImagePool.deckCharacterSprites[icon];
                buttons[i].SetCharacter(icon, characters[icon].helper, iconSet);
                buttons[i].onSwitch = controller.uiBattleDeck.SwitchCharacter;
                icon++;
            }
        }

        /// <summary>
        /// Passes the buff set only to the active, living button whose deck index equals
        /// charaIndex.
        /// </summary>
        public void UpdatePlayerStatusAbnormal(int charaIndex, HashSet<int> buffList)
        {
            foreach (UIBattleCharaButton button in this.buttons)
            {
                if (!button.gameObject.activeSelf || button.isDead)
                {
                    continue;
                }

                if (charaIndex == button.deckIndex)
                {
                    button.uiThumbnailColor.UpdateStatusAbnormal(buffList);
                }
            }
        }

        /// <summary>
        /// For each active button, in order: refresh HP and SP using the floating-number template,
        /// report death at zero or below, otherwise report a pinch under 30 if not already pinched,
        /// then refresh buffs.
        /// </summary>
        public void UpdateCharacter()
        {
            foreach (var button in buttons)
            {
                if (!button.gameObject.activeSelf)
                {
                    continue;
                }

                button.UpdateHpSp(this.flyNumberOrigin);

                if (button.hpGauge.value <= 0)
                {
                    // Death is reported only when a callback is set and the party has more than
                    // one member.
                    if (this.playerDiedCallback != null && this.memberNum > 1)
                    {
                        // With more than one member, some index always differs from the button's
                        // own, so this loop calls the callback exactly once, with the button's own
                        // deck index. This happens on every UpdateCharacter call while its gauge
                        // stays at zero.
                        for (int i = 0; i < this.memberNum; i++)
                        {
                            if (i != button.deckIndex)
                            {
                                this.playerDiedCallback(button.deckIndex);
                                break;
                            }
                        }
                    }
                }
                else if (button.hpGauge.value < 30 && !this.wasAlreadyPinch(button.deckIndex))
                {
                    this.playerPinchedCallback(button.deckIndex);
                }

                button.UpdateBuff();
            }
        }

        private void SetPosition(Transform anchor, Vector3 pos)
        {
            if (anchor != null)
            {
                anchor.localPosition = pos;
            }
        }

        public void SetCallbacksOfChangeHp(System.Action<int> dead, System.Action<int> pinch, System.Func<int, bool> wasPinch)
        {
            this.playerDiedCallback = dead;
            this.playerPinchedCallback = pinch;
            this.wasAlreadyPinch = wasPinch;
        }

        #region - SubCharacter -
        /// <summary>
        /// Puts the deck character at deckIndex onto slot subFrameIndex together with its helper
        /// flag. Slots outside 0 to 2 are ignored, and deckIndex must index the player's
        /// characters.
        /// </summary>
        public void SetSubCharacter(int subFrameIndex, int deckIndex, UIBattleImagePool.IconSet iconSet)
        {
            if (0 <= subFrameIndex && subFrameIndex < 3)
            {
                var target = this.buttons[subFrameIndex];
                target.SetCharacter(deckIndex, this.characters[deckIndex].helper, iconSet);
            }
        }

        /// <summary>
        /// Returns false with both outputs left at int.MaxValue when no active, living button
        /// exists. For example, live buttons showing deck indices 2 and 1 give deckIdx 1 and that
        /// button's slot.
        /// </summary>
        public bool TryGetAliveSubFrameIndexAndDeckIndex(out int sub, out int deckIdx)
        {
            // サブボタンが「生きている」ものだけで最小のdeckIndexを探す
            sub = int.MaxValue;
            deckIdx = int.MaxValue;
            foreach (var btn in this.buttons)
            {
                if (!btn.isDead && btn.gameObject.activeSelf && btn.deckIndex < deckIdx)
                {
                    deckIdx = btn.deckIndex;
                    sub = btn.subFrameIndex;
                }
            }

            return sub != int.MaxValue;
        }

        /// <summary>
        /// Returns the deck index of the first active, living button in the given slot, or -1 when
        /// none matches.
        /// </summary>
        public int GetDeckIndexBySubFrameIndex(int sub)
        {
            foreach (var btn in this.buttons)
            {
                if (!btn.isDead && btn.gameObject.activeSelf && btn.subFrameIndex == sub)
                {
                    return btn.deckIndex;
                }
            }

            // subFrameが見つからない問題
            return -1;
        }

        /// <summary>
        /// Returns the slot of the first active, living button showing the given deck index, or -1
        /// when none matches.
        /// </summary>
        public int GetSubFrameIndxByDeckIndex(int deckId)
        {
            foreach (var btn in this.buttons)
            {
                if (!btn.isDead && btn.gameObject.activeSelf && btn.deckIndex == deckId)
                {
                    return btn.subFrameIndex;
                }
            }

            // deckIndexが見つからない問題
            return -1;
        }
        #endregion
    }
}
