/*
 * Drives one character button in the battle party: thumbnail, weapon and element icons, HP and SP
 * gauges, buff panel and a dead overlay. Awake and Init look up child images by name, and
 * SetCharacter fills in the icons and reads HP and SP from the MapEngine status for deckIndex.
 * UpdateHpSp also spawns a floating heal number, copied from a template, when the status has
 * cureHp; Update moves and fades these numbers each frame unless effects are paused. Dead and
 * Alive toggle the thumbnail colour, panel, button and overlay, and isDead keeps Dead from running
 * twice.
 */
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.Map;
using System.Collections.Generic;
using UnityEngine;
using Jalsato.Service.Obsafen.Map;

namespace Jalsato.Service.Noraneco
{
    public class UIBattleCharaButton : MonoBehaviour
    {
        public UIBattleCharaStatusPanel charaStatus;
        public UIGauge hpGauge;
        public UIGauge spGauge;
        public UIImage selected;
        public UIImage charaDead;
        public UIButton button;

        public UIThumbnailColor uiThumbnailColor;

        public BattleController battleController;

        public int        deckIndex;
        public int        subFrameIndex;     // 使う時にセットする形に.
        public bool       isDead;

        public System.Action< int > onSwitch;
        private UIImage thumbnail;
        private UIImage weaponIcon;
        private UIImage elementColor;
        private UIImage charaFrame;
        private UIImage helperIcon;
        /// <summary>
        /// Floating numbers rise from 10 to 75 units above the HP gauge over 0.6 seconds, and fade
        /// out during the last 0.1 seconds, from 0.5 seconds on.
        /// </summary>
        const float FLY_NUMBER_SCROLL_DURATION = 0.6f;
        const float FLY_NUMBER_FADE_DURATION = 0.5f;
        const float FLY_NUMBER_START_OFFSET_Y = 10f;
        const float FLY_NUMBER_GOAL_OFFSET_Y = 75f;
        Vector3 flyNumberStartPos;
        Vector3 flyNumberGoalPos;
        /// <summary>
        /// Each entry pairs a spawned heal number with the seconds it has been alive.
        /// </summary>
        List<Tuple<UIText, float>> flyNumbers = new List<Tuple<UIText, float>>();

        /// <summary>
        /// The value -1 differs from any real percent, so the next UpdateHpSp always writes the SP
        /// gauge.
        /// </summary>
        float prevSpPersent = -1f;

        private void Awake()
        {
            // The child names are fixed: thumbnail, charaFrame and helperIcon, with weaponIcon and
            // elementColor under weaponElementIcon.
            thumbnail = transform.FindChild("thumbnail").GetComponent<UIImage>();

            var element = transform.FindChild("weaponElementIcon");
            elementColor = element.FindChild("elementColor").GetComponent<UIImage>();
            weaponIcon = element.FindChild("weaponIcon").GetComponent<UIImage>();

            charaFrame = transform.FindChild("charaFrame").GetComponent<UIImage>();
            helperIcon = transform.FindChild("helperIcon").GetComponent<UIImage>();

            // GaugeのColor調整.
            hpGauge.targetGraphic.color = UIUtility.UIColor_66ea6c;
            spGauge.targetGraphic.color = UIUtility.UIColor_fbbc4e;
        }

        public void InitForSub( int subFrameIndex )
        {
            this.subFrameIndex = subFrameIndex;
            Init();
        }
        public void InitForMain()
        {
            Init();
        }

        private void Init()
        {
            // Falls back to path lookups for fields that are still null, so Init also works if
            // Awake has not filled them.
            if (elementColor == null)
            {
                elementColor = transform.FindChild("weaponElementIcon/elementColor").GetComponent<UIImage>();
            }

            if (charaStatus != null) { charaStatus.Init(); }

            if (thumbnail == null)
            {
                thumbnail = transform.FindChild("thumbnail").GetComponent<UIImage>();
            }

            if (hpGauge != null)
            {
                // The start and goal positions are taken from the HP gauge's local position at
                // Init, so moving the gauge later does not move the numbers.
                flyNumberStartPos = hpGauge.transform.localPosition;
                flyNumberStartPos.y += FLY_NUMBER_START_OFFSET_Y;
                flyNumberGoalPos = hpGauge.transform.localPosition;
                flyNumberGoalPos.y += FLY_NUMBER_GOAL_OFFSET_Y;
            }

            if (weaponIcon == null)
            {
                weaponIcon = transform.FindChild("weaponElementIcon/weaponIcon").GetComponent<UIImage>();
            }

            // A new thumbnail colour helper is made on every Init and bound to the current
            // thumbnail; Dead and Alive need it.
            uiThumbnailColor = new UIThumbnailColor();
            uiThumbnailColor.Init(this.thumbnail);

            // Releasing the button calls Switch, which reports this button's deckIndex through
            // onSwitch.
            if (this.button != null) this.button.onUpAction = Switch;
        }

        public void Switch()
        {
            if (onSwitch != null) onSwitch(deckIndex);
        }

        public void SetCharacter(int deckIndex, bool helperFlag, UIBattleImagePool.IconSet iconSet)
        {
            // The element type stored in the icon set is cast to the master ElementType to pick
            // the colour shared by the element icon and the frame.
            SetCharacter(
                deckIndex,
                helperFlag,
                iconSet.thumbnail.sprite,
                iconSet.weaponIcon.sprite,
                UIUtility.GetElementColor((Master.Object.ElementType)iconSet.elementType)
            );
        }

        private void SetCharacter(int deckIndex, bool helperFlag, Sprite thumbnail, Sprite weaponIcon, Color elementColor)
        {
            this.deckIndex = deckIndex;
            this.thumbnail.sprite = thumbnail;
            this.weaponIcon.sprite = weaponIcon;
            this.elementColor.color = elementColor;
            this.charaFrame.color = elementColor;
            this.helperIcon.gameObject.SetActive(helperFlag);

            // Resetting the cached SP value forces the gauge to refresh for the new character.
            prevSpPersent = -1;
            UpdateHpSp();
        }

        public void UpdateHpSp(UIText flyNumberOrigin = null)
        {
            var map = MapEngine.SharedInstance();
            MapEngine.FieldObjectStatus status;

            // When MapEngine has no status for this deck index, the gauges are left as they are.
            if (map.TryGetPlayerCharacterStatusByDeckIndex(deckIndex, out status))
            {
                UpdateHpSp(status, flyNumberOrigin);
            }
        }

        public void UpdateHpSp(MapEngine.FieldObjectStatus status, UIText flyNumberOrigin = null)
        {
            if (status == null)
            {
                return;
            }

            // Percentages are scaled to 0–1; for example, hpPercent 45 gives a gauge value of
            // 0.45. HP at zero or below marks the character dead once, and it stays dead until
            // Alive is called.
            hpGauge.value = status.hpPercent / 100f;
            if (!isDead && status.hpPercent <= 0)
            {
                Dead();
            }

            // A heal number is spawned only when a template was passed in. The copy is placed in
            // the gauge's parent at the start position and drawn on top of its siblings.
            if (status.cureHp > 0 && thumbnail != null && flyNumberOrigin != null)
            {
                var obj = Instantiate(flyNumberOrigin.gameObject);
                obj.transform.SetParent(hpGauge.transform.parent);
                obj.transform.localPosition = flyNumberStartPos;
                obj.transform.localRotation = Quaternion.identity;
                obj.transform.localScale = Vector3.one;
                var ui = obj.GetComponent<UIText>();
                if (ui != null)
                {
                    ui.transform.SetAsLastSibling();
                    ui.color = FlyNumber.healColorForPlayer;
                    ui.text = status.cureHp.ToString();
                    obj.GetComponent<RectTransform>().sizeDelta = new Vector2(200, 100);
                    flyNumbers.Add(new Tuple<UIText, float>(ui, 0f));
                }
            }

            // The SP gauge is written only when the percent has changed since the last call.
            if (prevSpPersent != status.spPercent)
            {
                spGauge.value = status.spPercent / 100f;
                prevSpPersent = status.spPercent;
            }
        }

        //各UIBattleCharaButtonがそれぞれやるように.
        public void UpdateBuff()
        {
            // Skipped for a missing panel, an inactive button or a dead character, so a dead
            // character keeps its panel as Dead left it.
            if (charaStatus == null || !gameObject.activeSelf || isDead)
            {
                return;
            }

            var map = MapEngine.SharedInstance();

            HashSet<int> powerValueLv;
            if (map.TryGetPlayerCharactersBuffListByDeckIndex(deckIndex, out powerValueLv))
            {
                charaStatus.UpdateBuff(powerValueLv);
            }
            else
            {
                charaStatus.ClearBuffAll();
            }
        }

        private void Update()
        {
            if (uiThumbnailColor != null) { uiThumbnailColor.Update(); }

            if (flyNumbers.Count > 0)
            {
                if (OverallEffect.SharedInstance().IsPause())
                {
                    return;
                }
                // Iterates backwards so that RemoveAt does not skip the next entry.
                for (int i = flyNumbers.Count - 1; i >= 0; i--)
                {
                    flyNumbers[i].Item2 += Time.deltaTime;
                    if (flyNumbers[i].Item2 >= FLY_NUMBER_SCROLL_DURATION)
                    {
                        Destroy(flyNumbers[i].Item1.gameObject);
                        flyNumbers.RemoveAt(i);
                    }
                    else
                    {
                        // For example, 0.3 seconds after spawning, time is 0.5 and the number sits
                        // about 97% of the way (1 − 2^−5 = 0.96875) from start to goal.
                        float time = flyNumbers[i].Item2 / FLY_NUMBER_SCROLL_DURATION;
                        flyNumbers[i].Item1.transform.localPosition = OutExp(flyNumberStartPos, flyNumberGoalPos, time);

                        if (flyNumbers[i].Item2 >= FLY_NUMBER_FADE_DURATION)
                        {
                            // Alpha falls linearly from 1 at 0.5 seconds to 0 at 0.6 seconds; for
                            // example, it is 0.5 at 0.55 seconds.
                            float alpha = (1 - (flyNumbers[i].Item2 - FLY_NUMBER_FADE_DURATION) / (FLY_NUMBER_SCROLL_DURATION - FLY_NUMBER_FADE_DURATION));
                            flyNumbers[i].Item1.color = new Color(flyNumbers[i].Item1.color.r, flyNumbers[i].Item1.color.g, flyNumbers[i].Item1.color.b, alpha);
                        }
                    }
                }
            }
        }

        Vector3 OutExp(Vector3 start, Vector3 end, float val)
        {
            // Exponential ease-out: the factor 1 − 2^(−10·val) is 0 at val 0 and about 0.999 at
            // val 1, so the number never quite reaches the goal before it is removed.
            return (end - start) * (-Mathf.Pow(2, -10 * val / (1)) + 1) + start;
        }

        private void Dead()
        {
            // Requires Init to have run, because Init creates uiThumbnailColor.
            isDead = true;
            uiThumbnailColor.Dead();
            if (charaStatus != null) { charaStatus.Dead(); }
            if (button != null) { button.interactable = false; }
            if (charaDead != null) { charaDead.gameObject.SetActive(true); }
        }

        public void Alive()
        {
            isDead = false;
            uiThumbnailColor.Alive();
            if (charaStatus != null) { charaStatus.Alive(); }
            if (button != null) { button.interactable = true; }
            if (charaDead != null) { charaDead.gameObject.SetActive(false); }
        }
    }
}
