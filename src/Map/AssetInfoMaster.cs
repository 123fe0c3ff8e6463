/*
 * Lazily created singleton that, once Init runs, holds lookup tables built from several assets in
 * the assetinfo bundle: effect lists per category, sound and voice asset names per object, and
 * download-ignore prefixes. Init recreates every collection and then runs each Setup step. Each
 * step fetches one asset through AssetLoader.GetLoadedAsset and returns early if that asset is not
 * loaded, leaving its table empty. Duplicate keys in an asset are logged as errors and the later
 * entry wins. The sound setups also push play percentages and voice priority into the Sound
 * classes.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Jalsato.Service.Noraneco.Map
{
    public class AssetInfoMaster
    {
        /// <summary>
        /// Shared by SharedInstance and ExistsInstance; never reset here, so a second Init refills
        /// the same object.
        /// </summary>
        private static AssetInfoMaster instance;
        /// <summary>
        /// All public collections are null until Init is called on the instance.
        /// </summary>
        public Dictionary<string, List<AssetInfo.Effect>> specialAttackEffects;
        public Dictionary<string, List<AssetInfo.Effect>> skillEffects;
        public Dictionary<string, List<AssetInfo.Effect>> gimmickEffects;
        public Dictionary<string, List<AssetInfo.Effect>> strongEnemyEffects;
        public Dictionary<string, List<AssetInfo.Effect>> hugeBossEffects;
        public List<AssetInfo.Effect> stateEffects;
        public List<AssetInfo.Effect> otherEffects;
        public List<AssetInfo.Effect> commonEffects;
        /// <summary>
        /// Keyed by ObjectName from the matching list asset; the four sound and voice tables are
        /// filled the same way.
        /// </summary>
        public Dictionary<string, SoldierSoundList.SoldierSoundNames> playSoldierSoundList;
        public Dictionary<string, VoiceInfo.VoiceNames> playVoiceList;
        public Dictionary<string, GeneralCharacterVoiceList.GeneralCharacterVoiceNames> playGeneralCharacterVoiceList;
        public Dictionary<string, StrongEnemyVoiceList.StrongEnemyVoiceNames> playStrongEnemyVoiceList;
        public List<string> ignoreAllDownloadPrefixes;

        /// <summary>
        /// Returns the text before the first underscore: "abc_def_1" gives "abc", and a name
        /// without one is returned whole.
        /// </summary>
        public static string GetGimmickKeyByModelName(string modelName) {
            return modelName.Split('_')[0];
        }

        public static AssetInfoMaster SharedInstance() {
            if(instance == null) {
                instance = new AssetInfoMaster();
            }
            return instance;
        }

        /// <summary>
        /// Lets callers test for the singleton without creating it as SharedInstance would.
        /// </summary>
        public static bool ExistsInstance() {
            return instance != null;
        }

        /// <summary>
        /// Fresh collections come first, so repeated calls drop earlier contents and a failed load
        /// still leaves empty tables that can be used.
        /// </summary>
        public void Init() {
            this.specialAttackEffects = new Dictionary<string, List<AssetInfo.Effect>>();
            this.skillEffects = new Dictionary<string, List<AssetInfo.Effect>>();
            this.gimmickEffects = new Dictionary<string, List<AssetInfo.Effect>>();
            this.strongEnemyEffects = new Dictionary<string, List<AssetInfo.Effect>>();
            this.hugeBossEffects = new Dictionary<string, List<AssetInfo.Effect>>();
            this.stateEffects = new List<AssetInfo.Effect>();
            this.otherEffects = new List<AssetInfo.Effect>();
            this.commonEffects = new List<AssetInfo.Effect>();
            this.playSoldierSoundList = new Dictionary<string, SoldierSoundList.SoldierSoundNames>();
            this.playVoiceList = new Dictionary<string, VoiceInfo.VoiceNames>();
            this.playGeneralCharacterVoiceList = new Dictionary<string, GeneralCharacterVoiceList.GeneralCharacterVoiceNames>();
            this.playStrongEnemyVoiceList = new Dictionary<string, StrongEnemyVoiceList.StrongEnemyVoiceNames>();
            this.ignoreAllDownloadPrefixes = new List<string>();

            // Every step reads the same bundle path under a different asset name, and each fills
            // its own fields, so none depends on another's result.
            this.SetupAssetInfo();
            this.SetupSoldierSoundList ();
            this.SetupVoiceList ();
            this.SetupGeneralCharacterVoiceList ();
            this.SetupStrongEnemyVoiceList ();
            this.SetupIgnoreAllDownloadPrefix ();
        }

        private void SetupAssetInfo() {
            // Assets come from the already loaded assetinfo/assetinfo.unity3d bundle via
            // AssetLoader; a null result leaves every effect table empty.
            AssetInfo assetInfo = AssetLoader.GetLoadedAsset<AssetInfo>("assetinfo/assetinfo.unity3d", "asset_info", null);
            if(assetInfo == null) return;
            if(assetInfo.SpecialAttackEffects != null) {
                foreach(AssetInfo.EffectKvp kvp in assetInfo.SpecialAttackEffects) {
                    // Null entries and entries with a null or empty key are ignored; a repeated
                    // key replaces the earlier value after an error log, so the last one in the
                    // asset wins.
                    if(kvp != null && !string.IsNullOrEmpty(kvp.Key)) {
                        if(this.specialAttackEffects.ContainsKey(kvp.Key)) {
                            Debug.LogError("Exist same key. " + kvp.Key);
                            this.specialAttackEffects.Remove(kvp.Key);
                        }
                        this.specialAttackEffects.Add(kvp.Key, kvp.Value);
                    }
                }
            }
            // Same filtering and last-wins rule as the special attack effects; likewise for the
            // gimmick, strong enemy and huge boss lists below.
            if(assetInfo.SkillEffects != null) {
                foreach(AssetInfo.EffectKvp kvp in assetInfo.SkillEffects) {
                    if(kvp != null && !string.IsNullOrEmpty(kvp.Key)) {
                        if(this.skillEffects.ContainsKey(kvp.Key)) {
                            Debug.LogError("Exist same key. " + kvp.Key);
                            this.skillEffects.Remove(kvp.Key);
                        }
                        this.skillEffects.Add(kvp.Key, kvp.Value);
                    }
                }
            }
            if(assetInfo.GimmickEffects != null) {
                foreach(AssetInfo.EffectKvp kvp in assetInfo.GimmickEffects) {
                    if(kvp != null && !string.IsNullOrEmpty(kvp.Key)) {
                        if(this.gimmickEffects.ContainsKey(kvp.Key)) {
                            Debug.LogError("Exist same key. " + kvp.Key);
                            this.gimmickEffects.Remove(kvp.Key);
                        }
                        this.gimmickEffects.Add(kvp.Key, kvp.Value);
                    }
                }
            }
            if(assetInfo.StrongEnemyEffects != null) {
                foreach(AssetInfo.EffectKvp kvp in assetInfo.StrongEnemyEffects) {
                    if(kvp != null && !string.IsNullOrEmpty(kvp.Key)) {
                        if(this.strongEnemyEffects.ContainsKey(kvp.Key)) {
                            Debug.LogError("Exist same key. " + kvp.Key);
                            this.strongEnemyEffects.Remove(kvp.Key);
                        }
                        this.strongEnemyEffects.Add(kvp.Key, kvp.Value);
                    }
                }
            }
            if(assetInfo.HugeBossEffects != null) {
                foreach(AssetInfo.EffectKvp kvp in assetInfo.HugeBossEffects) {
                    if(kvp != null && !string.IsNullOrEmpty(kvp.Key)) {
                        if(this.hugeBossEffects.ContainsKey(kvp.Key)) {
                            Debug.LogError("Exist same key. " + kvp.Key);
                            this.hugeBossEffects.Remove(kvp.Key);
                        }
                        this.hugeBossEffects.Add(kvp.Key, kvp.Value);
                    }
                }
            }
            if(assetInfo.OtherEffects != null) {
                foreach(AssetInfo.Effect eff in assetInfo.OtherEffects) {
                    // stateEffects has no list of its own in the asset and is filled only by this
                    // prefix test.
                    if(eff.AssetName.StartsWith("eff_a_state_")) { //arcadeのステートやられ演出っぽい
                        this.stateEffects.Add(eff);
                    } else {
                        this.otherEffects.Add(eff);
                    }
                }
            }
            // Assigns the asset's list object itself, replacing the empty list from Init, so both
            // refer to the same list.
            this.commonEffects = assetInfo.CommonEffects;
        }

        /// <summary>
        /// Maps each ObjectName in the soldier sound asset to its AssetNames.
        /// </summary>
        private void SetupSoldierSoundList() {
            SoldierSoundList soundList = AssetLoader.GetLoadedAsset<SoldierSoundList>("assetinfo/assetinfo.unity3d", "soldier_sound_list", null);
            if(soundList == null) return;
            // As with effects, a repeated object name logs an error and the later asset names win.
            foreach(SoldierSoundList.SoldierSoundDictonary kvp in soundList.PlaySoldierSoundList) {
                if(this.playSoldierSoundList.ContainsKey(kvp.ObjectName)) {
                    Debug.LogError("Exist same key. " + kvp.ObjectName);
                    this.playSoldierSoundList.Remove(kvp.ObjectName);
                }
                this.playSoldierSoundList.Add(kvp.ObjectName, kvp.AssetNames);
            }
            // Pushes the asset's damage percent to the soldier sound settings; this only happens
            // when the asset was found.
            Sound.SoundUtility.SoldierSound.ChangeDamagePercent(soundList.DamagePercent);
        }

        private void SetupStrongEnemyVoiceList() {
            StrongEnemyVoiceList voiceList = AssetLoader.GetLoadedAsset<StrongEnemyVoiceList>("assetinfo/assetinfo.unity3d", "strong_enemy_voice_list", null);
            if(voiceList == null) return;
            // Same last-wins handling of repeated object names as the soldier sound list.
            foreach(StrongEnemyVoiceList.StrongEnemyVoiceDictonary kvp in voiceList.PlayStrongEnemyVoiceList) {
                if(this.playStrongEnemyVoiceList.ContainsKey(kvp.ObjectName)) {
                    Debug.LogError("Exist same key. " + kvp.ObjectName);
                    this.playStrongEnemyVoiceList.Remove(kvp.ObjectName);
                }
                this.playStrongEnemyVoiceList.Add(kvp.ObjectName, kvp.AssetNames);
            }
            Sound.SoundUtility.StrongEnemySound.ChangeDamagePercent(voiceList.DamagePercent);
        }

        private void SetupGeneralCharacterVoiceList() {
            GeneralCharacterVoiceList voiceList = AssetLoader.GetLoadedAsset<GeneralCharacterVoiceList>("assetinfo/assetinfo.unity3d", "general_character_voice_list", null);
            if(voiceList == null) return;
            foreach(GeneralCharacterVoiceList.GeneralCharacterVoiceDictonary kvp in voiceList.PlayGeneralCharacterVoiceList) {
                if(this.playGeneralCharacterVoiceList.ContainsKey(kvp.ObjectName)) {
                    Debug.LogError("Exist same key. " + kvp.ObjectName);
                    this.playGeneralCharacterVoiceList.Remove(kvp.ObjectName);
                }
                this.playGeneralCharacterVoiceList.Add(kvp.ObjectName, kvp.AssetNames);
            }
            Sound.SoundUtility.GeneralCharacterSound.ChangeDamagePercent(voiceList.DamagePercent);
        }

        private void SetupVoiceList() {
            VoiceInfo voiceList = AssetLoader.GetLoadedAsset<VoiceInfo>("assetinfo/assetinfo.unity3d", "voice_list", null);
            if(voiceList == null) return;
            // VoiceList entries go into playVoiceList by object name, and the later duplicate is
            // kept.
            foreach(VoiceInfo.VoiceDictonary kvp in voiceList.VoiceList) {
                if(this.playVoiceList.ContainsKey(kvp.ObjectName)) {
                    Debug.LogError("Exist same key. " + kvp.ObjectName);
                    this.playVoiceList.Remove(kvp.ObjectName);
                }
                this.playVoiceList.Add(kvp.ObjectName, kvp.AssetNames);
            }
            // The percentages and the priority are each applied only when present in the asset,
            // unlike the other voice lists, which always set a damage percent.
            if(voiceList.PlayingPercentage != null) {
                Sound.SoundUtility.MotionSound.ChangeAttackPercent(voiceList.PlayingPercentage.Attack);
                Sound.SoundUtility.MotionSound.ChangeFinishAttackPercent(voiceList.PlayingPercentage.FinishAttack);
                Sound.SoundUtility.MotionSound.ChangeAvoidPercent(voiceList.PlayingPercentage.Avoid);
                Sound.SoundUtility.MotionSound.ChangeBlowingPercent(voiceList.PlayingPercentage.Blowing);
                Sound.SoundUtility.MotionSound.ChangeDamagePercent(voiceList.PlayingPercentage.Damage);
            }
            if(voiceList.Priority != null) {
                // The priority object is handed to VoicePlayer as it is.
                Sound.VoicePlayer.SetPriority(voiceList.Priority);
            }
        }

        private void SetupIgnoreAllDownloadPrefix()
        {
            IgnoreAllDownloadList assetInfo = AssetLoader.GetLoadedAsset<IgnoreAllDownloadList>("assetinfo/assetinfo.unity3d", "ignore_all_download_list", null);

            if (assetInfo != null)
            {
                // Copies the prefixes into a new list, replacing the empty one from Init; if the
                // asset is missing the list stays empty.
                ignoreAllDownloadPrefixes = new List<string>(assetInfo.Prefixes);
            }
        }
    }
}
