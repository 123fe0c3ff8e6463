/*
 * Extends Unity's Button with pointer callbacks, long-press repeating and a per-button sound
 * effect. OnPointerDown arms a press. Update then counts the held time and fires the long-press
 * actions. OnPointerUp fires onUpAction only if the press is still valid, did not become a long
 * press and no parent scroll view is dragging, and then plays the sound. Dragging, pointer exit,
 * focus loss and reassigning any action clear validate, so a press already in progress no longer
 * ends in onUpAction. The sound name comes from a static event-type table unless it is set
 * directly.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Jalsato.Service.Noraneco;
using System;
using System.Collections.Generic;

namespace Jalsato.Service.Common
{
    public class UIButton : Button
    {
        /// <summary>
        /// All buttons share this table, which the static constructor fills once. None maps to an
        /// empty name, which PlayButtonSound treats as silence.
        /// </summary>
        private static Dictionary<ButtonEventType, string> eventSE;

        public ButtonEventType eventType;

        private Action pressAction;
        public Action onPressAction
        {
            get
            {
                return pressAction;
            }
            set
            {
                pressAction = value;
                // Reassigning a callback invalidates any press already in progress, so releasing
                // that press does not fire onUpAction.
                validate = false;
            }
        }

        private Action pressingAction;
        public Action onPressingAction
        {
            get
            {
                return pressingAction;
            }
            set
            {
                pressingAction = value;
                validate = false;
            }
        }

        /// <summary>
        /// Together with pressMargine this sets the long-press timing. With the defaults, the first
        /// long-press event fires after 0.5 s of holding and then repeats every 0.1 s.
        /// </summary>
        private float pressActionInterval = 0.1f;

        private float pressMargine = 0.4f;

        private float pressingTime;

        private bool prioritizePressing = false; // pressingActionが有効な場合に誤ってクリック判定を入らないように

        private bool isFirstPressAction; // 長押し中最初のイベントフラグ

        private bool isPressing;

        private bool allowMultiClick;

        private bool allowDoubleClick;

        /// <summary>
        /// Set by OnPointerDown and cleared by anything that cancels the press. OnPointerUp needs
        /// it set before it runs onUpAction and plays the sound.
        /// </summary>
        private bool validate;

        private string seName;

        public bool shouldSoundOnPress = true;

        private UIScrollView _parentScrollView;
        public UIScrollView parentScrollView { set { _parentScrollView = value; } }

        private bool ready = true;

        public float buttonIntervalDuration = 0.01f;

        public void EnableMultipleClicks()
        {
            allowMultiClick = true;
        }

        public void EnableDoubleClicks()
        {
            allowDoubleClick = true;
        }

        private Action upAction;
        public Action onUpAction
        {
            get
            {
                return upAction;
            }

            set
            {
                upAction = value;
                validate = false;
                // Also sets ready, which Update and the pointer handlers require before they do
                // anything.
                ready = true;
            }
        }

        private Action downAction;
        public Action onDownAction
        {
            get
            {
                return downAction;
            }
            set
            {
                downAction = value;
                validate = false;
            }
        }

        private Action dragAction;
        public Action onDragAction
        {
            get
            {
                return dragAction;
            }
            set
            {
                dragAction = value;
                validate = false;
            }
        }

        private Action clickAction;
        public Action onClickAction
        {
            get
            {
                return clickAction;
            }
            set
            {
                clickAction = value;
                validate = false;
            }
        }

        /// <summary>
        /// Losing focus while the button is held ends the press as if it were released. onUpAction
        /// is called directly, with no sound and without the validity and scroll checks of
        /// OnPointerUp.
        /// </summary>
        private void OnApplicationFocus(bool focused)
        {
            if (!focused && this.isPressing)
            {
                this.validate = false;
                this.isPressing = false;
                this.prioritizePressing = false;
                if (this.onUpAction != null)
                {
                    this.onUpAction();
                }
            }
        }


        static UIButton()
        {
            Dictionary<ButtonEventType, string> dic = new Dictionary<ButtonEventType, string>();
            dic.Add(ButtonEventType.General, "se_common_ui_general2");
            dic.Add(ButtonEventType.OK, "se_common_ui_admit1");
            dic.Add(ButtonEventType.OK2, "se_common_ui_admit2");
            dic.Add(ButtonEventType.Cancel, "se_common_ui_deny");
            dic.Add(ButtonEventType.Tab, "se_common_tab");
            dic.Add(ButtonEventType.Back, "se_common_ui_deny");
            dic.Add(ButtonEventType.Inactive, "se_common_ui_invalid");
            dic.Add(ButtonEventType.Navi, "se_common_navi");
            dic.Add(ButtonEventType.None, string.Empty);
            eventSE = dic;
        }

        protected override void Awake()
        {
            base.Awake();
            // seName is filled only when nothing set it before Awake. TryGetValue writes null when
            // the type is missing, so the fallback name is assigned explicitly.
            if (string.IsNullOrEmpty(this.seName) && eventSE != null && !eventSE.TryGetValue(this.eventType, out this.seName))
            {
                this.seName = "se_common_ui_general2";
            }
        }

        protected void Start()
        {
            UIImage img = base.GetComponent<UIImage>();
            if (img != null)
            {
                img.raycastTarget = true;
            }

            // A scroll view set through parentScrollView takes precedence; otherwise the nearest
            // one above in the hierarchy is used, so a release that ends a scroll is not taken as
            // a press.
            if (this._parentScrollView == null)
            {
                this._parentScrollView = base.GetComponentInParent<UIScrollView>();
            }
        }

        // 現在はsoundOnlyのボタンタイプがないので、overrideを検討されたし
        protected virtual void PlayButtonSound()
        {
            if (!string.IsNullOrEmpty(seName) && Settings.SharedInstance().AllowedSE())
            {
                NoranecoSoundEngine.GetInstance().Play(seName, false, 0.5f);
            }
        }

        protected void Update()
        {
            if (!this.interactable || !this.ready)
            {
                return;
            }

            if (this.isPressing)
            {
                if (this.onPressAction != null || this.onPressingAction != null)
                {
                    this.pressingTime += Time.deltaTime;

                    // Trace with the defaults: when pressingTime reaches 0.5 the event fires and
                    // the time drops to 0.4. Another 0.1 s brings it back to 0.5, so later events
                    // repeat every pressActionInterval.
                    if (this.pressingTime >= this.pressActionInterval + this.pressMargine)
                    {
                        // Marks the press as a long press, so OnPointerUp skips onUpAction.
                        this.prioritizePressing = true;
                        this.pressingTime -= this.pressActionInterval;

                        if (this.onPressAction != null)
                        {
                            // onPressAction runs once per press. onPressingAction repeats, but
                            // only when onPressAction is null, because it sits in the else branch.
                            if (this.isFirstPressAction)
                            {
                                this.onPressAction();
                                if (this.shouldSoundOnPress)
                                {
                                    this.PlayButtonSound();
                                }
                            }

                            this.isFirstPressAction = false;
                        }
                        else if (onPressingAction != null)
                        {
                            onPressingAction();
                            if (this.shouldSoundOnPress)
                            {
                                this.PlayButtonSound();
                            }
                        }
                    }
                }
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            // Cleared before the interactable check, so dragging cancels the pending press even on
            // a disabled button.
            this.validate = false;

            if (!this.interactable || !this.ready)
            {
                return;
            }

            if (this.onDragAction != null)
            {
                this.onDragAction();
            }
        }

        public override void OnPointerClick(PointerEventData eventData)
        {
            if (!this.interactable || !this.ready)
            {
                return;
            }

            if ( this.onClickAction != null )
            {
                this.onClickAction();
            }

            // 継承先処理を軽減するために、下に統一
            base.OnPointerClick(eventData);
        }


        public override void OnPointerDown(PointerEventData eventData)
        {
            if (!this.interactable || !this.ready)
            {
                return;
            }

            // Arms a fresh press: the long-press timer restarts from zero and the first long-press
            // event is allowed again.
            this.validate = true;
            this.isPressing = true;
            this.isFirstPressAction = true;
            this.prioritizePressing = false;
            this.pressingTime = 0;

            if (this.onDownAction != null)
            {
                this.onDownAction();
            }

            base.OnPointerDown(eventData);
        }

        public override void OnPointerUp(PointerEventData eventData)
        {

            // Reset before any early return, so Update stops counting long-press time on every
            // release.
            this.isPressing = false;
            this.pressingTime = 0;

            //シングルタップ、ダブルクリック網羅
            if (!this.allowMultiClick && eventData.pointerId > 0 || !this.allowDoubleClick && eventData.clickCount > 1)
            {
                // The test reads as (multi-click off and pointerId > 0) or (double-click off and
                // clickCount > 1). Touches after the first finger have positive ids and mouse
                // pointers have negative ones, so extra fingers and repeated clicks are ignored
                // unless enabled.
                return;
            }

            if (!this.interactable)
            {
                // A disabled button still answers a release with the invalid sound, and this
                // happens before the ready check.
                NoranecoSoundEngine.GetInstance().Play("se_common_ui_invalid", false, 0.5f);
                return;
            }

            if (!this.validate || !this.ready)
            {
                return;
            }

            // A release at the end of a scroll drag does not count as a press.
            if (this._parentScrollView != null && this._parentScrollView.isDragging)
            {
                return;
            }

            // Cleared so that one press yields at most one up action.
            this.validate = false;

            if (!this.prioritizePressing && this.onUpAction != null)
            {
                this.onUpAction();
            }

            this.prioritizePressing = false;

            // The sound plays here even after a long press, when onUpAction was skipped.
            this.PlayButtonSound();
            base.OnPointerUp(eventData);
        }

        public override void OnPointerExit(PointerEventData eventData)
        {
            // Any exit ends a long press. validate is cleared only when the button is interactable
            // and ready; otherwise it keeps its value.
            this.isPressing = false;
            this.pressingTime = 0;
            this.prioritizePressing = false;

            if (!this.interactable || !this.ready)
            {
                return;
            }

            this.validate = false;
            
            base.OnPointerExit(eventData);
        }

        protected override void OnEnable()
        {
            this.ready = true;
            base.OnEnable();
        }

        public void SetPressActionInterval(float time)
        {
            this.pressActionInterval = time;
        }

        public void SetPressMargine(float time)
        {
            this.pressMargine = time;
        }

        public void SetSeByEventType(UIButton.ButtonEventType type)
        {
            this.eventType = type;
            // Falls back to the general sound for a type that is not in the table.
            if (!eventSE.TryGetValue(this.eventType, out this.seName))
            {
                this.seName = "se_common_ui_general2";
            }
        }

        public void SetSe(string seName)
        {
            this.seName = seName;
        }

        public void ClearSe()
        {
            this.seName = string.Empty;
        }

        //ボタンイベント種類
        public enum ButtonEventType
        {
            General,    //一般イベント
            OK,         //OK
            Cancel,     //キャンセル
            Tab,        //タブ
            Back,       //戻る
            Inactive,   //非活性
			Navi,       //ナビ
            None,
			OK2,
        }
    }

}
