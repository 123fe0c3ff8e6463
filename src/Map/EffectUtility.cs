/*
 * Maps effect asset names and numeric IDs to folders, asset bundle file names and weapon
 * categories, and creates effect objects from bundles already loaded. Names are sorted by prefix
 * (eff_attack_, eff_bos_, eff_str_, eff_common_, eff_skill_, eff_special_, eff_a_) and by
 * splitting on underscores. Skill and special names are further sorted by the first character and
 * length of the number after the prefix. GetPath builds editor paths under the Effects folder,
 * while GetAssetBundlePath builds the download path used by CreateEffect and by the bundle-path
 * wrappers. RoundAlpha snaps an alpha value to a fixed number of steps.
 */
using System;
using UnityEngine;

namespace Jalsato.Service.Noraneco.Map
{
    public class EffectUtility
    {
        // ==== Definitions ====
        public const string SKILL_CSV_FILE_PATH = "Assets/AssetBundle/Effects/SkillEffectList.csv";
        public const string SPECIAL_CSV_FILE_PATH = "Assets/AssetBundle/Effects/SpAttackEffectList.csv";
        public const string PARAMETER_PREFIX = "_param";
        public const string MESH_DIR_SUFFIX = "_mesh";

        /// <summary>
        /// ダウンロード時のパス (末尾は "/")
        /// </summary>
        public const string PREFIX_ASSET_BUNDLE_PATH = "effects/";

        /// <summary>
        /// エディタのみ使用。このパスで存在するかをチェックする。 (末尾は "/")
        /// </summary>
        public const string ROOT_DIR_PATH = "Assets/AssetBundle/Effects/";
        public const string ATTACK0_PREFAB_DIR_PATH = "Assets/AssetBundle/Effects/Attack0/";
        public const string ATTACK1_PREFAB_DIR_PATH = "Assets/AssetBundle/Effects/Attack1/";
        public const string ATTACK2_PREFAB_DIR_PATH = "Assets/AssetBundle/Effects/Attack2/";
        public const string ATTACK3_PREFAB_DIR_PATH = "Assets/AssetBundle/Effects/Attack3/";
        public const string ATTACK4_PREFAB_DIR_PATH = "Assets/AssetBundle/Effects/Attack4/";
        public const string BOSS_PREFAB_DIR_PATH = "Assets/AssetBundle/Effects/Boss/";
        public const string S_ENEMY_PREFAB_DIR_PATH = "Assets/AssetBundle/Effects/StrongEnemies/";
        public const string GIMMICK_PREFAB_DIR_PATH = "Assets/AssetBundle/Effects/Gimmick/";
        public const string COMMON_PREFAB_DIR_PATH = "Assets/AssetBundle/Effects/Common/";
        /// <summary>
        /// specialはスキル（奥義）ファクトリーから出す前提のエフェクト。prefabにするだけ。その他の階層は適当です。
        /// </summary>
        public const string SPECIAL_PREFAB_DIR_PATH = "Assets/AssetBundle/Effects/Special/";
        public const string LSW_SPECIAL_PREFAB_DIR_PATH = "Assets/AssetBundle/Effects/Special/Lsw/"; // 今のところimporterのみで使用
        public const string HAM_SPECIAL_PREFAB_DIR_PATH = "Assets/AssetBundle/Effects/Special/Ham/"; // 今のところimporterのみで使用
        public const string DSW_SPECIAL_PREFAB_DIR_PATH = "Assets/AssetBundle/Effects/Special/Dsw/"; // 今のところimporterのみで使用
        public const string KNC_SPECIAL_PREFAB_DIR_PATH = "Assets/AssetBundle/Effects/Special/Knc/"; // 今のところimporterのみで使用
        public const string S_ENEMY_SPECIAL_PREFAB_DIR_PATH = "Assets/AssetBundle/Effects/Special/StrongEnemies/"; // 今のところimporterのみで使用
        /// <summary>
        /// skillはスキルファクトリーから出す前提のエフェクト。prefabにするだけ。その他の階層は適当です。
        /// </summary>
        public const string SKILL_PREFAB_DIR_PATH = "Assets/AssetBundle/Effects/Skill/";
        public const string LSW_SKILL_PREFAB_DIR_PATH = "Assets/AssetBundle/Effects/Skill/Lsw/"; // 今のところimporterのみで使用
        public const string HAM_SKILL_PREFAB_DIR_PATH = "Assets/AssetBundle/Effects/Skill/Ham/"; // 今のところimporterのみで使用
        public const string DSW_SKILL_PREFAB_DIR_PATH = "Assets/AssetBundle/Effects/Skill/Dsw/"; // 今のところimporterのみで使用
        public const string KNC_SKILL_PREFAB_DIR_PATH = "Assets/AssetBundle/Effects/Skill/Knc/"; // 今のところimporterのみで使用
        public const string OTHER_PREFAB_DIR_PATH = "Assets/AssetBundle/Effects/Other/";

        // ブレットの識別子
        public const string POSTFIX_BULLET = "_bullet";
        // エンドの識別子
        public const string POSTFIX_END = "_end";

        public const string EFFECT_ASSET_PREFIX = "eff_";
        // PostProcess時はこの識別子。各assetBundleはこの値をstartWithしている
        private const string ATTACK_PREFIX = EFFECT_ASSET_PREFIX + "attack_";
        private const string BOSS_PREFIX = EFFECT_ASSET_PREFIX + "bos_";
        private const string S_ENEMY_PREFIX = EFFECT_ASSET_PREFIX + "str_";
        private const string COMMON_PREFIX = EFFECT_ASSET_PREFIX + "common_";

        /// <summary>
        /// // special prefixはendでつくもの- "eff_special_" + ff.KATTACK_SPEC[i, "ID"]
        /// </summary>
        public const string SPECIAL_PREFIX = EFFECT_ASSET_PREFIX + "special_";
        // skill【通常】prefixはstartでつくもの - "eff_skill_" + ff.KSKILL_G[i, "ID"]
        public const string SKILL_PREFIX = EFFECT_ASSET_PREFIX + "skill_";
        public const string OTHER_EFFECT_PREFIX = EFFECT_ASSET_PREFIX + "a_";

        // PostProcess時はExtract
        private const string ATTACK_BUNDLE_NAME = "attack";
        /// <summary>
        /// Bundle names used by GetAssetBundlePath. attack gets the element ID appended (e.g.
        /// attack2), common serves every eff_common_ name, and other is the fallback.
        /// </summary>
        private const string COMMON_BUNDLE_NAME = "common";
        private const string OTHER_BUNDLE_NAME = "other";

        // ==== Utility ====
        /// <summary>
        /// 武器種毎のスキルIDレンジ判定
        /// </summary>
        /// <param name="effectId"></param>
        /// <returns></returns>
        public static bool IsLargeSwordSkillEffectId(int effectId)
        {
            // Inclusive range of six-digit IDs starting with 1. The three checks below follow the
            // same pattern with leading digits 2, 3 and 4.
            return 100000 <= effectId && effectId <= 199999;
        }

        public static bool IsDoubleSwordSkillEffectId(int effectId)
        {
            return 200000 <= effectId && effectId <= 299999;
        }

        public static bool IsHammerSkillEffectId(int effectId)
        {
            return 300000 <= effectId && effectId <= 399999;
        }

        public static bool IsknuckleSkillEffectId(int effectId)
        {
            return 400000 <= effectId && effectId <= 499999;
        }

        /// <summary>
        /// 武器種毎のスペシャルアタックIDレンジ判定
        /// </summary>
        /// <param name="effectId"></param>
        /// <returns></returns>
        public static bool IsLargeSwordSpAttackEffectId(int effectId)
        {
            // Inclusive seven-digit range whose first two digits are 12. The following
            // special-attack checks use 22, 32 and 42.
            return 1200000 <= effectId && effectId <= 1299999;
        }

        public static bool IsDoubleSwordSpAttackEffectId(int effectId)
        {
            return 2200000 <= effectId && effectId <= 2299999;
        }

        public static bool IsHammerSpAttackEffectId(int effectId)
        {
            return 3200000 <= effectId && effectId <= 3299999;
        }

        public static bool IsknuckleSpAttackEffectId(int effectId)
        {
            return 4200000 <= effectId && effectId <= 4299999;
        }

        /// <summary>
        /// EffectPoolから呼ぶ
        /// </summary>
        public static string GetSpecialAssetName(int id)
        {
            // Appends the ID as decimal text, e.g. 2200001 gives eff_special_2200001.
            // IsDoubleSwordSpecialAttackAsset then reads that back as a seven-digit number
            // starting with 2.
            return SPECIAL_PREFIX + id;
        }

        /// <summary>
        /// EffectPoolから呼ぶ
        /// </summary>
        public static string GetSkillAssetName(int skillId)
        {
            // e.g. 300001 gives eff_skill_300001. IsHammerSkillAsset classes it as a hammer skill
            // because its number has six digits and starts with 3.
            return SKILL_PREFIX + skillId;
        }

        /// <summary>
        /// エディタのみ使用。このパスで存在するかをチェックする。
        /// </summary>
        public static string GetPrefabPath(string modelName, string elementId = "")
        {
            // Appends the extension to the folder-plus-name path from GetPath; elementId matters
            // only for eff_attack_ names.
            return EffectUtility.GetPath(modelName, elementId) + ".prefab";
        }

        /// <summary>
        /// エディタのみ使用。このパスで存在するかをチェックする。
        /// </summary>
        public static string GetAssetPath(string modelName, string elementId = "")
        {
            return EffectUtility.GetPath(modelName, elementId) + ".asset";
        }

        /// <summary>
        /// Starts from the Gimmick folder and replaces it with the folder for the first matching
        /// prefix. It then appends modelName unchanged, so the last path segment always equals the
        /// model name.
        /// </summary>
        private static string GetPath(string modelName, string elementId)
        {
            var entryDirPath = GIMMICK_PREFAB_DIR_PATH;

            if (modelName.StartsWith(ATTACK_PREFIX))
            {
                // Only element IDs 1 to 4 have their own folder. Any other value, including the
                // default empty string, uses Attack0.
                switch (elementId)
                {
                    case "1":
                        entryDirPath = ATTACK1_PREFAB_DIR_PATH;
                        break;
                    case "2":
                        entryDirPath = ATTACK2_PREFAB_DIR_PATH;
                        break;
                    case "3":
                        entryDirPath = ATTACK3_PREFAB_DIR_PATH;
                        break;
                    case "4":
                        entryDirPath = ATTACK4_PREFAB_DIR_PATH;
                        break;

                    default:
                        entryDirPath = ATTACK0_PREFAB_DIR_PATH;
                        break;
                }
            }
            else if (modelName.StartsWith(BOSS_PREFIX))
            {
                // e.g. eff_bos_x_y_z splits into five parts and maps to Boss/bos_x_y/. Names with
                // fewer than four parts stay in the Gimmick folder root.
                string[] names = modelName.Split('_');
                if (4 <= names.Length)
                {
                    entryDirPath = BOSS_PREFAB_DIR_PATH + names[1] + "_" + names[2] + "_" + names[3] + "/";
                }
            }
            else if (modelName.StartsWith(S_ENEMY_PREFIX))
            {
                // Requires four parts although only the first three are used: eff_str_x_y maps to
                // StrongEnemies/str_x/, while eff_str_x stays in the Gimmick folder root.
                string[] names = modelName.Split('_');
                if (4 <= names.Length)
                {
                    entryDirPath = S_ENEMY_PREFAB_DIR_PATH + names[1] + "_" + names[2] + "/";
                }
            }
            else if (modelName.StartsWith(COMMON_PREFIX))
            {
                entryDirPath = COMMON_PREFAB_DIR_PATH;
            }
            else if (modelName.StartsWith(SKILL_PREFIX))
            {
                // "eff_skill_xxxxx"で判定
                if (IsHammerSkillAsset(modelName))
                {
                    entryDirPath = HAM_SKILL_PREFAB_DIR_PATH;
                }
                else if (IsDoubleSwordSkillAsset(modelName))
                {
                    entryDirPath = DSW_SKILL_PREFAB_DIR_PATH;
                }
                else if (IsKnuckleSkillAsset(modelName))
                {
                    entryDirPath = KNC_SKILL_PREFAB_DIR_PATH;
                }
                else
                {
                    // Any skill name not classed as hammer, double sword or knuckle, including one
                    // with a non-numeric part, goes to the Lsw folder; IsLargeSwordSkillAsset is
                    // not consulted.
                    entryDirPath = LSW_SKILL_PREFAB_DIR_PATH;
                }
            }
            else if (modelName.StartsWith(SPECIAL_PREFIX))
            {
                // "eff_special_xxxx"で判定
                if (IsHammerSpecialAttackAsset(modelName))
                {
                    entryDirPath = HAM_SPECIAL_PREFAB_DIR_PATH;
                }
                else if (IsDoubleSwordSpecialAttackAsset(modelName))
                {
                    entryDirPath = DSW_SPECIAL_PREFAB_DIR_PATH;
                }
                else if (IsKnuckleSpecialAttackAsset(modelName))
                {
                    entryDirPath = KNC_SPECIAL_PREFAB_DIR_PATH;
                }
                else if (IsLargeSwordSpecialAttackAsset(modelName))
                {
                    entryDirPath = LSW_SPECIAL_PREFAB_DIR_PATH;
                }
                else
                {
                    // Special names that match none of the four weapon checks go to the
                    // strong-enemy special folder, whatever their number.
                    entryDirPath = S_ENEMY_SPECIAL_PREFAB_DIR_PATH;
                }
            }
            else if (modelName.StartsWith(OTHER_EFFECT_PREFIX))
            {
                entryDirPath = OTHER_PREFAB_DIR_PATH;
            }
            else
            {
                // Fallback for names with no known prefix: the second underscore part becomes a
                // subfolder, e.g. eff_foo_bar maps to Gimmick/foo/. A name without underscores
                // stays in the Gimmick root.
                string[] names = modelName.Split('_');
                if (2 <= names.Length)
                {
                    entryDirPath = GIMMICK_PREFAB_DIR_PATH + names[1] + "/";
                }
            }

            return entryDirPath + modelName;
        }

        /// <summary>
        /// ボスエフェクト用
        /// </summary>
        public static string GetBossEffectAssetBundlePath(string modelName)
        {
            // Callers pass the name without eff_. The prefix is added here so GetAssetBundlePath
            // can recognise it, e.g. bos_x_y_z becomes eff_bos_x_y_z.
            return EffectUtility.GetAssetBundlePath(EFFECT_ASSET_PREFIX + modelName);
        }

        /// <summary>
        /// 強敵エフェクト用
        /// </summary>
        public static string GetStrongEnemyEffectAssetBundlePath(string modelName)
        {
            return EffectUtility.GetAssetBundlePath(EFFECT_ASSET_PREFIX + modelName);
        }

        /// <summary>
        /// ギミックエフェクト
        /// </summary>
        public static string GetGimmickEffectAssetBundlePath(string modelName)
        {
            return EffectUtility.GetAssetBundlePath(EFFECT_ASSET_PREFIX + modelName);
        }

        /// <summary>
        /// Result is effects/ plus a bundle name plus .unity3d. The bundle name stays other unless
        /// a branch below sets it.
        /// </summary>
        public static string GetAssetBundlePath(string modelName, string elementId = "")
        {
            var assetBundleName = OTHER_BUNDLE_NAME;
            if (modelName.StartsWith(ATTACK_PREFIX))
            {
                // Only attack names use elementId: with elementId 2 the result is
                // effects/attack2.unity3d, and with the default empty string it is
                // effects/attack.unity3d.
                assetBundleName = ATTACK_BUNDLE_NAME + elementId;
            }
            else if (modelName.StartsWith(BOSS_PREFIX))
            {
                string[] names = modelName.Split('_');
                if (4 <= names.Length)
                {
                    // e.g. eff_bos_x_y_z gives bundle bos_x_y, the same text GetPath uses as the
                    // Boss subfolder.
                    assetBundleName = names[1] + "_" + names[2] + "_" + names[3];
                }
            }
            else if (modelName.StartsWith(COMMON_PREFIX))
            {
                assetBundleName = COMMON_BUNDLE_NAME;
            }
            else if (modelName.StartsWith(SKILL_PREFIX) || modelName.StartsWith(SPECIAL_PREFIX))
            {
                // Keeps the first three parts, so variants with the same number share one bundle.
                // Both eff_skill_100001 and eff_skill_100001_end give eff_skill_100001.
                string[] names = modelName.Split('_');
                if (3 <= names.Length)
                {
                    assetBundleName = names[0] + "_" + names[1] + "_" + names[2];
                }
            }
            else if (modelName.StartsWith(OTHER_EFFECT_PREFIX))
            {
                assetBundleName = OTHER_BUNDLE_NAME;
            }
            else if (modelName.StartsWith(S_ENEMY_PREFIX))
            {
                // Needs only three parts here, unlike GetPath: eff_str_x gives bundle str_x.
                string[] names = modelName.Split('_');
                if (3 <= names.Length)
                {
                    assetBundleName = names[1] + "_" + names[2];
                }
            }
            else
            {
                // e.g. eff_foo_bar gives bundle foo; a name without underscores keeps the other
                // bundle.
                var names = modelName.Split('_');
                if (2 <= names.Length)
                {
                    assetBundleName = names[1];
                }
            }

            return EffectUtility.PREFIX_ASSET_BUNDLE_PATH + assetBundleName + ".unity3d";
        }

        public static bool IsFTMeshEffect(string name)
        {
            // True for every name starting with eff_common_.
            return name.StartsWith(COMMON_PREFIX);
        }

        /// <summary>
        /// 武器種毎のスキルアセットかどうか判定
        /// </summary>
        public static bool IsLargeSwordSkillAsset(string assetName)
        {
            // e.g. eff_skill_100001 yields 100001, which has six characters and starts with 1.
            // Only the length and first character are checked, so non-digit text of that shape
            // also matches.
            var sName = EffectUtility.GetAssetNameOfNumber(assetName);
            return sName.StartsWith("1") && sName.Length == 6;
        }

        public static bool IsLargeSwordSpecialAttackAsset(string assetName)
        {
            var sName = EffectUtility.GetAssetNameOfNumber(assetName);
            return sName.StartsWith("1") && sName.Length == 7;
        }

        /// <summary>
        /// Narrower than IsLargeSwordSkillEffectId: only 100000 to 109999 count here, so 110000
        /// returns false. The other int skill-asset checks use the same ten-thousand-wide window
        /// for 2, 3 and 4.
        /// </summary>
        public static bool IsLargeSwordSkillAsset(int effectId)
        {
            return 100000 <= effectId && effectId <= 109999;
        }

        public static bool IsLargeSwordSpecialAttackAsset(int effectId)
        {
            return 1200000 <= effectId && effectId <= 1299999;
        }

        public static bool IsDoubleSwordSkillAsset(string assetName)
        {
            var sName = EffectUtility.GetAssetNameOfNumber(assetName);
            return sName.StartsWith("2") && sName.Length == 6;
        }

        public static bool IsDoubleSwordSpecialAttackAsset(string assetName)
        {
            var sName = EffectUtility.GetAssetNameOfNumber(assetName);
            return sName.StartsWith("2") && sName.Length == 7;
        }

        public static bool IsDoubleSwordSkillAsset(int effectId)
        {
            return 200000 <= effectId && effectId <= 209999;
        }

        public static bool IsDoubleSwordSpecialAttackAsset(int effectId)
        {
            return 2200000 <= effectId && effectId <= 2299999;
        }

        public static bool IsHammerSkillAsset(string assetName)
        {
            var sName = EffectUtility.GetAssetNameOfNumber(assetName);
            return sName.StartsWith("3") && sName.Length == 6;
        }

        public static bool IsHammerSpecialAttackAsset(string assetName)
        {
            var sName = EffectUtility.GetAssetNameOfNumber(assetName);
            return sName.StartsWith("3") && sName.Length == 7;
        }

        public static bool IsHammerSkillAsset(int effectId)
        {
            return 300000 <= effectId && effectId <= 309999;
        }

        public static bool IsHammerSpecialAttackAsset(int effectId)
        {
            return 3200000 <= effectId && effectId <= 3299999;
        }

        public static bool IsKnuckleSkillAsset(string assetName)
        {
            var sName = EffectUtility.GetAssetNameOfNumber(assetName);
            return sName.StartsWith("4") && sName.Length == 6;
        }

        public static bool IsKnuckleSpecialAttackAsset(string assetName)
        {
            var sName = EffectUtility.GetAssetNameOfNumber(assetName);
            return sName.StartsWith("4") && sName.Length == 7;
        }

        public static bool IsKnuckleSkillAsset(int effectId)
        {
            return 400000 <= effectId && effectId <= 409999;
        }

        public static bool IsKnuckleSpecialAttackAsset(int effectId)
        {
            return 4200000 <= effectId && effectId <= 4299999;
        }

        /// <summary>
        /// Takes the number part and accepts only eight characters starting with 30 to 35, e.g.
        /// 31000000.
        /// </summary>
        public static bool IsStrongEnemySpecialAttackAsset(string assetName)
        {
            var sName = EffectUtility.GetAssetNameOfNumber(assetName);
            if (sName.Length != 8)
            {
                return false;
            }

            return sName.StartsWith("30") || sName.StartsWith("31")
                || sName.StartsWith("32") || sName.StartsWith("33")
                || sName.StartsWith("34") || sName.StartsWith("35");
        }

        /// <summary>
        /// Removes every occurrence of eff_skill_ and eff_special_, not only a leading one, then
        /// keeps the text up to the first underscore. For example, eff_special_2200001_end gives
        /// 2200001, and a name with neither prefix returns its first part, such as eff.
        /// </summary>
        private static string GetAssetNameOfNumber(string assetName)
        {
            var sAssetName = assetName.Replace(SKILL_PREFIX, string.Empty).Replace(SPECIAL_PREFIX, string.Empty);
            return sAssetName.Split('_')[0];
        }

        /// <summary>
        /// Snaps a to gradation levels spread evenly from 0 to 1. With gradation 5 the step is
        /// 0.25: 0.3 becomes 0.5 and 0.5 becomes 0.75, because a is raised to the first multiple
        /// strictly greater than it. 0 and 1 pass through unchanged, and gradation 1 or less always
        /// returns 1. Values with no greater multiple, such as those above 1, keep the starting 1.
        /// </summary>
        public static float RoundAlpha(float a, int gradation)
        {
            if (gradation <= 1)
            {
                return 1.0f;
            }
            gradation--;
            float alpha = 1.0f;
            float split_alpha = 1.0f / (float)gradation;
            if (a == 0.0f || a == 1.0f)
            {
                alpha = a;
            }
            else
            {
                for (int i = 1; i <= gradation; i++)
                {
                    if (a < split_alpha * i)
                    {
                        alpha = split_alpha * i;
                        break;
                    }
                }
            }
            return alpha;
        }

        /// <summary>
        /// コライダーあり前提
        /// </summary>
        public static void CreateEffect(string prefabName, out Effect effect, ref EffectParameter param)
        {
            // Uses element 0, which only affects eff_attack_ names by mapping them to the attack0
            // bundle.
            CreateEffect(prefabName, "0", out effect, ref param);
        }

        /// <summary>
        /// Both assets are read from bundles the AssetLoader already holds. If the prefab or the
        /// parameter is missing, the method logs and returns with effect null. A param passed in by
        /// the caller is kept; otherwise the loaded one is written back through ref.
        /// </summary>
        public static void CreateEffect(string prefabName, string elementId, out Effect effect, ref EffectParameter param)
        {
            effect = null;

            var asset = AssetLoader.GetLoadedAsset<GameObject>(GetAssetBundlePath(prefabName, elementId), prefabName);
            if (asset == null)
            {
                Debug.LogError("Not found prefab. " + GetAssetBundlePath(prefabName, elementId) + " " + prefabName);
                return;
            }

            var obj = GameObject.Instantiate(asset) as GameObject;
            // Removes the suffix Instantiate adds so the object name equals prefabName.
            obj.name = obj.name.Replace("(Clone)", string.Empty);

            // パラメータは上のレイヤーから注入する場合がある。
            if (param == null)
            {
                // The parameter asset lives in the same bundle as the prefab, under the prefab
                // name plus _param.
                var paramName = prefabName + EffectUtility.PARAMETER_PREFIX;
                param = AssetLoader.GetLoadedAsset<EffectParameter>(GetAssetBundlePath(prefabName, elementId), paramName);
                if (param == null)
                {
                    Debug.LogError("Not found parameter file. " + GetAssetBundlePath(prefabName, elementId) + " " + paramName);
                    return;
                }
            }

            effect = obj.AddComponent<Effect>();
        }
    }
}
