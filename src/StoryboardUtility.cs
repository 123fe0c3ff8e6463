/*
 * Helpers for story playback data. They collect the resources a story piece's timeline needs and
 * can queue their asset bundles for loading. They also load and look up StoryCollection assets by
 * skit id, map skit asset ids to names and queue a skit KPI command. LoadStoryboard and
 * GetStoryboard build the same bundle path and use the skit id as the asset name, so both address
 * the same asset.
 */
using System;
using System.Collections.Generic;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Noraneco.ServerAPI;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
    public class StoryboardUtility
    {
        public static List<StoryResource> GetStoryboardResource(StoryPiece piece, bool addToAssetLoader, AssetLoader.AssetType type = AssetLoader.AssetType.None)
        {
            // The HashSet drops resources that compare equal, so a resource used by several
            // timeline entries appears once. The list order follows the set's enumeration, not the
            // timeline.
            var storyResourceHashSet = new HashSet<StoryResource>();

            GetStoryResources(ref storyResourceHashSet, piece);

            // HasSet to List
            var resourceList = new List<StoryResource>(storyResourceHashSet);

			// Add AssetLoader
			var assetBundleNameList = new List<string>();
			for (int i = 0; i < resourceList.Count; ++i) {
				// Distinct resources can share a bundle, so this name list may contain repeats.
				assetBundleNameList.Add(resourceList[i].assetBundleName);
			}

			if (addToAssetLoader) {
				AssetLoader.LoadAssets(assetBundleNameList.ToArray(), type);
			}

            return resourceList;
        }

        static void GetStoryResources(ref HashSet<StoryResource> resourceList, StoryPiece piece)
        {
            foreach (StoryData data in piece.timeline)
            {
                foreach (StoryResource resource in data.GetResourceList())
                {
                    resourceList.Add(resource);
                }
            }
        }

        public static void LoadStoryboard(int skitId, StoryCollectionType type, Action<StoryCollection> callback)
        {
            var path = UIUtility.GetStoryboardAssetBundlePath(type.ToString(), skitId.ToString());

			// On a null result, a Data error 2004 (catalog key D00004) is shown. Retry calls this
			// method again with the same arguments, and passthrough leaves callback uncalled.
			AssetLoader.GetAsset(path, skitId.ToString(), bundleObject => {
				if (bundleObject != null) {
					callback(bundleObject as StoryCollection);
				} else {
					ErrorPopup.Show(ErrorType.Data, 2004, string.Empty,
					() => {
						// Retry Callback
						LoadStoryboard(skitId, type, callback);
					},
					() => {
						// Reboot Callback
						NoranecoMain.Instance.Restart();
					},
					() => {
						// Passthrough Callback
					});
				}
			});
        }

        public static StoryCollection GetStoryboard(int skitId, StoryCollectionType type)
        {
            // StoryCollectionを取得する
            string savePath = UIUtility.GetStoryboardAssetBundlePath(type.ToString(), skitId.ToString());
            StoryCollection storyCollection = AssetLoader.GetLoadedAsset<StoryCollection>(savePath, skitId.ToString());
            return storyCollection;
        }

        public static string SkitAssetIdToAssetName(string skitAssetId)
        {
            int resultInt;

            // Non-numeric ids such as "a1" return an empty string, while "12" looks up asset 12.
            if (!int.TryParse(skitAssetId, out resultInt))
            {
                resultInt = 0;
                return string.Empty;
            }

            return MasterSkitAsset.GetAssetName(resultInt);
        }

        public static void SendSkitKPI(int skitId, StoryCommands.DialogueType dialogueType, int progress, bool isFirstTime)
        {
            var skit = new KpiSkit();

            // The request stores the first-time flag as 1 or 0 and the dialogue type as its enum's
            // integer value.
            skit.request.firstTime = isFirstTime ? 1 : 0;
            skit.request.percent = progress;
            skit.request.skitId = skitId;
            skit.request.dialogueType = (int)dialogueType;

            CommunicationEngine.GetInstance().AddCommand(skit);
        }
    }
}
