/*
 * Runs one battle by stepping a native engine through its NoranecoPlugin base and mirroring the
 * results into MapEngine for display. InitializeNoraneco pins an object array and passes its
 * address and four random seeds to Init. It then reads the deck and status and sets up MapEngine
 * and the camera. StartBattle must be called before Update does anything. Each Update replays
 * buffered input inside its step loop, runs the native job, reads status and objects back, clears
 * the buffer, then renders and checks whether the battle has ended.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Jalsato.Service.Noraneco.Map;


namespace Jalsato
{
	namespace Service
	{
		namespace Noraneco
		{
			public class BattleEngine : NoranecoPlugin
			{
				/// <summary>
				/// Kinds of player input that can be buffered between Updates; DequeueAction maps
				/// each one to a single plugin call.
				/// </summary>
				public enum QueuingActionType
				{
					NormalAttack,       // 普通攻撃
					NormalAttackIMM,    // 普通攻撃(ディレイなし)
					SpecialAttack,      // 任意攻撃[animation 0 ~ 2]
					ActiveSkill,        // アクティブスキル
					Dodge,              // 移動(回避)
				}

				/// <summary>
				/// One buffered input: index is read only for SpecialAttack, and direction only for
				/// Dodge.
				/// </summary>
				public class ActionQueue{
					public QueuingActionType actiontype;
					public int playerId;
					public int index;
					public UnityEngine.Vector3 direction;
				}

				public static float OffsetTestPosition = 0.55f;
				private static readonly Vector3 normalizeDir = new Vector3(1f, 1f, 0f);
				private const float PLAYER_OFFSET_POSITION = 1.15f;
				/// <summary>
				/// Running surplus (positive) or deficit (negative) of logic steps, measured in
				/// target-rate frames, carried between Updates while the player attacks and reset
				/// to zero otherwise.
				/// </summary>
				private float behindUpdateFrame = 0f;

				// マルチバトルの上限。
				public const int MAX_OBJECTS_MULTIBATTLE = 1500;
				public const int MAX_PROJECTILES = 50;	// 最大投射物数

				public BattleInfo battleInfo { get; private set; }

				/// <summary>
				/// Buffer the native side fills with map objects; status.numObjects says how many
				/// leading entries are valid.
				/// </summary>
				private MapObject[] objectArray;
				/// <summary>
				/// Keeps objectArray at a fixed address while the native plugin writes to it;
				/// released in Destroy.
				/// </summary>
				private GCHandle objectArrayH;
				/// <summary>
				/// Latest snapshot from GetStatus, refreshed on every step of Update's loop.
				/// </summary>
				private NoranecoPlugin.Status status = new NoranecoPlugin.Status();

				private BattleController battleController;
				private bool started = false;

				public bool Done { get; private set; }
				public Deck BattleDeck;
				public int Speed { get; set; }				// バトルスピード
				public int AppFrame { get; private set; }	// アプリ側のフレーム
				public int PluginFrame { get; private set; }	// プラグイン側のフレーム
				public int ItemCount
				{
					get
					{
						return status.commonTreasureCount + status.weaponTreasureCount;
					}
				}

				/// <summary>
				/// Inputs buffered since the last Update; they are replayed on each loop step and
				/// cleared once the loop ends.
				/// </summary>
				private List<ActionQueue> actionQueues = new List<ActionQueue>(); 

				private bool isDestroied = false;

				private bool pause_ = false;
				public bool pause
				{
					get
					{
						return pause_;
					}
					set
					{
						// Effects are paused or resumed only on a real change, so setting the same
						// value twice does not repeat the call.
						if (pause_ != value) {
							if (value) {
								OverallEffect.SharedInstance().PauseBattle();
							} else {
								OverallEffect.SharedInstance().ResumeBattle();
							}
						}
						pause_ = value;
					}
				}

				public static void DestroyInstance()
				{
					if (instance != null)
						instance.Destroy();
				}

				public void StartBattle() {
					// A second call only logs; the counters are still reset and the battle
					// proceeds.
					if (started) {
						Debug.LogError ("Battle Started twice.");
					}
					AppFrame = 0;
					PluginFrame = 0;
					behindUpdateFrame = 0f;
					started = true;
				}

				public int InitializeNoraneco(BattleInfo info, BattleController battleController)
				{
					this.battleController = battleController;
					battleInfo = info;

					var userId = NoranecoMain.Instance.UserId;

					objectArray = new MapObject[MAX_OBJECTS_MULTIBATTLE];
					// Pinned so AddrOfPinnedObject can be handed to Init, together with the same
					// capacity used for the array length.
					objectArrayH = GCHandle.Alloc(objectArray, GCHandleType.Pinned);

					int[] seeds = {
						Random.Range(0, int.MaxValue),
						Random.Range(0, int.MaxValue),
						Random.Range(0, int.MaxValue),
						Random.Range(0, int.MaxValue),
					};

					int questId = info.GetQuestId();
					// The stage is created before Init.
					MapEngine.SharedInstance().CreateStage(info);
					var ret = Init(userId, questId, info.GetDifficulty(), info.serverJson, info.stageJson, info.groundsJson, seeds[0], seeds[1], seeds[2], seeds[3], MAX_OBJECTS_MULTIBATTLE,
					               objectArrayH.AddrOfPinnedObject());
					// A nonzero result from Init is returned unchanged, and the deck, status and
					// MapEngine are then left unset.
					if (ret != 0)
						return ret;
					
					InitializeCommon(info);
					return 0;
				}

				/// <summary>
				/// Runs only after a successful Init: reads the deck and first status, gives
				/// MapEngine the object buffer with no projectiles (null array, count 0), and
				/// places the camera.
				/// </summary>
				void InitializeCommon(BattleInfo info)
				{
					BattleDeck = new Deck();
					GetDeck(ref BattleDeck);
					GetStatus(ref status);

					ProjectileObject[] projectileArray = null;
					MapEngine.SharedInstance().Init(ref objectArray, status.numObjects, ref projectileArray, 0, status.playerCharacterMapObjectId, GetAttackArea());
					SetStartCameraPosition();
					AppFrame = 0;
					PluginFrame = 0;
				}

				void SetStartCameraPosition()
				{
					MapCamera.Instance.SetZoomForNoramalBattle();
					
					Vector3 pos = Vector3.zero;
					MapEngine.SharedInstance().GetControlCharacterPosition(ref pos);
					Vector3 dir = Vector3.zero;
					MapEngine.SharedInstance().GetControlCharacterDirection(ref dir);
					// The x and z offset grows with how much the character faces along (1,1,0):
					// facing (1,0,0) gives 1*0.55+1.15 = 1.7, and facing (-1,-1,0) gives
					// -2*0.55+1.15 = 0.05.
					float l = Vector3.Dot(dir, normalizeDir) * OffsetTestPosition + PLAYER_OFFSET_POSITION;

					// A zero position is treated as not yet available, and the camera is left
					// where it is.
					if (pos != Vector3.zero) {
						MapCamera.Instance.SetCameraPosition(new Vector3(pos.x + l, pos.y, pos.z + l));
					}
				}
				
				/// <summary>
				/// Uses the same offset as SetStartCameraPosition, but moves the camera instead of
				/// placing it and leaves the zoom alone.
				/// </summary>
				void UpdateCameraPosition()
				{
					Vector3 pos = Vector3.zero;
					MapEngine.SharedInstance().GetControlCharacterPosition(ref pos);
					Vector3 dir = Vector3.zero;
					MapEngine.SharedInstance().GetControlCharacterDirection(ref dir);
					float l = Vector3.Dot(dir, normalizeDir) * OffsetTestPosition + PLAYER_OFFSET_POSITION;

					if (pos != Vector3.zero) {
						MapCamera.Instance.Move(new Vector3(pos.x + l, pos.y, pos.z + l), null);
					}
				}
	
				/// <summary>
				/// isDestroied is set first so any later Update returns at once; the pinned handle
				/// is freed only after base.Destroy.
				/// </summary>
				public void Destroy()
				{
					isDestroied = true;
					MapEngine.DestroyInstance();
					base.Destroy();
					objectArrayH.Free();
				}

				public override void Update()
				{
					if (started == false || isDestroied) {
						return;
					}
					if (OverallEffect.ExistsInstance() && OverallEffect.SharedInstance().IsPauseGame()) {
						return;
					}

					// Logic advances only when not paused and, if OverallEffect exists, when it
					// allows it; without OverallEffect one step runs per call.
					var logicUpdate = !pause;
					var updateTime = 1;
					if (OverallEffect.ExistsInstance()) {
						logicUpdate = !pause && OverallEffect.SharedInstance().CanUpdateBattleLogic ();
						updateTime = GetUpdateFrameNumber (logicUpdate);
					}
					int speed = Speed;
					int count = 0;
					// Runs max(updateTime, Speed) steps unless StoreParameter ends it early; with
					// updateTime 3 and Speed 1 it runs three steps.
					while (updateTime > 0 || speed > 0) {	// Battle speed.
						speed --;
						updateTime--;

						// アクションのキュー実行
						if (battleController != null && NoranecoMain.Instance != null)
						{
							// Movement from the grid direction and all buffered actions are sent
							// again on every step, and count tells DequeueAction which step this
							// is.
							Move(NoranecoMain.Instance.UserId, battleController.GetGridDirection());
							DequeueAction(count);
							count++;
						}

						// When logic is held, the loop still reads status back, but the native job
						// does not advance.
						if (logicUpdate) {
							base.Update();									// Process native jobs.
						}

						GetStatus(ref status);
						
						PluginFrame = status.frame;							// Store frame info.
						AppFrame = PluginFrame;

						// A true result from StoreParameter ends the loop after this step.
						if (logicUpdate && MapEngine.SharedInstance().StoreParameter(ref objectArray, status.numObjects)) {
							break;										// Update if time proceeded.
						}
					}

					// key queue clear.
					ClearQueuingAction();

					// Rendering uses the status left by the last loop step, again with no
					// projectiles.
					ProjectileObject[] projectileArray = null;
					MapEngine.SharedInstance().Update(ref objectArray, status.numObjects, ref projectileArray, 0, status.playerCharacterMapObjectId, GetHitInfo(), GetFieldEffectInfo(), GetPassiveSkillInfo(), GetAttackArea());	// Present rendering.

					if (OverallEffect.ExistsInstance() && OverallEffect.SharedInstance().CanUpdateBattleCameraPos()) {
						UpdateCameraPosition();
					}
					// Any state other than InBattle or Initial ends the battle; Update keeps
					// running after Done is set.
					if (status.state != NoranecoPlugin.Status.State.InBattle && status.state != NoranecoPlugin.Status.State.Initial) {	// Judge.
						Done = true;
						return;
					}
				}

				/// <summary>
				/// Returns how many logic steps to run this frame and also sets MapEngine's game
				/// speed.
				/// </summary>
				int GetUpdateFrameNumber(bool updateLogic) {
					int updateFrameRate = 1;
					if (updateLogic && MapEngine.SharedInstance().IsPlayerAttacking()) {
						float targetMaxUpdateFrame = 10f;
						// 浮動小数点の誤差で抜けなどが出ないように、誤差が出易いminとmaxを生成する。(絶対値計算)
						float maxDeltaTime = Time.deltaTime * Application.targetFrameRate;
						float targetFrameRate = Mathf.Round (maxDeltaTime);		// 本来、更新したほうがよいフレーム。
						float behindDeltaTime = targetFrameRate - maxDeltaTime;
						// Spike対策
						if (maxDeltaTime > targetMaxUpdateFrame) {
							behindDeltaTime -= (targetFrameRate - targetMaxUpdateFrame);
							targetFrameRate = targetMaxUpdateFrame;
						}
						// 誤差で後発遅れ、先行遅れが出ないようにマージンを設ける。.
						if (Mathf.Abs (behindDeltaTime) >= 0.2f) {
							behindUpdateFrame += behindDeltaTime;
						}
						// Corrections apply only when the carried error reaches a whole frame and
						// this frame was not capped.
						if ((targetFrameRate < targetMaxUpdateFrame) && (Mathf.Abs (behindUpdateFrame) >= 1f)) {
							if (behindUpdateFrame >= 0f) {
								// A surplus removes whole steps but always leaves one: a target of
								// 3 with surplus 1.4 drops one step, leaving 2 steps and 0.4
								// carried.
								if (targetFrameRate >= 2f) {
									float behindMinFrame = targetFrameRate - 1f;
									if (behindUpdateFrame >= behindMinFrame) {
										targetFrameRate -= behindMinFrame;
										behindUpdateFrame -= behindMinFrame;
									} else {
										float behindMinCount = Mathf.Floor (behindUpdateFrame);
										targetFrameRate -= behindMinCount;
										behindUpdateFrame -= behindMinCount;
									}
								}
							} else {
								// A deficit adds at most one step per frame: a surplus of -5 with
								// a target of 2 gives 3 steps and carries -4.
								const float behindMaxFrame = 1f;
								float behindMaxCount = Mathf.Min (Mathf.Floor (Mathf.Abs (behindUpdateFrame)), behindMaxFrame);
								targetFrameRate += behindMaxCount;
								behindUpdateFrame += behindMaxCount;
							}
						}
						updateFrameRate = Mathf.Max((int)targetFrameRate, 1);		// 更新しないよりはマシなので最小値の1を確保する。
						MapEngine.SharedInstance().ResetGameSpeed();
					} else {
						behindUpdateFrame = 0;
						if (!updateLogic) {
							MapEngine.SharedInstance().ResetGameSpeed();
						} else {
							// 浮動小数点の誤差で抜けなどが出ないように、誤差が出易いminとmaxを生成する。(絶対値計算)
							const float TARGET_FRAME_TIME = 1f / 30f;
							float deltaTime = Time.deltaTime;
							float behindDeltaTime = deltaTime - TARGET_FRAME_TIME;
							if (behindDeltaTime > 0.006f) { 		// 30FPSのままゆっくりスローにFPSが落ちていても、10FPSはあるはずのため、サンプル値のローエンド機で30FPS表示されていても遅いと仮定してスローにする。
								if (MapEngine.SharedInstance().IsPlayerDodging() || GlobalEffectPlayer.SharedInstance().HasPlayingBullet() || MapEngine.SharedInstance().HasFindPlayingAdjustMotionObject()) {
									float timeScale = TARGET_FRAME_TIME / Time.deltaTime;
									MapEngine.SharedInstance().SetGameSpeed(timeScale);
								} else {
									MapEngine.SharedInstance().ResetGameSpeed();
								}
							} else {
								MapEngine.SharedInstance().ResetGameSpeed();
							}
						}
					}
					return updateFrameRate;
				}

				/// <summary>
				/// Replays every buffered action on one loop step; the three attack kinds fire only
				/// on steps 0 to 2, while skills and dodges fire on every step.
				/// </summary>
				void DequeueAction(int count)
				{
					if ( actionQueues != null && actionQueues.Count > 0 )
					{
						for ( int i = 0 ; i < actionQueues.Count ; i++)
						{
							switch (actionQueues [i].actiontype) {
							case QueuingActionType.NormalAttack:
								if (count <= 2) {
									NormalAttack (actionQueues [i].playerId);
								}
								break;
							case QueuingActionType.NormalAttackIMM:
								if (count <= 2) {
									NormalAttackIMM (actionQueues [i].playerId);
								}
								break;
							case QueuingActionType.SpecialAttack:
								if (count <= 2) {
									SpecialAttack (actionQueues [i].playerId, actionQueues [i].index);
								}
								break;
							case QueuingActionType.ActiveSkill:
								UseSkill (actionQueues [i].playerId);
								break;
							case QueuingActionType.Dodge:
								Dodge (actionQueues [i].playerId, ref actionQueues [i].direction);
								break;
							}
						}
					}
				}
				
				private void ClearQueuingAction()
				{
					if (actionQueues != null && actionQueues.Count > 0) {		// Clear all queued actions
						actionQueues.Clear();
					}
				}

				/// <summary>
				/// The Queuing methods only buffer input: it takes effect during the next Update
				/// and is dropped when that Update's loop ends.
				/// </summary>
				public void QueuingActiveSkill(int playerId)
				{
					ActionQueue actionQueue = new ActionQueue ();
					actionQueue.actiontype = QueuingActionType.ActiveSkill;
					actionQueue.playerId = playerId;
					actionQueues.Add (actionQueue);
				}

				public void QueuingNormalAttack(int playerId)
				{
					ActionQueue actionQueue = new ActionQueue ();
					actionQueue.actiontype = QueuingActionType.NormalAttack;
					actionQueue.playerId = playerId;
					actionQueues.Add (actionQueue);
				}
				
				public void QueuingNormalAttackIMM(int playerId)
				{
					ActionQueue actionQueue = new ActionQueue ();
					actionQueue.actiontype = QueuingActionType.NormalAttackIMM;
					actionQueue.playerId = playerId;
					actionQueues.Add (actionQueue);
				}

				public void QueuingSpecialAttack(int playerId, int index)
				{
					ActionQueue actionQueue = new ActionQueue ();
					actionQueue.actiontype = QueuingActionType.SpecialAttack;
					actionQueue.playerId = playerId;
					actionQueue.index = index;
					actionQueues.Add (actionQueue);
				}

				public void QueuingDodge(int playerId, ref UnityEngine.Vector3 v)
				{
					ActionQueue actionQueue = new ActionQueue ();
					actionQueue.actiontype = QueuingActionType.Dodge;
					actionQueue.playerId = playerId;
					actionQueue.direction = new UnityEngine.Vector3(v.x, v.y, v.z);
					actionQueues.Add (actionQueue);
				}
			}
		}
	}
}
