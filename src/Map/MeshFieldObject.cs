/*
 * Drives a mesh-animated map object that serves either as a character or as a mesh effect. As a
 * character it plays direction-prefixed motion sequences over a ground shadow. As an effect it is
 * started by Play and, unless looping, stops itself after the effect's duration. Most public
 * methods only record a sequence name, speed, alpha or color and raise a flag. Update applies
 * these flags in a fixed order, but only once the base class reports it is initialized. InitCommon
 * creates the hit child, the HP bar anchor, the EffectPlayer and the shadow that the other members
 * read.
 */
using UnityEngine;

using Jalsato.Ville;
using static Jalsato.Ville.FTMesh;

using System.Collections.Generic;

using static Jalsato.Service.Noraneco.NoranecoPlugin;
using Color = UnityEngine.Color;
using System;

namespace Jalsato.Service.Noraneco.Map {
	public class MeshFieldObject : MeshGameObject, IHasEffectModel {
		/// <summary>
		/// Eight 45-degree sectors as numbered by GetDirection8Way: sector n covers angles from
		/// n*45 up to (n+1)*45. So 0 to 45 is FFR and 315 to 360 is FFL.
		/// </summary>
		public enum DirectionType : int {
			FFR = 0,
			FRR,
			BRR,
			BBR,
			BBL,
			BLL,
			FLL,
			FFL,
		}
		/// <summary>
		/// Half-width in degrees of the band around a sector edge in which GetDirection8Way keeps
		/// the previous direction.
		/// </summary>
		private const float																		MARGIN_ANGLE = 1f;

		/// <summary>
		/// Loaded x scale of the shadow sprite; MoveBlowing scales the sprite relative to this
		/// value.
		/// </summary>
		private float																			defaultShadowScale = 1f;
		private GameObject																		shadow = null;
		private SpriteRenderer																	shadowSR = null;
		/// <summary>
		/// Alpha the shadow sprite had when loaded. ResetShadow restores it, and the death fade
		/// lowers it toward zero.
		/// </summary>
		private float																			shadowAlpha = 0f;
		/// <summary>
		/// Frames left in the death fade. Dead sets it to SHADOW_FADEOUT_END_FRAME, and
		/// UpdateShadow counts it down once per initialized Update.
		/// </summary>
		private int																				shadowFadeCount = 0;
		/// <summary>
		/// The alpha changes only while the count is below 11. Starting from 21, the counts 21 to
		/// 11 leave it untouched, and counts 10 to 1 fade it out.
		/// </summary>
		private const int																		SHADOW_FADEOUT_START_FRAME = 11;
		private const int																		SHADOW_FADEOUT_END_FRAME = 21;
		private const int																		SHADOW_FADEOUT_DURATION = 10;

		public EffectPlayer																		effectPlayer { get; protected set; }
		private bool																			isUsingMeshEffect = false;
		private int																				effectId = 0;
		/// <summary>
		/// Callback passed to Play; Stop invokes it with effectId.
		/// </summary>
		private System.Action<int>																effectEndFunc = null;
		private EffectParameter																	effectParam = null;
		/// <summary>
		/// True for non-looping effects. While true, UpdateEffect counts effectWaitDuration down
		/// and calls Stop when it reaches zero.
		/// </summary>
		private bool																			isEffectWaitDuration = false;
		private float																			effectWaitDuration = 0f;
		/// <summary>
		/// Seconds still to wait before the effect's sound plays. A value of zero or less at Play
		/// means the sound plays immediately.
		/// </summary>
		private float																			effectWaitSoundDelay = 0f;
		private IHasEffectModel																	ownerModel = null;
		/// <summary>
		/// Set when the parameter has both ShowFront and Constrain; UpdateEffect then re-places the
		/// object in front of the owner every frame.
		/// </summary>
		private bool																			alwaysShowingFront = false;

		private string																			animationSequenceName = null;
		private string																			animationMeshName = null;
		/// <summary>
		/// Pending request for UpdateAnimation. Action methods only overwrite the sequence name and
		/// set this flag, so only the last request before the next Update is played.
		/// </summary>
		private bool																			updateAnimationFlag = false;

		private bool																			updateMotionSpeedFlag = false;
		private float																			motionSpeed = 1f;
		
		private float																			alpha;
		private bool																			updateAlphaFlag = false;

		/// <summary>
		/// Name shared by the hit child object and by the mesh program object whose translation
		/// that child follows.
		/// </summary>
		private const string																	HIT_PROGRAM_OBJECT_NAME = "hit";
		private GameObject																		hit = null;
		/// <summary>
		/// Last translation copied to the hit child, so its transform is written only when the
		/// program object's translation changes.
		/// </summary>
		private float																			hitPrevX = 0f;
		private float																			hitPrevY = 0f;
		
		/// <summary>
		/// When false, OnLoad deactivates the object. InitForViewer and ImmediatelyUse set it so
		/// that the object stays active.
		/// </summary>
		private bool																			Immediately = false;
		private GameObject																		hpBarPointer = null;
		private FieldObjectUI																	fieldObjectUI = null;
		
		private const float																		DAMAGE_COLOR_FADE_DURATION = 0.4f;
		private static readonly Color															damageAddColor = new Color( 0.8f, 0f, 0f );	
		/// <summary>
		/// Remaining and total time of the add-color fade. The added color goes linearly from
		/// targetModelAddColor toward black over the total time.
		/// </summary>
		private float																			modelAddColorFadeOutTime = 0f;
		private float																			modelAddColorFadeOutDuration = 0f;
		private Color																			targetModelAddColor = Color.black;
		private bool																			updateModelAddColorFlag = false;

		/// <summary>
		/// Selects the asset's mesh on the FFL walk sequence and passes the element id to the
		/// effect player if it exists. Then it shows the shadow with its offset, scale and alpha
		/// reset.
		/// </summary>
		public void SetupCharacter( ref MapObject obj, int elementId ) {
			var assetName = BaseModel.GetAssetName( obj.assetId );
			Setting( assetName, "animation@:FFL_WALK" );
			
			if( effectPlayer != null ) {
				effectPlayer.SetElementId( elementId );
			}
			
			UseShadow();
			ResetShadow();
		}

		/// <summary>
		/// A new sector is accepted only once the angle is more than MARGIN_ANGLE past the edge.
		/// Example: prev FFR and angle 45.5 give dir FRR, minus FFR and plus FRR, so FFR is kept;
		/// at 47 both neighbours are FRR, so FRR is returned. The check wraps: prev FFR and angle
		/// 359.5 give plus 0.5, so FFR stays. If prev is in neither neighbour, the new dir is
		/// taken.
		/// </summary>
		public static DirectionType GetDirection8Way( float angle, DirectionType prevDirection ) {
			angle = WrapAngle( angle );

			DirectionType dir = ( DirectionType )Mathf.FloorToInt( WrapAngle( angle ) / 45f );
			if( dir == prevDirection ) {
				return dir;
			} else {
				//方向に変化があった時の処理.誤差の範囲で1つ前の方向に近い時はそっちの方向を使うようにする
				DirectionType prevMinus = ( DirectionType )Mathf.FloorToInt( WrapAngle( angle - MARGIN_ANGLE ) / 45f );
				DirectionType prevPlus = ( DirectionType )Mathf.FloorToInt( WrapAngle( angle + MARGIN_ANGLE ) / 45f );

				var nextPrevDirection = prevDirection == prevMinus || prevDirection == prevPlus ? prevDirection : dir;
				return dir == prevMinus && dir == prevPlus ? dir : nextPrevDirection;
			}
		}

		/// <summary>
		/// Adds 360 until the angle is not negative, then takes the remainder, giving a value in
		/// [0, 360). For example, -90 becomes 270 and 725 becomes 5.
		/// </summary>
		private static float WrapAngle( float angle ) {
			while( angle < 0f ) {
				angle += 360f;
			}

			return angle % 360f;
		}

		/// <summary>
		/// Gives the prefix used in sequence names such as FFL_WALK. An int outside the enum, cast
		/// by an action method, falls back to FFL.
		/// </summary>
		public string DirectionTypeToString( DirectionType dir ) {
			switch( dir ) {
				case DirectionType.FFL: {
					return "FFL";
				}
				case DirectionType.FLL: {
					return "FLL";
				}
				case DirectionType.BLL: {
					return "BLL";
				}
				case DirectionType.BBL: {
					return "BBL";
				}
				case DirectionType.BBR: {
					return "BBR";
				}
				case DirectionType.BRR: {
					return "BRR";
				}
				case DirectionType.FRR: {
					return "FRR";
				}
				case DirectionType.FFR: {
					return "FFR";
				}
				default: {
					return "FFL";
				}
			}
		}

		/// <summary>
		/// Builds a one-entry mesh source table keyed by key itself and runs InitCommon. It then
		/// selects that mesh with an empty sequence and sets Immediately, so OnLoad does not hide
		/// the object.
		/// </summary>
		public void InitForViewer( string key ) {
			string arcPath;
			string meshName;
			MeshFieldObject.GetMeshSourcesNecessaryInfo( key, key, out arcPath, out meshName );

			meshSources = new Dictionary<string, List<MeshSource>> {
				{ key, new List<MeshSource> { new MeshSource( arcPath, meshName ) } }
			};

			animationMeshName = key;
			InitCommon();
			Setting( key, string.Empty );

			Immediately = true;
		}

		private void UpdateShadow() {
			if( shadowFadeCount > 0 ) {
				if( shadowSR != null && shadowFadeCount < SHADOW_FADEOUT_START_FRAME ) {
					// Count 10 gives 0.9 of the loaded alpha and count 1 gives zero, so the last
					// fading frame leaves the shadow fully transparent. The RGB values are kept.
					shadowSR.color = Color.Lerp( new Color( shadowSR.color.r, shadowSR.color.g, shadowSR.color.b, 0f ), new Color( shadowSR.color.r, shadowSR.color.g, shadowSR.color.b, shadowAlpha ), Mathf.Clamp01( ( shadowFadeCount - 1f ) / SHADOW_FADEOUT_DURATION ) );
				}
				shadowFadeCount--;
			}
		}

		/// <summary>
		/// Puts the shadow root back at the object's origin with unit scale, restores the loaded
		/// alpha and cancels any pending fade.
		/// </summary>
		public void ResetShadow() {
			if( shadow != null ) {
				shadow.transform.localPosition = Vector3.zero;
				shadow.transform.localScale = Vector3.one;
				if( shadowSR != null ) {
					shadowSR.color = new Color( shadowSR.color.r, shadowSR.color.g, shadowSR.color.b, shadowAlpha );
				}
			}

			shadowFadeCount = 0;
		}

		public void UseShadow() {
			if( shadow != null && shadow.activeSelf == false ) {
				shadow.SetActive( true );
			}
		}

		public void UnuseShadow() {
			if( shadow != null && shadow.activeSelf == true ) {
				shadow.SetActive( false );
			}
		}

		public void SetFireAngle( float angle ) { }
		
		public void SetElementType( int type ) {
			if( effectPlayer != null ) {
				effectPlayer.SetElementId( type );
			}
		}

		public void EquipWeapon( int weaponId ) { }
		public void EquipWeapon( string weaponName ) { }
		public void EquipWeapons( WeaponModel weaponRight, WeaponModel weaponLeft ) { }
		public bool TryGetEquipWeapons( out WeaponModel rightWeapon, out WeaponModel leftWeapon ) {
			rightWeapon = null;
			leftWeapon = null;
			return false;
		}
		
		public void ChangeMotionController( string weaponName ) { }
		public void SetMotion( int weaponMotionId ) { }

		public void CreateAfterimages( int num ) {
		}
		
		/// <summary>
		/// Loads the shadow prefab under this transform only when none exists yet. It records the
		/// sprite's loaded alpha and x scale as baselines; a repeated call only resets the shadow.
		/// </summary>
		public void SetShadow() {
			if( shadow == null ) {
				string path = "Assets3D/Others/Character2DShadow";
				shadow = BaseModel.InitPrefab( path, transform, string.Empty );
				if( shadow != null ) {
					shadowSR = shadow.GetComponentInChildren< SpriteRenderer >();
					if( shadowSR != null ) {
						shadowAlpha = shadowSR.color.a;
						defaultShadowScale = shadowSR.transform.localScale.x;
					}
				}
			}
			ResetShadow();
		}

		/// <summary>
		/// Prepares the object for reuse. It drops every pending update flag, sets the motion speed
		/// back to 1, refreshes the effect player, enables the component and leaves the GameObject
		/// inactive.
		/// </summary>
		public override void Refresh() {
			base.Refresh();

			updateAnimationFlag = false;
			updateMotionSpeedFlag = false;
			updateAlphaFlag = false;
			updateModelAddColorFlag = false;

			motionSpeed = 1f;
			SetFrameRateRatio( motionSpeed );
			
			if( effectPlayer != null ) {
				effectPlayer.Refresh();
			}

			if( enabled == false ) {
				enabled = true;
			}

			if( gameObject.activeSelf == true ) {
				gameObject.SetActive( false );
			}
		}
		
		public void Move( Vector3 gridPos ) {
			SetGridPosition( gridPos );
		}

		/// <summary>
		/// Moves the object as for blowing. It then offsets the shadow toward the point computed
		/// from gridPos and shrinks the shadow as that offset grows.
		/// </summary>
		public void MoveBlowing( Vector3 gridPos ) {
			SetGridPositionForBlowing( gridPos );

			//影
			if( shadow != null ) {
				// Offset from the object's local position to the point for gridPos's x and y with
				// the last two arguments zero. z is dropped, so only the in-plane offset moves the
				// shadow.
				var diff = Jalsato.Service.Common.GridPosition.GridCoordinateToPosition( gridPos.x, gridPos.y, 0f, 0f ) - transform.localPosition;
				diff.z = 0f;
				shadow.transform.localPosition = diff;
				if( shadowSR != null ) {
					const float	DIST_BONUS_Y = 0.9f;
					// Example: diff.y of -0.45 gives gap 0.5 and a scale of 0.75 times the
					// default. When |diff.y| is 0.9 or more, gap is 0 and the shadow is half size;
					// at 0 it stays at full size.
					float gap = Mathf.Lerp( 1f, 0f, Mathf.Clamp01( Mathf.Abs( diff.y / DIST_BONUS_Y ) ) );
					const float width = 0.5f;
					float s = Mathf.Clamp( 0.5f + width * gap, 0.5f, 1f * 1f ) * defaultShadowScale;
					shadowSR.transform.localScale = new Vector3( s, s, s );
				}
			}
		}

		public void Scaling( float scale ) {
			SetScale( scale );
		}

		public void Rotate( Vector3 direction ) { }
		
		/// <summary>
		/// Besides the death sequence, this starts the shadow's 21-frame fade-out.
		/// </summary>
		public void Dead( int dir ) {
			animationSequenceName = "animation@:" + DirectionTypeToString( ( DirectionType )dir ) + "_DEATH";
			updateAnimationFlag = true;
			shadowFadeCount = SHADOW_FADEOUT_END_FRAME;
		}

		public void Idle( int dir ) {
			animationSequenceName = "animation@:" + DirectionTypeToString( ( DirectionType )dir ) + "_IDLE";
			updateAnimationFlag = true;
		}

		public void AttackReady( int dir ) {
			animationSequenceName = "animation@:" + DirectionTypeToString( ( DirectionType )dir ) + "_READY";
			updateAnimationFlag = true;
		}

		/// <summary>
		/// Plays the ATTACK1 sequence for the given direction whatever num is.
		/// </summary>
		public void Attack( int num, int dir ) {
			animationSequenceName = "animation@:" + DirectionTypeToString( ( DirectionType )dir ) + "_ATTACK1";
			updateAnimationFlag = true;
		}

		public void SpAttack( int motionId, int effectId, int num ) { }
		public void WaitAttack( float duration ) { }
		public void WaitSpAttack( int motionId, int effectId, float duration ) { }
		public void WaitSkill( int motionId, int effectId, float duration ) { }
		public void Skill( int motionId, int effectId, int num, int dir ) { }

		public void Switch() {
		}

		public void Walk( int dir ) {
			animationSequenceName = "animation@:" + DirectionTypeToString( ( DirectionType )dir ) + "_WALK";
			updateAnimationFlag = true;
		}

		/// <summary>
		/// Running plays the walk sequence.
		/// </summary>
		public void Run( int dir ) {
			Walk( dir );
		}

		public void Surround( int dir ) {
			animationSequenceName = "animation@:" + DirectionTypeToString( ( DirectionType )dir ) + "_MOVE";
			updateAnimationFlag = true;
		}

		public void Dodge( int dir ) { }

		public void Guard( int dir ) {
			animationSequenceName = "animation@:" + DirectionTypeToString( ( DirectionType )dir ) + "_GUARD";
			updateAnimationFlag = true;
		}

		public void Guarding( int dir ) {
			animationSequenceName = "animation@:" + DirectionTypeToString( ( DirectionType )dir ) + "_GUARDING";
			updateAnimationFlag = true;
		}

		public void GuardBreak( int dir ) {
			animationSequenceName = "animation@:" + DirectionTypeToString( ( DirectionType )dir ) + "_GUARD_BREAK";
			updateAnimationFlag = true;
		}

		public void GuardBreakEnd( int dir ) { }

		public void Standby() {
		}

		public void StandbyCenter( int personality ) {
		}

		public void StandbyLeft( int personality ) {
		}

		public void StandbyRight( int personality ) {
		}

		public void GachaMotion( int personality ) {
		}
		
		public void HomeEmotion() {
		}
		
		public void Emotion() {
		}

		public void Falter() {
		}

		public void BlowStart( int dir ) {
			animationSequenceName = "animation@:" + DirectionTypeToString( ( DirectionType )dir ) + "_BLOW_START";
			updateAnimationFlag = true;
		}

		public void BlowingDown( int dir ) {
			animationSequenceName = "animation@:" + DirectionTypeToString( ( DirectionType )dir ) + "_BLOWING_DOWN";
			updateAnimationFlag = true;
		}

		public void BlowingPin( int dir ) {
			animationSequenceName = "animation@:" + DirectionTypeToString( ( DirectionType )dir ) + "_BLOWING_PIN";
			updateAnimationFlag = true;
		}

		public void BlowingRotation( int dir ) {
			animationSequenceName = "animation@:" + DirectionTypeToString( ( DirectionType )dir ) + "_BLOWING_ROTATION";
			updateAnimationFlag = true;
		}

		public void BlowingTwist1( int dir ) {
			animationSequenceName = "animation@:" + DirectionTypeToString( ( DirectionType )dir ) + "_BLOWING_TWIST1";
			updateAnimationFlag = true;
		}

		public void BlowingTwist2( int dir ) {
			animationSequenceName = "animation@:" + DirectionTypeToString( ( DirectionType )dir ) + "_BLOWING_TWIST2";
			updateAnimationFlag = true;
		}

		public void BlowingUp( int dir ) {
			animationSequenceName = "animation@:" + DirectionTypeToString( ( DirectionType )dir ) + "_BLOWING_UP";
			updateAnimationFlag = true;
		}

		public void BlowEnd( int dir ) {
			animationSequenceName = "animation@:" + DirectionTypeToString( ( DirectionType )dir ) + "_BLOW_END";
			updateAnimationFlag = true;
		}

		public void Damage( int dir ) {
			animationSequenceName = "animation@:" + DirectionTypeToString( ( DirectionType )dir ) + "_DAMAGE";
			updateAnimationFlag = true;
		}

		public void DamageBack( int dir ) {
			animationSequenceName = "animation@:" + DirectionTypeToString( ( DirectionType )dir ) + "_DAMAGE_BACK";
			updateAnimationFlag = true;
		}

		public void DamageTwist( int dir ) {
			animationSequenceName = "animation@:" + DirectionTypeToString( ( DirectionType )dir ) + "_DAMAGE_TWIST";
			updateAnimationFlag = true;
		}

		/// <summary>
		/// Large hits reuse the normal damage sequence, as the back variant below does.
		/// </summary>
		public void DamageLarge( int dir ) {
			Damage( dir );
		}

		public void DamageBackLarge( int dir ) {
			DamageBack( dir );
		}

		public void Stan( int dir ) {
			animationSequenceName = "animation@:" + DirectionTypeToString( ( DirectionType )dir ) + "_DAMAGE_FAINT";
			updateAnimationFlag = true;
		}

		public void Stand( int dir ) {
			animationSequenceName = "animation@:" + DirectionTypeToString( ( DirectionType )dir ) + "_STAND";
			updateAnimationFlag = true;
		}

		/// <summary>
		/// Takes effect in UpdateMotionSpeed on the next initialized Update, not at once.
		/// </summary>
		public void ChangeMotionSpeed( float speed ) {
			motionSpeed = speed;
			updateMotionSpeedFlag = true;
		}

		public void AppointedToInvoker() {
			SetInvokerFlag( true );
		}

		public void DismissInvoker() {
			SetInvokerFlag( false );
		}

		public void Appear() {
			if( gameObject.activeSelf == false) {
				gameObject.SetActive( true );
			}
		}

		public void Disappear() {
			if( gameObject.activeSelf == true) {
				gameObject.SetActive( false );
			}
		}

		/// <summary>
		/// Takes effect in UpdateMaterialColor on the next initialized Update, which keeps the
		/// material's RGB.
		/// </summary>
		public void ChangeAlpha( float a ) {
			alpha = a;
			updateAlphaFlag = true;
		}

		public void ResetPosition() {
			transform.localPosition = Vector3.zero;
		}

		public void UpdateEnd() {}

		/// <summary>
		/// Starts this object as a mesh effect. param's fields are read at once, so it must not be
		/// null. A sound with no positive delay plays now; otherwise UpdateEffect plays it when the
		/// delay runs out. Front placement happens only when the owner reports a collider;
		/// Constrain keeps the object in front on every frame.
		/// </summary>
		public void Play( int id, string effectName, EffectParameter param, IHasEffectModel owner, bool judgeCollision, System.Action<int> endFunc ) {
			effectId = id;
			effectParam = param;
			isEffectWaitDuration = !effectParam.Looping;
			effectWaitDuration = effectParam.Duration;
			effectEndFunc = endFunc;
			ownerModel = owner;
			alwaysShowingFront = false;

			if( effectParam.SoundName != null && effectParam.SoundName != string.Empty ) {
				effectWaitSoundDelay = effectParam.SoundDelay;
				if( effectWaitSoundDelay <= 0f ) {
					NoranecoSoundEngine.GetInstance().Play( effectParam.SoundName, false, 0.5f );
				}
			}

			if( ownerModel != null && ownerModel.HasCollider() ) {
				if( judgeCollision ) {
					ShowingFrontOfCollision();
				}				
				if( effectParam.ShowFront ) {
					ShowingFront();
					if( effectParam.Constrain ) {
						alwaysShowingFront = true;
					}
				}
			}
			// Setup goes through Setting, which clears isUsingMeshEffect, so the flag must be
			// raised after this call.
			Setup( effectName );
			isUsingMeshEffect = true;
			Appear();
		}

		/// <summary>
		/// Clears the effect state, unfreezes and hides the object, then reports effectId to the
		/// end callback. UpdateEffect calls this when a non-looping effect's duration runs out.
		/// </summary>
		public void Stop() {
			ClearEffectFlag();
			Disappear();
			if( effectEndFunc != null ) {
				effectEndFunc( effectId );
			}
		}

		public void Pause() {
			SetFreeze( true );
		}

		public void Resume() {
			SetFreeze( false );
		}

		private void ClearEffectFlag() {
			isEffectWaitDuration = false;
			Resume();
			isUsingMeshEffect = false;
		}

		/// <summary>
		/// Does nothing while frozen, so a paused effect counts down neither its duration nor its
		/// sound delay.
		/// </summary>
		private void UpdateEffect() {
			if( isUsingMeshEffect ) {
				if( isFreeze == false ) {
					float delta = Time.deltaTime;
					if( isEffectWaitDuration ) {
						effectWaitDuration -= delta;
						if( effectWaitDuration <= 0f ) {
							isEffectWaitDuration = false;
							Stop();
						}
					}

					// The local position is zeroed first so that each frame's ray starts from the
					// parent's origin, not from last frame's snapped point.
					if( alwaysShowingFront ) {
						transform.localPosition = Vector3.zero;
						ShowingFront();
					}

					if( effectParam != null ) {
						// The sound delay counts down, and billboarding applies, only while a
						// MapCamera exists.
						if( MapCamera.Instance != null ) {
							if( effectParam.SoundName != null && effectParam.SoundName != string.Empty && effectWaitSoundDelay > 0f ) {
								effectWaitSoundDelay -= Time.deltaTime;
								if( effectWaitSoundDelay <= 0f ) {
									NoranecoSoundEngine.GetInstance().Play( effectParam.SoundName, false, 0.5f );
								}
							}
							if( effectParam.Billboard ) {
								// Turns the object so its forward axis is the reverse of the
								// camera's forward, facing the camera.
								transform.LookAt( transform.position - MapCamera.Instance.transform.forward );
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Casts a ray along the camera's forward direction, starting 10 units behind this object
		/// on the camera side and ending at it. The object then moves to the first hit, in the
		/// order RaycastAll returns them, that belongs to the owner's colliders. Without a camera
		/// or owner nothing moves.
		/// </summary>
		private void ShowingFront() {
			if( MapCamera.Instance != null && ownerModel != null ) {
				Vector3 backPos = transform.position - MapCamera.Instance.transform.forward.normalized * 10f;
				float dist = Vector3.Distance( transform.position, backPos );

				RaycastHit[] cols = Physics.RaycastAll( backPos, MapCamera.Instance.transform.forward.normalized, dist );
				if( cols != null ) {
					for( int i = 0; i < cols.Length; i++ ) {
						if( ownerModel.HasThisCollider( cols[ i ].collider ) ) {
							transform.position = cols[ i ].point;
							break;
						}
					}
				}
			}
		}

		private void ShowingFrontOfCollision() {
			Vector3 collisionPosition;
			// Moves to the collision point the owner reports; when there is none, the position is
			// left unchanged.
			if( ownerModel.TryGetCollidePosition( out collisionPosition ) ) {
				transform.position = collisionPosition;
			}
		}

		public bool IsLoopingEffect() {
			if( effectParam != null ) {
				return effectParam.Looping;
			}
			return false;
		}

		protected override void OnLoad() {
			base.OnLoad();

			// Unless Immediately is set, a newly loaded object starts hidden until Appear is
			// called; Play also calls Appear.
			if( Immediately == false ) {
				gameObject.SetActive( false );
			}
		}

		public void ImmediatelyUse() {
			Immediately = true;
		}

		/// <summary>
		/// Replaces the mesh source table with one entry per meshKey. A duplicate meshKey keeps the
		/// last entry's archive, and a null list throws in the foreach.
		/// </summary>
		public void SetUseMeshes( List<MeshAssetKeys> useMeshes ) {
			meshSources = new Dictionary<string, List< MeshSource >>();
			string arcPath;
			string meshName;
			foreach( MeshAssetKeys key in useMeshes ) {
				MeshFieldObject.GetMeshSourcesNecessaryInfo( key.arcKey, key.meshKey, out arcPath, out meshName );
				meshSources[ key.meshKey ] = new List< MeshSource> { new MeshSource( arcPath, meshName ) };
			}
		} 

		/// <summary>
		/// The element id is set before the mesh is selected; the effect player exists only after
		/// InitCommon.
		/// </summary>
		public void Setup( ref MapObject obj, int elementId ) {
			if( effectPlayer != null ) {
				effectPlayer.SetElementId( elementId );
			}
			Setup( BaseModel.GetAssetName( obj.assetId ) );
		}

		/// <summary>
		/// Selects the mesh with no sequence and hides the shadow; Play uses this path for effects.
		/// </summary>
		public void Setup( string assetName ) {
			Setting( assetName );
			UnuseShadow();
		}
		
		/// <summary>
		/// Plays the sequence at once when the base is initialized. Otherwise it defers through
		/// updateAnimationFlag, and UpdateAnimation plays it on the first initialized Update.
		/// Either way it leaves mesh-effect mode and unfreezes.
		/// </summary>
		private void Setting( string meshName, string sequenceName = "" ) {
			animationMeshName = meshName;
			animationSequenceName = sequenceName;
			if( initialized == true) {
				PlaySequence( animationSequenceName, 0, animationMeshName );
			} else {
				updateAnimationFlag = true;
			}
			isUsingMeshEffect = false;
			SetFreeze( false );
		}

		public void InitCommon() {
			// Each helper object is created only when missing, so repeated calls do not duplicate
			// them. The pending flags and motion speed are reset on every call.
			if( hit == null ) {
				hit = new GameObject( HIT_PROGRAM_OBJECT_NAME );
				hit.transform.SetParent( transform, false );
				hit.transform.localPosition = Vector3.zero;
				hit.transform.localScale = Vector3.one;
			}
			if( fieldObjectUI == null ) {
				if( hpBarPointer == null ) {
					hpBarPointer = new GameObject( "hpBarPointer" );
				}
				hpBarPointer.transform.SetParent( transform, false );
				// The HP bar anchor sits 0.2 units above the object's origin, and FieldObjectUI is
				// added to it.
				hpBarPointer.transform.localPosition = new Vector3( 0f, 0.2f, 0f );
				hpBarPointer.transform.localRotation = Quaternion.identity;
				hpBarPointer.transform.localScale =Vector3.one;
				fieldObjectUI = hpBarPointer.AddComponent< FieldObjectUI >(); 
			}
			effectPlayer = gameObject.GetComponent< EffectPlayer >();
			if( effectPlayer == null ) {
				effectPlayer = gameObject.AddComponent< EffectPlayer >();
				// Init runs only for a newly added EffectPlayer; an existing one is reused as it
				// is.
				effectPlayer.Init( gameObject, this );
			}

			updateAnimationFlag = false;
			updateMotionSpeedFlag = false;
			updateAlphaFlag = false;
			motionSpeed = 1f;

			SetShadow();
		}		

		public void PlaySeqAnimation( string seqName ) {
			animationSequenceName = seqName;
			updateAnimationFlag = true;
		}

		/// <summary>
		/// Example: arcKey "a" and meshKey "b" give the path arc/, the archive type, then /a, and
		/// the mesh name b_normal. The result is always true.
		/// </summary>
		public static bool GetMeshSourcesNecessaryInfo( string arcKey, string meshKey, out string arcPath, out string meshName ) {
			arcPath = "arc/" + Jalsato.Ville.ClientCapability.ArchiveType() + "/" + arcKey;
			meshName = meshKey + "_normal";
			return true;
		}

		public override void Update() {
			// Pending requests are applied in this fixed order only once the base reports it is
			// initialized. base.Update runs on every frame regardless.
			if( initialized ) {
				UpdateEffect();
				UpdateAnimation();
				UpdateProgramObject();
				UpdateMotionSpeed();
				UpdateMaterialColor();
				UpdateEventAction();
				UpdateShadow();
				UpdateModelAddColor();
			}
			base.Update();
		}

		private void UpdateAnimation() {
			if( updateAnimationFlag ) {
				PlaySequence( animationSequenceName, 0, animationMeshName );
				updateAnimationFlag = false;
			}
		}

		private void UpdateProgramObject() {
			MeshProgramObject mpo;
			if( hit != null ) {
				if( TryGetCurrentMeshProgramObject( HIT_PROGRAM_OBJECT_NAME, out mpo ) ) {
					if( hitPrevX != mpo.TranslateX || hitPrevY != mpo.TranslateY ) {
						// TranslateY is negated when copied to the local y.
						hit.transform.localPosition = new Vector3( mpo.TranslateX, -mpo.TranslateY, 0f );
						hitPrevX = mpo.TranslateX;
						hitPrevY = mpo.TranslateY;
					}
				}
			}
		}

		private void UpdateMotionSpeed() {
			if( updateMotionSpeedFlag ) {
				SetFrameRateRatio( motionSpeed );
				updateMotionSpeedFlag = false;
			}
		}

		private void UpdateMaterialColor() {
			if( updateAlphaFlag ) {
				// Replaces only the alpha of the renderer's material color and keeps its RGB; the
				// object must have a Renderer.
				gameObject.GetComponent< Renderer >().material.color = new Color( gameObject.GetComponent< Renderer >().material.color.r, gameObject.GetComponent< Renderer >().material.color.g, gameObject.GetComponent< Renderer >().material.color.b, alpha );
				updateAlphaFlag = false;
			}
		}
		
		private void UpdateEventAction() {
			// Events starting with EF call the effect named by the rest of the string. Events
			// starting with BU fire the bullet named after the current mesh; for example, mesh m
			// gives eff_m_bullet. Other events are ignored, and effectPlayer must exist whenever
			// events arrive.
			if( retainEvents.Count > 0 ) {
				foreach( string ev in retainEvents ) {
					if( ev.StartsWith( "EF" ) ) {
						effectPlayer.CallEffect( ev.Remove( 0, 2 ) );
					} else if( ev.StartsWith( "BU" ) ) {
						effectPlayer.CallBullet( "eff_" + animationMeshName + "_bullet" );
					}
				}
				// リテイントリーは全消し
				retainEvents.Clear();
			}
		}
		
		//モデルに常に足して色替え
		public void UpdateModelAddColor() {
			// Example with the damage color: with a 0.4 s duration, 0.3 s remaining gives 75% of
			// the red. The flag drops once the remaining time is no longer positive.
			if( updateModelAddColorFlag ) {
				modelAddColorFadeOutTime -= Time.deltaTime;
				if( modelAddColorFadeOutTime > 0f ) {
					SetAddColor( Color.Lerp( Color.black, targetModelAddColor, modelAddColorFadeOutTime / modelAddColorFadeOutDuration ) );
				} else {
					updateModelAddColorFlag = false;
				}
			}
		}

		/// <summary>
		/// Applies the full color at once, then leaves UpdateModelAddColor to fade it over
		/// fadeOutDuration.
		/// </summary>
		private void ChangeModelAddColor( Color c, float fadeOutDuration ) {
			modelAddColorFadeOutTime = fadeOutDuration;
			modelAddColorFadeOutDuration = fadeOutDuration;
			targetModelAddColor = c;
			updateModelAddColorFlag = true;
			SetAddColor( targetModelAddColor );
		}

		public void ChangeModelMultipleColor( Color c ) {
			SetMultipleColor( c );
		}

		public FieldObjectUI GetFieldObjectUI() {
			return fieldObjectUI;
		}
		
		public void PauseAnimation() {
			SetFreeze ( true );
		}

		public void ResumeAnimation() {
			SetFreeze ( false);
		}

		//ダメージ受けたときの色
		public void ChangeDamageColor() {
			// Adds a dark red color that fades over 0.4 seconds.
			ChangeModelAddColor( damageAddColor, DAMAGE_COLOR_FADE_DURATION );
		}

		//普通の色
		public void ResetColor() {
		}
		
		public void PauseAllEffect() {
			if( effectPlayer != null ) {
				effectPlayer.PauseAllEffects();
			}
		}
		
		public void ResumeAllEffect() {
			if( effectPlayer != null ) {
				effectPlayer.ResumeAllEffects();
			}
		}

		public void PauseMotionEffect() {
			if( effectPlayer != null ) {
				effectPlayer.PauseMotionEffects();
			}
		}
		
		public void ResumeMotionEffect() {
			if( effectPlayer != null ) {
				effectPlayer.ResumeMotionEffects();
			}
		}

		#region IHasEffectModel
		/// <summary>
		/// Reports no collider, so an effect whose owner is this object skips front placement in
		/// Play.
		/// </summary>
		public  bool					HasCollider() {
			return false;
		}

		public  bool					HasThisCollider( Collider col ) {
			return false;
		}

		public  GameObject				GetRootObject() {
			return MapRootObject.Instance.gameObject;
		}

		public  GameObject				GetPartsObject( EffectParameter.PlayPartsId partsId ) {
			// Horizontal uses the object itself, Ground uses the shadow, and every other part uses
			// the hit child. The shadow and the hit child fall back to the object itself when not
			// yet created.
			switch( partsId ) {
				case EffectParameter.PlayPartsId.Horizontal: {
					return gameObject;
				}
				case EffectParameter.PlayPartsId.Ground: {
					return shadow == null ? gameObject : shadow;
				}
				default: {
					return hit == null ? gameObject : hit;
				}
			}
		}

		public  Vector3					GridToWorldPosition( Vector3 gridPosition ) {
			return MeshGameObject.GridToWorldPosition( gridPosition );
		}

		public  Vector3					GetEffectScale() {
			return new Vector3( 0.2703753f, 0.2703753f, 0.2703753f );
		}

		public  EffectPlayer			GetEffectPlayer() {
			return effectPlayer;
		}

		public  bool					IsPlayersModel() {
			return false;
		}

		public  bool					TryGetCollidePosition( out Vector3 position ) {
			position = Vector3.zero;
			return false;
		}
		#endregion // IHasEffectModel
	}
}
