/*
 * Drives screen-wide battle presentation from one tagged scene object: flashes, background fades,
 * post effects, weather, camera shake and focus moves, and the game's time scale. Two private
 * helpers hold the state. CameraPerformance turns shake, focus and skill-camera requests into
 * offsets and reparenting on MapCamera. GameState owns the pause flags, slow motion, skill stops
 * and Time.timeScale. Each frame Update first moves this object in front of the main camera, then
 * steps the camera helper, then the game-state helper, so camera effects see the pause and
 * frame-skip state left by the previous frame. Refresh must run before the camera helper is used,
 * because it creates the skill camera rig.
 */
using UnityEngine;
using System;
using Jalsato.Unity;
using Jalsato.Unity.Noraneco.Presentation;
using Jalsato.Unity.Noraneco.Core;
using Jalsato.Service.Obsafen.Map;

namespace Jalsato.Service.Noraneco.Map
{
	public class OverallEffect : MonoBehaviour {

		/// <summary>
		/// Added to the near clip distance in UpdateTransform; with a near plane of 0.3 this object
		/// sits 0.4 units ahead of the camera.
		/// </summary>
		public const float CAMERA_FORWARD_OFFSET = 0.1f;
		/// <summary>
		/// Skill-stop lengths in seconds of scaled time, counted down in GameState.Update; a
		/// player's skill stop lasts twice as long as any other.
		/// </summary>
		public const float PLAYERS_SKILL_STOP_DURATION = 1.0f;
		public const float SKILL_STOP_DURATION = 0.5f;

		/// <summary>
		/// Forward moves the camera along its view distance, the other members move it in its
		/// horizontal plane, and any unlisted value is handled like Ramdom.
		/// </summary>
		public enum ShakeType
		{
			Ramdom,
			Virtical,
			Horizontal,
			Forward
		}
		/// <summary>
		/// Advanced once per frame by Update. Shake writes MapCamera's shake offsets and focus
		/// moves write its effect offsets, so both can run at the same time without overwriting
		/// each other.
		/// </summary>
		class CameraPerformance
		{
			/// <summary>
			/// Scales a curve shake's sampled value; power-based shakes are not scaled by it.
			/// </summary>
			const float COEF_SHAKE_POWER = 0.7f;
			/// <summary>
			/// Multiplies the shake power for ShakeType.Forward, which is applied as camera
			/// distance rather than position.
			/// </summary>
			const float COEF_SHAKE_POWER_FORWARD = 2.0f;
			/// <summary>
			/// Multiplies the zoom curve's value before it is applied as effect distance.
			/// </summary>
			const float COEF_ZOOM_POWER_FORWARD = 3.0f;
			
			//シェイク変数
			AnimationCurve shakeCurve = null;
			float shakePower = 0.0f;
			float shakeDuration;
			float shakeElapsedTime;
			OverallEffect.ShakeType shakeType;
			bool isShake = false;
			
			//カメラ移動
			AnimationCurve moveOffsetRightCurve;
			AnimationCurve moveOffsetUpCurve;
			AnimationCurve moveOffsetFrontCurve;
			AnimationCurve moveOffsetZoomCurve;
			Quaternion moveOffsetQuaternion;
			float moveOffsetDuration;
			float moveOffsetElapsedTime;
			bool isFocusCamera = false;
			
			//スキルカメラPOS
			GameObject skillCameraRig = null;
			SkillCameraAnimation skillCamera = null;
			/// <summary>
			/// Camera world position captured just before it is parented to the rig, used to place
			/// the camera again when the skill camera ends.
			/// </summary>
			Vector3 beforeSkillCameraPos;
			/// <summary>
			/// Set by MoveSkillPosition and consumed on the next Update, which does the actual
			/// reparenting.
			/// </summary>
			bool movingSkillCameraPos = false;
			Vector3 skillCameraPos = Vector3.zero;
			
			//四角形パーティクルの座標が完全に同じだと、シェーダがおかしくなるため、ずっとぶらしておく。
			bool evenShake = false;
			/// <summary>
			/// Direction stored on an odd step so the following step swings the camera to the
			/// mirrored side.
			/// </summary>
			Vector3 nextShakeDir;
			
			//------------------------
			public void Init()
			{
				//エフェクトを初期化
				shakeCurve = null;
				shakePower = 0.0f;
				//REMARKS:スキル演出のカメラRIG
				if( skillCameraRig == null ) {
					// The rig is loaded and instantiated only the first time; later calls reuse it
					// and just reset its transform and stop its animation.
					GameObject prefab = Resources.Load<GameObject>("MapEngine/SkillCameraRig");
					skillCameraRig = (GameObject)GameObject.Instantiate( prefab );
					// Strips the suffix Unity appends to instantiated copies so the rig keeps the
					// prefab's name.
					skillCameraRig.name = skillCameraRig.name.Replace("(Clone)", string.Empty);
				}
				skillCameraRig.transform.localPosition = Vector3.zero;
				skillCameraRig.transform.localRotation = Quaternion.identity;
				skillCameraRig.transform.localScale = Vector3.one;
				if( skillCamera == null ) {
					skillCamera = skillCameraRig.GetComponent<SkillCameraAnimation>();
				}
				skillCamera.Stop();
				movingSkillCameraPos = false;
				isFocusCamera = false;
				isShake = false;
			}
			
			/// <summary>
			/// Only records the target; the camera moves in UpdateSkillCamera on the next frame.
			/// Does nothing if Init has not yet found the rig's animation.
			/// </summary>
			public void MoveSkillPosition( Vector3 pos)
			{
				if( skillCamera == null ) return;
				
				
				skillCamera.Stop();
				skillCameraPos = pos;
				movingSkillCameraPos = true;
				
				
			}
			
			/// <summary>
			/// Reached through GameState's skill-stop callback. Undoes the reparenting done in
			/// UpdateSkillCamera, puts the camera 4 units along its default forward from the saved
			/// position, and shows field UI again.
			/// </summary>
			public void EndOfMoveSkillPosition()
			{
				MapCamera.Instance.CancelMove();
				MapCamera.Instance.InitParent();
				MapCamera.Instance.SetDefaultRotation();
				MapCamera.Instance.transform.localScale = Vector3.one;
				MapCamera.Instance.transform.position = beforeSkillCameraPos + MapCamera.Instance.transform.forward * 4.0f;
				MapCamera.Instance.EarlyMove();
				
				skillCamera.Stop();
				MapEngine.SharedInstance().IsBillboardSoldier = false;
				
				if (FieldObjectUIContainer.GetInstance() != null)
				{
					FieldObjectUIContainer.GetInstance().ShowAll();
				}
			}
			
			/// <summary>
			/// A curve shake replaces any current shake; its strength comes from the curve alone,
			/// so shakePower is cleared.
			/// </summary>
			public void Shake(AnimationCurve curve, float duration, OverallEffect.ShakeType type)
			{
				//揺れ時間が0以下の場合は何もしない
				if( duration <= 0.0f || MapCamera.Instance == null) {
					return;
				}
				shakeCurve = curve;
				shakePower = 0.0f;
				Shake( duration, type );
			}
			
			/// <summary>
			/// A power shake is ignored while a curve shake is set, since shakeCurve stays non-null
			/// until ResetShake runs when that shake's time is up.
			/// </summary>
			public void Shake(float power, float duration, OverallEffect.ShakeType type)
			{
				//揺れ時間が0以下の場合は何もしない
				if( duration <= 0.0f || MapCamera.Instance == null) {
					return;
				}
				if( shakeCurve != null )
				{
					return;
				}
				shakeCurve = null;
				shakePower = power;
				Shake( duration, type );
			}
			
			/// <summary>
			/// Restarts timing for either kind of shake; evenShake is cleared so the first step
			/// picks a fresh direction.
			/// </summary>
			void Shake(float duration, OverallEffect.ShakeType type)
			{
				shakeDuration = duration;
				shakeElapsedTime = 0.0f;
				shakeType = type;
				evenShake = false;
				isShake = true;
			}
			
			public bool IsFocusingCamera() {
				return isFocusCamera;
			}
			
			/// <summary>
			/// Curves are sampled by elapsed seconds; a non-positive duration leaves any running
			/// focus move untouched.
			/// </summary>
			public void FocusCamera(AnimationCurve right, AnimationCurve up, AnimationCurve front, AnimationCurve zoom, Quaternion quaternion, float duration) {
				if( duration <= 0.0f ) {
					return;
				}
				
				moveOffsetRightCurve = right;
				moveOffsetUpCurve = up;
				moveOffsetFrontCurve = front;
				moveOffsetZoomCurve = zoom;
				moveOffsetQuaternion = quaternion;
				moveOffsetDuration = duration;
				moveOffsetElapsedTime = 0.0f;
				isFocusCamera = true;
			}
			
			//------------------------
			public void Update(float delta)
			{
				UpdateShake(delta);
				UpdateSkillCamera();
				UpdateFocusCamera(delta);
			}
			
			void UpdateSkillCamera()
			{
				if( movingSkillCameraPos )
				{
					MapCamera.Instance.CancelMove();
					
					skillCameraRig.transform.position = skillCameraPos;
					// Only the camera's yaw is used, turned by 180 degrees, so the rig's forward
					// points back toward the camera.
					skillCameraRig.transform.rotation = Quaternion.Euler (0, MapCamera.Instance.transform.eulerAngles.y + 180, 0);
					skillCameraRig.transform.localScale = Vector3.one;
					// Saved before reparenting, while this is still the camera's normal world
					// position.
					beforeSkillCameraPos = MapCamera.Instance.transform.position;
					MapCamera.Instance.SetParent(skillCamera.setCameraParent);
					// Zeroing the local transform snaps the camera onto the rig's camera parent so
					// the rig's animation alone drives it.
					MapCamera.Instance.transform.localPosition = Vector3.zero;
					MapCamera.Instance.transform.localRotation = Quaternion.identity;
					MapCamera.Instance.transform.localScale = Vector3.one;
					MapEngine.SharedInstance().IsBillboardSoldier = true;
					if (FieldObjectUIContainer.GetInstance() != null )
					{
						FieldObjectUIContainer.GetInstance().HideAll();
					}
					skillCamera.Play();
					movingSkillCameraPos = false;
				}
				else if (skillCamera != null )
				{
					// Once started, the skill camera animation follows the game and battle pause
					// flags; a skill stop by itself does not pause it.
					if (OverallEffect.SharedInstance().IsPauseGameOrBattle())
					{
						skillCamera.Pause();
					}
					else if (skillCamera.IsPause())
					{
						skillCamera.Resume();
					}
				}
			}
			
			void UpdateShake(float delta)
			{
				if( isShake )
				{
					// When the game is paused or battle logic skips this frame, the offsets are
					// zeroed and elapsed time is not advanced, so the shake resumes where it left
					// off.
					if( OverallEffect.SharedInstance().CannotUpdateAnimationFrame() ){
						MapCamera.Instance.SetShakeOffsetPosition(Vector3.zero);
						MapCamera.Instance.SetShakeOffsetDistance(0);
						return;
					}
					
					shakeElapsedTime += Time.deltaTime;
					// Inclusive check: a last step still runs on the frame whose elapsed time
					// equals the duration exactly.
					if( shakeDuration >= shakeElapsedTime ) {
						float power;
						if( shakeCurve != null ) {
							power = shakeCurve.Evaluate(shakeElapsedTime) * COEF_SHAKE_POWER;
						} else {
							// normalized falls from near 1 to 0 over the shake, so sin fades the
							// power to zero at the end; e.g. power 1, duration 1, elapsed 0.5
							// gives normalized 0.5, exp(-0.05)≈0.95, sin(0.5)≈0.48, about 0.46.
							float normalized = (shakeDuration - shakeElapsedTime) / shakeDuration;
							power = shakePower * Mathf.Exp(-0.1f * normalized) * Mathf.Sin( normalized );
						}
						
						Vector3 addPos = new Vector3(0,0,0);
						float addForward = 0;
						switch(shakeType)
						{
						case ShakeType.Horizontal:
							// Odd steps pick an offset and store its mirror; even steps apply the
							// mirror times the current power, e.g. power 0.4 gives (0.2, 0, -0.2)
							// then (-0.2, 0, 0.2).
							if( evenShake )
							{
								addPos = (nextShakeDir) * power;
							}
							else
							{
								addPos = new Vector3( power/2, 0, -power/2);
								nextShakeDir = new Vector3(-0.5f, 0, 0.5f);
							}
							break;
						case ShakeType.Virtical:
							if( evenShake )
							{
								addPos = (nextShakeDir) * power;
							}
							else
							{
								addPos = new Vector3( power/2, 0, power/2);
								nextShakeDir = new Vector3(-0.5f, 0, -0.5f);
							}
							break;
						case ShakeType.Forward:
							// Alternates the view distance between minus and plus twice the power;
							// the position offset stays zero.
							if( evenShake )
							{
								addForward = power * COEF_SHAKE_POWER_FORWARD;
							}
							else
							{
								addForward = -1.0f * power * COEF_SHAKE_POWER_FORWARD;
							}
							break;
						case ShakeType.Ramdom:
						default:
							if( evenShake )
							{
								addPos = (nextShakeDir) * power;
							}
							else
							{
								// Range with ints excludes the upper bound, so n is 0 to 999 and
								// each of the four directions has a one-in-four chance.
								int n = UnityEngine.Random.Range(0,1000);
								if( n < 250 )
								{
									addPos = new Vector3( power, 0, 0);
									nextShakeDir = new Vector3(-1.0f, 0, 0);
								}
								else if( n < 500 )
								{
									addPos = new Vector3( 0, 0, power);
									nextShakeDir = new Vector3(0, 0, -1.0f);
								}
								else if( n < 750 )
								{
									addPos = new Vector3( power/2, 0, -power/2);
									nextShakeDir = new Vector3(-0.5f, 0, 0.5f);
								}
								else
								{
									addPos = new Vector3( power/2, 0, power/2);
									nextShakeDir = new Vector3(-0.5f, 0, -0.5f);
								}
							}
							break;
						}
						// Flipped after every applied step, so odd and even steps alternate frame
						// by frame.
						evenShake = !evenShake;
						MapCamera.Instance.SetShakeOffsetPosition(addPos);
						MapCamera.Instance.SetShakeOffsetDistance(addForward);
					}
					else
					{
						ResetShake();
					}
				}
			}
			
			/// <summary>
			/// Clears the curve as well, which lets power shakes through again.
			/// </summary>
			void ResetShake()
			{
				MapCamera.Instance.SetShakeOffsetPosition(Vector3.zero);
				MapCamera.Instance.SetShakeOffsetDistance(0);
				shakeCurve = null;
				shakePower = 0.0f;
				isShake = false;
			}
			
			void UpdateFocusCamera(float delta)
			{
				if(isFocusCamera)
				{
					// Unlike the shake, a skipped frame leaves the last focus offset in place
					// rather than zeroing it.
					if( OverallEffect.SharedInstance().CannotUpdateAnimationFrame() )
					{
						return;
					}
					
					moveOffsetElapsedTime += Time.deltaTime;
					if( moveOffsetDuration >= moveOffsetElapsedTime ) {
						// The right, up and front curves form a local offset that the stored
						// rotation turns before it is applied.
						Vector3 offset = new Vector3(moveOffsetRightCurve.Evaluate(moveOffsetElapsedTime), moveOffsetUpCurve.Evaluate(moveOffsetElapsedTime), moveOffsetFrontCurve.Evaluate(moveOffsetElapsedTime));
						MapCamera.Instance.SetEffectOffsetPosition( moveOffsetQuaternion * offset );
						MapCamera.Instance.SetEffectOffsetDistance(moveOffsetZoomCurve.Evaluate(moveOffsetElapsedTime) * COEF_ZOOM_POWER_FORWARD);
					}
					else
					{
						MapCamera.Instance.SetEffectOffsetPosition(Vector3.zero);
						MapCamera.Instance.SetEffectOffsetDistance(0);
						isFocusCamera = false;
					}
				}
			}
			
			void ResetFocusCamera()
			{
				MapCamera.Instance.SetEffectOffsetPosition(Vector3.zero);
				MapCamera.Instance.SetEffectOffsetDistance(0);
				isFocusCamera = false;
			}

			/// <summary>
			/// Zeroes both offset channels and stops any shake or focus move; the skill camera is
			/// left as it is.
			/// </summary>
			public void Reset()
			{
				ResetShake();
				ResetFocusCamera();
			}
		}

		/// <summary>
		/// Update must run every frame for slows and skill stops to end and for the frame-skip
		/// counter to advance.
		/// </summary>
		class GameState
		{
			AnimationCurve slowCurve = null;
			float slowPower;
			/// <summary>
			/// The wanted speed, kept apart from Time.timeScale so a game pause, which sets
			/// Time.timeScale to 0, can restore it.
			/// </summary>
			float timeScale;
			/// <summary>
			/// Accumulates timeScale each frame; below speed 1, battle logic runs only on frames
			/// where it has reached 1.
			/// </summary>
			float updateTime= 0.0f;
			public bool pauseGame = false;
			public bool pauseBattle = false;
			public bool skillStop = false;
			public bool isPlayersSkill = false;
			float skillStopTime = 0.0f;
			bool isSlow = false;
			float slowDuration;
			float elapsedTimeOfSlow;
			/// <summary>
			/// Called once when a slow ends, then cleared.
			/// </summary>
			Action slowEndFunc = null;
			/// <summary>
			/// While set, StartSlow refuses any new slow until EndSlow.
			/// </summary>
			bool exclusiveSlow = false;
			Action skillStopEndFunc = null;
			
			
			//------------------------
			public void Init()
			{
				timeScale = 1.0f;
				Time.timeScale = timeScale;
				pauseGame = false;
				pauseBattle = false;
				skillStop = false;
				isPlayersSkill = false;
				isSlow = false;
				exclusiveSlow = false;
				slowEndFunc = null;
				skillStopEndFunc = null;
			}
			
			public void Update(float delta)
			{
				// Nothing advances during a game pause or a battle pause; a skill stop alone does
				// not stop slow motion.
				if(!pauseGame && !pauseBattle)
				{
					if( isSlow )
					{
						elapsedTimeOfSlow += delta;
						if( elapsedTimeOfSlow > slowDuration )
						{
							EndSlow();
						}
						else if( slowCurve != null )
						{
							// The curve is sampled in seconds and clamped to at least 0.01, since
							// SetTimeScale ignores values of 0 or less; false keeps the frame-skip
							// counter running.
							SetTimeScale( Mathf.Clamp(slowCurve.Evaluate(elapsedTimeOfSlow), 0.01f, 1.0f), false );
						}
						else
						{
							// Without a curve, speed eases linearly from slowPower back to 1, e.g.
							// slowPower 0.2, duration 2, 1 second in gives 0.6.
							SetTimeScale( Mathf.Clamp(Mathf.Lerp(slowPower, 1.0f, (elapsedTimeOfSlow/slowDuration)), 0.01f, 1.0f),false );
						}
					}
					if( skillStop )
					{
						// Counted in scaled delta, so a slowed game makes the stop last longer in
						// real seconds.
						skillStopTime -= delta;
						if( skillStopTime <= 0.0f )
						{
							EndSkillStop();
						}
					}
					
					//compensation global speed.
					if (!skillStop)
					{
						// The counter is frozen during a skill stop, so the frame-skip pattern
						// continues where it left off.
						if(updateTime >= 1.0f)
						{
							// Keeps only the fraction above whole frames; e.g. at timeScale 0.3
							// the counter goes 0.3, 0.6, 0.9, 1.2 (an update frame), then 0.2 +
							// 0.3 = 0.5. Floor is at least 1 here, so the modulo is never by zero.
							updateTime = updateTime%Mathf.Floor(updateTime);
						}
						updateTime += timeScale;
					}
				}
			}
			
			public bool IsSlow()
			{
				return isSlow;
			}
			
			public void Pause()
			{
				// Only the engine scale is zeroed; timeScale is kept for Resume.
				if( !pauseGame )
				{
					Time.timeScale = 0.0f;
					pauseGame = true;
				}
			}

			public void Resume()
			{
				if( pauseGame )
				{
					Time.timeScale = timeScale;
					pauseGame = false;
				}
			}

			public void SetTimeScale(float ts, bool clearUpdateTime = true)
			{
				// Values of 0 or less are ignored; during a game pause the new speed is only
				// stored and takes effect on Resume.
				if( ts > 0.0f )
				{
					if (clearUpdateTime)
					{
						updateTime = 0.0f;
					}
					timeScale = ts;
					if( !pauseGame )
					{
						Time.timeScale = timeScale;
					}
				}
			}

			public bool IsUpdateFrame()
			{
				// At normal or faster speed every frame is an update frame.
				return (timeScale >= 1.0f || updateTime >= 1.0f);
			}
			
			public float GetTimeScale()
			{
				return timeScale;
			}
			
			public void StartSlow(AnimationCurve curve, float duration, bool exclusive, Action endCallBack)
			{
				// A null curve is ignored, and so is any request while an exclusive slow runs; a
				// running non-exclusive slow is replaced, callback included.
				if (curve != null && exclusiveSlow == false) {
					slowCurve = curve;
					isSlow = true;
					slowDuration = duration;
					elapsedTimeOfSlow = 0.0f;
					exclusiveSlow = exclusive;
					slowEndFunc = endCallBack;
				}
			}
			
			public void StartSlowFadeOut(float value, float duration)
			{
				// Only starts when no slow is active, and does not touch the exclusive flag or
				// callback.
				if (!isSlow) {
					slowPower = value;
					slowCurve = null;
					isSlow = true;
					slowDuration = duration;
					elapsedTimeOfSlow = 0.0f;
				}
			}

			public void EndSlow()
			{
				isSlow = false;
				exclusiveSlow = false;
				// Restores full speed and resets the frame-skip counter.
				SetTimeScale(1.0f);
				if( slowEndFunc != null )
				{
					// The field is cleared before the call so the callback can start a new slow
					// without it being wiped afterwards.
					Action func = slowEndFunc;
					slowEndFunc = null;
					func();
				}
			}
			
			public void StartSkillStop(bool isPlayer, Action endCallback = null)
			{
				// A second request during a running stop is ignored, keeping the first one's
				// length and callback.
				if( !skillStop )
				{
					skillStop = true;
					isPlayersSkill = isPlayer;
					
					if( isPlayer )
					{
						skillStopTime = OverallEffect.PLAYERS_SKILL_STOP_DURATION;	
					}
					else
					{
						skillStopTime = OverallEffect.SKILL_STOP_DURATION;
					}
					// Called after skillStop is set, since it checks that flag.
					PauseGlobalEffects();
					skillStopEndFunc = endCallback;
				}
			}

			public void EndSkillStop()
			{
				if( skillStop )
				{
					skillStop = false;
					isPlayersSkill = false;
					ResumeGlobalEffects();
					if( skillStopEndFunc != null )
					{
						skillStopEndFunc();
					}
				}
			}

			public void PauseBattle()
			{
				if ( !pauseBattle )
				{
					pauseBattle = true;
					PauseGlobalEffects();
				}
			}

			public void ResumeBattle()
			{
				if ( pauseBattle )
				{
					pauseBattle = false;
					ResumeGlobalEffects();
				}
			}
			
			void PauseGlobalEffects()
			{
				// Battle pause and skill stop share one effect pause, and ResumeGlobalEffects
				// waits until both flags are clear, so overlapping reasons keep effects paused
				// until the last one ends.
				if (pauseBattle || skillStop)
				{
					GlobalEffectPlayer.SharedInstance().PauseAllEffect();
					GlobalEffectPlayer.SharedInstance().PauseAllBullet();
				}
			}
			
			void ResumeGlobalEffects()
			{
				if (!pauseBattle && !skillStop)
				{
					GlobalEffectPlayer.SharedInstance().ResumeAllEffect();
					GlobalEffectPlayer.SharedInstance().ResumeAllBullet();
				}
			}
		}
		//--------------------------------------------------------

		private static OverallEffect instance = null;

		//-------------------------------------------------------
		// Function
		//-------------------------------------------------------
		public static OverallEffect SharedInstance() {
			// Found lazily by tag and cached; returns null while no tagged object with this
			// component exists.
			if(instance == null) {
				
				GameObject obj = GameObject.FindWithTag("OverallEffect");
				if(obj != null) {
					instance = obj.GetComponent<OverallEffect>();
				}
			}
			return instance;
		}
		
		public static bool ExistsInstance() {
			return instance != null;
		}
		
		/// <summary>
		/// Destroys the whole GameObject and drops the cache, so the next SharedInstance searches
		/// again.
		/// </summary>
		public static void DestroyInstance() {
			if(instance != null) {
				GameObject.Destroy(instance.gameObject);
			}
			instance = null;
		}
		
		/// <summary>
		/// Returns to speed 1 with no pauses, clears shake and focus flags, removes weather, resets
		/// filter and heat haze and clears the battle flags. The first call also creates the skill
		/// camera rig.
		/// </summary>
		public void Refresh() {
			if(postEffect != null) {
				postEffect.Init();
				postEffect.StopDistortion();
			}
			if(overallColor != null) {
				overallColor.Init ();
			}
			if(ambientColor != null) {
				ambientColor.Init ();
			}
			gameState.Init();
			cameraPerformance.Init();
			if( weather != null ) {
				weather.Destory();
				weather = null;
			}
			weatherNumber = 0;
			ResetFilter();
			ResetHeatHaze();
			isDistortion = false;
			isBattleEndPrev = false;
			IsBattleEnd = false;
			IsPlayingBattlePerformance = false;
		}
		

		public void PlayFlash(AnimationCurve values, float duration, Color color, bool isForce = false) {
			overallColor.Play (values, duration, color, isForce);
		}
		
		public void PlayFlashFade(float values, float duration, Color color, bool isForce = false) {
			overallColor.PlayFadeOut (values, duration, color, isForce);
		}
		
		

		private static readonly Color blackOutColor = Color.black;
		/// <summary>
		/// A background fade to black; ratio and duration go straight to ambientColor.
		/// </summary>
		public void PlayBlackOut(float retio, float duration) {
			PlayBGFade(blackOutColor, retio, duration);
		}

		public void PlayBGFade(Color col, float retio, float duration) {
			ambientColor.Play (col, retio, duration);
		}

		public void PlayShake(AnimationCurve curve, float duration, OverallEffect.ShakeType type) {
			cameraPerformance.Shake( curve, duration, type );
		}

		public void PlayShake(float power, float duration, OverallEffect.ShakeType type) {
			cameraPerformance.Shake( power, duration, type );
		}

		public void PlayMoveCamera(AnimationCurve right, AnimationCurve up, AnimationCurve front, AnimationCurve zoom, Quaternion quaternion, float duration) {
			cameraPerformance.FocusCamera(right, up, front, zoom, quaternion, duration);
		}

		/// <summary>
		/// Ignored while any skill stop runs. The stop's end callback restores the camera, and the
		/// move to pos takes effect on the next Update.
		/// </summary>
		public void PlayerSkillStop(bool isPlayer, Vector3 pos) {
			if( gameState.skillStop ) {
				return;
			}
			gameState.StartSkillStop(isPlayer, EndOfSkillStop);
			
			cameraPerformance.MoveSkillPosition(pos);
		}
		
		public void EndOfSkillStop() {
			cameraPerformance.EndOfMoveSkillPosition();
		}

		/// <summary>
		/// A skill stop with no camera move and no end callback, using the non-player length.
		/// </summary>
		public void SkillStop() {
			gameState.StartSkillStop(false);
		}

		public void BossKilled(Action endCallback) {
			// The flash outlasts the slow by one second. The slow is exclusive, so other slow
			// requests are refused until it ends and endCallback runs.
			PlayFlash (BattleEndFlashOfWin, BattleEndDurationOfWin+1.0f, FlashColorOfWin);
			PlaySlow (BattleEndSpeedOfWin, BattleEndDurationOfWin, true, endCallback);
			// IsBattleEnd turns true at the end of this component's next Update, through
			// isBattleEndPrev.
			isBattleEndPrev = true;
			IsBattleEnd = false;			
		}
		

		/// <summary>
		/// Same sequence as BossKilled with the losing curves, colour and duration; here the flash
		/// and slow last equally long.
		/// </summary>
		public void LastPlayerKilled(Action endCallback) {
			PlayFlash (BattleEndFlashOfLose, BattleEndDurationOfLose, FlashColorOfLose);
			PlaySlow (BattleEndSpeedOfLose, BattleEndDurationOfLose, true, endCallback);

		
			isBattleEndPrev = true;
			IsBattleEnd = false;
		}

		public void PlaySlow(AnimationCurve curve , float duration, bool exclusive = false, Action endCallback = null) {
			gameState.StartSlow(curve, duration, exclusive, endCallback);
		}

		public void PlaySlowFade(float value , float duration) {
			gameState.StartSlowFadeOut(value, duration);
		}

		public void PauseGame() {
			gameState.Pause();
		}
		
		public void ResumeGame() {
			gameState.Resume();
		}

		public void PauseBattle() {
			gameState.PauseBattle();
		}
		
		public void ResumeBattle() {
			gameState.ResumeBattle();
		}

		public void ChangeGameSpeed(float ratio) {
			gameState.SetTimeScale (ratio);
		}
		
		public void ResetGameSpeed() {
			gameState.SetTimeScale (1);
		}
		
		/// <summary>
		/// False during a battle pause, a skill stop, or a skipped slow-motion frame; a game pause
		/// alone does not make it false.
		/// </summary>
		public bool CanUpdateBattleLogic() {
			return !IsPauseBattleOrActiveSkill() && gameState.IsUpdateFrame();
		}
		
		/// <summary>
		/// Blocked only by a skill stop that belongs to a player.
		/// </summary>
		public bool CanUpdateBattleCameraPos()
		{
			return !IsPauseByPlayersActiveSkill();
		}
		
		/// <summary>
		/// Used by the camera helper to hold shake and focus steps; true during a game pause,
		/// battle pause, skill stop or skipped frame.
		/// </summary>
		public bool CannotUpdateAnimationFrame()
		{
			return SharedInstance().IsPauseGame() || !(SharedInstance().CanUpdateBattleLogic());
		}

		public bool IsPause() {
			return IsPauseGame () || IsPauseBattle () || IsPauseByActiveSkill (); 
		}
		
		public bool IsPauseGameOrBattle() {
			return IsPauseGame () || IsPauseBattle (); 
		}
		
		public bool IsPauseBattleOrActiveSkill() {
			return IsPauseBattle () || IsPauseByActiveSkill (); 
		}

		public bool IsPauseGame() {
			return gameState.pauseGame;
		}
		
		public bool IsPauseBattle() {
			return gameState.pauseBattle;
		}

		public bool IsPauseByActiveSkill() {
			return gameState.skillStop;
		}

		public bool IsPauseByPlayersActiveSkill() {
			return gameState.skillStop && gameState.isPlayersSkill;
		}
		
		/// <summary>
		/// True for any running slow, not only one started by BossKilled or LastPlayerKilled.
		/// </summary>
		public bool IsBattleFinishSlow() {
			return gameState.IsSlow ();
		}
		
		public float GetGameSpeed() {
			return gameState.GetTimeScale ();
		}



		public void ResetFilter() {
			if(postEffect != null) {
				postEffect.ResetFilter();
			}
		}
		

		public void ChangeFilter(int number) {
			if(postEffect != null) {
				postEffect.ChangeFilter(number);
			}
		}

		public Camera GetPostEffectCamera() {
			if(postEffect == null) {
				return null;
			}
			return postEffect.GetCamera();
		}


		/// <summary>
		/// Removes the current weather first. A number of 0 or less means none; weatherNumber keeps
		/// the requested number even if its prefab is missing or lacks a WeatherController.
		/// </summary>
		public void SetWeather(int number) {
			if( weather != null ) {
				weather.Destory();
				weather = null;
			}
			weatherNumber = number;
			if( weatherNumber <= 0 ) {
				return;
			}
			
			// Prefabs are looked up by number, e.g. 3 loads Stages/weather_3.
			GameObject prefab = Resources.Load<GameObject>("Stages/weather_"+weatherNumber);
			if( prefab == null ) {
				return;
			}
			
			GameObject obj = GameObject.Instantiate(prefab) as GameObject;
			weather = obj.GetComponent<WeatherController>();
			if( weather == null ) {
				Debug.LogError("Please attach WeatherController. Prefab name is weather_"+weatherNumber);
				GameObject.Destroy(obj);
			} else {
				obj.name = obj.name.Replace("(Clone)", string.Empty);
				// The weather is set up under the post-effect object when there is one, otherwise
				// under this object.
				if( postEffect != null ) {
					weather.Init(postEffect.transform);
				} else {
					weather.Init(this.transform);
				}
			}
		}
		
		public int GetWeatherNumber() {
			return weatherNumber;
		}


		public void SetHeatHaze(int number) {
			if(postEffect != null) {
				postEffect.ChangeHeatHazePattern(number);
			}
		}
		
		public void ResetHeatHaze() {
			SetHeatHaze(0);
		}


		/// <summary>
		/// Weather is hidden and distortion stopped; EndBattlePerformance shows weather again but
		/// does not restart distortion.
		/// </summary>
		public void StartBattlePerformance() {
			HiddenWeather();
			StopDistortion();
			IsPlayingBattlePerformance = true;
		}
		
		public void EndBattlePerformance() {
			ShownWeather();
			IsPlayingBattlePerformance = false;
		}

		public void ShownWeather() {
			if( weather != null ) {
				weather.Shown();
			}
		}
		
		public void HiddenWeather() {
			if( weather != null ) {
				weather.Hidden();
			}
		}
		

		
		public void ShownCapturedTexture() {
			if(postEffect != null) {
				postEffect.ShownCapturedTexture();
			}
		}
		
		public void HiddenCapturedTexture() {
			if(postEffect != null) {
				postEffect.HiddenCapturedTexture();
			}
		}

		
		
		public void PlayDistortion() {
			// isDistortion keeps repeated calls from restarting the effect; StopDistortion only
			// acts after a PlayDistortion.
			if(postEffect != null && isDistortion == false) {
				postEffect.PlayDistortion();
				isDistortion = true;
			}
		}
		
		public void StopDistortion() {
			if(postEffect != null && isDistortion) {
				postEffect.StopDistortion();
				isDistortion = false;
			}
		}
		
		
		
		/// <summary>
		/// Does nothing, and never calls callback, when there is no post effect.
		/// </summary>
		public void CapturedSprite(Action<Sprite> callback, int downScale, int blurCount = 0) {
			if(postEffect != null) {
				postEffect.CapturedSprite (callback, downScale, blurCount);
			}
		}

		/// <summary>
		/// Camera effects are stepped before game state, so they see the pause and frame-skip
		/// values from the previous frame's GameState.Update.
		/// </summary>
		void Update () {


			UpdateTransform();
			
			
			float delta = Time.deltaTime;
			
			cameraPerformance.Update(delta);
			gameState.Update(delta);

			//戦闘終了直前に戦闘終了演出開始の記録をしてたら、戦闘終了演出をプレイヤー側に知らせる
			if (isBattleEndPrev == true) {
				IsBattleEnd = true;
				isBattleEndPrev = false;
			}
		}
		
		public void UpdateTransform() {
			if(Camera.main != null ) {
				// Places this object just past the near clip plane along the camera's view, e.g.
				// near plane 0.3 gives 0.4 units ahead.
				Vector3 forwardVector = Camera.main.transform.forward * (Camera.main.nearClipPlane + CAMERA_FORWARD_OFFSET);
				transform.position = Camera.main.transform.position + forwardVector;
			}
		}

		public void ResetFlash()
		{
			if(overallColor != null) 
			{
				overallColor.Reset();
			}
		}
		public void ResetAmbientColor()
		{
			if(ambientColor != null) 
			{
				ambientColor.Reset();
			}
		}

		public void ResetCameraPerformance()
		{
			cameraPerformance.Reset();
		}



		/// <summary>
		/// The flash and fade methods call overallColor and ambientColor without checks, so those
		/// must be assigned before use; other uses check for null.
		/// </summary>
		public PostEffect postEffect;
		public OverallColor overallColor;
		public AmbientColor ambientColor;
		


		public Color FlashColorOfWin = Color.white;

		/// <summary>
		/// Speed curve for the winning slow, sampled in seconds and clamped to 0.01..1.
		/// </summary>
		public AnimationCurve BattleEndSpeedOfWin;
		public float BattleEndDurationOfWin = 2.0f;
		public AnimationCurve BattleEndFlashOfWin;
		

		public Color FlashColorOfLose = Color.red;
		public AnimationCurve BattleEndSpeedOfLose;
		public float BattleEndDurationOfLose = 2.0f;
		public AnimationCurve BattleEndFlashOfLose;
		
		/// <summary>
		/// Created with the component; both helpers are reset by Refresh.
		/// </summary>
		GameState gameState = new GameState();

		CameraPerformance cameraPerformance = new CameraPerformance();
		
		WeatherController weather = null;
		int weatherNumber = 0;
		
		bool isDistortion = false;
		
		/// <summary>
		/// Set by BossKilled or LastPlayerKilled and turned into IsBattleEnd by Update, so the
		/// public flag only changes at the end of an Update call.
		/// </summary>
		bool isBattleEndPrev = false;
		public bool IsBattleEnd = false;
		public bool IsPlayingBattlePerformance = false;

	}
}
