/*
 * Drives a Unity 3D character model on the battle map from the per-frame state of a plugin map
 * object. Init builds the model in a fixed order: asset data, a pooled or freshly loaded model and
 * weapons, placement, state effects, the HUD, then the HP and SP baselines. Update runs every
 * frame and re-plays a motion only when the reported animation changes. It also moves and turns
 * the model, then turns HP and SP changes into flying numbers, bars, voices, auras and screen
 * effects. The prev* fields hold the last seen values, so each change is acted on once, and the
 * getters return those cached values.
 */
using UnityEngine;
using System;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Noraneco.Sound;
using Jalsato.Service.Obsafen.Map;

namespace Jalsato.Service.Noraneco.Map
{
	using Animation = NoranecoPlugin.Animation;

	/// <summary>
	/// Splits a map object into a root GameObject (character3D) and the model object (object3D)
	/// under it. The root is placed on the map, while direction is applied to the model object
	/// only.
	/// </summary>
	public class Character3D : FieldObject
	{
		/// <summary>
		/// Asset id of the map object, cached by CacheInfo and returned by GetAssetId.
		/// </summary>
		private int	   assetId;

		private Asset.Type			fieldObjectType;

		// レイドシーンではバターできないので、キャラクタを管理する武器カテゴリをキャラクタから貰う
		private Weapon.Category		usingWeaponCategory;
		/// <summary>
		/// Weapon id from the map object, kept for GetMasterWeaponId.
		/// </summary>
		private int				usingMasterWeaponId;
		/// <summary>
		/// Weapon element from the map object; the model itself is set to no element.
		/// </summary>
		private int				element;

		/// <summary>
		/// Raw max HP as reported; unlike the HUD bars, no fallback value is applied here.
		/// </summary>
		private	int				maxHp;
		/// <summary>
		/// Last seen HP; UpdateHp compares against it to detect damage or healing, and FlashModel
		/// skips flashing once it reaches 0.
		/// </summary>
		private int				prevHp;
		/// <summary>
		/// Last HP percentage, rounded up; the pinch voice plays only when this value crosses the
		/// threshold.
		/// </summary>
		private int				prevHpPercent;
		private int				prevSpPercent;
		/// <summary>
		/// First healing diff seen in the current frame, reset to 0 at the start of every UpdateHp.
		/// </summary>
		private uint			cureHp;

		/// <summary>
		/// Last placed position; the object is re-placed only when the reported centre differs.
		/// </summary>
		private Vector3			prevPosition;

		public Animation prevAnimation
		{
			get;
			private set;
		}

		public Vector3 prevDirection
		{
			get;
			private set;
		}

		/// <summary>
		/// Root object parented to the map root; Destroy removes it together with its children.
		/// </summary>
		protected GameObject			character3D;
		protected CharacterModel		character;
		/// <summary>
		/// Object that carries the CharacterModel, taken from the pool or loaded, and parented
		/// under character3D.
		/// </summary>
		private   GameObject			object3D;

		// ２Dモデルと共通インターフェースのため
		private IHasEffectModel			model;

		/// <summary>
		/// HUD component on character3D; if one is already there, InitFieldObjectUI reuses it.
		/// </summary>
		private	FieldObjectUI			ui;

		/// <summary>
		/// Effect id of the left full-SP aura, or -1 while none is playing. UpdateSp starts an aura
		/// only while its id is negative.
		/// </summary>
		private int leftAuraEffectId = -1;
		private int rightAuraEffectId = -1;

		/// <summary>
		/// Special attack timers copied from the map object each frame; a negative value makes
		/// HasSpecialAttack return false.
		/// </summary>
		private int coolDownTimeOfSpAttack0;
		private int coolDownTimeOfSpAttack1;

		/// <summary>
		/// True when the model name is a general boss; this suppresses the element icon and most
		/// character voices.
		/// </summary>
		private bool isGeneralChara;
		private bool isBoss;
		private bool isAttackMotion;

		////////////////////////////////////////////////////////////////////////////////
		#region Init
		////////////////////////////////////////////////////////////////////////////////

		public override void Init(ref NoranecoPlugin.MapObject obj)
		{
			// Both flags are read first because the later init steps branch on them.
			isPlayerCharacter = obj.IsPlayersCharacter();
			isBoss = obj.IsBoss();

			// Starting visible keeps Appear from running again until a Disappear has happened.
			this.isVisible = true;
			// InitCharacterAsset must run before InitTransform and InitFieldObjectUI, because both
			// use object3D, character and model.
			this.CacheInfo(ref obj);
			this.InitCharacterAsset(ref obj);
			this.InitTransform(ref obj);
			this.InitStateEffect();
			this.InitFieldObjectUI(ref obj);
			this.InitHp(ref obj);
			this.InitSp(ref obj);

			// transparent mode
			this.character.SetSilhouetteColor(obj.IsDefense());
		}

		void CacheInfo(ref NoranecoPlugin.MapObject obj)
		{
			this.assetId							= obj.assetId;
			this.fieldObjectType					= MasterAsset.GetObjectTypeById(obj.assetId);

			// Scales hit and buff effects by the asset's master value before any effect is played.
			SetHitAndBuffEffectScale(MasterAsset.GetEffectScale(obj.assetId));
		}

		void InitCharacterAsset(ref NoranecoPlugin.MapObject obj)
		{
			// A fresh root is created for every character, even when the model itself comes from
			// the pool.
			character3D = new GameObject();
			character3D.transform.SetParent(MapRootObject3D.Instance.transform);

			string modelName							= BaseModel.GetAssetName(obj.assetId);
			string characterReferenceName				= BaseModel.GetReferenceName(obj.assetId);
			string weaponName							= WeaponModel.GetWeaponAssetNameByWeaponId(obj.weaponId);

			Weapon.Category weaponCategory				= WeaponModel.GetCategoryById(obj.weaponId);

			usingWeaponCategory							= weaponCategory;

			// 汎用ボスにより、キャラが非表示のためTalkBaloonのポインタも非表示
			this.isGeneralChara							= CharacterModel.IsGeneralBoss(modelName);

			// バトル内ではプールから持ってくる
			CharacterModelParameter charaModelParam		= null;
			// Without a pool instance, or when the pool has no model of this name, the asset is
			// loaded and wrapped in a new CharacterModel.
			if (CharacterModelPool.GetInstance() == null || CharacterModelPool.GetInstance().TryGetValue(modelName, out this.character, out charaModelParam) == false) {
				// キャラ見つからなかったら作る
				GameObject obj3d						= null;
				CharacterModel.LoadCharacterAsset(modelName, out obj3d, ref charaModelParam);
				object3D								= BaseModel.InitAsset(obj3d, this.character3D.transform, string.Empty);

				// The error is logged and an empty GameObject is used, so the CharacterModel still
				// has an object to be added to and later calls find a model.
				if (this.object3D == null) {
					Debug.LogError("Not found asset. " + modelName + ". stageId" + MapEngine.SharedInstance().StageId + ". asset id = " + obj.assetId + ". map object id = " + obj.id);
					this.object3D						= new GameObject();
				}

				this.character							= this.object3D.AddComponent<CharacterModel>();
			}
			else {
				// 見つかったらプールから取ってくる
				this.object3D							= this.character.gameObject;
				// A pooled model may carry an old transform, so it is reparented and reset to
				// identity before use.
				this.object3D.transform.SetParent(this.character3D.transform);
				this.object3D.transform.localPosition	= Vector3.zero;
				this.object3D.transform.localScale		= Vector3.one;
				this.object3D.transform.localRotation	= Quaternion.identity;

				this.character.Appear();
			}

			// These setup calls run for both pooled and loaded models, after the model has been
			// reparented.
			this.character.Init();
			this.character.CreateDynamicBones(charaModelParam, false);
			this.character.AddVoicePlayer(characterReferenceName);
			this.character.SetPlayerModelFlag(obj.IsPlayersCharacter());

			this.element								= (int)obj.weaponElement;
			this.character.SetElementType((int)Master.Object.ElementType.None);

			// 武器を付ける
			if (!string.IsNullOrEmpty(weaponName) == true) {

				WeaponModel weapon0, weapon1;

				if (WeaponModelPool.GetInstance() == null || WeaponModelPool.GetInstance().TryGetValue(weaponName, out weapon0, out weapon1) == false) {
					character.EquipWeapon(weaponName);
				}
				else {
					// 見つかったらプールから持ってくる
					character.EquipWeapons(weapon0, weapon1);

					// The pool can hand back one or two weapons, so each is made visible only if
					// present.
					if (weapon0 != null) {
						weapon0.Appear();
					}
					if (weapon1 != null) {
						weapon1.Appear();
					}
				}
			}
			else {
				// 見つからなかったらとりあえずマスターから持ってくる
				character.EquipWeapon(obj.weaponId);
			}

			this.usingMasterWeaponId					= obj.weaponId;
			this.character.SetShadow();

			// Stored as the interface shared with 2D models; HUD placement, effects and collider
			// checks go through it.
			this.model									= this.character;

			// The root takes the model's name, which GetAssetName returns.
			this.character3D.name						= this.character.name;
		}

		bool TryGetCharacterAssetForDebug(ref NoranecoPlugin.MapObject obj, out string modelName, out string referenceName, out string weaponName, out Weapon.Category weaponCategory)
		{
			modelName			= null;
			referenceName		= null;
			weaponName			= null;
			weaponCategory		= Weapon.Category.LargeSword;
			return false;
		}

		void InitSp(ref NoranecoPlugin.MapObject obj)
		{
			// Aura ids are reset so that the first UpdateSp with full SP starts new auras.
			this.prevSpPercent								= obj.spPercent;
			this.leftAuraEffectId							= -1;
			this.rightAuraEffectId							= -1;
		}

		void InitHp(ref NoranecoPlugin.MapObject obj)
		{
			this.maxHp										= obj.maxHp;
			this.prevHp										= obj.hp;

			// A zero or negative max HP leaves prevHpPercent unchanged and avoids a division by
			// zero. Example: hp 37 of 200 gives ceil(18.5) = 19.
			if (obj.maxHp > 0) {
				this.prevHpPercent							= Mathf.CeilToInt(100 * obj.hp / (float)obj.maxHp);
			}
		}

		void InitFieldObjectUI(ref NoranecoPlugin.MapObject obj)
		{
			this.ui											= this.character3D.GetComponent<FieldObjectUI>();
			GameObject hpBarPointerObject;

			// A new HUD also needs a new pointer object, which is handed to the model. A reused
			// HUD takes its pointer back from the model.
			if (this.ui == null) {
				this.ui										= this.character3D.AddComponent<FieldObjectUI>();

				// ポインタ自身が再生成される
				hpBarPointerObject							= new GameObject("HpBarPoint");
				this.character.SetHpBarPointer(hpBarPointerObject);
			}
			else {
				hpBarPointerObject							= this.character.GetHpBarPointer();
			}
			
			hpBarPointerObject.transform.SetParent(character3D.transform);
			// The HP bar pointer is set at the world position of the model's head part, then
			// parented to the root so it follows movement.
			hpBarPointerObject.transform.position		= this.model.GetPartsObject(EffectParameter.PlayPartsId.Head).transform.position;
			hpBarPointerObject.transform.localRotation	= Quaternion.identity;
			hpBarPointerObject.transform.localScale		= Vector3.one;

			// Classification runs in priority order: player, then ally, then boss, then sub boss,
			// else other. An allied boss counts as Ally.
			FieldObjectUI.ObjectType type				= FieldObjectUI.ObjectType.Other3DCharacter;
			if (obj.IsPlayersCharacter()) {
				type									= FieldObjectUI.ObjectType.Player;
			}
			else if (obj.IsAllyCharacter()) {
				type									= FieldObjectUI.ObjectType.Ally;
			}
			else if (obj.IsBoss()) {
				type									= FieldObjectUI.ObjectType.Boss;
			}
			else if (obj.IsSubBoss()) {
				type									= FieldObjectUI.ObjectType.SubBoss;
			}
			this.ui.Init(type, hpBarPointerObject.transform, this.model.GetPartsObject(EffectParameter.PlayPartsId.Spine).transform, false, 0.08f, 0.0f);

			int maxHp									= obj.maxHp;

			// Only the bars get the fallback of 100; the maxHp field keeps the raw value.
			if (maxHp <= 0) {
				Debug.LogError("Max HP is 0. Map object id : " + obj.id);
				maxHp									= 100;
			}

			bool isPlayerCharacter						= obj.IsPlayersCharacter();
			// The player's bar is created and then hidden right away. Appear does not show the HUD
			// again for player characters.
			if (isPlayerCharacter) {
				this.ui.CreateHpBar(obj.hp, maxHp, -1);
				this.ui.Disappear();
			}
			else {
				// ボスも汎用ボスも隠しボスもキャラ以外は、PlayerCharaはエレメント表示
				if (!isGeneralChara) {
					this.ui.CreateElementIcon((int)obj.weaponElement);
				}

				// Bosses and sub bosses get a target arrow along with the HP bar.
				if (obj.IsBoss() || obj.IsSubBoss()) {
					this.ui.CreateHpBarAndTargetArrow(obj.hp, maxHp, -1);
				}
				else {
					this.ui.CreateHpBar(obj.hp, maxHp, -1);
				}
			}
		}

		void InitTransform(ref NoranecoPlugin.MapObject obj)
		{
			this.prevPosition					= obj.positionCenter;

			MapRootObject3D.Instance.PlaceObject(this.character3D, this.prevPosition);

			this.character3D.transform.localScale		= Vector3.one;
			// The root keeps identity rotation. Facing is set on object3D alone, so the HUD
			// parented to the root does not turn with the model.
			this.character3D.transform.localRotation	= Quaternion.Euler(0, 0, 0);

			// The 2D direction maps x to world X and y to world Z. For example, (0,1) faces +Z. A
			// zero vector keeps the current facing, because LookRotation needs a nonzero
			// direction.
			if (obj.direction != Vector3.zero) {
				this.object3D.transform.localRotation	= Quaternion.LookRotation(new Vector3(obj.direction.x, 0.0f, obj.direction.y));
			}
		}

		#endregion

		////////////////////////////////////////////////////////////////////////////////
		#region Update
		////////////////////////////////////////////////////////////////////////////////

		public override void Update(ref NoranecoPlugin.MapObject obj)
		{
			// Player characters are always updated. Other objects stop here when
			// UpdateActivationState reports them inactive.
			if ((obj.IsPlayersCharacter() == false) && (UpdateActivationState(ref obj) == false)) {
				return;
			}

			// triggerActionを先に実行する
			this.UpdateTriggerAction();

			// The motion is chosen before the transform and HP updates. IsPlayAttackMotion and
			// prevAnimation therefore reflect this frame by the time they run.
			this.UpdateAnimation(ref obj);
			this.UpdateTransform(ref obj);
			this.UpdateFieldObjectUI();
			this.UpdateStateEffect();
			this.UpdateHp(ref obj);
			this.UpdateSp(ref obj);

			// Timers are copied every frame, before UpdateEnd, so the getters return this frame's
			// values.
			this.coolDownTimeOfSpAttack0				= obj.SpecialAttackTimerAt(0);
			this.coolDownTimeOfSpAttack1				= obj.SpecialAttackTimerAt(1);
			this.UpdateEnd();
		}

		#region UpdateFieldObject
		/// <summary>
		/// FieldObjectの表示を切り替える
		/// 
		/// FieldObject3Dが非表示状態だったら FieldObject自身とモデルとHPバーの表示を消す
		/// </summary>
		/// <param name="obj">fieldObject3dのデータ</param>
		/// <returns>アクティブだったらtrue 非アクティブだったらfalse</returns>
		protected bool UpdateActivationState(ref NoranecoPlugin.MapObject obj)
		{
			bool isActivation						= true;

			// A value of 0 deactivates the root and hides everything. Otherwise bit 1 shows and
			// bit 2 hides, and bit 1 wins when both are set: 3 shows the character.
			if (obj.typeSpecific == 0){
				if (character3D.gameObject.activeSelf) { character3D.gameObject.SetActive(false); }
				Disappear();
				isActivation						= false;
			}
			else {
				if ((obj.typeSpecific & 1) != 0) {
					Appear();
				}
				else if ((obj.typeSpecific & 2) != 0) {
					Disappear();
				}

				if (character3D.gameObject.activeSelf == false){ character3D.gameObject.SetActive(true); }
				isActivation					= true;
			}

			return isActivation;
		}
		#endregion

		/// <summary>
		/// triggerActionの監視
		/// </summary>
		void UpdateTriggerAction()
		{
			this.character.UpdateTriggerAction();
		}

		void UpdateEnd()
		{
			this.character.UpdateEnd();
		}

		void UpdateHp(ref NoranecoPlugin.MapObject obj)
		{
			// cureHp is cleared every frame, so it only reports healing from the current update.
			this.cureHp								= 0;

			// バトル終了してたら、ダメージのフライ効果を表示しない
			if(OverallEffect.SharedInstance().IsBattleEnd) {
				return;
			}

			// ダメージ効果表示
			if (obj.IsPlayersCharacter()) {

				// Damage numbers for the player are shown only while the last known HP is above 0.
				// This frame's diffs come first, and storedHpDiff is used only when there are
				// none.
				if(prevHp > 0) {
					// 操作キャラはhpdiffの重複時間対応がいるので、上と下に分けています。

					// テンポラリイベントにある差分値を使う
					if (obj.hpDiffNum > 0) {
						for(int i = 0; i < obj.hpDiffNum; i++) {
							uint diffValue		= obj.HpDiffAt(i);

							if(isVisible && this.ui != null) {
								this.ui.ApplyDamage( diffValue );
							}

							// cureHpには最初の回復の差分値を入れる
							if(cureHp == 0 && !FlyNumber.IsDamage(diffValue)) {
								cureHp			= diffValue;
							}
						}
					}
					else if(storedHpDiff > 0) {
						// 保持しておいた差分値を使う
						if(isVisible && this.ui != null) {
							this.ui.ApplyDamage( storedHpDiff );
						}
						
						// cureHpには最初の回復の差分値を入れる
						if(cureHp == 0 && !FlyNumber.IsDamage(storedHpDiff)) {
							cureHp			= storedHpDiff;
						}
					}
				}
			}
			else if (!obj.IsPlayersCharacter() && isVisible && this.ui != null) {

				if (obj.hpDiffNum > 0) {
					for (int i = 0; i < obj.hpDiffNum; i++) {
						ui.ApplyDamage( obj.HpDiffAt(i) );
					}
				}
				else if (storedHpDiff > 0){
					ui.ApplyDamage( storedHpDiff );
				}
			}

			// ダメ食らったモーション
			if (obj.hp != prevHp) {

				if (this.prevHp > obj.hp) {
					this.character.ChangeDamageColor();
				}

				if (this.ui != null) {
					this.ui.ChangeHp(obj.hp, obj.maxHp, isVisible);

					// 終わりましたよ効果
					if (obj.hp <= 0) {

						if(this.isGeneralChara) {
							this.character.GetVoicePlayer().PlayDead();
						}

						this.ui.FadeOutBar();

						if (obj.IsPlayersCharacter() && MapEngine.SharedInstance().IsControlCharacter(this)) {
							OverallEffect.SharedInstance().PlayFlashFade(0.6f, 0.66f, new Color(0.84f, 0.12f, 0.12f), false);
							OverallEffect.SharedInstance().PlaySlowFade(0.3f, 0.66f);
						}
					}
				}

				this.prevHp									= obj.hp;

				// ピンチ
				if (obj.maxHp > 0) {

					float pinchHpPercent					= MasterBattleParameter.GetPinchHpPercent();
					// Pinch triggers on the crossing only. With a threshold of 30, going from 31%
					// to 29% plays the voice once, and a further drop to 20% does not.
					int hpPercent							= Mathf.CeilToInt(100 * obj.hp / (float)obj.maxHp);
					if (isPlayerCharacter && !isGeneralChara) {
						if (obj.hp > 0 && prevHpPercent >= pinchHpPercent && hpPercent < pinchHpPercent) {
							this.character.GetVoicePlayer().PlayPinch();
						}
					}
					// Updated for every character, even those that never play the pinch voice, so
					// GetHpPercent stays current.
					prevHpPercent							= hpPercent;
				}
			}
		}

		/// <summary>
		/// Spの更新
		/// 1. kickedoffだったらフルエフェクトOFFと左右の輝きOFF
		/// 2. spが100になったらフルエフェクトON
		/// 3. FieldObjectUIのSpゲージ更新
		/// 4. フェースカットイン
		/// </summary>
		void UpdateSp(ref NoranecoPlugin.MapObject obj)
		{
			// The auras are stopped and their ids cleared as soon as SP drops below full.
			if(obj.spPercent < 100) {
				if (leftAuraEffectId >= 0) {
					GetEffectPlayer().StopEffect(leftAuraEffectId);
				}
				if (rightAuraEffectId >= 0) {
					GetEffectPlayer().StopEffect(rightAuraEffectId);
				}
				leftAuraEffectId					= -1;
				rightAuraEffectId					= -1;
			}

			// Auras start only while visible. Appear later shows existing ids but does not start
			// new ones, so a hidden character gets its auras on a later UpdateSp.
			if(isVisible && obj.spPercent >= 100) {
				if (leftAuraEffectId < 0) {
					leftAuraEffectId				= GetEffectPlayer().PlayEffect("eff_a_chara_aura_left", -1, 1.0f);
				}

				if (rightAuraEffectId < 0) {
					rightAuraEffectId				= GetEffectPlayer().PlayEffect("eff_a_chara_aura_right", -1, 1.0f);
				}
			}

			// The gauge, the ready sound and the burst effect react only to a change. Staying at
			// 100 over several frames plays them once.
			if (obj.spPercent != prevSpPercent) {
				// Only non-player characters get their SP gauge updated here.
				if (this.ui != null && !obj.IsPlayersCharacter()) {
					this.ui.ChangeSp(obj.spPercent);
				}

				// フルSP時のエフェクトと音
				if (obj.spPercent >= 100 && isVisible) {
					NoranecoSoundEngine.GetInstance().Play("se_battle_skill_ready", false, 0.5f);
					GetEffectPlayer().PlayEffect("eff_a_sp_full_aura", -1, 1.0f);

					if (isPlayerCharacter && !isGeneralChara) {
						this.character.GetVoicePlayer().PlayFillSP();
					}

					// 自分のキャラのゲージが増えた時にグラデーション
					if (obj.IsPlayersCharacter() && MapEngine.SharedInstance().IsControlCharacter(this)) {
						OverallEffect.SharedInstance().PlayFlashFade(0.6f, 0.15f, Color.white, false);
					}
				}

				prevSpPercent						= obj.spPercent;
			}
		}

		/// <summary>
		/// 常時の座標と方向の更新（FOと別管理）
		/// </summary>
		/// <param name="obj"></param>
		void UpdateTransform(ref NoranecoPlugin.MapObject obj)
		{
			// 位置
			if (this.prevPosition != obj.positionCenter) {
				this.prevPosition							= obj.positionCenter;
				MapRootObject3D.Instance.PlaceObject(this.character3D, this.prevPosition);
			}

			//足付け
			this.character.ResetPosition();

			// 方向
			if (obj.direction != Vector3.zero) {
				this.object3D.transform.localRotation	= Quaternion.LookRotation(new Vector3(obj.direction.x, 0.0f, obj.direction.y));
			}
		}

		/// <summary>
		/// FieldObjectに紐づくHUDの１フレーム単位（カメラと同期）の動きを更新する
		/// </summary>
		void UpdateFieldObjectUI()
		{
			if (this.ui != null)
			{
				this.ui.UpdatePosition();
			}
		}

		/// <summary>
		/// キャラモーションの切り替え
		/// </summary>
		/// <param name="obj">切り替えに必要なパラメータ</param>
		void UpdateAnimation(ref NoranecoPlugin.MapObject obj)
		{
			// The motion is re-dispatched when the animation id changes or when
			// IsSkipBackAnimation asks for it. Repeating the same id otherwise starts no new
			// motion.
			if (IsSkipBackAnimation() || obj.animation != this.prevAnimation) {

				// Cleared before dispatch; only the attack, special attack and skill handlers set
				// it again.
				this.isAttackMotion = false;

				switch (obj.animation) {

					case Animation.Run:
					case Animation.Walk:
						Run();
						break;

					case Animation.Dodge:
						Dodge();
						break;

					case Animation.Attack1:
						Attack(1, ref obj);
						break;

					case Animation.Attack2:
						Attack(2, ref obj);
						break;

					case Animation.Attack3:
						Attack(3, ref obj);
						break;

					case Animation.Attack4:
						Attack(4, ref obj);
						break;

					case Animation.Attack5:
						Attack(5, ref obj);
						break;

					case Animation.Attack6:
						Attack(6, ref obj);
						break;

					case Animation.WaitAttack:
						WaitAttack( obj.GetAnimationDuration() );
						break;

					case Animation.WaitSpecialAttack:
						WaitSpAttack(ref obj);
						break;

					case Animation.WaitSkill:
						WaitSkill(ref obj);
						break;

					case Animation.SpecialAttack1:
						SpAttack(ref obj, 1);
						break;

					case Animation.SpecialAttack2:
						SpAttack(ref obj, 2);
						break;

					case Animation.SpecialAttack3:
						SpAttack(ref obj, 3);
						break;

					case Animation.SpecialAttack4:
						SpAttack(ref obj, 4);
						break;
						
					case Animation.SpecialAttack5:
						SpAttack(ref obj, 5);
						break;

					case Animation.SpecialAttack6:
						SpAttack(ref obj, 6);
						break;

					case Animation.Skill1:
						Skill(ref obj, 1);
						break;
						
					case Animation.Skill2:
						Skill(ref obj, 2);
						break;

					case Animation.Skill3:
						Skill(ref obj, 3);
						break;

					case Animation.Idle:
						Idle();
						break;

					case Animation.Dead:
						Dead(ref obj);
						break;

					case Animation.SwitchCharacter:
						Switch();
						break;

					case Animation.BlowStart:
						BlowStart();
						break;

					case Animation.BoundStart:
						BoundStart();
						break;

					case Animation.BlowingDown:
						BlowingDown();
						break;

					case Animation.BlowingPin:
						BlowingPin();
						break;

					case Animation.BlowingRotation:
						BlowingRotation();
						break;

					case Animation.BlowingTwist1:
						BlowingTwist1();
						break;

					case Animation.BlowingTwist2:
						BlowingTwist2();
						break;

					case Animation.BlowingUp:
						BlowingUp();
						break;

					case Animation.BlowEnd:
						BlowEnd();
						break;

					case Animation.Damaged:
						Damage();				
						break;

					case Animation.DamageBack:
						DamageBack();
						break;

					case Animation.DamageTwist:
						DamageTwist();
						break;

					case Animation.LargeDamage:
						DamageLarge();
						break;

					case Animation.LargeDamageBack:
						DamageBackLarge();
						break;

					case Animation.Stan:
						Stan();
						break;

					case Animation.Stand:
						Stand();
						break;

					// MotionChange and unknown ids start no motion but are still recorded in
					// prevAnimation.
					case Animation.MotionChange:
						break;

					default:
						// 未対応
						break;
				}

				this.prevAnimation			= obj.animation;
			}

			if (this.prevDirection != obj.direction) {
				this.prevDirection			= obj.direction;
			}

			// pausingAnimation keeps the pause and resume calls from repeating each frame. A game
			// or battle pause stops animation and all effects. An active skill pause does the
			// same, except for a character in WaitSkill. IsPauseAnimation stops only motion
			// effects.
			if (!pausingAnimation) {
				if (OverallEffect.SharedInstance().IsPauseGameOrBattle()){
					character.PauseAnimation();
					character.PauseAllEffect();
					pausingAnimation	= true;
				} else if (obj.animation != Animation.WaitSkill) {
					if (OverallEffect.SharedInstance().IsPauseByActiveSkill()) {
						character.PauseAnimation();
						character.PauseAllEffect();
						pausingAnimation	= true;
					} else if (IsPauseAnimation()) {
						character.PauseAnimation();
						character.PauseMotionEffect();
						pausingAnimation	= true;
					}
				}
			}
			else {
				// Resuming needs both the global pause and the local pause to be over, and it then
				// resumes all effects.
				if (!OverallEffect.SharedInstance().IsPause() && !IsPauseAnimation()){
					character.ResumeAnimation();
					character.ResumeAllEffect();
					pausingAnimation	= false;
				}
			}
		}

		protected override void UpdateSpBonus(ulong trigger)
		{
			// The SpBonusDefeat bit of trigger is the SP bonus flag. Non-player objects grant 6, and bosses
			// grant 12.
			if(!isPlayerCharacter && (trigger & (ulong)Trigger.SpBonusDefeat) != 0) {
				int spBonus				= 6;

				if (isBoss) {
					spBonus				= 12;
				}

				MapEngine.SharedInstance().spBonusPlayer.Play( GetGameObject().transform.position, spBonus, true);
			}
		}

		void Run()
		{
			this.character.Run(0);
		}

		void Dodge()
		{
			if(!isGeneralChara) {
				this.character.GetVoicePlayer().PlayAvoid();
			}

			this.character.Dodge(0);
		}

		void Idle()
		{
			this.character.Idle(0);
		}

		void Attack(int num, ref NoranecoPlugin.MapObject obj)
		{
			// Marks an attack for IsPlayAttackMotion and IsPlayAdjustMotion until the next
			// animation change clears it.
			this.isAttackMotion			= true;

			this.character.Attack(num, 0);
		}

		void WaitAttack(float duration)
		{
			this.character.WaitAttack(duration);
		}

		void WaitSpAttack(ref NoranecoPlugin.MapObject obj)
		{
			this.character.WaitSpAttack(obj.motionId, obj.effectId, obj.GetAnimationDuration());
		}

		void WaitSkill(ref NoranecoPlugin.MapObject obj)
		{
			// スキル準備をした瞬間だけ演出をスキップする
			if (obj.IsPlayersCharacter()) {
				// Only player characters trigger the skill stop effect, at the model's current
				// position.
				OverallEffect.SharedInstance().PlayerSkillStop(true, this.character.transform.position);
			}

			if(!isGeneralChara) {
				this.character.GetVoicePlayer().PlayActiveSkill();
			}
			this.character.WaitSkill(obj.motionId, obj.effectId, 0.5f);
		}

		void SpAttack(ref NoranecoPlugin.MapObject obj, int num)
		{
			this.isAttackMotion			= true;
			this.character.SpAttack(obj.motionId, obj.effectId, num);
		}

		void Skill(ref NoranecoPlugin.MapObject obj, int num)
		{
			this.isAttackMotion			= true;
			this.character.Skill(obj.motionId, obj.effectId, num, 0);
		}

		void BlowStart()
		{
			if(isGeneralChara) {
				this.character.GetVoicePlayer().PlayDamage();
			}
			else {
				this.character.GetVoicePlayer().PlayBlowing();
			}

			this.character.BlowStart(0);
		}

		void BoundStart()
		{
			// Bound start plays the blow start motion but no voice.
			this.character.BlowStart(0);
		}

		void BlowingUp()
		{
			this.character.BlowingUp(0);
		}

		void BlowingDown()
		{
			this.character.BlowingDown(0);
		}

		void BlowingRotation()
		{
			this.character.BlowingRotation(0);
		}

		void BlowingTwist1()
		{
			this.character.BlowingTwist1(0);
		}

		void BlowingTwist2()
		{
			this.character.BlowingTwist2(0);
		}

		void BlowingPin()
		{
			this.character.BlowingPin(0);
		}

		void BlowEnd()
		{
			this.character.BlowEnd(0);
		}

		void Dead(ref NoranecoPlugin.MapObject obj)
		{
			// Plays the death voice for a player character unless it is the last player to die.
			if (isPlayerCharacter && !MapEngine.SharedInstance().IsLastDeadPlayer(obj.id)) {
				this.character.GetVoicePlayer().PlayDead();
			}
			this.character.FadeOutColor();
		}

		void Damage()
		{
			// Every damage variant plays the damage voice first, including for general characters.
			this.character.GetVoicePlayer().PlayDamage();
			this.character.Damage(0);
		}

		void DamageBack()
		{
			this.character.GetVoicePlayer().PlayDamage();
			this.character.DamageBack(0);
		}

		void DamageTwist()
		{
			this.character.GetVoicePlayer().PlayDamage();
			this.character.DamageTwist(0);
		}

		void DamageLarge()
		{
			this.character.GetVoicePlayer().PlayDamage();
			this.character.DamageLarge(0);
		}

		void DamageBackLarge()
		{
			this.character.GetVoicePlayer().PlayDamage();
			this.character.DamageBackLarge(0);
		}

		void Stan()
		{
			this.character.Stan(0);
		}

		void Stand()
		{
			this.character.Stand(0);
		}


		void Switch()
		{
			// The switch voice is for non-general player characters only, but the switch motion
			// always plays.
			if (isPlayerCharacter && !isGeneralChara) {
				this.character.GetVoicePlayer().PlaySwitch();
			}
			this.character.Switch();
		}


		#endregion

		////////////////////////////////////////////////////////////////////////////////
		#region Public
		////////////////////////////////////////////////////////////////////////////////

		protected override void SetModelBuffColor(Color color, float duration, bool isAdditional)
		{
			if (this.character != null)
			{
				this.character.SetBuffColor(color, duration, isAdditional);
			}
		}

		public override void FlashModel(Color color)
		{
			// Flashing is skipped once the last known HP is 0 or below.
			if (this.character != null && prevHp > 0)
			{
				this.character.FlashColor(color);
			}
		}

		public override GameObject GetGameObject()
		{
			return character3D;
		}

		public override bool HasThisCollider(Collider col)
		{
			if (this.model == null)
			{
				return false;
			}
			return this.model.HasThisCollider(col);
		}

		public override int GetAssetId()
		{
			return assetId;
		}

		public override string GetAssetName()
		{
			// Returns the name copied from the model when it was created.
			return character3D.name;
		}

		public override Asset.Type GetFieldObjectType()
		{
			return fieldObjectType;
		}

		public override EffectPlayer GetEffectPlayer()
		{
			return this.model.GetEffectPlayer();
		}

		public override VoicePlayer GetVoicePlayer()
		{
			return this.character.GetVoicePlayer();
		}

		public override IHasEffectModel GetModel()
		{
			return this.model;
		}

		public override int GetHp()
		{
			return prevHp;
		}

		public override int GetMaxHp()
		{
			return maxHp;
		}

		public override int GetHpPercent()
		{
			return prevHpPercent;
		}

		public override int GetSpPercent()
		{
			return prevSpPercent;
		}

		public override uint GetCureHp()
		{
			return cureHp;
		}

		public override int GetMasterWeaponId()
		{
			return this.usingMasterWeaponId;
		}

		public override int GetElement()
		{
			return this.element;
		}

		public override FieldObjectUI GetFieldObjectUI()
		{
			return this.ui;
		}

		/// <summary>
		/// Buff text appears only while visible and with a HUD.
		/// </summary>
		public override void ShowBuffText(string text, Color color)
		{
			if (isVisible && this.ui != null) {
				this.ui.ShowBuffFlyText(text, color);
			}
		}

		public override void PlayBlinkOfInvincible() {
			if (this.character != null) {
				this.character.PlayBlink();
			}
		}

		public override void StopBlinkOfInvincible() {
			if (this.character != null) {
				this.character.StopBlink();
			}
		}

		public override void Appear()
		{
			// Guarded by isVisible, so repeated calls do nothing until a Disappear has happened.
			if (this.isVisible == false) {
				this.character.Appear();

				// The player's HUD stays hidden because InitFieldObjectUI hides it on purpose.
				if (this.isPlayerCharacter == false && this.ui != null) {
					this.ui.Appear();
				}

				this.AppearStateEffects();

            	// オーラ復帰
            	this.AppearAuraEffect();

				this.isVisible = true;
			}
		}

		public override void Disappear()
		{
			// Aura effects are hidden, not stopped, so their ids survive and AppearAuraEffect can
			// show them again.
			if (this.isVisible == true) {

				// Cuts off a voice line that is playing on a player character.
				if (this.isPlayerCharacter && this.character!=null) {
					this.character.GetVoicePlayer().Stop();
				}

        	    // オーラ消滅
        	    this.DisappearAuraEffect();

				this.DisappearStateEffects();
				
				this.character.Disappear();

				if (this.ui != null) {
					this.ui.Disappear();
				}

				this.isVisible = false;
			}
		}

		private void AppearAuraEffect()
		{
            if (this.leftAuraEffectId >= 0)
            {
                GetEffectPlayer().ShowEffect(this.leftAuraEffectId);
            }
            
            if (this.rightAuraEffectId >= 0)
            {
                GetEffectPlayer().ShowEffect(this.rightAuraEffectId);
            }
		}

		private void DisappearAuraEffect()
		{
            if (this.leftAuraEffectId >= 0)
            {
                GetEffectPlayer().HideEffect(this.leftAuraEffectId);
            }

            if (this.rightAuraEffectId >= 0)
            {
                GetEffectPlayer().HideEffect(this.rightAuraEffectId);
            }
		}

		public override bool IsAppearance()
		{
			return isVisible;
		}

        public override bool IsPlayDodgeMotion()
        {
			// Reads the last dispatched animation, not the reported one.
			return (this.prevAnimation == Animation.Dodge);
        }

        public override bool IsPlayAttackMotion()
        {
			return isAttackMotion;
        }

		/// <summary>
		/// Returns the same flag as IsPlayAttackMotion, so attack, special attack and skill motions
		/// all count.
		/// </summary>
		public override bool IsPlayAdjustMotion()
		{
			return isAttackMotion;
		}

        public override bool IsPlaySkillMotion()
        {
			return (this.prevAnimation == Animation.Skill1 || this.prevAnimation == Animation.Skill2 || this.prevAnimation == Animation.Skill3);
        }

		/// <summary>
		/// Index 1 selects the second timer. Any other index, negative or out of range, returns the
		/// first.
		/// </summary>
		public override int GetCoolDownTime(int index)
		{
			switch (index) {
			case 1:
				return coolDownTimeOfSpAttack1;
			case 0:
			default:
				return coolDownTimeOfSpAttack0;
			}
		}

		public override bool HasSpecialAttack(int index)
		{
			switch (index) {
			case 1:
				// A timer of 0 or more counts as having the attack, and a negative timer as not
				// having it.
				return coolDownTimeOfSpAttack1 >= 0;
			case 0:
			default:
				return coolDownTimeOfSpAttack0 >= 0;
			}
		}

        /// <summary>
        /// モーションの速度を変更します
        /// </summary>
        /// <param name="ratio">速度の比</param>
        public override void ChangeMotionSpeedRatio(float ratio)
        {
            // The motion and its adjustable effects change speed together, so they stay in step.
            this.character.ChangeMotionSpeed(ratio);
            GetEffectPlayer().ChangeAdjustEffectsSpeed(ratio);
        }
        
        /// <summary>
        /// モーションの速度を元に戻します
        /// </summary>
        public override void ResetMotionSpeedRatio()
        {
            this.character.ResetMotionSpeed();
            GetEffectPlayer().ResetAdjustEffectsSpeed();
        }

		public override void Refresh()
		{
			// The model refreshes before the base class.
			character.Refresh();

			base.Refresh();
		}

		public override void Destroy()
		{
			// Destroying the root also removes object3D and the HP bar pointer parented under it.
			UnityEngine.Object.Destroy(character3D);
			if(this.ui != null) {
				this.ui.Destroy();
			}

			base.Destroy();
		}

		#endregion
	}

	/// <summary>
	/// Adds no members and behaves exactly like Character3D.
	/// </summary>
	public class PlayerCharacter : Character3D {
	}
}
