/*
 * Tracks the player's basic tutorial step in memory as a Progress value and drives the tutorial
 * flow from it. Early first-run flags (agreement, name entry, basic tutorial done) live in
 * PlayerPrefs, while step progress is written through GameDataManager's basicTutorial and
 * advancedTutorial objects. Init must run before most other calls: it builds the ordered Progress
 * list and the tip-to-advanced-tutorial dictionary, and it rounds the saved step down to a
 * recovery point. GoTutorial then reads progressBasic, queues UIEventManager events and changes
 * scene. Event callbacks call SaveKPILog or SaveProgress to move the saved step forward.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
	using Progress = Jalsato.Service.Noraneco.GameData.Player.BasicTutorial.Progress;

	public class TutorialManager : Singleton<TutorialManager>
	{
		#region Definition
		public static string PROGRESS_SIGNED_AGREEMENT = "agreement_signed"; // 会約に署しば
		/// <summary>
		/// PlayerPrefs key that SetPlayerEnteredName sets to 1, IsPlayerEnteredName reads and
		/// ResetEarlyFlags deletes.
		/// </summary>
		public static string PROGRESS_NAME_ENTERED = "player_name_entered";
		/// <summary>
		/// PlayerPrefs key holding the basic-tutorial-done flag. SetBasicTutorialDone sets it to 1,
		/// GetBasicTutorialDone compares it with 1, and ResetEarlyFlags deletes it.
		/// </summary>
		public static string PROGRESS_BASIC_TUTORIAL_DONE = "basic_tutorial_done";
		/// <summary>
		/// Features gated by IsUnlockedFunction and flagged as new by IsNewFunction. Numbering
		/// starts at 0, so the members run from 0 to 7 in the order listed.
		/// </summary>
		public enum FunctionType
		{
			CharaUpgrade = 0,
			Event,
			WeaponUpgrade,
			WeaponEvolve,
			ChangeEquipment,
			Guild,
			WeaponGacha,
			Expedition,
		}

		/// <summary>
		/// Tips.Element.layout values: the modal window size a tip is shown in.
		/// </summary>
		public enum LayoutType
		{
			M = 0,
			L = 1,
		}
		
		#endregion
		
		#region Tips ID Definition
		/// <summary>
		/// Tip IDs are passed to TutorialTipsEvent and used as keys into progressBitDict. An ID
		/// only maps to an advanced-tutorial bit if it lies between 1 and the number of
		/// AdvancedTutorial.Progress members.
		/// </summary>
		public static int TIPS_ID_STORY = 4;
		public const int TIPS_ID_JOYSTICK = 5;
		public const int TIPS_ID_BATTLE_ATTCK = 6;
		public const int TIPS_ID_BATTLE_SPECIAL_ATTCK = 7;
		public const int TIPS_ID_BATTLE_DODGE = 8;
		public const int TIPS_ID_BATTLE_SKILL = 9;
		public static int TIPS_ID_HELPER = 11;
		public static int TIPS_ID_MISSION = 12;
		public static int TIPS_ID_EQUIPMENT_CHANGE = 13;
		public static int TIPS_ID_BOOST_ITEM = 14;
		public static int TIPS_ID_GUILD = 15;
		public static int TIPS_ID_GUILD_JOIN = 16;
		public static int TIPS_ID_CHARA_UPGRADE = 19;
		public static int TIPS_ID_CHARA_ACTIVE_SKILL_UPGRADE = 21;
		public static int TIPS_ID_CHARA_EVOLVE = 22;
		public static int TIPS_ID_CHARA_AWAKENING = 23;
		public static int TIPS_ID_EVENT = 24;
		public static int TIPS_ID_WEAPON_UPGRADE = 25;
		public static int TIPS_ID_WEAPON_EVOLVE = 27;
		public static int TIPS_ID_EXPEDITON = 29;
		public static int TIPS_ID_CHARA_PASSIVE_SKILL_UPGRADE = 43;
		public static int TIPS_ID_WEAPON_GACHA = 52;
		public static int TIPS_ID_REVIEW_REMINDER = 53;
		public static int TIPS_ID_CHARA_UPGRADE_NEW = 54;
		public static int TIPS_ID_WEAPON_UPGRADE_NEW = 55;
		#endregion

		/// <summary>
		/// Episode IDs of the two tutorial battles. These are the values of tutorialEpisodeTable,
		/// so IsTutorialStage returns true for exactly these two.
		/// </summary>
		public const int FIRST_QUEST = 110001;
		public const int HUGE_BOSS_QUEST = 110002;

		/// <summary>
		/// KPI ログ ID
		/// </summary>
		#region KPI Log ID
		public static int KPI_LOG_ID_FIRST_DOWN_LOAD = 110;
		/// <summary>
		/// Each KPI log ID is cast to Progress by SaveKPILog and saved only if it falls inside the
		/// current recovery window, unless force is set.
		/// </summary>
		public static int KPI_LOG_ID_PLAYER_NAME_INPUT = 120;
		#region START_BATTLE
		public static int KPI_LOG_ID_BATTLE1_START_DEMO = 100;
		public static int KPI_LOG_ID_BATTLE1_LOADING = 200;
		public static int KPI_LOG_ID_BATTLE1_START = 210;
		#endregion
		public static int KPI_LOG_ID_AFTER_BATTLE1_SKIT = 310;
		public static int KPI_LOG_ID_END_OF_AFTER_BATTLE1_SKIT = 320;
		public static int KPI_LOG_ID_BATTLE2_START_DEMO = 330;
		public static int KPI_LOG_ID_BATTLE2_START = 340;
		public static int KPI_LOG_ID_BATTLE2_END_DEMO = 410;
		public static int KPI_LOG_ID_GENERIC2 = 420;
		public static int KPI_LOG_ID_GENERIC5 = 430;
		public static int KPI_LOG_ID_AFTER_GENERIC6 = 440;
		public static int KPI_LOG_ID_GENERIC7 = 510;
		public static int KPI_LOG_ID_GENERIC8 = 520;
		public static int KPI_LOG_ID_AFTER_GENERIC9 = 530;
		public static int KPI_LOG_ID_GENERIC10 = 610;
		public static int KPI_LOG_ID_GENERIC11 = 620;
		public static int KPI_LOG_ID_STAGE_SELECT_TIPS = 630;
		public static int KPI_LOG_ID_END_OF_BASIC_TUTORIAL = 1000;
		#endregion

		/// <summary>
		/// Maps tutorial step numbers to story episode IDs. GoTutorial looks up 200 and 300, and
		/// GetTurorialMasterEpisodeId returns 0 for any other key.
		/// </summary>
		private static Dictionary<int, int> tutorialEpisodeTable = new Dictionary<int, int>
		{
			{ 200, FIRST_QUEST }
		  , { 300, HUGE_BOSS_QUEST }
		};

		/// <summary>
		/// 各 KPILOG を巻き戻して再生できるようリストアップ
		/// </summary>
		private static List<int> recoveryPointList = new List<int>
		{
			100
		  , 200
		  , 300
		  , 400
		  , 500
		  , 600
		  , 1000
		  , 1100
		  , 1300
		  , 1400
		  , 1500
		  , 1600
		  , 1700
		  , 1700
		};

		/// <summary>
		/// In-memory tutorial step. Init fills it from saved data, rounded down to a recovery
		/// point, and it can run ahead of the saved value until SaveProgress is called.
		/// </summary>
		private Progress progressBasic;
		/// <summary>
		/// Keyed by the 1-based position of each AdvancedTutorial.Progress value in Enum.GetValues
		/// order, not by the enum's own numbers. It is null until Init runs.
		/// </summary>
		private Dictionary<int, Jalsato.Service.Noraneco.GameData.Player.AdvancedTutorial.Progress> progressBitDict;  // TipId -> まで進めるべき個数

		/// <summary>
		/// Every distinct Progress value in ascending numeric order. GetNextProgress steps through
		/// this order.
		/// </summary>
		private List<Progress> progressList;


		#region signed agreement
		/// <summary>
		/// Clears all three early flags but does not call PlayerPrefs.Save and does not touch
		/// progressBasic.
		/// </summary>
		public void ResetEarlyFlags()
		{
			PlayerPrefs.DeleteKey("AgreementPassed");
			PlayerPrefs.DeleteKey(PROGRESS_NAME_ENTERED);
			PlayerPrefs.DeleteKey(PROGRESS_BASIC_TUTORIAL_DONE);
		}

		public bool IsPlayerSignedAgreement()
		{
			// PlayerPrefs.GetInt returns 0 for a missing key, so a fresh install reads as not
			// signed.
			return PlayerPrefs.GetInt("AgreementPassed") == 1;
		}

		public void SetPlayerSignedAgreement()
		{
			// The conversion event is sent on every call, including repeat calls when the flag is
			// already 1.
			Ads.Send(Ads.CVID.INITIAL_DATA_DOWNLOAD_START);
			PlayerPrefs.SetInt("AgreementPassed", 1);
			PlayerPrefs.Save();
		}

		public bool IsOpeningMoviePlayed()
		{
			// Same threshold as IsAgreementPassed. It reads progressBasic, so it is only
			// meaningful after Init.
			return (int)progressBasic >= 200;
		}

		#endregion

		public bool IsPlayerEnteredName()
		{
			return PlayerPrefs.GetInt(PROGRESS_NAME_ENTERED) == 1;
		}

		public void SetPlayerEnteredName()
		{
			Ads.Send(Ads.CVID.PLAYER_DATA_INIT);
			PlayerPrefs.SetInt(PROGRESS_NAME_ENTERED, 1);
			PlayerPrefs.Save();
		}

		#region Init
		/// <summary>
		/// The list and dictionary are built once, but progressBasic is reloaded from saved data on
		/// every call. Example: a saved progress of 450 becomes 400, the nearest recovery point at
		/// or below it.
		/// </summary>
		public void Init()
		{
			if (progressList == null)
			{
				progressList = new List<Progress>();

				// Enum.GetValues returns values sorted by magnitude, so the list is ascending. The
				// Contains check drops enum members that share a value with an earlier one.
				foreach (Progress progress in System.Enum.GetValues(typeof(Progress)))
				{
					if (progressList.Contains(progress) == false)
					{
						progressList.Add(progress);
					}
				}
			}

			progressBasic = (Progress)GetRecoveryPoint((int)GameDataManager.Instance.player.basicTutorial.progress);
			// This check must follow the assignment above, because IsEndBasicTutorial reads
			// progressBasic. A saved step of 1000 or more sets the PlayerPrefs done flag.
			if (IsEndBasicTutorial())
			{
				SetBasicTutorialDone();
			}
			if (progressBitDict == null)
			{
				progressBitDict = new Dictionary<int, Jalsato.Service.Noraneco.GameData.Player.AdvancedTutorial.Progress>();
				// Counting from 1 means tip ID 5 maps to the fifth value of
				// AdvancedTutorial.Progress, and tip ID 0 maps to nothing.
				int i = 1;
				foreach (Jalsato.Service.Noraneco.GameData.Player.AdvancedTutorial.Progress progressBit in System.Enum.GetValues(typeof(Jalsato.Service.Noraneco.GameData.Player.AdvancedTutorial.Progress)))
				{
					progressBitDict.Add(i, progressBit);
					i++;
				}
			}
		}
		#endregion

		#region KPILOG

		/// <summary>
		/// 現在のkpilogの進行度から最も最近のKPILOG段階まで巻き戻す
		/// </summary>
		/// <param name="progress">Progress.</param>
		public int GetRecoveryPoint(int progress)
		{
			// The result starts at the first entry, so progress below 100 returns 100. Because the
			// list ascends and the last match wins, the result is the greatest point at or below
			// progress. Example: 1250 returns 1100, since 1200 is not listed.
			int returnLog = recoveryPointList[0];

			for (int i=0; i<recoveryPointList.Count; i++)
			{
				if (progress >= recoveryPointList[i])
				{
					returnLog = recoveryPointList[i];
				}
			}
			return returnLog;
		}

		public int GetNextRecoveryPoint(int progress)
		{
			// Finds the index of the last point at or below progress and returns the entry after
			// it. Example: 450 matches 400 at index 3 and returns 500. Progress below 100 keeps
			// index 0 and returns 200. Progress of 1600 returns 1700.
			int index = 0;
			
			for (int i=0; i<recoveryPointList.Count; i++)
			{
				if (progress >= recoveryPointList[i])
				{
					index = i;
				}
			}

			if (index + 1 < recoveryPointList.Count)
			{
				return recoveryPointList[index+1];
			}

			// Reached when progress is 1700 or more, because the last match is then the final 1700
			// entry and no entry follows it.
			return 1700;
		}

		public void UnloadLoadingTipsImage()
		{
		}

		#endregion

		[System.Obsolete("use PreloadQuestBattle() instead", false)] public IEnumerator LoadTutorialImageForBattle(int episodeId)
		{
			yield break;
		}

		/// <summary>
		/// Requires Init, since progressList is null before it. A value missing from the list logs
		/// an error and restarts at TutorialStart. The last value in the list maps to
		/// Tutorial_EX_7.
		/// </summary>
		public Progress GetNextProgress(Progress progress)
		{
			if ((int)progress >= 1700)
			{
				return Progress.Tutorial_EX_7;
			}

			int index = -1;

			// The loop has no break, so if a value repeated the last position would win. Init's
			// Contains check prevents repeats.
			for (int i = 0; i < progressList.Count; i++)
			{
				if (progress == progressList[i])
				{
					index = i;
				}
			}

			if (index < 0)
			{
				Debug.LogError("unassinged progress:" + progress);
				return Progress.TutorialStart;
			}

			index++;
			if (index < progressList.Count)
			{
				return progressList[index];
			}
			else
			{
				return Progress.Tutorial_EX_7;
			}
		}

		/// <summary>
		/// Changes only the in-memory step. Call SaveProgress afterwards to persist it.
		/// </summary>
		public void SetNextProgress()
		{
			progressBasic = GetNextProgress(this.progressBasic);
		}

		public void SaveProgress()
		{
			GameDataManager.Instance.player.basicTutorial.DoProgress(this.progressBasic);
		}

		public void SaveProgress(Progress progress, Action onRecieve =null)
		{
			this.progressBasic = progress;
			// Steps of 601 or more also set the PlayerPrefs done flag before the save is sent.
			// onRecieve is handed to DoProgress.
			if ((int)progress >= 601)
			{
				SetBasicTutorialDone();
			}
			GameDataManager.Instance.player.basicTutorial.DoProgress(this.progressBasic, onRecieve);
		}

		/// <summary>
		/// Writes the KPI ID as the saved step only if it falls in the half-open window [recovery
		/// point, next recovery point) of progressBasic. Example: with progressBasic at 400 the
		/// window is 400 to 499, so 430 is saved and 510 is skipped unless force is true.
		/// progressBasic itself is not changed.
		/// </summary>
		public void SaveKPILog(int kpiLogId, bool force = false)
		{
			int nextRecoveryPoint = GetNextRecoveryPoint((int)progressBasic);
			int recoveryPoint = GetRecoveryPoint((int)progressBasic);

			if ((kpiLogId >= recoveryPoint && kpiLogId < nextRecoveryPoint) || force)
			{
				GameDataManager.Instance.player.basicTutorial.DoProgress((Progress)kpiLogId);
			}
		}

		public void SetProgress(Progress progress)
		{
			this.progressBasic = progress;
		}

		#region SkipTutorial
		/// <summary>
		/// Order matters here: the step is set to Tutorial_EX_7 before SaveProgress, so that value
		/// is the one persisted.
		/// </summary>
		public void SkipBasicTutorial()
		{
			this.progressBasic = Progress.Tutorial_EX_7;
			SetBasicTutorialDone();
			SaveProgress();
		}

		private int GetTurorialMasterEpisodeId(int turorialId)
		{
			if (tutorialEpisodeTable.ContainsKey(turorialId))
			{
				return tutorialEpisodeTable[turorialId];
			}
			else
			{
				// A missing key gives episode 0. CreateTutorialBattleInfo then finds no episode
				// and GoTutorialBattle stops early.
				Debug.LogError("not found turorial episode:" + turorialId);
				return 0;
			}
		}
		#endregion

		#region BasicTurorial Flag
		public bool GetBasicTutorialDone()
		{
			return PlayerPrefs.GetInt(PROGRESS_BASIC_TUTORIAL_DONE) == 1;
		}

		/// <summary>
		/// Does not call PlayerPrefs.Save itself.
		/// </summary>
		private void SetBasicTutorialDone()
		{
			PlayerPrefs.SetInt(PROGRESS_BASIC_TUTORIAL_DONE, 1);
		}
		
		#endregion

		/// <summary>
		/// Dispatches on progressBasic. Each branch queues UIEventManager events first and then
		/// changes scene, so the events are already registered when the new scene starts. Some
		/// branches advance and save the step before acting, so a restart resumes at the next case.
		/// </summary>
		public void GoTutorial()
		{
			// With the debug skip flag on, any step below 1700 jumps to Tutorial_EX_7 and is
			// saved. Tutorial_EX_7 has no case of its own below.
			if (DebugSettingData.instance.skipTutorial && (int)progressBasic < 1700)
			{
				SkipBasicTutorial();
			}

			// Any step below 200 is replaced by Tutorial2, so play starts at the first tutorial
			// battle.
			if ((int)progressBasic < 200)
			{
				progressBasic = Progress.Tutorial2;
			}

			switch (progressBasic)
			{
				case Progress.Tutorial1:
					break;
				case Progress.Tutorial2:
					{
						Master.MasterStoryEpisode.GetByChapterId(0);
						// TutorialManager is not a MonoBehaviour, so the coroutine is started on
						// GameSceneManager. Its lifetime is therefore tied to that object.
						SingletonMonoBehaviour<GameSceneManager>.Instance.StartCoroutine(GoTutorialBattle(GetTurorialMasterEpisodeId(200)));
					}
					break;
				case Progress.Tutorial3:
					{
						Master.MasterStoryEpisode.GetByChapterId(0);
						SingletonMonoBehaviour<GameSceneManager>.Instance.StartCoroutine(GoTutorialBattle(GetTurorialMasterEpisodeId(300)));
					}
					break;
				case Progress.Tutorial4:
					{
						var tutorialCollection = new Tutorial400Event(2);
						tutorialCollection.SetOnStart(delegate(){
							// With force false, this saves 430 only if progressBasic's recovery
							// window contains it.
							SaveKPILog(KPI_LOG_ID_GENERIC5, false);
						});
						SingletonMonoBehaviour<UIEventManager>.Instance.Add(tutorialCollection);
					}

					SceneChangeUtility.ChangeTitleInScene();
					break;
				case Progress.Tutorial4_1:
					{
						var tutorialCollection = new Tutorial401Event(256);
						tutorialCollection.SetOnFinish(delegate(){
							SaveKPILog(KPI_LOG_ID_AFTER_GENERIC6, false);
						});
						SingletonMonoBehaviour<UIEventManager>.Instance.Add(tutorialCollection);
					}
					SceneChangeUtility.ChangeGachaScene(GachaScene.State.Gacha, GachaIndexController.TUTORIAL_GACHA_ID, true);
					break;
				case Progress.Tutorial4_2:
					{
						var tutorialCollection = new Tutorial402Event(256);
						tutorialCollection.SetOnStart(delegate(){
							// force true writes the ID whatever recovery window progressBasic is
							// in.
							SaveKPILog(KPI_LOG_ID_GENERIC7, true);
						});
						SingletonMonoBehaviour<UIEventManager>.Instance.Add(tutorialCollection);
					}
					break;
				case Progress.Tutorial5:
					{
						var tutorialCollection = new Tutorial500Event(2);
						tutorialCollection.SetOnStart(delegate(){
							SaveKPILog(KPI_LOG_ID_GENERIC8, false);
						});
						SingletonMonoBehaviour<UIEventManager>.Instance.Add(tutorialCollection);
					}
					SceneChangeUtility.ChangeHomeScene(true);
					break;
				case Progress.Tutorial5_1:
					{
						var tutorialCollection = new Tutorial501Event(16);
						tutorialCollection.SetOnFinish(delegate(){
							SaveKPILog(KPI_LOG_ID_AFTER_GENERIC9, false);
						});
						SingletonMonoBehaviour<UIEventManager>.Instance.Add(tutorialCollection);
					}
					{
						var tutorialCollection = new Tutorial502Event(16);
						tutorialCollection.SetOnStart(delegate(){
							SaveKPILog(KPI_LOG_ID_GENERIC10, true);
						});
						SingletonMonoBehaviour<UIEventManager>.Instance.Add(tutorialCollection);
					}
					SceneChangeUtility.ChangeCharacterDeckScene(CharacterDeckScene.State.CharacterDeck);
					break;
				case Progress.Tutorial5_2:
					// The step is advanced and saved before the events are queued, so a restart
					// lands in the Tutorial6 case, which queues the same event.
					progressBasic = Progress.Tutorial6;
					SaveProgress();
					{
						var tutorialCollection = new Tutorial600Event(2);
						tutorialCollection.SetOnStart(delegate(){
							SaveKPILog(KPI_LOG_ID_GENERIC11, false);
						});
						SingletonMonoBehaviour<UIEventManager>.Instance.Add(tutorialCollection);
					}
					SceneChangeUtility.ChangeHomeScene(false);
					break;
				case Progress.Tutorial6:
				{
						var tutorialCollection = new Tutorial600Event(2);
						tutorialCollection.SetOnStart(delegate(){
							SaveKPILog(KPI_LOG_ID_GENERIC11, false);
						});
						SingletonMonoBehaviour<UIEventManager>.Instance.Add(tutorialCollection);
					}
					SceneChangeUtility.ChangeHomeScene(true);
					break;
				case Progress.Tutorial6_1:
				{
						var tutorialCollection = new TutorialTipsEvent(2048, TIPS_ID_STORY, true);
						// These run when the tips event starts, not when GoTutorial runs. The step
						// moves to Tutorial_EX_0 and is saved, the clear event is sent, and the
						// done flag is set.
						tutorialCollection.SetOnStart(delegate(){
							SaveKPILog(KPI_LOG_ID_STAGE_SELECT_TIPS, false);
							progressBasic = Progress.Tutorial_EX_0;
							SaveProgress();
							Ads.Send(Ads.CVID.TUTORIAL_CLEAR);

							SetBasicTutorialDone();
						});
						SingletonMonoBehaviour<UIEventManager>.Instance.Add(tutorialCollection);
					}
					SceneChangeUtility.ChangeQuestMapScene(true);
					break;

					#region BasicTutorialEX
				case Progress.Tutorial_EX_0:
						SceneChangeUtility.ChangeHomeScene(true);
					break;
				case Progress.Tutorial_EX_0_1:
						SingletonMonoBehaviour<UIEventManager>.Instance.Add(new Tutorial1001Event(2048));
					break;
				case Progress.Tutorial_EX_0_2:
					// Same pattern as Tutorial5_2: the step is saved as Tutorial_EX_1 first, and
					// that case queues the same event and scene change.
					progressBasic = Progress.Tutorial_EX_1;
					SaveProgress();
					SingletonMonoBehaviour<UIEventManager>.Instance.Add(new Tutorial1100Event(2));
					SceneChangeUtility.ChangeHomeScene(true);
					break;
				case Progress.Tutorial_EX_1://ホームから
						SingletonMonoBehaviour<UIEventManager>.Instance.Add(new Tutorial1100Event(2));
						SceneChangeUtility.ChangeHomeScene(true);
					break;
				case Progress.Tutorial_EX_1_1://ホームから
						SingletonMonoBehaviour<UIEventManager>.Instance.Add(new Tutorial1101Event(16));
						SingletonMonoBehaviour<UIEventManager>.Instance.Add(new TutorialTipsEvent(16, TIPS_ID_CHARA_UPGRADE, true));
						SingletonMonoBehaviour<UIEventManager>.Instance.Add(new Tutorial1102Event(16));
						SceneChangeUtility.ChangeCharacterDeckScene(CharacterDeckScene.State.CharacterUpgradeList, true);
					break;
				case Progress.Tutorial_EX_1_2://解放演出中
						SingletonMonoBehaviour<UIEventManager>.Instance.Add(new Tutorial1202Event(2));
					break;
				case Progress.Tutorial_EX_1_3://オーソリ後？
					// Only advances and saves. No event is queued and the scene does not change.
					progressBasic = Progress.Tutorial_EX_3;
					SaveProgress();
					break;
				case Progress.Tutorial_EX_3://ホームから
					SceneChangeUtility.ChangeHomeScene(true);
					break;
				case Progress.Tutorial_EX_3_1:
						SingletonMonoBehaviour<UIEventManager>.Instance.Add(new Tutorial1301Event(2048));
					break;
				case Progress.Tutorial_EX_4:
						SingletonMonoBehaviour<UIEventManager>.Instance.Add(new Tutorial1400Event(2));
						SceneChangeUtility.ChangeHomeScene(true);
					break;
				case Progress.Tutorial_EX_4_1:
						SingletonMonoBehaviour<UIEventManager>.Instance.Add(new TutorialTipsEvent(16, TIPS_ID_EQUIPMENT_CHANGE, true));
						SingletonMonoBehaviour<UIEventManager>.Instance.Add(new Tutorial1401Event(16));
						SceneChangeUtility.ChangeCharacterDeckScene(CharacterDeckScene.State.CharacterDeck);
					break;
				case Progress.Tutorial_EX_4_2://装備変更後
						// Queues the event and moves to Tutorial_EX_5 without a scene change. The
						// Tutorial_EX_5 case queues the same event and also goes home.
						SingletonMonoBehaviour<UIEventManager>.Instance.Add(new Tutorial1500Event(2));
					progressBasic = Progress.Tutorial_EX_5;
					SaveProgress();
					break;
				case Progress.Tutorial_EX_5://ホームから
						SingletonMonoBehaviour<UIEventManager>.Instance.Add(new Tutorial1500Event(2));
						SceneChangeUtility.ChangeHomeScene(true);
					break;
				case Progress.Tutorial_EX_5_1://デッキ編成から
						SingletonMonoBehaviour<UIEventManager>.Instance.Add(new Tutorial1501Event(2));
					break;
				case Progress.Tutorial_EX_5_2:
						SingletonMonoBehaviour<UIEventManager>.Instance.Add(new Tutorial1502Event(16));
						SingletonMonoBehaviour<UIEventManager>.Instance.Add(new TutorialTipsEvent(16, TIPS_ID_WEAPON_UPGRADE, true));
						SingletonMonoBehaviour<UIEventManager>.Instance.Add(new Tutorial1503Event(16));
						SceneChangeUtility.ChangeCharacterDeckScene(CharacterDeckScene.State.WeaponUpgradeList, true);
					break;
				case Progress.Tutorial_EX_5_3://装備変更中？
						SingletonMonoBehaviour<UIEventManager>.Instance.Add(new Tutorial1504Event(2));
					break;
				case Progress.Tutorial_EX_5_4:
					progressBasic = Progress.Tutorial_EX_6;
					SaveProgress();
					break;
				case Progress.Tutorial_EX_6:
					SceneChangeUtility.ChangeHomeScene(true);
					break;
				case Progress.Tutorial_EX_6_1://ガチャ後
					// Final step of the flow: the step is saved as Tutorial_EX_7 and the scene
					// does not change.
					progressBasic = Progress.Tutorial_EX_7;
					SaveProgress();
					break;
					#endregion
				default:
					// Any step without its own case, including Tutorial_EX_7, goes to the home
					// scene.
					SceneChangeUtility.ChangeHomeScene(true);
					break;
			}
		}

		/// <summary>
		/// Waits for UIEventManager's preload, then polls once per frame until CameraFade stops
		/// fading, then invokes onFinish. onFinish must not be null.
		/// </summary>
		public IEnumerator LoadTutorialSkit(Action onFinish)
		{
			yield return SingletonMonoBehaviour<UIEventManager>.Instance.Preload();

			while (CameraFade.IsFading())
			{
				yield return null;
			}

			onFinish();
		}

		#region Tutorial Tips

		/// <summary>
		/// TipIdに登録されている折り返し地点を取ってくる
		/// </summary>
		/// <param name="tipId"></param>
		/// <param name="progressBit"></param>
		/// <returns></returns>
		public bool TryGetAdvanceTutorialProgress(int tipId, out Jalsato.Service.Noraneco.GameData.Player.AdvancedTutorial.Progress progressBit)
		{
			// The out value defaults to Tutorial01 when the tip is not mapped, so always check the
			// return value before using it.
			progressBit = Jalsato.Service.Noraneco.GameData.Player.AdvancedTutorial.Progress.Tutorial01;
			if (progressBitDict.ContainsKey(tipId))
			{
				progressBit = progressBitDict[tipId];
				return true;
			}
			return false;
		}

		/// <summary>
		/// チュートリアル進行度を進める
		/// </summary>
		/// <param name="tipsId"></param>
		/// <returns></returns>
		public bool DoProgressAdvancedTutorial(int tipsId)
		{
			// Writes the mapped bit when one exists. It returns false whether or not a bit was
			// found.
			Jalsato.Service.Noraneco.GameData.Player.AdvancedTutorial.Progress progressBit;
			if (Instance.TryGetAdvanceTutorialProgress(tipsId, out progressBit))
			{
				GameDataManager.Instance.player.advancedTutorial.DoProgress(progressBit);
			}
			return false;
		}

		public bool IsCompletedAdvancedTutorial(int tipsId)
		{
			Jalsato.Service.Noraneco.GameData.Player.AdvancedTutorial.Progress progressBit;
			
			// An unmapped tip ID counts as not completed. IsNewFunction therefore reports its
			// feature as new for as long as it is unlocked.
			if (Instance.TryGetAdvanceTutorialProgress(tipsId, out progressBit)
			    && GameDataManager.Instance.player.advancedTutorial.IsDone(progressBit))

			{
				return true;
			}
			return false;
		}

		#endregion
		public bool IsTutorialStage(int masterStoryEpisodeId)
		{
			// True only for FIRST_QUEST and HUGE_BOSS_QUEST, the values of tutorialEpisodeTable.
			return tutorialEpisodeTable.ContainsValue(masterStoryEpisodeId);
		}

		public bool HasExtentionTutorial(int masterStoryEpisodeId)
		{
			// Only two step and episode pairs return true: Tutorial_EX_0 with 110006, and
			// Tutorial_EX_3 with 110009. Every other step returns false.
			switch (progressBasic)
			{
			case Progress.Tutorial_EX_0:
				if (masterStoryEpisodeId == 110006)
				{
					return true;
				}
				break;
			case Progress.Tutorial_EX_3:
				if (masterStoryEpisodeId == 110009)
				{
					return true;
				}
				break;
			default:
				return false;
			}
			return false;
		}

		public bool IsEndBasicTutorial()
		{
			// 1000 is the recovery point that ends the basic tutorial. Init also uses this to set
			// the done flag.
			if ((int)progressBasic >= 1000)
			{
				return true;
			}
			return false;
		}

		public bool IsEndExtentionTutorial()
		{
			if ((int)progressBasic >= 1700)
			{
				return true;
			}
			return false;
		}

		public bool IsAgreementPassed()
		{
			return (int)progressBasic >= 200;
		}

		public bool IsTutorialGacha()
		{
			return progressBasic == Progress.Tutorial4_1;
		}

		/// <summary>
		/// キャラポートレートチュートリアルのとき
		/// </summary>
		/// <returns><c>true</c>, if chara upgrade tutorial was ised, <c>false</c> otherwise.</returns>
		public bool IsCharaUpgradeTutorial()
		{
			// Covers steps 1100 to 1299. Among the recovery points, only 1100 falls in this range.
			return (int)progressBasic >= 1100 && (int)progressBasic < 1300;
		}

		public bool IsWeaponUpgradeTutorial()
		{
			return (int)progressBasic >= 1500 && (int)progressBasic < 1600;
		}

		public bool IsIntroduceExpeditionTutorial()
		{
			// Needs both the Expedition unlock, which depends on part 10003 being done, and a step
			// from 1600 to 1699.
			return IsUnlockedFunction(FunctionType.Expedition) && ((int)progressBasic >= 1600 && (int)progressBasic < 1700);
		}

		#region turotial battle
		/// <summary>
		/// Returns null when the episode is missing. Callers must check for null before using the
		/// result.
		/// </summary>
		private BattleInfo CreateTutorialBattleInfo(int masterStoryEpisodeId)
		{
			var episode = Master.MasterStoryEpisode.Get(masterStoryEpisodeId);
			if (episode == null)
			{
				Debug.LogError("not found masterStoryEpisode:" + masterStoryEpisodeId);
				return null;
			}

			BattleInfo battleInfo = new BattleInfo();
			battleInfo.battleMode = BattleInfo.BattleMode.Pve;
			battleInfo.masterStoryEpisode = episode;
			battleInfo.SetModes(BattleInfo.BattleMode.Pve, BattleInfo.PlayMode.Normal, BattleInfo.AttackMode.Offense);
			battleInfo.playerId = NoranecoMain.Instance.UserId;
			return battleInfo;
		}

		/// <summary>
		/// Shows the communication indicator while the episode's storyboard bundle loads, polling
		/// allAssetsReady once per frame. It then hides the indicator, fetches the storyboard and
		/// enters battle with the story collection attached.
		/// </summary>
		private IEnumerator GoTutorialBattle(int masterStoryEpisodeId)
		{
			BattleInfo battleInfo = CreateTutorialBattleInfo(masterStoryEpisodeId);
			if (battleInfo == null)
			{
				Debug.LogError("failed to create turorial battle info");
				yield break;
			}

			SingletonMonoBehaviour<GameSceneManager>.Instance.PlayUnderCommunication(true);

			var masterEpisode = Jalsato.Master.MasterWrapperBase<Jalsato.Service.Noraneco.Master.StoryEpisode, Jalsato.Service.Noraneco.Master.StoryEpisode.Element, int>.Get(masterStoryEpisodeId);
			AssetLoader.LoadAssets(new string[] { UIUtility.GetStoryboardAssetBundlePath("episode", masterEpisode.episodeSkitId.ToString()) }, AssetLoader.AssetType.None, false);
			while (AssetLoader.allAssetsReady == false)
			{
				yield return null;
			}

			SingletonMonoBehaviour<GameSceneManager>.Instance.StopUnderCommunication();

			StoryboardUtility.GetStoryboard(masterEpisode.episodeSkitId, StoryCollectionType.Episode);

			var storyCollection = OpeningUtility.GetBattleStoryboard(masterStoryEpisodeId);
			battleInfo.SetStoryCollection(storyCollection);
			SceneChangeUtility.ChangeBattleScene(battleInfo);
		}

		#endregion

		public bool ShouldShowTips(int tipsId)
		{
			// Requires Init. Unmapped tip IDs are never shown, and mapped ones are shown until
			// their bit is done.
			if (progressBitDict.ContainsKey(tipsId) == false)
			{
				return false;
			}

			return !GameDataManager.Instance.player.advancedTutorial.IsDone(progressBitDict[tipsId]);
		}

		#region Check TutorialState
		/// <summary>
		/// The debug skip flag unlocks everything. Otherwise a feature unlocks once progressBasic
		/// reaches its threshold or part 10001 is done, while Expedition depends only on part
		/// 10003. Example: at step 1400 ChangeEquipment is unlocked, but WeaponUpgrade stays locked
		/// unless part 10001 is done.
		/// </summary>
		public bool IsUnlockedFunction(FunctionType type)
		{
			if (DebugSettingData.instance.skipTutorial)
			{
				return true;
			}
			Jalsato.Service.Noraneco.GameData.Player.Part episode1 = StoryUtility.Instance.GetPartDataById(10001);
			Jalsato.Service.Noraneco.GameData.Player.Part episode2 = StoryUtility.Instance.GetPartDataById(10003);
			switch (type)
			{
			case FunctionType.CharaUpgrade:
				return (int)progressBasic >= 1100 || episode1.IsDone();
			case FunctionType.Event:
				return (int)progressBasic >= 1300 || episode1.IsDone();
			case FunctionType.ChangeEquipment:
				return (int)progressBasic >= 1400 || episode1.IsDone();
			case FunctionType.WeaponUpgrade:
				return (int)progressBasic >= 1500 || episode1.IsDone();
			case FunctionType.WeaponEvolve:
				return (int)progressBasic >= 1600 || episode1.IsDone();
			case FunctionType.Guild:
				return (int)progressBasic >= 1600 || episode1.IsDone();
			case FunctionType.WeaponGacha:
				return (int)progressBasic >= 1600 || episode1.IsDone();
			case FunctionType.Expedition:
				return episode2.IsDone();
			default:
				return false;
			}
		}

		/// <summary>
		/// New means the feature is unlocked and its matching tip is not completed. WeaponEvolve
		/// and ChangeEquipment have no tip here, so they are never reported as new.
		/// </summary>
		public bool IsNewFunction(FunctionType type)
		{
			if (!IsUnlockedFunction(type))
			{
				return false;
			}

			switch (type)
			{
				case FunctionType.CharaUpgrade:
					return !IsCompletedAdvancedTutorial(TIPS_ID_CHARA_UPGRADE_NEW);
				case FunctionType.WeaponUpgrade:
					return !IsCompletedAdvancedTutorial(TIPS_ID_WEAPON_UPGRADE_NEW);
				case FunctionType.Event:
					return !IsCompletedAdvancedTutorial(TIPS_ID_EVENT);
				case FunctionType.Guild:
					return !IsCompletedAdvancedTutorial(TIPS_ID_GUILD);
				case FunctionType.Expedition:
					return !IsCompletedAdvancedTutorial(TIPS_ID_EXPEDITON);
				case FunctionType.WeaponGacha:
					return !IsCompletedAdvancedTutorial(TIPS_ID_WEAPON_GACHA);
				default:
					return false;
			}
		}

		#endregion
	}
}
