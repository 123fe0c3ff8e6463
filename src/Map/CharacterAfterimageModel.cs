/*
 * Builds and drives a tinted, translucent copy of a character model that replays a character's
 * pose and animation. Create takes a model from a pool, or loads and instantiates one, parents it
 * under a new root object and calls Init, which equips weapons, swaps in afterimage-shader
 * material copies and leaves the model hidden. A caller then picks one mode with
 * SettingForFreezeAction, SettingForDelayAction or SettingForSyncAction and feeds Info snapshots
 * to the matching action method. Update counts the duration down, fades alpha over the last 0.2
 * seconds and resets the model when time runs out. Destroy releases the material copies and the
 * root object.
 */
using System;
using UnityEngine;

namespace Jalsato.Service.Noraneco.Map
{
	public class CharacterAfterimageModel : CharacterModel
	{
		/// <summary>
		/// Snapshot of a pose: world position and rotation, local scale, and an animation parameter
		/// held by reference, so several snapshots can share one parameter object.
		/// </summary>
		public class Info
		{
			public Vector3 position;
			public Quaternion rotation;
			public Vector3 localScale;
			public AnimationParameter animationParam;

			/// <summary>
			/// The animation parameter comes from the argument, not from origin, so it is null
			/// unless passed in.
			/// </summary>
			public Info (Info origin, AnimationParameter param = null)
			{
				position = origin.position;
				rotation = origin.rotation;
				localScale = origin.localScale;
				// NOTE:アニメーションパラメータは共有するため参照渡し
				animationParam = param;
			}

			/// <summary>
			/// Mixes spaces: position and rotation are world values while scale is the transform's
			/// local scale.
			/// </summary>
			public Info (Transform origin, AnimationParameter param = null)
			{
				position = origin.position;
				rotation = origin.rotation;
				localScale = origin.localScale;
				animationParam = param;
			}
		}
		
		/// <summary>
		/// triggerName is both the state started by Play and the trigger set afterwards in
		/// ActionCommon; normalizedTime is only used for that first Play.
		/// </summary>
		public class AnimationParameter
		{
			public string triggerName;
			public float normalizedTime;
			public int spMotionId;
			public int skillMotionId;
		}

		/// <summary>
		/// Set by the SettingFor methods, reset to None by Init and Finish, and read through the
		/// Is*Type methods.
		/// </summary>
		public enum ActionType
		{
			None = 0,
			Freeze,
			Sync,
			Delay,
		}

		/// <summary>
		/// ALPHA1 is the default alpha and also the starting value of the fade in Update; ALPHA2
		/// and ALPHA3 belong to delay images 1 and 2.
		/// </summary>
		private const float ALPHA1 = 0.7f;

		private const float ALPHA2 = 0.55f;

		private const float ALPHA3 = 0.4f;

		private const float DEFAULT_ALPHA = 0.7f;

		/// <summary>
		/// Length in seconds of the final fade, counted in animation-scaled time.
		/// </summary>
		private const float FADE_DUARTION = 0.2f;

		/// <summary>
		/// Written to the shader's _AddColor; color1 is the default tint, color2 and color3 go with
		/// delay numbers 1 and 2.
		/// </summary>
		private static readonly Color color1 = new Color (8 / 255.0f, 160 / 255.0f, 174 / 255.0f);
		private static readonly Color color2 = new Color (31 / 255.0f, 153 / 255.0f, 163 / 255.0f);
		private static readonly Color color3 = new Color (43 / 255.0f, 132 / 255.0f, 138 / 255.0f);

		// フィールドから除外していく
		public GameObject rootGameObject = null;

		/// <summary>
		/// Per-instance material copies made in SetMaterials; one weapon copy serves both hands.
		/// </summary>
		private Material modelSharedMaterial = null;
		private Material weaponSharedMaterial = null;

		private float defaultAnimatorSpeed = 1.0f;

		private Renderer[] renderers = null;

		/// <summary>
		/// Last trigger seen, so a trigger repeated frame after frame starts the animation only
		/// once; cleared on every reset.
		/// </summary>
		private string prevAnimationTriggerName = null;

		/// <summary>
		/// Origin's world position at the previous sync step; SyncAction moves by the change from
		/// it.
		/// </summary>
		private Vector3 prevSyncOriginPosition;

		/// <summary>
		/// Becomes true at the first Show in ActionCommon; Update only counts down while it is
		/// true.
		/// </summary>
		public bool IsAct { get; private set; }

		public bool IsFinish { get; private set; }

		private ActionType actionType = ActionType.None;

		private float actionDuration = 0.0f;

		/// <summary>
		/// Returns null when the character asset cannot be loaded. The model is always placed under
		/// the new root with an identity local transform, because later code moves, rotates and
		/// resets the root through transform.parent.
		/// </summary>
		public static CharacterAfterimageModel Create (string characterName, string weaponName, GameObject parentObject, string createName)
		{
			GameObject rootObj = new GameObject (createName);
			rootObj.transform.SetParent (parentObject.transform);
			rootObj.transform.localPosition = Vector3.zero;
			rootObj.transform.localRotation = Quaternion.identity;
			rootObj.transform.localScale = Vector3.one;

			CharacterModelParameter param = null;

			CharacterAfterimageModel cmodel = null;
			var pool = CharacterAfterimageModelPool.GetInstance ();
			// param is filled either by the pool or by LoadCharacterAsset.
			if (pool == null || !pool.TryGetValue (characterName, out cmodel, out param)) {
				GameObject obj = null;
				CharacterModel.LoadCharacterAsset (characterName, out obj, ref param);
				if (obj == null) {
					return null;
				}

				GameObject model = (GameObject)UnityEngine.Object.Instantiate (obj);
				model.name = characterName;

				// 共有するキャラのスクリプトを取得
				cmodel = model.AddComponent<CharacterAfterimageModel> ();
			}

			cmodel.transform.SetParent (rootObj.transform);
			cmodel.transform.localPosition = Vector3.zero;
			cmodel.transform.localRotation = Quaternion.identity;
			cmodel.transform.localScale = Vector3.one;
			cmodel.Init (rootObj, parentObject, param, weaponName);

			return cmodel;
		}

		/// <summary>
		/// Order matters: weapons are equipped before renderers are collected, so weapon renderers
		/// are included in Show and Hide, and SetMaterials needs the equipped weapons. It ends
		/// hidden with type None.
		/// </summary>
		public void Init (GameObject rootObj, GameObject parentObj, CharacterModelParameter param, string weaponName)
		{
			this.rootGameObject = rootObj;

			// 武器を装備しない状態でInitさせるため先に実行
			base.Init ();
			
			base.CreateDynamicBones (param, false);

			if (!string.IsNullOrEmpty (weaponName)) {
				// プールからそれぞれ取得して装備させる
				WeaponModel modelLeft = null;
				WeaponModel modelRight = null;
				var pool = WeaponModelPool.GetInstance ();
				// Without a pool entry the weapon is equipped by name through the base class.
				if (pool == null || !pool.TryGetValue (weaponName, out modelLeft, out modelRight)) {
					base.EquipWeapon (weaponName);
				} else {
					EquipWeapons (modelLeft, modelRight);
					// プールから取得したMonobehaviourはWeaponModelPoolで生成されて自動的にFalseになっている可能性があるため
					if (modelLeft != null) {
						modelLeft.Appear ();
					}
					if (modelRight != null) {
						modelRight.Appear ();
					}
				}
			}

			// DisableMotionEven()はboneTransformが生成されてから行う必要がある
			DisableMotionEvent ();

			// ここからAfterimage用の設定
			renderers = GetComponentsInChildren<Renderer> ();

			// マテリアル設定、色設定
			SetMaterials ();

			// 次に使用するまで移動しておく
			SetDefaultModelParameter ();

			actionType = ActionType.None;
		}

		/// <summary>
		/// The skin gets its own copy. The weapon copy is cloned from the left weapon, or from the
		/// right when there is no left one, and assigned to both. A weapon copy from an earlier
		/// Init is reused.
		/// </summary>
		private void SetMaterials ()
		{
			var afterShader = Shader.Find ("Noraneco/Afterimage");
			if (skinRenderer != null) {
				modelSharedMaterial = new Material (skinRenderer.sharedMaterial);
				modelSharedMaterial.shader = afterShader;
				// skinRenderer.sharedMaterialにアタッチするとシーン再生時にディスク容量が増えていくのでmaterialに対して書き込む
				skinRenderer.material = modelSharedMaterial;
			}
			if (useWeapons.left != null && useWeapons.left.GetRenderer () != null) {
				if (weaponSharedMaterial == null) {
					weaponSharedMaterial = new Material (useWeapons.left.GetRenderer ().sharedMaterial);
					weaponSharedMaterial.shader = afterShader;
				}
				// 同上
				useWeapons.left.GetRenderer ().material = weaponSharedMaterial;
			}
			if (useWeapons.right != null && useWeapons.right.GetRenderer () != null) {
				if (weaponSharedMaterial == null) {
					weaponSharedMaterial = new Material (useWeapons.right.GetRenderer ().sharedMaterial);
					weaponSharedMaterial.shader = afterShader;
				}
				useWeapons.right.GetRenderer ().material = weaponSharedMaterial;
			}
			SetDefaultColor ();
		}

		private void SetDefaultColor ()
		{
			SetColor (color1);
			SetAlpha (ALPHA1);
		}

		/// <summary>
		/// Missing material copies are skipped, so a model without weapons only tints the skin.
		/// </summary>
		private void SetColor (Color setColor)
		{
			if (modelSharedMaterial != null) {
				modelSharedMaterial.SetColor ("_AddColor", setColor);
			}
			if (weaponSharedMaterial != null) {
				weaponSharedMaterial.SetColor ("_AddColor", setColor);
			}
		}

		private void SetAlpha (float alpha)
		{
			if (modelSharedMaterial != null) {
				modelSharedMaterial.SetFloat ("_Transparency", alpha);
			}
			if (weaponSharedMaterial != null) {
				weaponSharedMaterial.SetFloat ("_Transparency", alpha);
			}
		}

		/// <summary>
		/// Applied after SettingCommon's default colour, so it overrides it. Number 1 gives color2
		/// at 0.55, number 2 gives color3 at 0.4, and any other value, including 0 or 3, keeps
		/// color1 at 0.7.
		/// </summary>
		public void SettingForDelayAction (float duration, int number)
		{
			SettingCommon (duration);

			actionType = ActionType.Delay;

			switch (number) {
			case 1:
				SetColor (color2);
				SetAlpha (ALPHA2);
				break;
			case 2:
				SetColor (color3);
				SetAlpha (ALPHA3);
				break;
			default:
				SetColor (color1);
				SetAlpha (ALPHA1);
				break;
			}
		}

		public void SettingForFreezeAction (float duration)
		{
			SettingCommon (duration);
			actionType = ActionType.Freeze;
		}

		/// <summary>
		/// Order matters: SettingCommon resets the root first, then RotateAround turns it by angle
		/// about world up. Because the position is overwritten afterwards, only that rotation
		/// remains.
		/// </summary>
		public void SettingForSyncAction (float duration, Transform originTransform, float forward, float left, float up, float angle)
		{
			SettingCommon (duration);

			// XZ平面上での現在方向とangleだけ回転させた方向
			actionType = ActionType.Sync;

			// 回転させた方向に回転
			this.transform.parent.RotateAround (Vector3.zero, Vector3.up, angle);	// 本来は正面から回転すればいらないが、angleの仕様を統一させる

			// 前方にforward、右方向にright、上方向にupだけ自身を位置をずらす
			Vector3 tmpForward = new Vector3 (originTransform.forward.x, 0.0f, originTransform.forward.z).normalized;
			// The offset named left follows the flattened forward turned 90° about up: for forward
			// (0,0,1) this is (1,0,0). If the origin faces straight up or down, the flattened
			// vector is zero and only the up offset applies.
			Vector3 tmpRight = Quaternion.AngleAxis (90.0f, Vector3.up) * tmpForward;
			Vector3 localPos = forward * tmpForward + left * tmpRight + up * Vector3.up;

			this.transform.parent.position = originTransform.position + localPos;

			// 差分を保存
			prevSyncOriginPosition = originTransform.position;
		}

		/// <summary>
		/// Clearing IsAct makes the next ActionCommon call Show and Play again instead of only
		/// setting a trigger.
		/// </summary>
		private void SettingCommon (float duration)
		{
			actionDuration = duration;

			// Hideすると次のフレームのSetActive()で常にTrueになるため
			IsAct = false;
			IsFinish = false;

			SetDefaultModelParameter ();
		}

		/// <summary>
		/// Restores the animator speed that FreezeAction sets to 0. It culls the animator while the
		/// model is hidden and resets both the root and the model transforms.
		/// </summary>
		private void SetDefaultModelParameter ()
		{
			// 次に呼ばれた時のために常に初期化
			prevAnimationTriggerName = null;

			// 使い回す都合、移動させておく
			// NOTE: 色を設定する前の親オブジェクトを非アクティブにしておかないと初期値の色が一瞬だけ写り込む
			Hide ();

			if (modelAnimator != null) {
				modelAnimator.speed = defaultAnimatorSpeed;
				modelAnimator.cullingMode = AnimatorCullingMode.CullCompletely;
			}

			this.transform.parent.localPosition = Vector3.zero;
			this.transform.parent.localRotation = Quaternion.identity;
			this.transform.parent.localScale = Vector3.one;

			this.transform.localPosition = Vector3.zero;
			this.transform.localRotation = Quaternion.identity;
			this.transform.localScale = Vector3.one;

			// 色を初期値に戻す
			SetDefaultColor ();
		}

		public bool IsDelayType ()
		{
			return actionType == ActionType.Delay;
		}

		public bool IsFreezeType ()
		{
			return actionType == ActionType.Freeze;
		}

		public bool IsSyncType ()
		{
			return actionType == ActionType.Sync;
		}

		/// <summary>
		/// Starts the animation without dynamic bones, then sets speed to 0 so the pose holds at
		/// the given normalizedTime.
		/// </summary>
		public void FreezeAction (Info info)
		{
			this.transform.position = info.position;
			this.transform.rotation = info.rotation;
			this.transform.localScale = info.localScale;

			ActionCommon (info, togetherDynamicBone: false);

			if (modelAnimator != null) {
				modelAnimator.speed = 0.0f;
			}
		}

		public void DelayAction (Info info)
		{
			this.transform.position = info.position;
			this.transform.rotation = info.rotation;
			this.transform.localScale = info.localScale;

			ActionCommon (info);
		}

		/// <summary>
		/// diff is a world-space change added to localPosition, so it turns with the rotated root:
		/// with angle 180 and an unrotated, unscaled parent, a step of +1 along world X moves the
		/// image one unit along −X. The origin's rotation is likewise applied relative to the root.
		/// </summary>
		public void SyncAction (Info info)
		{
			// 初期の差分を保存
			Vector3 diff = info.position - prevSyncOriginPosition;

			// 差分だけ移動
			this.transform.localPosition += diff;

			// 回転とスケールは常に上書き
			this.transform.localRotation = info.rotation;
			this.transform.localScale = info.localScale;

			// 次のフレーム用に保存
			prevSyncOriginPosition = info.position;

			ActionCommon (info);
		}

		/// <summary>
		/// With no animator or no parameter, the model stays hidden and IsAct stays false, so
		/// Update never counts it down.
		/// </summary>
		private void ActionCommon (Info info, bool togetherDynamicBone = true)
		{
			if (modelAnimator == null || info.animationParam == null) {
				return;
			}

			SetSpMotionId (info.animationParam.spMotionId);
			SetSkillMotionId (info.animationParam.skillMotionId);

			// The previous name is saved even when it is empty, so the sequence "A", "", "A" fires
			// A twice.
			if (!string.IsNullOrEmpty (info.animationParam.triggerName) && info.animationParam.triggerName != prevAnimationTriggerName) {
				// 初回は移動が終わってからSetActiveさせる
				// 次のフレームでActive状態になる
				if (!IsAct) {
					Show (togetherDynamicBone: togetherDynamicBone);
					modelAnimator.cullingMode = AnimatorCullingMode.AlwaysAnimate;	// Showと同フレーム中に処理しなくていい負荷削減オプションはアニメーション中は解除して負荷をかける
					modelAnimator.Play (info.animationParam.triggerName, 0, info.animationParam.normalizedTime);
					IsAct = true;
				} else {
					// 2回目はSetTriggerのみ
					modelAnimator.SetTrigger (info.animationParam.triggerName);
				}
			}

			// 次のフレームのために保存
			prevAnimationTriggerName = info.animationParam.triggerName;
		}

		/// <summary>
		/// Visibility is toggled through renderer.enabled, not the active state. Hide always turns
		/// dynamic bones off, while Show turns them on only when asked.
		/// </summary>
		private void Show (bool togetherDynamicBone = true)
		{
			if (renderers != null) {
				for (int i = renderers.Length - 1; i >= 0; --i) {
					renderers [i].enabled = true;
				}
			}
			if (togetherDynamicBone) {
				ActiveDynamicBones ();
			}
		}

		private void Hide ()
		{
			if (renderers != null) {
				for (int i = renderers.Length - 1; i >= 0; --i) {
					renderers [i].enabled = false;
				}
			}
			InactiveDynamicBones ();
		}

		public override void Update ()
		{
			if (OverallEffect.SharedInstance ().CannotUpdateAnimationFrame () || !IsAct) {
				return;
			}

			// Elapsed time is scaled by animationSpeedRatio and skipped entirely while
			// OverallEffect blocks animation frames.
			float dt = Time.deltaTime * animationSpeedRatio;

			actionDuration -= dt;

			// 消えるまでの時間
			if (actionDuration <= FADE_DUARTION) {
				// Example: with 0.1 s left, alpha is 0.7 × 0.1 / 0.2 = 0.35; at 0 or below it
				// clamps to 0.
				float fadeRatio = Mathf.Clamp01 ((ALPHA1 * actionDuration) / FADE_DUARTION);
				SetAlpha (fadeRatio);
			}

			if (actionDuration <= 0.0f) {
				Finish ();
			}
		}

		/// <summary>
		/// Leaves the instance hidden and reset, so a later SettingFor call can reuse it.
		/// </summary>
		private void Finish ()
		{
			IsAct = false;
			IsFinish = true;
			actionType = ActionType.None;

			SetDefaultModelParameter ();
		}

		/// <summary>
		/// The model is a child of the root, so destroying the root also removes the model.
		/// </summary>
		public void Destroy ()
		{
			// インスタンス生成したマテリアルのリソースは消す
			if (modelSharedMaterial != null) {
				UnityEngine.Object.Destroy (modelSharedMaterial);
			}
			modelSharedMaterial = null;
			if (weaponSharedMaterial != null) {
				UnityEngine.Object.Destroy (weaponSharedMaterial);
			}
			weaponSharedMaterial = null;
			// ゲームオブジェクトを破棄（レンダラが有効になるフレームが存在するか不明なのでActiveも切らないと次回Show時に残像が残る）
			if (rootGameObject != null) {
				UnityEngine.Object.Destroy (rootGameObject);
			}
			rootGameObject = null;
		}
	}
}
