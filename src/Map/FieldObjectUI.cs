/*
 * Manages the overhead UI of one field object: an HP, SP and general gauge, a target arrow, an
 * element icon, damage numbers and buff texts. Gauges and fly objects come from their pools when
 * one is available and otherwise from FieldObjectUIContainer or a Resources prefab. Every element
 * is placed by projecting a reference transform through Camera.main and mapping the screen point
 * onto the container's UI camera at SHOWN_Z_POS. The shown flags keep Appear and Disappear calls
 * idempotent. Init must run first, since it allocates the fly-number slots and sets the gauge
 * offsets. Update then hides the bars once the shown timer runs out.
 */
using UnityEngine;
using Jalsato.Service.Obsafen.Map;

namespace Jalsato.Service.Noraneco.Map
{
    public class FieldObjectUI : MonoBehaviour
    {
        public enum ObjectType
        {
            Player = 0,
            Ally = 1,
            Boss = 2,
            SubBoss = 3,
            Other3DCharacter = 4,
            StrongEnemy = 5,
            Building = 6,
            SmallBuilding = 7,
            Soldier = 8,
            HugeBoss = 9,
            Other = 10
        }

        /// <summary>
        /// These z values are passed to every gauge and fly object, and SHOWN_Z_POS is also the
        /// depth used when converting screen points back into UI-camera world space.
        /// </summary>
        public const float HIDDEN_Z_POS = -1.0f;
        public const float SHOWN_Z_POS = 500.0f;

        private FieldHpGauge hpGauge;
        private FieldSpGauge spGauge;
        private FieldGeneralGauge generalGauge;

        private TargetArrow targetArrow;
        private ElementIcon elementIcon;

        private Transform refPosHpBarOrigin;
        private Transform refPosFlyNumberOrigin;
        private ObjectType type;
        /// <summary>
        /// UpdatePosition and Update do nothing until Init has set this flag.
        /// </summary>
        private bool isInitialized;

        /// <summary>
        /// These flags record whether each gauge is currently visible. They let Appear and
        /// Disappear skip repeated calls, and they decide which bars UpdatePosition moves.
        /// </summary>
        private bool shownHp;
        private bool shownSp;
        private bool shownGeneral;

        private const float GAUGE_SHOWN_DURATION = 1.5f;
        private const float GAUGE_SHOWN_DURATION_FOR_PLAYER = 3f;
        /// <summary>
        /// This countdown is in seconds. When it crosses zero in Update, every bar is hidden.
        /// </summary>
        private float gaugeShownTime;

        private const float BUFF_TEXT_OFFSET_Y = 0.15f;
        /// <summary>
        /// This counts the buff texts shown since the last Update, so texts fired in the same frame
        /// stack upward instead of overlapping.
        /// </summary>
        private int shownBuffTextCount;

        /// <summary>
        /// The highest usable slot index in flyNumbers. flyNumberPlayIndex cycles from 0 up to this
        /// value.
        /// </summary>
        private int flyNumberMaxIndex = 1;
        private FlyNumber[] flyNumbers;
        private int flyNumberPlayIndex;
        private float flyNumberOffsetY;

        public const float HP_GAUGE_DEFAULT_Y = 0.08f;
        private const float GAUGE_OFFSET = 0.018f;
        /// <summary>
        /// These offsets are in viewport units, meaning fractions of the screen height, and are
        /// added above the reference point.
        /// </summary>
        private float hpGaugeOffsetY;
        private float spGaugeOffsetY;
        private float generalGaugeOffsetY;

        private bool isFadeOutHpGauge;
        private bool isUsingPooledHpGauge;

        public void Init(ObjectType objectType, Transform refPosHp, Transform refPosNumber, bool isFadeOutHp, float hpGaugePosY = HP_GAUGE_DEFAULT_Y, float flyNumberOffset = 0.0f)
        {
            this.type = objectType;
            this.refPosHpBarOrigin = refPosHp;
            this.refPosFlyNumberOrigin = refPosNumber;
            this.isFadeOutHpGauge = isFadeOutHp;
            // Whether an HP gauge is taken from and returned to HpGaugePool depends on the object
            // type, and is fixed here for the object's lifetime.
            this.isUsingPooledHpGauge = FieldObjectUIContainer.IsUsingPooledHpGaugeType(this.type);

            this.shownHp = false;
            this.shownSp = false;
            this.shownGeneral = false;
            this.isInitialized = true;

            // In energy-save mode there is one fly-number slot, so each hit reuses it. Otherwise
            // two slots alternate.
            if (Settings.SharedInstance().AllowedEnegySave())
            {
                this.flyNumbers = new FlyNumber[1];
                this.flyNumberMaxIndex = 0;
            }
            else
            {
                this.flyNumbers = new FlyNumber[2];
                this.flyNumberMaxIndex = 1;
            }
            this.flyNumberPlayIndex = 0;

            this.hpGaugeOffsetY = hpGaugePosY;
            // With the default 0.08, the SP gauge sits at 0.062 and the general gauge at 0.044,
            // each stacked below the HP gauge.
            this.spGaugeOffsetY = this.hpGaugeOffsetY - GAUGE_OFFSET;
            this.generalGaugeOffsetY = this.spGaugeOffsetY - GAUGE_OFFSET;
            this.flyNumberOffsetY = flyNumberOffset;
        }

        /// <summary>
        /// Re-stacks the SP and general gauges under the HP gauge by ascending order key. For
        /// example, spOrder 2 and generalOrder 1 put the general gauge 0.018 below HP and the SP
        /// gauge 0.036 below it. The two keys must differ, since SortedList.Add throws on a
        /// duplicate key.
        /// </summary>
        public void SortGaugeOrder(int spOrder, int generalOrder)
        {
            float offsetY = GAUGE_OFFSET;
            var dict = new System.Collections.Generic.SortedList<int, string>();
            dict.Add(spOrder, "s");
            dict.Add(generalOrder, "g");
            foreach (var item in dict)
            {
                switch (item.Value)
                {
                    case "s":
                        this.spGaugeOffsetY = this.hpGaugeOffsetY - offsetY;
                    break;
                    case "g":
                        this.generalGaugeOffsetY = this.hpGaugeOffsetY - offsetY;
                    break;
                }
                offsetY += GAUGE_OFFSET;
            }
        }

        /// <summary>
        /// The arrow is parented under the HP gauge's transform, so it follows the gauge without
        /// positioning of its own.
        /// </summary>
        public void CreateHpBarAndTargetArrow(int current, int max, int prevValue = -1)
        {
            CreateHpBar(current, max, prevValue);
            if (hpGauge == null)
            {
                return;
            }
            CreateTargetArrow(hpGauge.transform);
        }
        public void CreateHpBar(int current, int max, int prevValue = -1)
        {
            // An existing gauge is kept as it is; a second call neither resets its value nor
            // changes its max.
            if (this.hpGauge != null)
            {
                return;
            }

            if (this.isUsingPooledHpGauge && HpGaugePool.GetInstance() != null && HpGaugePool.GetInstance().TryGet(out this.hpGauge))
            {
                // Nothing to do
            }
            else
            {
                FieldObjectUIContainer.GetInstance().CreateHpGauge(out this.hpGauge, this.type);
            }
            // Pooled and newly created gauges alike are reset to a local origin at half scale
            // before Init.
            this.hpGauge.gameObject.transform.localPosition = Vector3.zero;
            this.hpGauge.gameObject.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
            this.hpGauge.gameObject.transform.localRotation = Quaternion.identity;
            // A non-negative prevValue makes the gauge start at the earlier HP. A later ChangeHp
            // with the current value then animates the drop instead of showing it instantly.
            int resultPrevValue = prevValue >= 0 ? prevValue : current;
            this.hpGauge.Init(FieldGauge.TweenType.Decremental, resultPrevValue, max, SHOWN_Z_POS, HIDDEN_Z_POS, this.isFadeOutHpGauge);
            this.AppearHpBar();
            this.UpdateHpBarPosition();
        }

        public void CreateTargetArrow(Transform parentObject)
        {
            var targetArrowPrefab = Resources.Load<GameObject>("Prefabs/FieldObjectUI/Arrow");
            if (targetArrowPrefab == null)
            {
                Debug.LogError("Not found Prefabs/FieldObjectUI/Arrow.prefab");
                return;
            }
            var targetArrowObject = GameObject.Instantiate(targetArrowPrefab) as GameObject;
            targetArrowObject.transform.SetParent(parentObject);
            // Sits half a unit above the parent's origin in the parent's local space.
            targetArrowObject.transform.localPosition = new Vector3(0f, 0.5f, 0f);
            targetArrowObject.transform.localRotation = Quaternion.identity;
            targetArrowObject.transform.localScale = Vector3.one;

            this.targetArrow = targetArrowObject.GetComponent<TargetArrow>();
            this.targetArrow.Init();
        }

        public void CreateElementIcon(int element)
        {
            // The element number is appended to the path, so element 3 loads
            // "Prefabs/FieldObjectUI/ElementIcon3".
            var elementIconPath = "Prefabs/FieldObjectUI/ElementIcon" + element;
            var elementIconPrefab = Resources.Load<GameObject>(elementIconPath);
            if (elementIconPrefab == null)
            {
                Debug.LogError("Not found " + elementIconPath + ".prefab");
                return;
            }
            var elementIconObject = GameObject.Instantiate(elementIconPrefab) as GameObject;
            if (FieldObjectUIContainer.GetInstance() != null)
            {
                elementIconObject.transform.SetParent(FieldObjectUIContainer.GetInstance().temporaryGaugeLayer);
            }
            elementIconObject.transform.localPosition = Vector3.zero;
            elementIconObject.transform.localRotation = Quaternion.identity;
            elementIconObject.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);

            this.elementIcon = elementIconObject.GetComponent<ElementIcon>();
            this.elementIcon.Init();
            // Boss and SubBoss use a larger left offset than all other types.
            if (this.type == ObjectType.Boss || this.type == ObjectType.SubBoss)
            {
                this.elementIcon.AdjusterLocalPosition(new Vector3(-2.175f, 0f, 0f));
            }
            else
            {
                this.elementIcon.AdjusterLocalPosition(new Vector3(-0.95f, 0f, 0f));
            }
        }

        public void CreateSpBar(int current, int max)
        {
            if (this.spGauge != null)
            {
                return;
            }

            // Unlike the HP and general bars, this method leaves the transform as the container
            // set it.
            FieldObjectUIContainer.GetInstance().CreateSpGauge(out this.spGauge, this.type);
            this.spGauge.Init(FieldGauge.TweenType.None, current, max, SHOWN_Z_POS, HIDDEN_Z_POS);
            this.AppearSpBar();
            this.UpdateSpBarPosition();
        }

        public void CreateGeneralBar(int current, int max)
        {
            if (this.generalGauge != null)
            {
                return;
            }

            FieldObjectUIContainer.GetInstance().CreateGeneralGauge(out this.generalGauge, this.type);
            this.generalGauge.gameObject.transform.localPosition = Vector3.zero;
            this.generalGauge.gameObject.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
            this.generalGauge.gameObject.transform.localRotation = Quaternion.identity;
            this.generalGauge.Init(FieldGauge.TweenType.None, current, max, SHOWN_Z_POS, HIDDEN_Z_POS);
            this.AppearGeneralBar();
            this.UpdateGeneralBarPosition();
        }

        public void ApplyDamage(uint value)
        {
            if (OverallEffect.SharedInstance().IsPause() || Camera.main == null)
            {
                return;
            }

            // A local copy is taken so the completion callback clears the slot this number
            // occupied, even after flyNumberPlayIndex has moved on.
            int playIndex = this.flyNumberPlayIndex;

            FlyNumber flyNumberObject;
            // A slot that still holds a number in flight is reused for the new hit. Only an empty
            // slot draws from the pool or instantiates a new one.
            if (this.flyNumbers[playIndex] != null)
            {
                flyNumberObject = this.flyNumbers[playIndex];
            }
            else if (FlyNumberPool.GetInstance() != null && FlyNumberPool.GetInstance().TryGet(out flyNumberObject))
            {
                // Nothing to do
            }
            else
            {
                var prefab = FieldObjectUIContainer.GetFlyNumberPrefab();
                var flyNumber = GameObject.Instantiate(prefab) as GameObject;
                flyNumber.name = flyNumber.name.Replace("(Clone)", string.Empty);
                flyNumber.transform.SetParent(FieldObjectUIContainer.GetInstance().FlyNumberLayer);
                flyNumberObject = flyNumber.GetComponent<FlyNumber>();
                flyNumberObject.Init(SHOWN_Z_POS, HIDDEN_Z_POS);
            }
            this.flyNumbers[playIndex] = flyNumberObject;

            flyNumberObject.gameObject.transform.localScale = Vector3.one;
            flyNumberObject.gameObject.transform.localRotation = Quaternion.identity;

            // The number starts at the fly-number reference, raised by flyNumberOffsetY in world
            // units, then projected to the screen and mapped into UI-camera space at SHOWN_Z_POS.
            var viewPoint = new Vector3(this.refPosFlyNumberOrigin.position.x, this.refPosFlyNumberOrigin.position.y + this.flyNumberOffsetY, this.refPosFlyNumberOrigin.position.z);
            var screenPoint = Camera.main.WorldToScreenPoint(viewPoint);
            screenPoint.z = SHOWN_Z_POS;
            flyNumberObject.transform.position = FieldObjectUIContainer.GetInstance().UICamera.ScreenToWorldPoint(screenPoint);

            // Hits on anything other than the player or an ally are drawn bold, and HugeBoss gets
            // its own flag.
            var shouldBoldUp = (this.type != ObjectType.Player && this.type != ObjectType.Ally);
            flyNumberObject.Play(value, shouldBoldUp, this.type == ObjectType.HugeBoss, (FlyNumber obj) =>
            {
                obj.Reset();
                if (FlyNumberPool.GetInstance() != null)
                {
                    FlyNumberPool.GetInstance().Retain(obj);    
                }
                
                this.flyNumbers[playIndex] = null;
            });

            // For example, with two slots the index runs 0, 1, 0, 1. With one slot it stays at 0.
            this.flyNumberPlayIndex++;
            if (this.flyNumberPlayIndex > this.flyNumberMaxIndex)
            {
                this.flyNumberPlayIndex = 0;
            }
        }

        public void ShowBuffFlyText(string text, Color color)
        {
            if (OverallEffect.SharedInstance().IsPause() || Camera.main == null)
            {
                return;
            }

            FlyText flyText;
            if (FlyTextPool.GetInstance() != null && FlyTextPool.GetInstance().TryGet(out flyText))
            {
                // Nothing to do;
            }
            else
            {
                FieldObjectUIContainer.GetInstance().CreateFlyText(out flyText);
                flyText.Init(SHOWN_Z_POS, HIDDEN_Z_POS);
            }

            flyText.gameObject.transform.localScale = new Vector3(1.65f, 1.65f, 1.65f);
            flyText.gameObject.transform.localRotation = Quaternion.identity;

            var viewPoint = Camera.main.WorldToScreenPoint(this.refPosHpBarOrigin.position);
            viewPoint.z = SHOWN_Z_POS;
            var position = FieldObjectUIContainer.GetInstance().UICamera.ScreenToWorldPoint(viewPoint);
            // The first text in a frame sits at the HP reference point, and the next ones are
            // raised by 0.15 and then 0.30. Update resets the count every frame.
            position.y += this.shownBuffTextCount * BUFF_TEXT_OFFSET_Y;
            ++this.shownBuffTextCount;
            flyText.transform.position = position;

            flyText.Play(text, color, (FlyText obj) =>
            {
                obj.Reset();
                if(FlyTextPool.GetInstance() != null) {
                    FlyTextPool.GetInstance().Retain(obj);
                }
            });
        }

        /// <summary>
        /// The max argument is not used here. Only the player's bar is forced visible, and only
        /// when isVisible is true, for the longer player timer.
        /// </summary>
        public void ChangeHp(int current, int max, bool isVisible = false)
        {
            if (isVisible && this.type == ObjectType.Player)
            {
                this.AppearHpBar();
                this.UpdateHpBarPosition();
                this.SetShownTimerForPlayer();
            }
            this.ChangeHp(current);
        }

        public void ChangeHpByEnemy(int current, int max, int prevValue)
        {
            // Only objects whose HP gauge fades out get the gauge created on demand here, shown,
            // and put on the short timer. Other objects just update an existing gauge.
            if (this.isFadeOutHpGauge)
            {
                if (this.hpGauge == null)
                {
                    if (max <= 0)
                    {
                        Debug.LogError("Max HP is 0.");
                        max = 100; // ゼロ除算の回避。状態異常により最大HPが0になるケースがあるらしい
                    }
                    // Passing prevValue makes a newly created gauge animate down from the HP
                    // before the hit.
                    this.CreateHpBar(current, max, prevValue);
                }

                this.AppearHpBar();
                this.UpdateHpBarPosition();
                this.SetShownTimer();
            }
            this.ChangeHp(current);
        }

        private void ChangeHp(int current)
        {
            if (this.hpGauge == null)
            {
                return;
            }
            // This is not immediate, so the sub bar trails the drop instead of jumping to it.
            this.hpGauge.SetValue(current, false);
        }

        public void ChangeSp(int current)
        {
            if (this.spGauge != null)
            {
                this.spGauge.SetValue(current, false);
            }
        }

        public void ChangeGeneral(int current)
        {
            if (this.generalGauge != null)
            {
                this.generalGauge.SetValue(current, false);
            }
        }

        public void Appear()
        {
            this.AppearHpBar();
            this.AppearSpBar();
            this.AppearGeneralBar();
        }

        public void Disappear()
        {
            this.DisappearHpBar();
            this.DisappearSpBar();
            this.DisappearGeneralBar();
        }

        public void Destroy()
        {
            this.DestroyHpBar();
            this.DestroySpBar();
            this.DestroyGeneralBar();
        }

        public void DestroyHpBar()
        {
            if (this.hpGauge != null)
            {
                // Disappear is called directly after DisappearHpBar so the pooled gauge is hidden
                // even when shownHp was already false.
                if (this.isUsingPooledHpGauge && HpGaugePool.GetInstance() != null)
                {
                    this.DisappearHpBar();
                    this.hpGauge.Disappear();
                    HpGaugePool.GetInstance().Retain(this.hpGauge);
                }
                else
                {
                    if (this.elementIcon != null)
                    {
                        this.elementIcon.Disappear();
                    }
                    this.hpGauge.Destory();
                }
                // The arrow is a child of the gauge's transform, so only the reference is dropped
                // here.
                this.hpGauge = null;
                this.targetArrow = null;
            }
            this.shownHp = false;
        }

        public void DestroySpBar()
        {
            if (this.spGauge != null)
            {
                this.spGauge.Destory();
                this.spGauge = null;
            }
            this.shownSp = false;
        }

        public void DestroyGeneralBar()
        {
            if (this.generalGauge != null)
            {
                this.generalGauge.Destory();
                this.generalGauge = null;
            }
            this.shownGeneral = false;
        }

        public void AppearHpBar()
        {
            if (this.hpGauge != null && !this.shownHp)
            {
                this.hpGauge.Appear();
                if (this.elementIcon != null)
                {
                    this.elementIcon.Appear();
                }
                this.shownHp = true;
            }
        }

        public void AppearSpBar()
        {
            if (this.spGauge != null && !this.shownSp)
            {
                this.spGauge.Appear();
                this.shownSp = true;
            }
        }

        public void AppearGeneralBar()
        {
            if (this.generalGauge != null && !this.shownGeneral)
            {
                this.generalGauge.Appear();
                this.shownGeneral = true;
            }
        }

        public void DisappearHpBar()
        {
            if (this.hpGauge != null && this.shownHp)
            {
                this.hpGauge.Disappear();
                if (this.elementIcon != null)
                {
                    this.elementIcon.Disappear();
                }
                this.shownHp = false;
                // Clearing the timer stops Update from hiding the bars later for a gauge that is
                // already hidden.
                this.gaugeShownTime = 0;
            }
        }

        public void DisappearSpBar()
        {
            if (this.spGauge != null && this.shownSp)
            {
                this.spGauge.Disappear();
                this.shownSp = false;
            }
        }

        public void DisappearGeneralBar()
        {
            if (this.generalGauge != null && this.shownGeneral)
            {
                this.generalGauge.Disappear();
                this.shownGeneral = false;
            }
        }

        public void FadeOutBar()
        {
            if (this.hpGauge != null)
            {
                this.hpGauge.FadeOut();
            }
            if (this.targetArrow != null)
            {
                this.targetArrow.FadeOut();
            }
            if (this.elementIcon != null)
            {
                this.elementIcon.FadeOut();
            }
            if (this.spGauge != null)
            {
                this.spGauge.FadeOut();
            }
            if (this.generalGauge != null)
            {
                this.generalGauge.FadeOut();
            }
        }

        public void UpdatePosition()
        {
            if (!this.isInitialized || Camera.main == null || this.refPosHpBarOrigin == null)
            {
                return;
            }

            // One viewport projection of the reference point is shared by all three bars. Each bar
            // then adds its own y offset.
            if (this.shownHp || this.shownSp || this.shownGeneral)
            {
                var viewPoint = Camera.main.WorldToViewportPoint(this.refPosHpBarOrigin.position);
                this.UpdateHpBarPosition(viewPoint);
                this.UpdateSpBarPosition(viewPoint);
                this.UpdateGeneralBarPosition(viewPoint);
            }
        }

        public void UpdateHpBarPosition()
        {
            if (this.shownHp && this.hpGauge != null && Camera.main != null)
            {
                var viewPoint = Camera.main.WorldToViewportPoint(this.refPosHpBarOrigin.position);
                this.UpdateHpBarPosition(viewPoint);
            }
        }

        private void UpdateHpBarPosition(Vector3 viewPoint)
        {
            if (this.shownHp && this.hpGauge != null && Camera.main != null)
            {
                // The offset is added in viewport space. For example, the default 0.08 places the
                // bar 8% of the screen height above the reference point.
                viewPoint.y += this.hpGaugeOffsetY;
                var screenPoint = Camera.main.ViewportToScreenPoint(viewPoint);
                screenPoint.z = SHOWN_Z_POS;
                var worldPosition = FieldObjectUIContainer.GetInstance().UICamera.ScreenToWorldPoint(screenPoint);
                this.hpGauge.SetPosition(worldPosition);
                if (this.elementIcon != null)
                {
                    // The element icon takes the same world position as the HP gauge, and its own
                    // adjuster offset moves it sideways.
                    this.elementIcon.SetPosition(worldPosition);
                }
            }
        }

        public void UpdateSpBarPosition()
        {
            if (this.shownSp && this.spGauge != null && Camera.main != null)
            {
                var viewPoint = Camera.main.WorldToViewportPoint(this.refPosHpBarOrigin.position);
                this.UpdateSpBarPosition(viewPoint);
            }
        }

        private void UpdateSpBarPosition(Vector3 viewPoint)
        {
            if (this.shownSp && this.spGauge != null && Camera.main != null)
            {
                viewPoint.y += this.spGaugeOffsetY;
                var screenPoint = Camera.main.ViewportToScreenPoint(viewPoint);
                screenPoint.z = SHOWN_Z_POS;
                this.spGauge.SetPosition(FieldObjectUIContainer.GetInstance().UICamera.ScreenToWorldPoint(screenPoint));
            }
        }

        public void UpdateGeneralBarPosition()
        {
            if (this.shownGeneral && this.generalGauge != null && Camera.main != null)
            {
                var viewPoint = Camera.main.WorldToViewportPoint(this.refPosHpBarOrigin.position);
                this.UpdateGeneralBarPosition(viewPoint);
            }
        }

        private void UpdateGeneralBarPosition(Vector3 viewPoint)
        {
            if (this.shownGeneral && this.generalGauge != null && Camera.main != null)
            {
                viewPoint.y += this.generalGaugeOffsetY;
                var screenPoint = Camera.main.ViewportToScreenPoint(viewPoint);
                screenPoint.z = SHOWN_Z_POS;
                this.generalGauge.SetPosition(FieldObjectUIContainer.GetInstance().UICamera.ScreenToWorldPoint(screenPoint));
            }
        }

        public void SetShownTimer()
        {
            this.gaugeShownTime = GAUGE_SHOWN_DURATION;
        }

        public void SetShownTimerForPlayer()
        {
            this.gaugeShownTime = GAUGE_SHOWN_DURATION_FOR_PLAYER;
        }

        private void Update()
        {
            if (!this.isInitialized)
            {
                return;
            }

            // The bars are hidden only on the frame the countdown crosses zero. A timer that is
            // already at zero does nothing.
            if (this.gaugeShownTime > 0)
            {
                this.gaugeShownTime -= Time.deltaTime;
                if (this.gaugeShownTime <= 0)
                {
                    this.UpdateVisibilityOfBar();
                }
            }
            this.shownBuffTextCount = 0;
        }

        public void UpdateVisibilityOfBar()
        {
            if (this.hpGauge != null)
            {
                // A Soldier's gauge goes back to HpGaugePool and the reference is cleared,
                // regardless of isUsingPooledHpGauge. The next ChangeHpByEnemy then has to obtain
                // a gauge again.
                if (this.type == ObjectType.Soldier)
                {
                    this.DisappearHpBar();
                    if (HpGaugePool.GetInstance() != null)
                    {
                        HpGaugePool.GetInstance().Retain(this.hpGauge);
                    }
                    this.hpGauge = null;
                }
                else
                {
                    this.DisappearHpBar();
                }
                this.shownHp = false;
            }
            if (this.spGauge != null)
            {
                this.DisappearSpBar();
                this.shownSp = false;
            }
            if (this.generalGauge != null)
            {
                this.DisappearGeneralBar();
                this.shownGeneral = false;
            }
        }
    }
}
