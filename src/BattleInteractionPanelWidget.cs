/*
 * Turns touches on the battle panel into player actions and keeps the action buttons in step with
 * the controlled character. Init must run first: it stores the BattleController and Canvas that
 * the pointer handlers use, scales the swipe threshold, builds button feedback and picks which
 * buttons the tutorial stage allows. A press on the panel background starts a floating joystick.
 * Drags set moveGridDirection, and the release can become a dodge swipe. Presses on buttons call
 * attack, heavy attack or skill on the controller, while each Update refreshes skill blinking,
 * cooldown labels, overlays, feedback and the off-screen defense-target arrow.
 */
using System.Collections.Generic;
using Jalsato.Ville;
using UnityEngine;
using UnityEngine.EventSystems;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco;
using Jalsato.Service.Noraneco.Map;

namespace Jalsato.Service.Noraneco
{
	public class BattleInteractionPanelWidget : Widget , IPointerDownHandler, IPointerUpHandler, IDragHandler
	{
		/// <summary>
		/// Chosen from tutorial progress in Init; SetUsableButtonType maps each value to which
		/// joystick, action-base, attack, heavy-attack and skill objects are active.
		/// </summary>
		public enum UsableButtonType
		{
			None,
			Joystick,			//ジョイスティック
			Attack,				//通常攻撃
			SpecialAttack,		//必殺技
			All,				//全
		}

		/// <summary>
		/// 必殺技ボタン
		/// </summary>
		public UIImage skillButton;
		public UIImage skillButtonDisable;
		/// <summary>
		/// 普通攻撃
		/// </summary>
		public UIImage attackButton;
		/// <summary>
		/// 強攻撃1
		/// </summary>
		public UIImage heavyAttackButton;
		public UIImage heavyAttackDisable;
		public UIText heavyAttackCount;
		public RectTransform actionButtonBase;
		/// <summary>
		/// 特殊攻撃（2体以上の敵を吹っ飛ばす）のボタン
		/// </summary>
		public UIImage heavyAttack1Button;
		public UIImage heavyAttack1Disable;
		public UIText heavyAttack1Count;

		/// <summary>
		/// Holds the first positive cooldown of a heavy attack, and is cleared to 0 when that
		/// attack's count label hides.
		/// </summary>
		private float startHeavyAttack0CoolDownTime = 0f;
		private float startHeavyAttack1CoolDownTime = 0f;

		public RectTransform joystickBase;
		public RectTransform stick;

		private Canvas canvasIF;

		/// <summary>
		/// Maximum stick offset in canvas units (179.5 after Init); dragging farther pulls the
		/// joystick base along.
		/// </summary>
		private float stickMovingThreshold;
		/// <summary>
		/// Release distance in raw screen pixels needed for a dodge, scaled to the device by
		/// SetSwipeThresholdDistance.
		/// </summary>
		private float swipeThresholdDistance;
		private const float STANDARD_W = 1136.0f;
		private const float STANDARD_H = 640.0f;
		private BattleController battleController = null;

		private Dictionary<int, float> pointerTimes = new Dictionary<int, float>();
		/// <summary>
		/// Pointer that currently owns the joystick, or null; only one touch steers at a time, and
		/// drag or up events from other pointers are ignored.
		/// </summary>
		private PointerEventData moveEventData = null;
		private UsableButtonType usableType;
		private Vector3 moveDirection = Vector3.zero;
		/// <summary>
		/// Grid-space direction from the latest drag; it is zero whenever no steering touch is
		/// held.
		/// </summary>
		public Vector3 moveGridDirection { get; private set; }
		/// <summary>
		/// Raw screen positions of the latest and the previous drag event, compared with the
		/// release point in OnPointerUp.
		/// </summary>
		private Vector2 dragPosition;
		private Vector2 prevDragPosition;
		/// <summary>
		/// Canvas-unit spot where the joystick base rests between touches.
		/// </summary>
		private Vector2 defaultJoyStickPosition = new Vector2(300.0f, 300.0f);

		private float cameraZoom = 0;

		private bool isTutorialStage;
		private bool isFirstTutorialStage;

		/// <summary>
		/// Both stay null until CreateDefenseTargetArrow runs.
		/// </summary>
		GameObject targetArrowParent;
		GameObject defenseTargetArrow;

		//!< スキルボタン明滅用
		private float time = 0;

		// Feedback
		UIBattleButtonFeedback attackFeedback;
		UIBattleButtonFeedback heavyAttack0Feedback;
		UIBattleButtonFeedback heavyAttack1Feedback;
		UIBattleButtonFeedback activeSkillFeedback;

		void OnApplicationFocus(bool focused)
		{
			// Losing focus while steering runs the normal release path, so the stick resets and
			// movement stops instead of staying held.
			if (!focused && this.moveEventData != null) {
				// 指を離した時に反応しない問題対応
				OnPointerUp(this.moveEventData);
			}
		}

		public void Update()
		{
			// Skill objects are driven here only when every button is allowed; in tutorial modes
			// they stay as SetUsableButtonType left them.
			if (this.usableType == UsableButtonType.All) {
				// While the skill is ready, skillButtonDisable acts as a blinking overlay on
				// skillButton; the activeSelf checks avoid calling SetActive every frame.
				if (IsSkillReady()) {
					if (this.skillButtonDisable.gameObject.activeSelf == false) {
						this.skillButton.gameObject.SetActive(true);
						this.skillButtonDisable.gameObject.SetActive(true);
					}
					UpdateSkillButtonColor();
				} else {
					if (this.skillButtonDisable.gameObject.activeSelf) {
						this.skillButton.gameObject.SetActive(true);
						this.skillButtonDisable.gameObject.SetActive(false);
					}
					// Resetting the phase makes the next ready blink start at alpha 0.65.
					this.time = 0;
				}
			}

			// The heavy-attack buttons are refreshed every frame whatever usableType is.
			UpdateHeavyAttack0Button();
			UpdateHeavyAttack1Button();

			UpdateFeedback();

			UpdateDefenseTargetArrowPosition();
		}

		/// <summary>
		///　フィードバックの更新
		/// </summary>
		void UpdateFeedback()
		{
			if(attackFeedback != null)
			{
				attackFeedback.Update();
			}

			if(heavyAttack0Feedback != null)
			{
				heavyAttack0Feedback.Update();
			}

			if(heavyAttack1Feedback != null)
			{
				heavyAttack1Feedback.Update();
			}
			
			if(activeSkillFeedback != null)
			{
				activeSkillFeedback.Update();
			}
		}

		/// <summary>
		/// Must run before any touch arrives, because the pointer handlers read battleController
		/// and canvasIF, which are set here.
		/// </summary>
		public void Init(BattleController controlloer, Canvas canvas)
		{
			this.battleController = controlloer;
			this.canvasIF = canvas;

			// デフォルトのジョイスティックの移動限界値
			this.stickMovingThreshold = 179.5f;
			// Converts the settings' threshold, given for a 1136x640 screen, into this device's
			// pixels.
			this.SetSwipeThresholdDistance(Settings.SharedInstance().GetSwipeThreshold());

			this.actionButtonBase.gameObject.SetActive(true);
			this.heavyAttackDisable.gameObject.SetActive(false);

			#region Feedback Set
			this.attackFeedback = new UIBattleButtonFeedback(this.attackButton, Color.red, 1.2f*Vector3.one);
			this.heavyAttack0Feedback = new UIBattleButtonFeedback(this.heavyAttackButton, Color.red, 1.2f*Vector3.one);
			this.heavyAttack1Feedback = new UIBattleButtonFeedback(this.heavyAttack1Button, Color.red, 1.2f*Vector3.one);
			// Skill feedback targets skillButtonDisable, which is the image on top while the skill
			// is ready.
			this.activeSkillFeedback = new UIBattleButtonFeedback(this.skillButtonDisable, Color.red, 1.2f*Vector3.one);
			#endregion Feedback Set

			this.heavyAttackDisable.gameObject.SetActive(false);
			this.startHeavyAttack0CoolDownTime = 0f;
			this.heavyAttack1Disable.gameObject.SetActive(false);
			this.startHeavyAttack1CoolDownTime = 0f;
			// The joystick starts centered on its resting spot at (300, 300) canvas units.
			this.joyStickBaseAnchoredPosition = this.defaultJoyStickPosition;
			this.joyStickAnchoredPosition = Vector2.zero;
			// Joystick images ignore raycasts, so a press over the visible stick hits this panel
			// and can start steering.
			foreach (UIImage image in this.joystickBase.GetComponentsInChildren<UIImage>()) {
				image.raycastTarget = false;
			}

			// Both tutorial flags must be set before SetUsableButtonType below reads them; outside
			// a tutorial stage that method forces All whatever type is chosen here.
			this.isTutorialStage = Singleton<TutorialManager>.Instance.IsTutorialStage(this.battleController.battleEngine.battleInfo.masterStoryEpisode.id);
			// Only quest id 110001 sets this flag, which keeps the joystick visible while idle.
			this.isFirstTutorialStage = this.battleController.battleEngine.battleInfo.GetQuestId() == 110001;

			//初回のみ　攻撃ボタン無し
			if (false == Singleton<TutorialManager>.Instance.IsCompletedAdvancedTutorial(5)
				|| false == Singleton<TutorialManager>.Instance.IsCompletedAdvancedTutorial(6)) {

				// The checks run in order, so the earliest incomplete step among 5 to 9 decides;
				// steps 8 and 9 both allow attack and heavy attack but no skill.
				this.SetUsableButtonType(UsableButtonType.None);
			}
			//攻撃
			else if (false == Singleton<TutorialManager>.Instance.IsCompletedAdvancedTutorial(7)) {

				this.SetUsableButtonType(UsableButtonType.Attack);
			}
			//強攻撃で敵の遠距離攻撃解除
			else if (false == Singleton<TutorialManager>.Instance.IsCompletedAdvancedTutorial(8)) {

				this.SetUsableButtonType(UsableButtonType.SpecialAttack);
			}
			//強攻撃でバリア解除
			else if (false == Singleton<TutorialManager>.Instance.IsCompletedAdvancedTutorial(9)) {

				this.SetUsableButtonType(UsableButtonType.SpecialAttack);
			}
			else
			{
				this.SetUsableButtonType(UsableButtonType.All);
			}

			// Runs after SetUsableButtonType and overrides its joystick visibility: the joystick
			// is shown only on the first tutorial stage and otherwise stays hidden until a touch
			// starts steering.
			this.joystickBase.gameObject.SetActive(isFirstTutorialStage);
		}

		public void SetUsableButtonType(UsableButtonType type)
		{
			if (this.isTutorialStage == false) {

				// チュートリアル以外の場合、有効化出来るボタン情報をbattleEngineのものとする
				type = UsableButtonType.All;
			}

			// Reads the previous usableType, before the assignment below; because it starts as
			// None, the first call from Init does not show the joystick.
			if (this.isFirstTutorialStage)
			{
				if (this.usableType != UsableButtonType.None )
				{
					this.joystickBase.gameObject.SetActive(true);
				}
			}

			this.usableType = type;

            switch (this.usableType)
            {
                // None is the only case that changes joystickBase, so every other case leaves the
                // joystick's visibility as it was.
                case UsableButtonType.None:
                    this.joystickBase.gameObject.SetActive(false);
                    this.actionButtonBase.gameObject.SetActive(false);
                    this.skillButton.gameObject.SetActive(false);
                    this.skillButtonDisable.gameObject.SetActive(false);
                    break;
                case UsableButtonType.Joystick:
                    this.actionButtonBase.gameObject.SetActive(false);
                    this.skillButton.gameObject.SetActive(false);
                    this.skillButtonDisable.gameObject.SetActive(false);
                    break;
                // Attack hides heavyAttackButton; heavyAttack1Button is not handled here and
                // follows UpdateHeavyAttack1Button instead.
                case UsableButtonType.Attack:
                    this.actionButtonBase.gameObject.SetActive(true);
                    this.attackButton.gameObject.SetActive(true);
                    this.heavyAttackButton.gameObject.SetActive(false);
                    this.skillButton.gameObject.SetActive(false);
                    this.skillButtonDisable.gameObject.SetActive(false);
                    break;
                case UsableButtonType.SpecialAttack:
                    this.actionButtonBase.gameObject.SetActive(true);
                    this.attackButton.gameObject.SetActive(true);
                    this.heavyAttackButton.gameObject.SetActive(true);
                    this.skillButton.gameObject.SetActive(false);
                    this.skillButtonDisable.gameObject.SetActive(false);
                    break;
                // All shows skillButton and hides the overlay; Update then reveals the overlay
                // whenever the skill is ready.
                case UsableButtonType.All:
                    this.actionButtonBase.gameObject.SetActive(true);
                    this.attackButton.gameObject.SetActive(true);
                    this.heavyAttackButton.gameObject.SetActive(true);
                    this.skillButton.gameObject.SetActive(true);
                    this.skillButtonDisable.gameObject.SetActive(false);
                    break;
                default:
                    break;
            }
		}

		/// <summary>
		/// Scales the swipe threshold by the average ratio of the screen size to 1136x640. Example:
		/// on a 2272x1280 screen the average scale is 2, so a threshold of 100 becomes 200.
		/// </summary>
		public void SetSwipeThresholdDistance(float swipe)
		{
			const float STANDARD_W = 1136.0f;
			const float STANDARD_H = 640.0f;

			float x_scale = (float)ClientCapability.originScreenWidth / STANDARD_W;
			float y_scale = (float)ClientCapability.originScreenHeight / STANDARD_H;

			float avg_scale = (x_scale + y_scale) / 2;

			swipe = swipe * avg_scale;

			this.swipeThresholdDistance = swipe;

			return;
		}

		public void SetVisibleOfSwipeZone(bool isVisible)
		{
		}

		/// <summary>
		/// Viewport x up to and including 0.5 counts as left, so the exact center is left.
		/// </summary>
		private static bool IsLeftScreen(float screenX, float screenY)
		{
			Vector3 point = Camera.main.ScreenToViewportPoint(new Vector3(screenX, screenY, 0.0f));
			return point.x <= 0.5f;
		}

		/// <summary>
		/// Maps a viewport point (0 to 1) into this panel's local space, using its localPosition as
		/// the half-size. Example with localPosition (568, -320): viewport (0, 0) gives (-1136, 0),
		/// and (1, 1) gives (0, 640).
		/// </summary>
		private Vector3 ViewPointToWorldPoint(float viewPointX, float viewPointY)
		{
			// 表示領域(x:0-1,y:0-1)を3D空間での座標に変換する
			float x = this.transform.localPosition.x * (viewPointX - 1) * 2;
			float y = this.transform.localPosition.y * viewPointY * -2;
			return new Vector3(x, y, this.transform.localPosition.z);
		}

		public void CreateTargetArrowParent()
		{
			targetArrowParent = new GameObject("targetArrows");
			RectTransform targetArrowParentTransform = targetArrowParent.AddComponent<RectTransform>();
			RectTransform baseTransform = base.gameObject.GetComponent<RectTransform>();

			// The parent sits beside this panel and copies its rect layout, so arrow positions
			// share the panel's space. SetAsLastSibling draws it over its siblings.
			targetArrowParentTransform.SetParent(base.transform.parent);
			targetArrowParentTransform.anchoredPosition = baseTransform.anchoredPosition;
			targetArrowParentTransform.anchorMin = baseTransform.anchorMin;
			targetArrowParentTransform.anchorMax = baseTransform.anchorMax;
			targetArrowParentTransform.sizeDelta = baseTransform.sizeDelta;
			targetArrowParentTransform.pivot = baseTransform.pivot;
			targetArrowParentTransform.localScale = baseTransform.localScale;
			targetArrowParentTransform.localRotation = baseTransform.localRotation;

			targetArrowParent.transform.SetAsLastSibling();
		}

		/// <summary>
		/// Each call instantiates a new arrow and points defenseTargetArrow at it; the arrow starts
		/// hidden until the target is found off screen.
		/// </summary>
		public void CreateDefenseTargetArrow()
		{
			if (targetArrowParent == null) {
				CreateTargetArrowParent();
			}

			GameObject arrowPrefab = (GameObject)Resources.Load ("Prefabs/FieldObjectUI/TargetArrow");

			defenseTargetArrow = (GameObject)GameObject.Instantiate (arrowPrefab);
			defenseTargetArrow.name = "defenseTargetArrow";
			defenseTargetArrow.transform.SetParent (targetArrowParent.transform);
			defenseTargetArrow.transform.localPosition = Vector3.zero;
			defenseTargetArrow.transform.localRotation = Quaternion.identity;
			defenseTargetArrow.transform.localScale = Vector3.one;
			defenseTargetArrow.SetActive (false);
		}

		/// <summary>
		/// Runs every Update. It does nothing before CreateDefenseTargetArrow has run, and when no
		/// target position is available the arrow keeps its last position and visibility.
		/// </summary>
		public void UpdateDefenseTargetArrowPosition()
		{
			if (defenseTargetArrow == null) {
				return;
			}

			Vector3 targetPosition;
			if (!MapEngine.SharedInstance ().TryGetDefenseTargetPosition (out targetPosition)) {
				return;
			}

			Vector3 viewportPosition = Camera.main.WorldToViewportPoint (targetPosition);
			// The bounds 1.02 and -0.02 leave a 2% margin, so a target just past the screen edge
			// does not yet show the arrow.
			const float ok = 1.02f;
			const float ng = -0.02f;
			float viewportX = viewportPosition.x;
			float viewportY = viewportPosition.y;
			bool isRightOver = viewportX > ok;
			bool isTopOver = viewportY > ok;
			bool isLeftOver = viewportX < ng;
			bool isBottomOver = viewportY < ng;
			bool isXOver = isRightOver || isLeftOver;
			bool isYOver = isTopOver || isBottomOver;
			//オブジェクトが画面外にないとき非アクティブ
			if (isXOver == false && isYOver == false) {
				if (defenseTargetArrow.activeSelf) {
					defenseTargetArrow.SetActive (false);
				}
				return;
			}
			//オブジェクトが画面外にあるとき表示
			if (!defenseTargetArrow.activeSelf) {
				defenseTargetArrow.SetActive (true);
			}

			float adjust = 25f;
			float z = 0;
			// When both axes are out, the arrow snaps to the nearest corner and points diagonally.
			// Angles are 0 for right, 90 for up, 180 for left and 270 for down. Example: a target
			// above and to the left gives viewport (0, 1) and 135 degrees.
			if (isXOver && isYOver) {
				//対象のviewportPositionのx,yを画面端に調整
				if (isRightOver) {
					viewportX = 1f;
				} else
					viewportX = 0f;
				if (isTopOver) {
					viewportY = 1f;
				} else
					viewportY = 0f;
				//対象が画面の角の場合スプライトを斜めに回転
				if (isRightOver) {
					if (isTopOver) {
						z = 45f;
					} else
						z = 315f;
				} else {
					if (isTopOver) {
						z = 135f;
					} else
						z = 225f;
				}
			} else if (isXOver) {
				//対象のviewportPositionのxを画面端に調整
				if (isRightOver) {
					viewportX = 1f;
					z = 0;
				} else {
					viewportX = 0f;
					z = 180;
				}
			} else {
				//対象のviewportPositionのyを画面端に調整
				if (isTopOver) {
					viewportY = 1f;
					z = 90;
				} else {
					viewportY = 0f;
					z = 270;
				}
			}
			//調整したviewportPositionを範囲内にクランプ
			viewportX = Mathf.Clamp01 (viewportX);
			viewportY = Mathf.Clamp01 (viewportY);
			//viewportPositionをワールドポジションに変換
			Vector3 worldPosition = ViewPointToWorldPoint (viewportX, viewportY);
			//変換したワールドポジションを表示可能な範囲にクランプ
			float clampMinX = this.transform.localPosition.x * -2 + adjust;
			float clampMaxX = -adjust;
			float clampMinY = adjust;
			float clampMaxY = this.transform.localPosition.y * -2 - adjust;
			//スプライトを回転して表示
			defenseTargetArrow.transform.localPosition = new Vector3 (Mathf.Clamp (worldPosition.x, clampMinX, clampMaxX), Mathf.Clamp (worldPosition.y, clampMinY, clampMaxY), worldPosition.z);
			defenseTargetArrow.transform.localEulerAngles = new Vector3 (0f, 0f, z);
		}

		/// <summary>
		/// Joystick positions are in canvas units, so screen positions are divided by
		/// canvasIF.scaleFactor before they are written here.
		/// </summary>
		private Vector2 joyStickBaseAnchoredPosition
		{
			get { return this.joystickBase.anchoredPosition; }
			set { this.joystickBase.anchoredPosition = value; }
		}

		private Vector2 joyStickAnchoredPosition
		{
			get { return this.stick.anchoredPosition; }
			set { this.stick.anchoredPosition = value; }
		}

		#region EventTrigger

		public void OnPointerDown(PointerEventData eventData)
		{
			// A steering touch starts only when none is held and the press hit this panel itself
			// rather than a button.
			if (this.moveEventData == null)
			{
				// スワイプのタッチが無い状態でロッカー移動部分をタッチしている時は
				if (eventData.pointerCurrentRaycast.gameObject == this.gameObject)
				{
					this.moveEventData = eventData;
					this.pointerTimes[eventData.pointerId] = Time.realtimeSinceStartup;
					// The base jumps to the finger, converted from screen pixels to canvas units;
					// dragPosition stays in screen pixels for the swipe test.
					this.joyStickBaseAnchoredPosition = eventData.pressPosition / this.canvasIF.scaleFactor;
					this.joyStickAnchoredPosition = Vector2.zero;
					this.dragPosition = eventData.pressPosition;
					this.prevDragPosition = this.dragPosition;

					this.joystickBase.gameObject.SetActive(true);
					// Returning here keeps a steering press from also being tested against the
					// buttons.
					return;
				}
			}

			// A second touch while steering reaches these checks; if it hits no button, nothing
			// happens.
			if (eventData.pointerCurrentRaycast.gameObject == this.skillButton.gameObject || eventData.pointerCurrentRaycast.gameObject == this.skillButtonDisable.gameObject)
			{
				// スキルボタン
				this.battleController.ActiveSkill();

				// Readiness is checked after ActiveSkill has been called, and feedback plays only
				// if it still reports ready.
				if(IsSkillReady())
				{
					activeSkillFeedback.Start();
				}
			}
			else if (eventData.pointerCurrentRaycast.gameObject == this.heavyAttackButton.gameObject || eventData.pointerCurrentRaycast.gameObject == this.heavyAttackDisable.gameObject)
			{
				// 強攻撃
				this.battleController.HeavyAttack(0);

				// A press on the disabled overlay still sends HeavyAttack(0) to the controller,
				// but only the enabled button plays feedback.
				if(eventData.pointerCurrentRaycast.gameObject == this.heavyAttackButton.gameObject)
				{
					heavyAttack0Feedback.Start();
				}
			}
			else if (eventData.pointerCurrentRaycast.gameObject == this.heavyAttack1Button.gameObject || eventData.pointerCurrentRaycast.gameObject == this.heavyAttack1Disable.gameObject)
			{
				// 特殊2
				this.battleController.HeavyAttack(1);

				// Same rule as above for slot 1.
				if(eventData.pointerCurrentRaycast.gameObject == this.heavyAttack1Button.gameObject)
				{
					heavyAttack1Feedback.Start();
				}
			}
			else if (eventData.pointerCurrentRaycast.gameObject == this.attackButton.gameObject)
			{
				// 普通攻撃
				this.battleController.Attack();

				attackFeedback.Start();
			}
		}

		public void OnDrag(PointerEventData eventData)
		{
			// Only the pointer that started steering moves the stick.
			if (this.moveEventData != null && this.moveEventData.pointerId == eventData.pointerId)
			{
				//スティックを移動
				Vector2 currentPosition = eventData.position / this.canvasIF.scaleFactor;
				this.joyStickAnchoredPosition = currentPosition - this.joyStickBaseAnchoredPosition;

				// スティックが移動限界値を超えた時、joyStickBaseAnchoredPositionを移動し、移動限界エリアを移動させる
				float distance = Vector2.Distance(currentPosition, this.joyStickBaseAnchoredPosition);
				// Past the limit, the stick is pinned at the limit in the same direction and the
				// base is pulled after the finger, so base plus stick equals the finger. Example:
				// with base (300, 300) and finger (600, 300), the distance is 300 > 179.5, so the
				// stick becomes (179.5, 0) and the base (420.5, 300).
				if (this.stickMovingThreshold < distance)
				{
					Vector2 adjustedStickPosition = this.joyStickAnchoredPosition.normalized * this.stickMovingThreshold;
					this.joyStickAnchoredPosition = adjustedStickPosition;
					this.joyStickBaseAnchoredPosition += currentPosition - this.joyStickBaseAnchoredPosition - adjustedStickPosition;
				}

				// Measured from the possibly moved base, so its length is at most the limit before
				// ScreenToGridDirection converts it to grid space.
				this.moveDirection = eventData.position / this.canvasIF.scaleFactor - this.joyStickBaseAnchoredPosition;
				this.moveGridDirection = BattleController.ScreenToGridDirection(this.moveDirection);
				// Shifting the pair keeps the two latest drag points for the swipe test on
				// release.
				this.prevDragPosition = this.dragPosition;
				this.dragPosition = eventData.position;
			}
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			// Only the steering pointer's release ends movement; other releases are ignored.
			if (this.moveEventData != null && this.moveEventData.pointerId == eventData.pointerId)
			{
				//回避
				float dodgeDistance = Vector2.Distance(eventData.position, this.dragPosition);
				// Both distances are raw screen pixels, matching the scaled threshold. A flick
				// that ends far from the last drag point dodges along that final segment.
				if (dodgeDistance >= this.swipeThresholdDistance)
				{
					this.battleController.Dodge(BattleController.ScreenToGridDirection(eventData.position - this.dragPosition));
				}
				else
				{
					// Otherwise, the segment from the earlier drag point is tried, which catches a
					// swipe whose last event moved only a little.
					float oldDistance = Vector2.Distance(eventData.position, this.prevDragPosition);
					if (oldDistance >= this.swipeThresholdDistance)
					{
						if (dodgeDistance > 0)
						{
							// Blends the two segment directions, weighted by length. Example: a
							// last segment of 30 and an older one of 120 give weights 0.2 and 0.8
							// before normalizing.
							float totalDistance = dodgeDistance + oldDistance;
							Vector3 move0 = BattleController.ScreenToGridDirection(eventData.position - this.dragPosition).normalized;
							Vector3 move1 = BattleController.ScreenToGridDirection(eventData.position - this.prevDragPosition).normalized;
							Vector3 move = (move0 * dodgeDistance / totalDistance + move1 * oldDistance / totalDistance).normalized;
							this.battleController.Dodge(move);
						}
						else
						{
							// A release exactly on the last drag point leaves only the older
							// segment with a direction.
							this.battleController.Dodge(BattleController.ScreenToGridDirection(eventData.position - this.prevDragPosition));
						}
					}
				}

				// This reset runs on every steering release, dodge or not, and returns the stick
				// to its resting spot.
				this.moveDirection = Vector3.zero;
				this.moveGridDirection = Vector3.zero;
				this.moveEventData = null;
				this.joyStickBaseAnchoredPosition = this.defaultJoyStickPosition;
				this.joyStickAnchoredPosition = Vector2.zero;
				// On the first tutorial stage, the idle joystick stays visible.
				if (this.isFirstTutorialStage == false)
				{
					this.joystickBase.gameObject.SetActive(false);
				}
			}
		}

		#endregion EventTrigger

		/// <summary>
		/// True only while steering and the latest drag left the stick off its base; a touch held
		/// at the center returns false.
		/// </summary>
		public bool IsMoving()
		{
			return (this.moveEventData != null && this.moveDirection != Vector3.zero);
		}

		public bool IsSkillReady()
		{
			return MapEngine.SharedInstance().IsControlCharactersSkillReady();
		}

		public int GetCoolDownTimeOfSpecialAttack(int index)
		{
			return MapEngine.SharedInstance().GetCoolDownTimeOfControlCharacter(index);
		}

		public bool TryGetSpPercent(out int percent)
		{
			return MapEngine.SharedInstance().TryGetSpPercentOfControlCharacter(out percent);
		}

		/// <summary>
		///  Alpha ValueをLoopする
		/// </summary>
		void UpdateSkillButtonColor()
		{
			Color color = Color.white;
			// Alpha is sin(time)/2 + 0.65, with time advancing 4.5 per second and wrapping at
			// 1.5π, about 1.05 s per cycle. It starts at 0.65, peaks at 1.15 at π/2, falls to 0.15
			// at 1.5π, then jumps back to 0.65.
			float alpha = (Mathf.Sin(this.time)) / 2 + 0.65f;
			color.a = alpha;
			this.skillButtonDisable.color = color;

			time += 4.5f * Time.deltaTime;
			time = Mathf.Repeat(time,  Mathf.PI * 1.5f);
		}

		/// <summary>
		/// Shows the cooldown label and the disabled overlay for heavy attack 0. Fear turns the
		/// overlay on even without a cooldown, and otherwise the overlay follows the cooldown.
		/// </summary>
		private void UpdateHeavyAttack0Button()
		{
			//強制移動中
			bool fear = MapEngine.SharedInstance().IsControlCharacterFear();
			//ターゲット距離未達　クールタイム中
			float coolDown = GetCoolDownTimeOfSpecialAttack(0);
			if (coolDown > 0)
			{
				if (!this.heavyAttackCount.gameObject.activeSelf)
				{
					this.heavyAttackCount.gameObject.SetActive(true);
				}

				if(startHeavyAttack0CoolDownTime <= 0f)
				{
					startHeavyAttack0CoolDownTime = coolDown;
				}

				// The label shows the cooldown divided by the target frame rate, rounded up.
				// Example: 95 at 30 fps gives 3.17, which is shown as 4.
				this.heavyAttackCount.text = Mathf.CeilToInt(coolDown / Application.targetFrameRate).ToString();
			}
			else
			{
				if (this.heavyAttackCount.gameObject.activeSelf)
				{
					this.heavyAttackCount.gameObject.SetActive(false);
					// The latched start value clears only while the label is still visible, so
					// once at the end of each cooldown.
					startHeavyAttack0CoolDownTime = 0f;
				}
			}

			if (fear)
			{
				if (!this.heavyAttackDisable.gameObject.activeSelf)
				{
					this.heavyAttackDisable.gameObject.SetActive(true);
				}
			}
			else
			{
				if (coolDown <= 0)
				{
					if (this.heavyAttackDisable.gameObject.activeSelf)
					{
						this.heavyAttackDisable.gameObject.SetActive(false);
					}
				}
				else
				{
					if (!this.heavyAttackDisable.gameObject.activeSelf)
					{
						this.heavyAttackDisable.gameObject.SetActive(true);
					}
				}
			}
		}

		/// <summary>
		/// Works like heavy attack 0 for slot 1, except that for a character without that special
		/// attack the button, overlay and label are hidden every frame.
		/// </summary>
		private void UpdateHeavyAttack1Button()
		{
			//黒キャラ
			if (!MapEngine.SharedInstance().HasControlCharacterSpecialAttack(1))
			{
				this.heavyAttack1Count.gameObject.SetActive(false);
				this.heavyAttack1Disable.gameObject.SetActive(false);
				this.heavyAttack1Button.gameObject.SetActive(false);

				return;
			}

			//強制移動中
			bool fear = MapEngine.SharedInstance().IsControlCharacterFear();
			//ターゲット距離未達　クールタイム中
			float coolDown = GetCoolDownTimeOfSpecialAttack(1);
			if (coolDown > 0)
			{
				if (!this.heavyAttack1Count.gameObject.activeSelf)
				{
					this.heavyAttack1Count.gameObject.SetActive(true);
				}

				if(startHeavyAttack1CoolDownTime <= 0f)
				{
					startHeavyAttack1CoolDownTime = coolDown;
				}

				this.heavyAttack1Count.text = Mathf.CeilToInt(coolDown / Application.targetFrameRate).ToString();
			}
			else
			{
				if (this.heavyAttack1Count.gameObject.activeSelf)
				{
					this.heavyAttack1Count.gameObject.SetActive(false);
					startHeavyAttack1CoolDownTime = 0f;
				}
			}

			// Overlay rule matches slot 0: shown during fear or cooldown, hidden otherwise.
			if (fear)
			{
				if (!this.heavyAttack1Disable.gameObject.activeSelf)
				{
					this.heavyAttack1Disable.gameObject.SetActive(true);
				}
			}
			else
			{
				if (coolDown <= 0)
				{
					if (this.heavyAttack1Disable.gameObject.activeSelf)
					{
						this.heavyAttack1Disable.gameObject.SetActive(false);
					}
				}
				else
				{
					if (!this.heavyAttack1Disable.gameObject.activeSelf)
					{
						this.heavyAttack1Disable.gameObject.SetActive(true);
					}
				}
			}
		}
	}
}
