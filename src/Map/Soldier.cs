/*
 * Mirrors a plugin-side soldier snapshot (NoranecoPlugin.MapObject) onto a pooled MeshFieldObject
 * and its FieldObjectUI. Init must run before Update: it caches asset data, takes a mesh from
 * FTMeshPool or builds one, then sets up the UI, transform, HP, position, state effects and idle
 * pose before showing the soldier. Each Update compares the new snapshot with the prev* fields and
 * sends the mesh only what changed in position, HP and animation or facing. Push hands the mesh
 * back to the pool and clears the reference before Destroy, so the pooled mesh is not destroyed.
 */
using UnityEngine;
using System;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Noraneco.Sound;

namespace Jalsato.Service.Noraneco.Map
{
	/// <summary>
	/// 兵
	/// </summary>
	public class Soldier : FieldObject, IPoolObject {

		public Soldier (){}

		/// <summary>
		/// 更新した時のアセット名
		/// </summary>
		protected string assetSetName { get; private set; }

		int assetId;
		Jalsato.Service.Noraneco.Master.Asset.Type fieldObjectType;
		MeshFieldObject.DirectionType direction;
		/// <summary>
		/// Facing last sent to the mesh; it is also passed back into GetDirection8Way on the next
		/// frame.
		/// </summary>
		MeshFieldObject.DirectionType prevDirection;
		NoranecoPlugin.Animation prevAnimation;

		int element;
		int maxHp;
		int prevHp;
		/// <summary>
		/// HP rounded up to a whole percent, e.g. hp 1 of maxHp 300 gives 100/300 = 0.33, which
		/// rounds up to 1, so a living soldier never reads 0%.
		/// </summary>
		int prevHpPercent;

		Vector3 prevPosition;
		MeshFieldObject character;
		IHasEffectModel model;
		FieldObjectUI ui;
		string usingAssetName;

		/// <summary>
		/// True while billboard mode has rotated the mesh, so that the rotation is reset once, on
		/// the first frame after the mode turns off.
		/// </summary>
		bool isEndBillBoard = false;

		/// <summary>
		/// Chosen once per Init and reused by every damage and death voice, so one soldier keeps
		/// the same voice for its whole life.
		/// </summary>
		int voicePattern;


		
		
		public override void Init(ref NoranecoPlugin.MapObject obj) {
			// The integer Random.Range excludes its upper bound, so the result is 0, 1 or 2.
			voicePattern = UnityEngine.Random.Range(0, 3);

			isSoldier = true;
			
			// Runs before InitMesh, so the asset id, object type and effect scale are set even
			// when the mesh check fails and Init stops early.
			CacheInfo(ref obj);
			
			if (!InitMesh(ref obj))
				return;
			
			InitFieldObjectUI(ref obj);
			
			// Must come before InitPosition: InitTransform zeroes localPosition, so swapping the
			// two would undo the Move.
			InitTransform();
			
			InitHp(ref obj);
			
			InitPosition(ref obj);
			
			InitStateEffect();
			
			InitAnimation(ref obj);

			// isVisible is forced to false so that Appear's guard passes and actually shows the
			// mesh, the UI and the state effects.
			isEndBillBoard = false;
			isVisible = false;
			this.Appear();
		}
		
		bool InitMesh(ref NoranecoPlugin.MapObject obj) {
			bool includeMesh = false;
			// A null soldier list counts as "not preloaded" and takes the error path below.
			if(BattleAssetManager.SharedInstance().GetSoldierList() != null) {
				includeMesh = BattleAssetManager.SharedInstance().GetSoldierList().Contains(obj.assetId);
			}
			// A missing preload shows an error popup whose action restarts the game, pauses play
			// and returns false, so Init skips all remaining setup.
			if(!includeMesh) {
				string message = "Not found preload data of 2D soldier. stageId" + MapEngine.SharedInstance().StageId + ". asset id = " + obj.assetId + ". map object id = " + obj.id;
				ErrorPopup.Show(ErrorType.Data, 2003, message, null, new System.Action(() => {
					NoranecoMain.Instance.Restart(false);
				}), null);

				Debug.LogError(message);
				OverallEffect.SharedInstance().PauseGame();
				return false;
			}

			usingAssetName = BaseModel.GetAssetName(obj.assetId);

			if(FTMeshPool.GetInstance() == null) {
				FTMeshPool.CreateInstance();
			}
			// Reuses a pooled mesh when one is available; only on a pool miss is a new MeshObject
			// built and given the shared mesh keys.
			if(!FTMeshPool.GetInstance().TryGet(out character)) {
				var meshAssneKeys = BattleAssetManager.SharedInstance().GetFTMeshInfo();
				character = Factory<MeshFieldObject>.Create("MeshObject", MapRootObject.Instance.gameObject);
				character.InitCommon();
				character.SetUseMeshes(meshAssneKeys);
				character.ImmediatelyUse();
			}
			// Reparented in both cases, whether the mesh came from the pool or was just created.
			character.transform.SetParent(MapRootObject.Instance.transform);

			element = (int)obj.weaponElement;

			character.SetupCharacter(ref obj, (int)obj.weaponElement);
			// An "as" cast, so model is null if the mesh does not implement IHasEffectModel.
			model = (character as IHasEffectModel);

			return true;
		}
		
		void InitTransform() {
			var t = character.gameObject.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
		}
		
		public override void Update(ref NoranecoPlugin.MapObject obj) {
			// Skips the whole frame until a mesh exists.
			if(character == null) {
				return;
			}

			UpdatePosition(ref obj);
			
			UpdateFieldObjectUI();

			UpdateStateEffect();
			
			UpdateHp(ref obj);
			
			UpdateAnimation(ref obj);	

			if(MapEngine.SharedInstance().IsBillboardSoldier) {
				// Looks at a point one unit behind the mesh along the camera's forward axis, so
				// the mesh turns parallel to the view plane rather than toward the camera
				// position.
				character.gameObject.transform.LookAt(character.gameObject.transform.position - MapCamera.Instance.transform.forward);
				isEndBillBoard = true;
			} else if(isEndBillBoard) {
				character.gameObject.transform.localRotation = Quaternion.identity;
				isEndBillBoard = false;
			}
		}

		void CacheInfo(ref NoranecoPlugin.MapObject obj) {
			this.assetId = obj.assetId;
			this.fieldObjectType = MasterAsset.GetObjectTypeById(obj.assetId);
			this.SetHitAndBuffEffectScale(MasterAsset.GetEffectScale(obj.assetId));
		}
		
		void InitHp(ref NoranecoPlugin.MapObject obj) {
			maxHp = obj.maxHp;
			prevHp = obj.hp;
			// The guard avoids division by zero; with maxHp 0 the percent keeps its old value.
			if(obj.maxHp > 0) {
				prevHpPercent = Mathf.CeilToInt((obj.hp * 100) / (float)obj.maxHp);
			}
		}
		
		void InitPosition(ref NoranecoPlugin.MapObject obj) {
			var pos = obj.positionCenter;
			prevPosition = pos;
			character.Move(pos);
		}
		
		void InitAnimation(ref NoranecoPlugin.MapObject obj) {	
			var angle = GetAngleByGridPosition(Vector3.zero, obj.direction);
			direction = MeshFieldObject.GetDirection8Way(angle, MeshFieldObject.DirectionType.FFL);
			character.Idle((int)direction);
			prevAnimation = NoranecoPlugin.Animation.Idle;
			prevDirection = direction;
		}
		
		void UpdateHp(ref NoranecoPlugin.MapObject obj) {
			// Once the battle has ended, HP is no longer tracked, so prevHp and the value GetHp
			// returns stay frozen.
			if(OverallEffect.SharedInstance().IsBattleEnd) {
				return;
			}

			if(this.isVisible && ui != null) {
				// Damage numbers are shown only while the soldier is visible: each per-hit diff in
				// the snapshot if there are any, otherwise the single storedHpDiff.
				if(obj.hpDiffNum > 0) {
					for(int i = 0; i < obj.hpDiffNum; i++) {
						ui.ApplyDamage(obj.HpDiffAt(i));
					}
				} else if(this.storedHpDiff > 0) {
					ui.ApplyDamage(this.storedHpDiff);
				}
			}

			if(obj.hp != prevHp) {
				// Skipped once prevHp has reached 0, so a dead soldier's bar is not moved again.
				if(ui != null && prevHp > 0) {
					ui.ChangeHpByEnemy(obj.hp, obj.maxHp, prevHp);
				}

				// Plays once, on the frame HP first changes to 0 or below; prevHp is then updated,
				// so later frames see no change.
				if(obj.hp <= 0) {
					SoundUtility.SoldierSound.PlayDead(voicePattern, usingAssetName);
				}

				if(!Settings.SharedInstance().AllowedEnegySave()) {
					// Only HP loss flashes the damage colour; heals do not, and the flash is
					// skipped when energy saving is allowed.
					if(prevHp > obj.hp) {
						character.ChangeDamageColor();
					}
				}

				prevHp = obj.hp;
				if(obj.maxHp > 0) {
					prevHpPercent = Mathf.CeilToInt((obj.hp * 100) / (float)obj.maxHp);
				}
			}
		}
		
		void UpdatePosition(ref NoranecoPlugin.MapObject obj) {
			if (obj.positionCenter != prevPosition) {
				// Blow and bound animations move through MoveBlowing; BlowEnd moves normally and
				// then resets the shadow.
				switch(obj.animation){
				case NoranecoPlugin.Animation.BlowingDown:
				case NoranecoPlugin.Animation.BlowingPin:
				case NoranecoPlugin.Animation.BlowingRotation:
				case NoranecoPlugin.Animation.BlowingTwist1:
				case NoranecoPlugin.Animation.BlowingTwist2:
				case NoranecoPlugin.Animation.BlowingUp:
				case NoranecoPlugin.Animation.BlowStart:
				case NoranecoPlugin.Animation.BoundStart:
					character.MoveBlowing(obj.positionCenter);
				break;
				case NoranecoPlugin.Animation.BlowEnd:
					character.Move(obj.positionCenter);
					character.ResetShadow();
				break;
				default:
					character.Move(obj.positionCenter);
				break;
				}

				prevPosition = obj.positionCenter;
			}
		}
		
		void UpdateFieldObjectUI() {
			if(ui != null) {
				ui.UpdatePosition();
			}
		}
		
		void UpdateAnimation(ref NoranecoPlugin.MapObject obj) {
			var angle = GetAngleByGridPosition(Vector3.zero, obj.direction);
			// The 8-way facing is worked out from the snapshot's grid direction, with the previous
			// facing passed as the second argument.
			direction = MeshFieldObject.GetDirection8Way(angle, prevDirection);
			
			// A motion is replayed only when the animation or facing changed, or when
			// IsSkipBackAnimation is true; animations with no case here still update the prev
			// values.
			if(obj.animation != prevAnimation|| direction != prevDirection || IsSkipBackAnimation()) {
				switch(obj.animation){
				case NoranecoPlugin.Animation.Walk:
				case NoranecoPlugin.Animation.Run:
					Walk();
				break;
				case NoranecoPlugin.Animation.Attack1:	
					SoundUtility.SoldierSound.PlayAttack(usingAssetName);
					Attack(1, ref obj);
				break;
				case NoranecoPlugin.Animation.WaitAttack:
					WaitAttack();
				break;
				case NoranecoPlugin.Animation.Idle:
					Idle();
				break;
				case NoranecoPlugin.Animation.Dead:			
					Dead();
				break;
				case NoranecoPlugin.Animation.BlowingDown:
					BlowingDown();
				break;
				case NoranecoPlugin.Animation.BlowingPin:
					BlowingPin();
				break;
				case NoranecoPlugin.Animation.BlowingRotation:
					BlowingRotation();
				break;
				case NoranecoPlugin.Animation.BlowingTwist1:
					BlowingTwist1();
				break;
				case NoranecoPlugin.Animation.BlowingTwist2:
					BlowingTwist2();
				break;
				case NoranecoPlugin.Animation.BlowingUp:
					BlowingUp();
				break;
				case NoranecoPlugin.Animation.BlowEnd:
					BlowEnd();
				break;
				case NoranecoPlugin.Animation.BlowStart:
					BlowStart();
				break;
				// BoundStart plays the same BlowStart motion and damage voice.
				case NoranecoPlugin.Animation.BoundStart:
					BlowStart();
				break;
				case NoranecoPlugin.Animation.LargeDamage:
				case NoranecoPlugin.Animation.Damaged:	
					Damage();
				break;
				case NoranecoPlugin.Animation.DamageBack:
				case NoranecoPlugin.Animation.LargeDamageBack:
					DamageBack();
				break;
				case NoranecoPlugin.Animation.Stan:
					Stan();
				break;
				case NoranecoPlugin.Animation.DamageTwist:
					DamageTwist();
				break;
				case NoranecoPlugin.Animation.Stand:
					Stand();
				break;
				}
				
				prevAnimation = obj.animation;
				prevDirection = direction;
			}

			// Two-state pause: a global pause freezes the animation and all effects, while
			// IsPauseAnimation freezes the animation and only the motion effects; play resumes,
			// with all effects, only when neither condition holds.
			if(!pausingAnimation) {
				if(OverallEffect.SharedInstance().IsPause()) {
					character.PauseAnimation();
					character.PauseAllEffect();
					pausingAnimation = true;
				} else if(IsPauseAnimation()) {
					character.PauseAnimation();
					character.PauseMotionEffect();
					pausingAnimation = true;
				}
			} else {
				if(!OverallEffect.SharedInstance().IsPause() && !IsPauseAnimation()) {
					character.ResumeAnimation();
					character.ResumeAllEffect();
					pausingAnimation = false;
				}
			}
		}

		protected override void UpdateSpBonus (ulong trigger) {
			// Plays the bonus effect at the soldier's position only when the SpBonusDefeat bit is
			// set in the trigger mask.
			if((trigger & (ulong)Trigger.SpBonusDefeat) != 0) {
				MapEngine.SharedInstance().spBonusPlayer.Play(GetGameObject().transform.position, 3, false);
			}
		}


		void Walk() {
			character.Walk((int)direction);
		}
		
		void Idle() {
			character.Idle((int)direction);
		}
		
		/// <summary>
		/// num comes from the Attack1 case; the motion faces the current direction.
		/// </summary>
		void Attack(int num, ref NoranecoPlugin.MapObject obj) {	
			character.Attack(num, (int)direction);
		}

		void WaitAttack() {
			character.AttackReady((int)direction);
		}
		
		void Dead() {
			character.Dead((int)direction);
		}

		public void BlowingDown(){ character.BlowingDown((int)direction); }
		public void BlowingPin(){ character.BlowingPin((int)direction); }
		public void BlowingRotation(){  character.BlowingRotation((int)direction); }
		public void BlowingTwist1(){ character.BlowingTwist1((int)direction); }
		public void BlowingTwist2(){ character.BlowingTwist2((int)direction); }
		public void BlowingUp(){ character.BlowingUp((int)direction); }
		void BlowEnd(){ character.BlowEnd((int)direction); }
		void BlowStart(){
			SoundUtility.SoldierSound.PlayDamage(voicePattern, usingAssetName, -1);
			character.BlowStart((int)direction);
		}

		void Damage(){  
			SoundUtility.SoldierSound.PlayDamage(voicePattern, usingAssetName, -1);
			character.Damage((int)direction);
		}
		void DamageBack(){
			SoundUtility.SoldierSound.PlayDamage(voicePattern, usingAssetName, -1);
			character.DamageBack((int)direction);
		}

		public void Stan(){
			SoundUtility.SoldierSound.PlayDamage(voicePattern, usingAssetName, -1);
			character.Stan((int)direction);
		}
		public void DamageTwist(){
			SoundUtility.SoldierSound.PlayDamage(voicePattern, usingAssetName, -1);
			character.DamageTwist((int)direction);
		}
		public void Stand(){ character.Stand((int)direction); }

		void InitFieldObjectUI(ref NoranecoPlugin.MapObject obj) {
			// The UI is taken from the mesh, so it is recreated whenever the mesh is set up again.
			ui = character.GetFieldObjectUI();
			Transform baseTransform = ui.transform;
			ui.Init(FieldObjectUI.ObjectType.Soldier, baseTransform, character.GetPartsObject(EffectParameter.PlayPartsId.Spine).transform, true, 0.08f, 0f);
		}
		
		public override GameObject GetGameObject() {
			return character.gameObject;
		}
		
		public override bool HasThisCollider(Collider col) {
			// Always false, so a collider hit is never matched to a soldier.
			return false;
		}

		public override int GetAssetId() {
			return assetId;
		}

		public override string GetAssetName(){
			return usingAssetName;
		}
		
		public override Jalsato.Service.Noraneco.Master.Asset.Type GetFieldObjectType() {
			return fieldObjectType;
		}
		
		public override EffectPlayer GetEffectPlayer() {
			return character.effectPlayer;
		}

		public override Jalsato.Service.Noraneco.Sound.VoicePlayer GetVoicePlayer() {
			// Soldier voices go through SoundUtility.SoldierSound instead of a VoicePlayer.
			return null;
		}
		
		public override IHasEffectModel GetModel() {
			return model;
		}
		
		public override int GetHp() {
			// Returns the cached value, which stops changing after the battle ends.
			return prevHp;
		}
		
		public override int GetMaxHp() {
			return maxHp;
		}
		
		public override int GetHpPercent() {
			return prevHpPercent;
		}
		
		public override int GetSpPercent() {
			return 0;
		}
		
		public override int GetMasterWeaponId() {
			return 0;
		}
		
		public override int GetElement() {
			return element;
		}
		
		public override FieldObjectUI GetFieldObjectUI() {
			return ui;
		}
		
		public override void Appear() {
			if(!isVisible) {
				if(character != null) {
					character.Appear();
				}
				if(ui != null) {
					ui.Appear();
				}
				AppearStateEffects();
				isVisible = true;
			}
		}
		
		public override void Disappear() {
			if(isVisible) {
				DisappearStateEffects();
				if(character != null) {
					character.Disappear();
				}
				if(ui != null) {
					ui.Disappear();
				}
				isVisible = false;
			}
		}

		public override bool IsAppearance() {
			return isVisible;
		}
		
		public override void Refresh() {
			// Destroys the UI and resets the mesh but keeps the character reference, so the mesh
			// can still be pushed back to the pool.
			if(ui != null) {
				ui.Destroy();
			}
			ui = null;
			if(character != null) {
				character.Refresh();
			}
			base.Refresh();
		}
		
		public override void Destroy() {
			// Destroys the mesh's GameObject; Push clears character first so that a pooled mesh
			// skips this branch.
			if(character != null) {
				character.Refresh();
				FieldObject.GameObjectDestroy(character);
				character = null;
			}
			if(ui != null) {
				ui.Destroy();
			}
			ui = null;
			base.Destroy();
		}

		public void RefreshPool() {
			Refresh();
		}


		public void DestroyPool() {
			Destroy();			
		}

		public void Push() {
			// Order matters: Refresh resets the mesh, Retain returns it to FTMeshPool, clearing
			// character and model stops Destroy from deleting it, and Destroy then tears down the
			// rest.
			Refresh();

			if(character != null && FTMeshPool.GetInstance() != null) {
				FTMeshPool.GetInstance().Retain(character);
			}
			character = null;
			model = null;
			
			Destroy();
		}
	}
}
