/*
 * Prepares and starts the opening battle performance. Three builders return deduplicated
 * asset-bundle name lists: the bundles the opening performance needs, the stage scene bundle, and
 * a larger set fetched ahead of time for later screens. SetupBattleStage loads the scene named by
 * OpeningGameStartConfig.stageId and stores its first root object in the static stage field.
 * InitializeOpeningPerformance then uses that object as the parent of the performance prefab, so
 * the bundles must be loaded and SetupBattleStage must have finished before it is called.
 * DestroyScene unloads the same scene.
 */
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Map;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Noraneco.Sound;
using Jalsato.Ville;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Jalsato.Service.Obsafen.Map;

namespace Jalsato.Service.Noraneco
{
	public static class OpeningUtility
	{
		/// <summary>
		/// Root of the loaded opening stage; it stays null until SetupBattleStage finds a root
		/// object in the scene.
		/// </summary>
		public static GameObject stage;

		public static int OpeningGameStartSkitId = 1;

		/// <summary>
		/// Collects each bundle the opening performance reads: the character and weapon models from
		/// the config lists, generic storyboard 1, the opening_start performance and its sound, the
		/// shared motion bundle, two talk portraits, battle music, and one home-voice bundle per
		/// refName. The HashSet drops names that several helpers map to the same bundle, and the
		/// order of the returned array is not defined.
		/// </summary>
		public static string[] GetRequiredAssetsForOpeningPerformance()
		{
			HashSet<string> hashSet = new HashSet<string>();
			string[] players = OpeningGameStartConfig.players;
			for (int i = 0; i < players.Length; i++)
			{
				string path = players[i];
				hashSet.Add(CharacterModel.GetAssetBundlePath(path));
			}
			string[] enemyList = OpeningGameStartConfig.enemyList;
			for (int j = 0; j < enemyList.Length; j++)
			{
				string path2 = enemyList[j];
				hashSet.Add(CharacterModel.GetAssetBundlePath(path2));
			}
			string[] weapons = OpeningGameStartConfig.weapons;
			for (int k = 0; k < weapons.Length; k++)
			{
				string path3 = weapons[k];
				hashSet.Add(WeaponModel.GetAssetBundlePath(path3));
			}
			hashSet.Add(UIUtility.GetStoryboardAssetBundlePath("generic", "1"));
			hashSet.Add(BattlePerformance.GetBundleName("opening_start"));
			hashSet.Add(SoundUtility.GetAssetBundleNameOfPerformance("opening_start"));
			hashSet.Add(BattlePerformance.GetBundleName("motion"));
			hashSet.Add(UIUtility.GetUICharacterTalkAssetBundlePath("sty_001_070"));
			hashSet.Add(UIUtility.GetUICharacterTalkAssetBundlePath("sty_001_069"));
			hashSet.Add("sounds/bgm_battle_normal.unity3d");
			for (int l = 0; l < OpeningGameStartConfig.refNames.Length; l++)
			{
				string refName = OpeningGameStartConfig.refNames[l];
				hashSet.Add(SoundUtility.GetAssetBundleNameOfCharaHomeVoice(refName));
			}
			return new List<string>(hashSet).ToArray();
		}

		/// <summary>
		/// Returns a one-element array, matching the list shape of the other builders.
		/// </summary>
		public static string[] GetSceneBundle()
		{
			return new string[]
			{
				Stage.GetAssetBundlePath(OpeningGameStartConfig.stageId, true)
			};
		}

		/// <summary>
		/// Names the bundles fetched ahead of time for screens after the opening: home and field
		/// stages, episode storyboards 1 and 2, later performances, tips, backgrounds, background
		/// music, UI atlases, common battle bundles, voices and stage dependencies. Paths in the
		/// archive folder are built from ClientCapability.ArchiveType().
		/// </summary>
		public static string[] GetPreDownloadAssetBundleNames()
		{
			HashSet<string> hashSet = new HashSet<string>();
			hashSet.Add(Stage.GetAssetBundlePath("home_001_0", true));
			hashSet.Add(UIUtility.GetStoryboardAssetBundlePath("episode", "1"));
			hashSet.Add(UIUtility.GetStoryboardAssetBundlePath("episode", "2"));
			hashSet.Add(BattlePerformance.GetBundleName("opening_bird"));
			hashSet.Add(BattlePerformance.GetBundleName("opening_win"));
			hashSet.Add(SoundUtility.GetAssetBundleNameOfPerformance("opening_bird"));
			hashSet.Add(SoundUtility.GetAssetBundleNameOfPerformance("opening_win"));
			hashSet.Add(UIUtility.GetTipsAssetBundlePath("tips_1"));
			hashSet.Add(UIUtility.GetTipsAssetBundlePath("tips_4"));
			hashSet.Add(UIUtility.GetTipsAssetBundlePath("tips_5"));
			hashSet.Add(UIUtility.GetTipsAssetBundlePath("tips_6"));
			hashSet.Add(UIUtility.GetTipsAssetBundlePath("tips_7"));
			hashSet.Add(UIUtility.GetTipsAssetBundlePath("tips_8"));
			hashSet.Add(UIUtility.GetTipsAssetBundlePath("tips_9"));
			hashSet.Add(HugeBossModel.GetAssetBundlePath("bos_001_000"));
			hashSet.Add(Stage.GetAssetBundlePath("field_010001_010_3", true));
			hashSet.Add(UIUtility.GetTipsAssetBundlePath("extra_0001"));
			hashSet.Add(UIUtility.GetUIBackgroundAssetBundlePath("sbg_032_001"));
			hashSet.Add(UIUtility.GetUIBackgroundAssetBundlePath("sbg_031_001"));
			hashSet.Add(UIUtility.GetUIBackgroundAssetBundlePath("sbg_030_003"));
			hashSet.Add(UIUtility.GetStoryboardAssetBundlePath("generic", "2"));
			hashSet.Add(SoundUtility.GetAssetBundleNameOfBGM("bgm_first_op_title"));
			hashSet.Add(SoundUtility.GetAssetBundleNameOfBGM("bgm_first_op_wasteland"));
			hashSet.Add(SoundUtility.GetAssetBundleNameOfBGM("bgm_gacha"));
			hashSet.Add(SoundUtility.GetAssetBundleNameOfBGM("bgm_home"));
			hashSet.Add(SoundUtility.GetAssetBundleNameOfBGM("bgm_battle_huge_boss"));
			hashSet.Add("ui/uiimage/commonframe.unity3d");
			hashSet.Add("ui/uiimage/loginbonus.unity3d");
			hashSet.Add("ui/uiimage/guild.unity3d");
			hashSet.Add("arc/" + ClientCapability.ArchiveType() + "/effects.unity3d");
			hashSet.Add(CharacterModel.GetAssetBundlePath("cha_500_001"));
			hashSet.Add("arc/" + ClientCapability.ArchiveType() + "/eny_0_001_001.unity3d");
			hashSet.Add(UIUtility.GetSceneBackgroundAssetBundlePath("nbg_001_001"));
			hashSet.Add(UIUtility.GetSceneBackgroundAssetBundlePath("nbg_002_001"));
			hashSet.Add(UIUtility.GetSceneBackgroundAssetBundlePath("nbg_003_001"));
			hashSet.Add(UIUtility.GetSceneBackgroundAssetBundlePath("nbg_004_001"));
			hashSet.Add(UIUtility.GetSceneBackgroundAssetBundlePath("nbg_005_001"));
			// The loop runs backwards, but the order does not matter because every name goes into
			// the set.
			for (int i = BattleAssetManager.battleCommonAssetBundles.Length - 1; i >= 0; i--)
			{
				hashSet.Add(BattleAssetManager.battleCommonAssetBundles[i]);
			}
			hashSet.Add(Stage.GetAssetBundlePath("field_hugeboss010_010_3", true));
			hashSet.Add("ui/uiimage/talk.unity3d");
			hashSet.Add("ui/uiimage/openingtalk.unity3d");
			hashSet.Add("ui/charatalk/sty_001_004.unity3d");
			hashSet.Add("ui/charatalk/sty_001_068.unity3d");
			hashSet.Add("sounds/me/battle.unity3d");
			hashSet.Add("sounds/se/battle.unity3d");
			hashSet.Add("sounds/voice/battle.unity3d");
			hashSet.Add("sounds/home_sty_001_004.unity3d");
			// Adds battle voices only for refNames without "sty"; with the current config that is
			// one bundle, for cha_103_055.
			for (int j = 0; j < OpeningGameStartConfig.refNames.Length; j++)
			{
				string text = OpeningGameStartConfig.refNames[j];
				if (!text.Contains("sty"))
				{
					hashSet.Add(SoundUtility.GetAssetBundleNameOfCharaBattleVoice(text));
				}
			}
			hashSet.Add("dependencies/stages/stg_010.unity3d");
			hashSet.Add("dependencies/stages/common.unity3d");
			hashSet.Add("dependencies/other.unity3d");
			return new List<string>(hashSet).ToArray();
		}

		/// <summary>
		/// Unloads the scene that SetupBattleStage loaded, using the same stageId.
		/// </summary>
		public static void DestroyScene()
		{
			AssetLoader.SceneDestroy(OpeningGameStartConfig.stageId);
		}

		/// <summary>
		/// Reads asset "1" from the generic storyboard bundle listed in
		/// GetRequiredAssetsForOpeningPerformance. The as cast yields null if the loaded asset is
		/// not a StoryCollection.
		/// </summary>
		public static StoryCollection GetStoryboard()
		{
			return AssetLoader.GetLoadedAsset(UIUtility.GetStoryboardAssetBundlePath("generic", "1"), "1", null) as StoryCollection;
		}

		/// <summary>
		/// Instantiates the opening_start prefab and strips the "(Clone)" suffix that Unity adds,
		/// so the copy keeps the asset's name.
		/// </summary>
		private static GameObject GetPerformanceAsset()
		{
			string text = "opening_start";
			string assetBundleName = BattlePerformance.GetBundleName(text);
			GameObject loadedAsset = AssetLoader.GetLoadedAsset<GameObject>(assetBundleName, text, null);
			GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(loadedAsset);
			gameObject.name = gameObject.name.Replace("(Clone)", string.Empty);
			return gameObject;
		}

		/// <summary>
		/// The parameters sit in the same bundle as the performance, under the name with "_param"
		/// appended; for example, opening_start looks up opening_start_param.
		/// </summary>
		private static BattlePerformanceParameter GetPerformanceParam(string name)
		{
			string assetBundleName = BattlePerformance.GetBundleName(name);
			BattlePerformanceParameter loadedAsset = AssetLoader.GetLoadedAsset<BattlePerformanceParameter>(assetBundleName, name + "_param", null);
			return loadedAsset;
		}

		/// <summary>
		/// Coroutine: starts the scene load, yields one frame at a time while the loader reports
		/// that queue id as loading, and then looks the scene up by name. If the scene is not
		/// valid, it ends with stage unchanged; otherwise the first root object becomes stage.
		/// </summary>
		public static IEnumerator SetupBattleStage()
		{
			int queueId = AssetLoader.Instance.LoadScene(OpeningGameStartConfig.stageId);
			while (AssetLoader.Instance.IsLoadingScene(queueId))
			{
				yield return null;
			}
			Scene sceneByName = SceneManager.GetSceneByName(OpeningGameStartConfig.stageId);
			if (!sceneByName.IsValid())
			{
				yield break;
			}
			GameObject[] rootGameObjects = sceneByName.GetRootGameObjects();
			if (rootGameObjects.Length > 0)
			{
				OpeningUtility.stage = rootGameObjects[0];
			}
			yield break;
		}

		/// <summary>
		/// Maps the id onto one of two episode storyboards: 110001 gives 1 and any other value
		/// gives 2. The same digit is used for the bundle and the asset name, so 42 reads asset "2"
		/// from episode bundle 2.
		/// </summary>
		public static StoryCollection GetBattleStoryboard(int id)
		{
			if (id == 110001)
			{
				id = 1;
			}
			else
			{
				id = 2;
			}
			return AssetLoader.GetLoadedAsset(UIUtility.GetStoryboardAssetBundlePath("episode", id.ToString()), id.ToString(), null) as StoryCollection;
		}

		public static BattlePerformance InitializeOpeningPerformance(ref StoryboardController storyboardController)
		{
			StoryCollection storyboard = OpeningUtility.GetStoryboard();
			string text = "opening_start";
			// Needs stage to have been set by SetupBattleStage; the tag is set before the
			// performance prefab is parented under it.
			OpeningUtility.stage.tag = "PerformanceStage";
			GameObject performanceAsset = OpeningUtility.GetPerformanceAsset();
			performanceAsset.transform.SetParent(OpeningUtility.stage.transform);
			// The sky, heat haze and filter all use type 3, and skyType is also passed to
			// FetchParameter below.
			int skyType = 3;
			int heatHaze = 3;
			int filterType = 3;
			OverallEffect.SharedInstance().Refresh();
			OverallEffect.SharedInstance().SetWeather(skyType);
			// Heat haze is skipped when energy saving is allowed or when the device reports small
			// memory.
			if (!Settings.SharedInstance().AllowedEnegySave() && !ClientCapability.IsMemorySizeSmall())
			{
				OverallEffect.SharedInstance().SetHeatHaze(heatHaze);
			}
			OverallEffect.SharedInstance().ChangeFilter(filterType);
			BattlePerformance battlePerformance = performanceAsset.AddComponent<BattlePerformance>();
			BattlePerformanceParameter performanceParam = OpeningUtility.GetPerformanceParam(text);
			battlePerformance.Init(true, null, null, false);
			battlePerformance.FetchParameter(performanceParam, skyType);
			MapCamera.Instance.CancelMove();
			if (FieldObjectUIContainer.GetInstance() != null)
			{
				FieldObjectUIContainer.GetInstance().HideAll();
			}
			// The storyboard view is set up with FinishOpeningScene as its callback and goes back
			// to the caller through the ref parameter, while the method returns the performance
			// component; the view's background object is hidden.
			storyboardController = (UIManager.instance.AddView("Storyboard", null) as StoryboardController);
			storyboardController.Setup(storyboard, StoryCommands.DialogueType.Generic, false, new Action(OpeningPerformanceScene.FinishOpeningScene));
			storyboardController.background.gameObject.SetActive(false);
			return battlePerformance;
		}
	}
}
