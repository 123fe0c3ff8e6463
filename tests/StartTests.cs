// The program's start: scene 0 as the player stand-in builds it, then a few frames.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Jalsato.Service.Noraneco;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class StartTests : ServerTest
    {
        [Fact]
        public void Scene0_FewFrames_StartTheFirstScenesTransition_WhichStopsAtTheMissingViews()
        {
            UnityPlayer.Scene0.Build(Server.BaseUrl + "/game_client/");

            RunUntil(() => LoggedExceptions.Any(e => e.Contains("ChangeSceneCoroutine")), 30);

            // GameMain.Start ran (it adds the global Debug) and OnStart asked GameSceneManager for the first scene
            // (the opening, as no basic tutorial is done on this device).
            Assert.NotNull(GameObject.Find("Utilities").GetComponent<global::Debug>());
            Assert.False(Singleton<TutorialManager>.Instance.GetBasicTutorialDone());
            Assert.Equal(GameSceneManager.TransitionType.AlphaFade, GameSceneManager.Instance.transitionType);
            // Without prefabs GameSceneManager's Awake stopped at its first view (underCommunication), so the
            // transition stops at the input guard it never made, before the scene becomes current.
            Assert.StartsWith("ArgumentException", LoggedExceptions[0]);
            Assert.Contains("GameSceneManager.Init", LoggedExceptions[0]);
            Assert.Contains(LoggedExceptions, e => e.StartsWith("NullReferenceException") && e.Contains("ChangeSceneCoroutine"));
            Assert.Null(GameSceneManager.Instance.currentScene);
        }

        [Fact]
        public void Start_SetsTheFrameRateTheBattleCountsIn_AndTheScreenScale()
        {
            Application.targetFrameRate = -1; // Unity's "no target" until the game sets one
            UnityPlayer.Scene0.Build(Server.BaseUrl + "/game_client/");

            RunUntil(() => false, 2);

            Assert.Equal(30, Application.targetFrameRate);
            Assert.True(Jalsato.Ville.ClientCapability.SCALE >= 1);
        }
    }

    /// <summary>Error 1012 (the server holds another master): the main restarts the game, and the start-up loads the server's new master.</summary>
    public class StartMasterMismatchTests : SceneTest
    {
        [Fact]
        public void MasterMismatch_RestartsOnce_AndTheStartUpLoadsTheNewMaster()
        {
            NoranecoMain.Instance.enabled = true;
            StartGame();
            // The shipped master caps the skill levels at 5.
            Assert.Equal(ErrorCode.ExceedLimit, FirstCharacter().CanEnhanceActiveSkill(6));
            Assert.Equal(ErrorCode.ExceedLimit, FirstCharacter().CanEnhancePassiveSkill(6));
            Assert.Equal(5, MasterExchange.GetWeaponSkillLevelMax());

            // The server moves to a master with higher caps, and answers the old one's requests with 1012.
            Server.CdnFolder = CdnWithSkillCapsRaised();
            Server.FailNext("home/get", (int)Jalsato.Service.Noraneco.ServerAPI.Error.INCORRECT_MASTER_HASH, 1, "incorrect master hash 6559d703");
            RestartAndRebuild(() => CommunicationEngine.GetInstance().AddCommand(new Jalsato.Service.Noraneco.ServerAPI.HomeGet()), false, 5000);

            // The restarted scene's start-up (the title's Initialize) loads the master again.
            StartGame();
            RunUntil(() => false, 30);
            Assert.Equal(1, Builds);
            Assert.True(Jalsato.Service.Noraneco.Master.MasterManager.Instance.ready);
            Assert.Equal(2, Server.Requests.Count(r => r.Path == "meta/all"));
            Assert.Equal(ErrorCode.Ok, FirstCharacter().CanEnhanceActiveSkill(6));
            Assert.Equal(ErrorCode.MaterialShortage, FirstCharacter().CanEnhancePassiveSkill(6));
            Assert.Equal(8, MasterExchange.GetWeaponSkillLevelMax());
        }

        static IMyCharacter FirstCharacter()
        {
            var characters = GameDataManager.Instance.player.characterCollection.GetEnumerator();
            characters.MoveNext();
            return characters.Current;
        }

        /// <summary>A private copy of the CDN whose master raises the three skill caps to 8, listed with its new md5 and size (crc 0).</summary>
        string CdnWithSkillCapsRaised()
        {
            var shipped = Server.CdnFolder;
            var cdn = Path.Combine(Application.DataFolder, "cdn");
            foreach (var file in Directory.GetFiles(shipped, "*", SearchOption.AllDirectories))
            {
                var copy = Path.Combine(cdn, Path.GetRelativePath(shipped, file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            var android = Path.Combine(cdn, "1_0", "android");
            string master = Path.Combine(android, "AssetBundles", "master", "master.unity3d"), manifest = Path.Combine(android, "AssetBundles", "AssetBundles");
            string info = Path.Combine(android, "AssetBundlesInfo", "assetbundlesinfo.unity3d"), infoManifest = Path.Combine(android, "AssetBundlesInfo", "AssetBundlesInfo");

            var oldMaster = File.ReadAllBytes(master);
            var text = Encoding.UTF8.GetString(oldMaster);
            // The exchange rows of the weapon, passive and active skill levels: the highest fromValue is the cap.
            foreach (var type in new[] { Exchange.Type.WeaponSkillLevelToRequiredExp, Exchange.Type.CharacterPassiveSkillLevelToRequiredExp, Exchange.Type.CharacterActiveSkillLevelToRequiredExp })
                text = text.Replace("\"type\":" + (int)type + ",\"fromValue\":5,", "\"type\":" + (int)type + ",\"fromValue\":8,");
            var newMaster = Encoding.UTF8.GetBytes(text);
            var oldInfo = File.ReadAllBytes(info);
            var newInfo = Encoding.UTF8.GetBytes(Relisted(Encoding.UTF8.GetString(oldInfo), oldMaster, newMaster));
            File.WriteAllBytes(master, newMaster);
            File.WriteAllBytes(info, newInfo);
            File.WriteAllText(manifest, Relisted(File.ReadAllText(manifest), oldMaster, newMaster));
            File.WriteAllText(infoManifest, Relisted(File.ReadAllText(infoManifest), oldInfo, newInfo));
            return cdn;
        }

        /// <summary>A bundles list with one bundle's md5 moved from the old bytes to the new; where it lists its crc and size, crc 0 (no CRC check) and the new size.</summary>
        static string Relisted(string list, byte[] old, byte[] data)
        {
            string md5 = Md5(data);
            return Regex.Replace(list.Replace(Md5(old), md5), "(\"hash\":\"" + md5 + "\",\"crc\":)\\d+(,\"size\":)\\d+", "${1}0${2}" + data.Length);
        }

        static string Md5(byte[] data)
        {
            return Convert.ToHexString(MD5.HashData(data)).ToLowerInvariant();
        }
    }

    /// <summary>NoranecoMain's time sync: the server clock is asked again when the app comes back, unless a battle turned it off.</summary>
    public class StartTimeSyncTests : CommTest
    {
        [Fact]
        public void Resume_SyncsTheServerClock_UnlessABattleTurnedSyncOff()
        {
            Server.FixedTime = 1500000000;
            var main = NoranecoMain.Instance;

            main.IsTimeSync = false;
            PlayerLoop.SendApplicationPause(false);
            RunUntil(() => false, 30);
            Assert.DoesNotContain(Server.Requests, r => r.Path == "get/server/time");

            main.IsTimeSync = true;
            PlayerLoop.SendApplicationPause(false);
            Assert.True(RunUntil(() => Server.Requests.Any(r => r.Path == "get/server/time") && ServerTime.now < 1500000100));
            Assert.InRange(ServerTime.now, 1500000000, 1500000002);
        }
    }
}
