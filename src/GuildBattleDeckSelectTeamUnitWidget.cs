/*
 * Shows a deck-selection screen as three side-by-side pages built at run time: the previous,
 * current and next character decks of the player's deck collection, each holding three cloned
 * character status units. Init stores the detail callbacks before BuildPrefab clones the hidden
 * template unit and hands those callbacks to every clone. Refresh then fills the pages from the
 * collection, resets their positions and updates the team counter, total cost and whether the
 * battle button is enabled. The slide methods guard input and animate a neighbouring page into the
 * centre, then snap all pages back to their resting offsets and run the caller's completion
 * action. slideTween is non-null only while a slide runs, which stops a second slide from
 * starting.
 */
namespace Jalsato.Service.Noraneco
{
    using System;
    using System.Linq;
    using UnityEngine;
    using UnityEngine.UI;
    using Jalsato.Service.Noraneco.GameData;
    using Jalsato.Service.Noraneco.Master;
    using Jalsato.Service.Common;

    public class GuildBattleDeckSelectTeamUnitWidget : Widget
    {
        public RectTransform frame;
        public UIText onSkillLabel;
        public UIImage onSkill;
        public UIText switchSkillLabel;
        public UIButton switchSkill;
        public UIText onStatusLabel;
        public UIImage onStatus;
        public UIText switchStatusLabel;
        public UIButton switchStatus;
        public RectTransform switchButton;
        public UIText teamNumberValue;
        public RectTransform deckNum;
        public RectTransform characterFriend;
        public RectTransform character3;
        public RectTransform character2;
        public UIImage bg;
        public UIText emptyLabel;
        public RectTransform empty;
        public UIImage illustration;
        public CommonIconWidget weaponIcon;
        public UIImage rare;
        public UIText charaName;
        public UIText criticalValue;
        public UIText criticalLabel;
        public UIText spChargeValue;
        public UIText spChargeLabel;
        public UIText defenseValue;
        public UIText defenseLabel;
        public UIText attackValue;
        public UIText attackLabel;
        public UIText hpValue;
        public UIText hpLabel;
        public UIText lvValue;
        public UIText helperLvLimitLabel;
        public UIImage helperLvLimit;
        public UIImage helperIcon;
        public RectTransform status;
        public UIText weaponSkillName;
        public UIText weaponSkillLabel;
        public CommonButtonWidget weaponSkillInfo;
        public UIText charaPassiveSkillName;
        public UIText charaPassiveSkillLabel;
        public UIText charaActiveSkillName;
        public UIText charaActiveSkillLabel;
        public CommonButtonWidget charaSkillInfo;
        public RectTransform skill;
        public RectTransform character1;
        public RectTransform characters;
        public UIText deckTotalCostValue;
        public RectTransform costoverWarning;
        public UIGuildBattleDeckSelectCharaStatusUnit charaStatusUnit;
        public CommonButtonWidget goBattle;

        const int CREATE_DECK_UNIT_NUM = 3;	// 生成するデッキの数(前・現在・次)
        const int DECK_CHARACTER_MAX = 3;		// 1人のキャラが持てるキャラクター数

        /// <summary>
        /// Both slide tweens use this duration and easing, so the outgoing and incoming pages move
        /// in step and finish together.
        /// </summary>
        const float SLIDE_ANIMATION_TIME_IN_SEC = 0.45f;
        const LeanTweenType SLIDE_ANIMATION_TYPE = LeanTweenType.easeOutQuad;

        /// <summary>
        /// Holds the incoming page's tween during a slide and is cleared in its completion handler;
        /// IsTweening reads it to refuse overlapping slides.
        /// </summary>
        private LTDescr slideTween;
        /// <summary>
        /// Always three pages after BuildPrefab: slot 0 shows the previous deck at x -1920, slot 1
        /// the current deck at 0, and slot 2 the next deck at 1920.
        /// </summary>
        private UIGuildBattleDeckSelectDeckUnit[] charaDeckUnits;
        private BattleInfo battleInfo;
        private Action<ICharacter> onCharaDetail;
        private Action<IWeapon> onWeaponDetail;
        private Action<Helper> onHelperDetail;
        private Action<GameData.Weapon> onHelperWeaponDetail;

        /// <summary>
        /// The callbacks must be stored before BuildPrefab runs, because BuildPrefab passes these
        /// fields to each cloned unit; calling BuildPrefab earlier would hand the clones null
        /// callbacks.
        /// </summary>
        public void Init(BattleInfo battleInfo,
            Action<ICharacter> onCharaDetail,
            Action<IWeapon> onWeaponDetail,
            Action<Helper> onHelperDetail,
            Action<GameData.Weapon> onHelperWeaponDetail)
        {
            // Releases the scene-wide input guard, which the slide methods set while a page
            // animates.
            SingletonMonoBehaviour<GameSceneManager>.Instance.GuardInput(false);

            this.battleInfo = battleInfo;
            this.onWeaponDetail = onWeaponDetail;
            this.onCharaDetail = onCharaDetail;
            this.onHelperDetail = onHelperDetail;
            this.onHelperWeaponDetail = onHelperWeaponDetail;

            // スキルに圧下時のイベント登録
            switchSkill.onUpAction = () =>
            {
                this.ShowCharacterSkill();
            };

            // ステータスに圧下時のイベント登録
            switchStatus.onUpAction = () =>
            {
                this.ShowCharacterStatus();
            };

            // 最初にキャラステータスユニットを用意する。
            BuildPrefab();

            // 状態更新
            Refresh();
        }

        /// <summary>
        /// Rebuilds every page from scratch, so calling it again replaces the earlier pages rather
        /// than adding to them; the template unit under charaStatusUnit stays hidden and only
        /// serves as the source for clones.
        /// </summary>
        public void BuildPrefab()
        {
            // 既存のユニットを削除
            if (charaDeckUnits != null)
            {
                for (int i = 0; i < charaDeckUnits.Length; i++)
                {
                    GameObject.Destroy(charaDeckUnits[i].gameObject);
                }
            }

            // 非アクティブ化
            charaStatusUnit.gameObject.SetActive(false);

            // デッキ用の生成
            charaDeckUnits = new UIGuildBattleDeckSelectDeckUnit[CREATE_DECK_UNIT_NUM];
            for (int i = 0; i < charaDeckUnits.Length; i++)
            {
                GameObject deckObj = new GameObject("deck" + (i + 1));
                deckObj.transform.SetParent(this.characters, false);
                RectTransform deckRootRect = deckObj.AddComponent<RectTransform>();
                // Each page is a one-row grid of 446-wide cells with 15 spacing, so three units
                // take 3 * 446 + 2 * 15 = 1368 of the 1863 width, aligned to the upper centre.
                deckRootRect.sizeDelta = new Vector2(1863f, 805f);
                deckRootRect.anchoredPosition = new Vector2(0, -25f);

                GridLayoutGroup deckGrid = deckObj.AddComponent<GridLayoutGroup>();
                deckGrid.cellSize = new Vector2(446f, 564f);
                deckGrid.spacing = new Vector2(15f, 0f);
                deckGrid.childAlignment = TextAnchor.UpperCenter;
                deckGrid.constraint = GridLayoutGroup.Constraint.FixedRowCount;
                deckGrid.constraintCount = 1;

                // アタッチ
                UIGuildBattleDeckSelectDeckUnit deckUnit = deckObj.AddComponent<UIGuildBattleDeckSelectDeckUnit>();
                // Offsets the page by one screen width per slot: i = 0, 1, 2 gives x = -1920, 0,
                // 1920, the same rule MoveCharacterUnits uses.
                deckUnit.root.anchoredPosition = new Vector2(1920f * (i - 1), deckUnit.root.anchoredPosition.y);

                charaDeckUnits[i] = deckUnit;

                for (int j = 0; j < DECK_CHARACTER_MAX; j++)
                {
                    // Clones copy the hidden template, so each one is activated explicitly after
                    // being parented to its page.
                    GameObject charaObj = UnityEngine.Object.Instantiate(charaStatusUnit.gameObject);
                    charaObj.transform.SetParent(deckObj.transform, false);
                    charaObj.SetActive(true);

                    UIGuildBattleDeckSelectCharaStatusUnit charaUnit = charaObj.GetComponent<UIGuildBattleDeckSelectCharaStatusUnit>();
                    charaUnit.SetOnCharaDetail(this.onCharaDetail, this.onHelperDetail);
                    charaUnit.SetOnWeaponDetail(this.onWeaponDetail, this.onHelperWeaponDetail);
                    // Here j is the unit's position within its page, from 0 to DECK_CHARACTER_MAX
                    // - 1.
                    deckUnit.SetCharacterStatusUnit(j, charaUnit);
                }
            }
        }

        /// <summary>
        /// Reads the deck collection afresh on every call; the slides only move pages, so the deck
        /// each page shows changes only here.
        /// </summary>
        public void Refresh()
        {
            // ユニットの更新
            ICharacterDeckCollection deckCollection = GameDataManager.Instance.player.characterDeckCollection;
            ICharacterDeck currentDeck = deckCollection.GetCurrentDeck();
            int count = 0;
            // Indices wrap around: with 4 decks and index 0, previous is 3 and next is 1. With a
            // single deck both equal the index, and each page is checked on its own, so all three
            // are filled.
            int prevIndex = deckCollection.index - 1 >= 0 ? deckCollection.index - 1 : deckCollection.Count() - 1;
            int nextIndex = deckCollection.index + 1 < deckCollection.Count() ? deckCollection.index + 1 : 0;
            // count is the zero-based position of each deck in enumeration order and is compared
            // against the indices computed above.
            foreach (ICharacterDeck iCharaDeck in deckCollection)
            {
                // 前・現在・次のみ更新
                if (count == prevIndex)
                {
                    // The three checks are independent: with two decks and index 0, prevIndex and
                    // nextIndex are both 1, so slots 0 and 2 both show deck 1.
                    charaDeckUnits[0].Init(count, iCharaDeck, battleInfo.helper);
                }
                if (count == deckCollection.index)
                {
                    charaDeckUnits[1].Init(count, iCharaDeck, battleInfo.helper);
                }
                if (count == nextIndex)
                {
                    charaDeckUnits[2].Init(count, iCharaDeck, battleInfo.helper);
                }

                ++count;
            }

            // キャラステータスユニットを作る時はスキル非表示からする
            this.ShowCharacterStatus();

            // キャラ配置
            MoveCharacterUnits(Vector2.zero);

            // TOTALコスト
            SetTotalCost(currentDeck.GetCost(), currentDeck.GetCapacity());

            // チーム数
            string team_number_format = MasterText.Localize("ui_chara_deck_team_number_format");
            // Shows a one-based team number: index 0 of 4 decks passes the arguments 1 and 4.
            this.teamNumberValue.text = string.Format(team_number_format, deckCollection.index + 1, deckCollection.Count());

            // totalコストがキャパシティを超えたら、出撃できないようにする
            if (currentDeck.GetCost() > currentDeck.GetCapacity())
            {
                costoverWarning.gameObject.SetActive(true);
                goBattle.Disable(false);
            }
            else
            {
                costoverWarning.gameObject.SetActive(false);
                goBattle.Enable(false);
            }
        }

        /// <summary>
        /// Only the current value is coloured: current 12 with max 10 gives the coloured 12
        /// followed by /10, while 8 with 10 gives plain 8/10.
        /// </summary>
        public void SetTotalCost(int current, int max)
        {
            string costStr = current.ToString();
            if (current > max)
            {
                costStr = UIUtility.GetStringApendTagColorRGB(costStr, UIUtility.NegativeColor);
            }
            this.deckTotalCostValue.text = string.Format("{0}/{1}", costStr, max.ToString());
        }

        // 全キャラステータスの表示切り替え
        void ShowCharacterStatus()
        {
            // Switches every unit on all three pages, then shows the button that leads to the
            // skill view along with the status indicator; ShowCharacterSkill sets exactly the
            // opposite states.
            foreach (UIGuildBattleDeckSelectDeckUnit unit in charaDeckUnits)
            {
                foreach (UIGuildBattleDeckSelectCharaStatusUnit charaUnit in unit.GetCharacterUnits())
                {
                    charaUnit.ShowCharacterStatus();
                }
            }

            onSkill.gameObject.SetActive(false);
            switchSkill.gameObject.SetActive(true);
            onStatus.gameObject.SetActive(true);
            switchStatus.gameObject.SetActive(false);
        }

        // 全キャラスキルの表示切り替え
        void ShowCharacterSkill()
        {
            // Mirror of ShowCharacterStatus; Init wires the two methods to the two toggle buttons.
            foreach (UIGuildBattleDeckSelectDeckUnit unit in charaDeckUnits)
            {
                foreach (UIGuildBattleDeckSelectCharaStatusUnit charaUnit in unit.GetCharacterUnits())
                {
                    charaUnit.ShowCharacterSkill();
                }
            }

            onSkill.gameObject.SetActive(true);
            switchSkill.gameObject.SetActive(false);
            onStatus.gameObject.SetActive(false);
            switchStatus.gameObject.SetActive(true);
        }

        public bool IsTweening()
        {
            // Only the incoming page's tween is tracked; the outgoing tween has the same duration,
            // so both end together.
            return slideTween != null;
        }

        /// <summary>
        /// Places slot i at 1920 * (i - 1) plus vec and keeps each page's y: vec (-300, 0) puts the
        /// pages at x -2220, -300 and 1620.
        /// </summary>
        public void MoveCharacterUnits(Vector2 vec)
        {
            for (int i = 0; i < charaDeckUnits.Length; i++)
            {
                charaDeckUnits[i].root.anchoredPosition = new Vector2(1920f * (i - 1), charaDeckUnits[i].root.anchoredPosition.y) + vec;
            }
        }

        /// <summary>
        /// While a slide is running this returns at once, and onComplete is not invoked for that
        /// call.
        /// </summary>
        public void StartSlideInNectDeckTween(Action onComplete)
        {
            // アニメーション中に操作しない
            if (this.IsTweening())
            {
                return;
            }

            // 次のデッキにスワイプする時は、キャラステータス表示でスワイプを開始する。
            SingletonMonoBehaviour<GameSceneManager>.Instance.GuardInput(true);
            {
                onSkill.gameObject.SetActive(false);
                switchSkill.gameObject.SetActive(true);
                onStatus.gameObject.SetActive(true);
                switchStatus.gameObject.SetActive(false);
            }
            int showDeckUnitIdx = 1;
            int nextIdx = 2;
            // Only the incoming page is switched to the status view before it moves in.
            charaDeckUnits[nextIdx].ShowCharacterStatus();

            // The next page slides from 1920 to 0 while the current page leaves to -1920. On
            // completion all pages snap back to their resting offsets, so the centre slot shows
            // its old deck until Refresh runs again. onComplete is invoked directly, so callers
            // pass a non-null action.
            slideTween = LeanTween.moveLocalX(charaDeckUnits[nextIdx].root.gameObject, 0, SLIDE_ANIMATION_TIME_IN_SEC)
               .setEase(SLIDE_ANIMATION_TYPE)
               .setOnComplete(() =>
               {
                   MoveCharacterUnits(Vector2.zero);
                   SingletonMonoBehaviour<GameSceneManager>.Instance.GuardInput(false);
                   slideTween = null;

                   onComplete.Invoke();
               });
            LeanTween.moveLocalX(charaDeckUnits[showDeckUnitIdx].root.gameObject, -1920f, SLIDE_ANIMATION_TIME_IN_SEC)
               .setEase(SLIDE_ANIMATION_TYPE);
        }

        /// <summary>
        /// Mirror of the next-deck slide: slot 0 moves in from -1920 to 0 and the current page
        /// leaves to 1920, with the same input guard, position reset and completion handling.
        /// </summary>
        public void StartSlideInPrevDeckTween(Action onComplete)
        {
            // アニメーション中に操作しない
            if (this.IsTweening())
            {
                return;
            }

            // 前のデッキにスワイプする時は、キャラステータス表示でスワイプを開始する。
            SingletonMonoBehaviour<GameSceneManager>.Instance.GuardInput(true);
            {
                onSkill.gameObject.SetActive(false);
                switchSkill.gameObject.SetActive(true);
                onStatus.gameObject.SetActive(true);
                switchStatus.gameObject.SetActive(false);
            }
            int showDeckUnitIdx = 1;
            int nextIdx = 0;
            charaDeckUnits[nextIdx].ShowCharacterStatus();

            slideTween = LeanTween.moveLocalX(charaDeckUnits[nextIdx].root.gameObject, 0, SLIDE_ANIMATION_TIME_IN_SEC)
               .setEase(SLIDE_ANIMATION_TYPE)
               .setOnComplete(() =>
                {
                    MoveCharacterUnits(Vector2.zero);
                    SingletonMonoBehaviour<GameSceneManager>.Instance.GuardInput(false);
                    slideTween = null;

                    onComplete.Invoke();
                });
            LeanTween.moveLocalX(charaDeckUnits[showDeckUnitIdx].root.gameObject, 1920f, SLIDE_ANIMATION_TIME_IN_SEC)
               .setEase(SLIDE_ANIMATION_TYPE);
        }
    }
}
