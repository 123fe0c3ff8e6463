using System;
using System.Collections.Generic;

namespace Jalsato.Service.Noraneco.Map
{
    /// <summary>
    /// Holds the asset-info bundle and file locations, effect asset name prefixes, pool-size tables
    /// for normal and memory-saving modes, and helpers for the effect key/value list.
    /// </summary>
    public class AssetInfoUtility
    {
        /// <summary>
        /// AssetInfoを収めたfolderのパスを返す
        /// </summary>
        public const string DIR_PATH = "Assets/AssetBundle/AssetInfo/";

        /// <summary> AssetBundle名 </summary>
        public const string ASSET_BUNDLE_NAME = "assetinfo/assetinfo.unity3d";

        /// <summary> ExAssetInfo ファイル名</summary>
        public const string ASSET_INFO_FILE_NAME = "asset_info";

        /// <summary> ExAssetInfo ファイルのパス</summary>
        public const string ASSET_INFO_FILE_PATH = DIR_PATH + ASSET_INFO_FILE_NAME + ".asset";

        /// <summary> ExSoldierSoundList ファイル名</summary>
        public const string SOLDIER_SOUND_LIST_NAME = "soldier_sound_list";

        /// <summary> ExSoldierSoundList ファイルのパス</summary>
        public const string SOLDIER_SOUND_LIST_PATH = DIR_PATH + SOLDIER_SOUND_LIST_NAME + ".asset";

        /// <summary> VoiceList ファイル名</summary>
        public const string VOICE_LIST_NAME = "voice_list";

        /// <summary> VoiceList ファイルのパス</summary>
        public const string VOICE_LIST_PATH = DIR_PATH + VOICE_LIST_NAME + ".asset";

        /// <summary> StrongEnemyVoiceList ファイル名</summary>
        public const string S_ENEMY_VOICE_LIST_NAME = "strong_enemy_voice_list";

        /// <summary> StrongEnemyVoiceList ファイルのパス</summary>
        public const string S_ENEMY_VOICE_LIST_PATH = DIR_PATH + S_ENEMY_VOICE_LIST_NAME + ".asset";

        /// <summary> GeneralCharacterVoiceList ファイル名</summary>
        public const string G_CHARA_VOICE_LIST_NAME = "general_character_voice_list";

        /// <summary> GeneralCharacterVoiceList ファイルのパス</summary>
        public const string G_CHARA_VOICE_LIST_PATH = DIR_PATH + G_CHARA_VOICE_LIST_NAME + ".asset";

        /// <summary> effect常駐アセット名接頭辞 </summary>
        public const string PREFIX_ALWAYS_POOL_EFFECT = "eff_a_";
        /// <summary> effectフィールド常駐アセット名接頭辞 </summary>
        public const string PREFIX_FIELD_EFFECT = PREFIX_ALWAYS_POOL_EFFECT + "field_";
        /// <summary> effectステート常駐アセット名接頭辞 </summary>
        public const string PREFIX_STATE_EFFECT = PREFIX_ALWAYS_POOL_EFFECT + "state_";
        /// <summary> effectバフ常駐アセット名接頭辞 </summary>
        public const string PREFIX_BUFF_EFFECT = PREFIX_ALWAYS_POOL_EFFECT + "state_buff_";
        /// <summary> effectデバフ常駐アセット名接頭辞 </summary>
        public const string PREFIX_DEBUFF_EFFECT = PREFIX_ALWAYS_POOL_EFFECT + "state_debuff_";

        #region デフォルトpool数
        /// <summary>デフォルトプール数 制限値 通常 ready時生成</summary>
        public const int LIMIT_DEFAULT_POOL_NUMBER = 1;
        /// <summary>デフォルトプール数 生成値 通常 ready時生成</summary>
        public const int SETUP_DEFAULT_POOL_NUMBER = 0;
        /// <summary>デフォルトプール数 戻り値 通常 ready時生成</summary>
        public const int BACK_DEFAULT_POOL_NUMBER = 1;

        /// <summary>デフォルトプール数 制限値 セーブ 初期化時生成</summary>
        public const int LIMIT_DEFAULT_POOL_NUMBER_SAVE = 0;
        /// <summary>デフォルトプール数 生成値 セーブ 初期化時生成</summary>
        public const int SETUP_DEFAULT_POOL_NUMBER_SAVE = 0;
        /// <summary>デフォルトプール数 戻り値 セーブ 初期化時生成</summary>
        public const int BACK_DEFAULT_POOL_NUMBER_SAVE = 0;

        /// <summary>ギミックオブジェクトのプールサイズ制限値 通常 ready時生成</summary>
        public const int LIMIT_GIMMICK_OBJECT_POOL_NUMBER = 3;
        /// <summary>ギミックオブジェクトのプール生成時初期値 通常 ready時生成</summary>
        public const int SETUP_GIMMICK_OBJECT_POOL_NUMBER = 0;
        /// <summary>ギミックオブジェクトのプール戻し時初期値  通常 ready時生成</summary>
        public const int BACK_GIMMICK_OBJECT_POOL_NUMBER = 3;

        /// <summary>ギミックオブジェクトのプールサイズ制限値 セーブ 初期化時生成</summary>
        public const int LIMIT_GIMMICK_OBJECT_POOL_NUMBER_SAVE = 1;
        /// <summary>ギミックオブジェクトのプール生成時初期値 セーブ 初期化時生成</summary>
        public const int SETUP_GIMMICK_OBJECT_POOL_NUMBER_SAVE = 0;
        /// <summary>ギミックオブジェクトのプール戻し時初期値  セーブ 初期化時生成</summary>
        public const int BACK_GIMMICK_OBJECT_POOL_NUMBER_SAVE = 0;

        /// <summary>ヒュージボスのプールサイズ制限値 通常 ready時生成</summary>
        public const int LIMIT_HUGE_BOSS_POOL_NUMBER = 1;
        /// <summary>ヒュージボスのプール生成時初期値 通常 ready時生成</summary>
        public const int SETUP_HUGE_BOSS_POOL_NUMBER = 1;
        /// <summary>ヒュージボスのプール戻し時初期値  通常 ready時生成</summary>
        public const int BACK_HUGE_BOSS_POOL_NUMBER = 0;

        /// <summary>ヒュージボスのプールサイズ制限値 セーブ 初期化時生成</summary>
        public const int LIMIT_HUGE_BOSS_POOL_NUMBER_SAVE = 1;
        /// <summary>ヒュージボスのプール生成時初期値 セーブ 初期化時生成</summary>
        public const int SETUP_HUGE_BOSS_POOL_NUMBER_SAVE = 1;
        /// <summary>ヒュージボスのプール戻し時初期値  セーブ 初期化時生成</summary>
        public const int BACK_HUGE_BOSS_POOL_NUMBER_SAVE = 0;

        /// <summary>デバッグ用のプールサイズ制限値 通常 ready時生成</summary>
        public const int LIMIT_DEBUG_POOL_NUMBER = 100;
        /// <summary>デバッグ用のプール生成時初期値 通常 ready時生成</summary>
        public const int SETUP_DEBUG_POOL_NUMBER = 100;
        /// <summary>デバッグ用のプール戻し時初期値  通常 ready時生成</summary>
        public const int BACK_DEBUG_POOL_NUMBER = 0;

        /// <summary>デバッグ用のプールサイズ制限値 セーブ 初期化時生成</summary>
        public const int LIMIT_DEBUG_POOL_NUMBER_SAVE = 100;
        /// <summary>デバッグ用のプール生成時初期値 セーブ 初期化時生成</summary>
        public const int SETUP_DEBUG_POOL_NUMBER_SAVE = 100;
        /// <summary>デバッグ用のプール戻し時初期値  セーブ 初期化時生成</summary>
        public const int BACK_DEBUG_POOL_NUMBER_SAVE = 0;

        /// <summary>フィールドエフェクトのプールサイズ制限値 通常 ready時生成</summary>
        public const int LIMIT_FIELD_EFFECT_POOL_NUMBER = 5;
        /// <summary>フィールドエフェクトのプール生成時初期値 通常 ready時生成</summary>
        public const int SETUP_FIELD_EFFECT_POOL_NUMBER = 0;
        /// <summary>フィールドエフェクトのプール戻し時初期値  通常 ready時生成</summary>
        public const int BACK_FIELD_EFFECT_POOL_NUMBER = 5;

        /// <summary>フィールドエフェクトのプールサイズ制限値 セーブ 初期化時生成</summary>
        public const int LIMIT_FIELD_EFFECT_POOL_NUMBER_SAVE = 3;
        /// <summary>フィールドエフェクトのプール生成時初期値 セーブ 初期化時生成</summary>
        public const int SETUP_FIELD_EFFECT_POOL_NUMBER_SAVE = 0;
        /// <summary>フィールドエフェクトのプール戻し時初期値  セーブ 初期化時生成</summary>
        public const int BACK_FIELD_EFFECT_POOL_NUMBER_SAVE = 0;

        /// <summary>強敵用エフェクトのプールサイズ制限値 通常 ready時生成</summary>
        public const int LIMIT_S_ENEMY_EFFECT_POOL_NUMBER = 2;
        /// <summary>強敵用エフェクトのプール生成時初期値 通常 ready時生成</summary>
        public const int SETUP_S_ENEMY_EFFECT_POOL_NUMBER = 0;
        /// <summary>強敵用エフェクトのプール戻し時初期値  通常 ready時生成</summary>
        public const int BACK_S_ENEMY_EFFECT_POOL_NUMBER = 2;

        /// <summary>強敵用エフェクトのプールサイズ制限値 セーブ 初期化時生成</summary>
        public const int LIMIT_S_ENEMY_EFFECT_POOL_NUMBER_SAVE = 1;
        /// <summary>強敵用エフェクトのプール生成時初期値 セーブ 初期化時生成</summary>
        public const int SETUP_S_ENEMY_EFFECT_POOL_NUMBER_SAVE = 0;
        /// <summary>強敵用エフェクトのプール戻し時初期値  セーブ 初期化時生成</summary>
        public const int BACK_S_ENEMY_EFFECT_POOL_NUMBER_SAVE = 1;

        /// <summary>多重生成されると思われるアセット対応 プールサイズ制限値 通常 ready時生成</summary>
        public const int LIMIT_MANY_POOL_NUMBER = 80;
        /// <summary>多重生成されると思われるアセット対応 プール生成時初期値 通常 ready時生成</summary>
        public const int SETUP_MANY_POOL_NUMBER = 40;
        /// <summary>多重生成されると思われるアセット対応 プール戻し時初期値  通常 ready時生成</summary>
        public const int BACK_MANY_POOL_NUMBER = 40;

        /// <summary>多重生成されると思われるアセット対応 プールサイズ制限値 セーブ 初期化時生成</summary>
        public const int LIMIT_MANY_POOL_NUMBER_SAVE = 40;
        /// <summary>多重生成されると思われるアセット対応 プール生成時初期値 セーブ 初期化時生成</summary>
        public const int SETUP_MANY_POOL_NUMBER_SAVE = 40;
        /// <summary>多重生成されると思われるアセット対応 プール戻し時初期値  セーブ 初期化時生成</summary>
        public const int BACK_MANY_POOL_NUMBER_SAVE = 0;

        /// <summary>ステートエフェクトのプールサイズ制限値 通常 ready時生成</summary>
        public const int LIMIT_STATE_EFFECT_POOL_NUMBER = 1;
        /// <summary>ステートエフェクトのプール生成時初期値 通常 ready時生成</summary>
        public const int SETUP_STATE_EFFECT_POOL_NUMBER = 0;
        /// <summary>ステートエフェクトのプール戻し時初期値  通常 ready時生成</summary>
        public const int BACK_STATE_EFFECT_POOL_NUMBER = 1;

        /// <summary>ステートエフェクトのプールサイズ制限値 セーブ 初期化時生成</summary>
        public const int LIMIT_STATE_EFFECT_POOL_NUMBER_SAVE = 0;
        /// <summary>ステートエフェクトのプール生成時初期値 セーブ 初期化時生成</summary>
        public const int SETUP_STATE_EFFECT_POOL_NUMBER_SAVE = 0;
        /// <summary>ステートエフェクトのプール戻し時初期値  セーブ 初期化時生成</summary>
        public const int BACK_STATE_EFFECT_POOL_NUMBER_SAVE = 0;

        /// <summary>スタン豪華エフェクトのプールサイズ制限値 通常 ready時生成</summary>
        public const int LIMIT_STUN_EFFECT_POOL_NUMBER = 5;
        /// <summary>スタン豪華エフェクトのプール生成時初期値 通常 ready時生成</summary>
        public const int SETUP_STUN_EFFECT_POOL_NUMBER = 0;
        /// <summary>スタン豪華エフェクトのプール戻し時初期値  通常 ready時生成</summary>
        public const int BACK_STUN_EFFECT_POOL_NUMBER = 5;

        /// <summary>スタン豪華エフェクトのプールサイズ制限値 セーブ 初期化時生成</summary>
        public const int LIMIT_STUN_EFFECT_POOL_NUMBER_SAVE = 0;
        /// <summary>スタン豪華エフェクトのプール生成時初期値 セーブ 初期化時生成</summary>
        public const int SETUP_STUN_EFFECT_POOL_NUMBER_SAVE = 0;
        /// <summary>スタン豪華エフェクトのプール戻し時初期値  セーブ 初期化時生成</summary>
        public const int BACK_STUN_EFFECT_POOL_NUMBER_SAVE = 0;

        /// <summary>通常時攻撃エフェクトのプールサイズ制限値 通常 ready時生成</summary>
        public const int LIMIT_NORMAL_ATTACK_EFFECT_POOL_NUM = 2;
        /// <summary>通常時攻撃エフェクトのプール生成時初期値 通常 ready時生成</summary>
        public const int SETUP_NORMAL_ATTACK_EFFECT_POOL_NUM = 2;
        /// <summary>通常時攻撃エフェクトのプール戻し時初期値  通常 ready時生成</summary>
        public const int BACK_NORMAL_ATTACK_EFFECT_POOL_NUM = 0;

        /// <summary>通常時攻撃エフェクトのプールサイズ制限値 セーブ 初期化時生成</summary>
        public const int LIMIT_NORMAL_ATTACK_EFFECT_POOL_NUM_SAVE = 2;
        /// <summary>通常時攻撃エフェクトのプール生成時初期値 セーブ 初期化時生成</summary>
        public const int SETUP_NORMAL_ATTACK_EFFECT_POOL_NUM_SAVE = 2;
        /// <summary>通常時攻撃エフェクトのプール戻し時初期値  セーブ 初期化時生成</summary>
        public const int BACK_NORMAL_ATTACK_EFFECT_POOL_NUM_SAVE = 0;

        /// <summary>CharaObject_PlayModeのプールサイズ制限値 通常 ready時生成</summary>
        public const int LIMIT_GACHA_CHARA_POOL_NUM = 2;
        /// <summary>CharaObject_PlayModeのプール生成時初期値 通常 ready時生成</summary>
        public const int SETUP_GACHA_CHARA_POOL_NUM = 0;
        /// <summary>CharaObject_PlayModeのプール戻し時初期値  通常 ready時生成</summary>
        public const int BACK_GACHA_CHARA_POOL_NUM = 2;

        /// <summary>CharaObject_PlayModeのプールサイズ制限値 セーブ 初期化時生成</summary>
        public const int LIMIT_GACHA_CHARA_POOL_NUM_SAVE = 0;
        /// <summary>CharaObject_PlayModeのプール生成時初期値 セーブ 初期化時生成</summary>
        public const int SETUP_GACHA_CHARA_POOL_NUM_SAVE = 0;
        /// <summary>CharaObject_PlayModeのプール戻し時初期値  セーブ 初期化時生成</summary>
        public const int BACK_GACHA_CHARA_POOL_NUM_SAVE = 0;

        /// <summary>BasePlayerCharacterのプールサイズ制限値 通常 ready時生成</summary>
        public const int LIMIT_PLAYER_CHARA_POOL_NUM = 1;
        /// <summary>BasePlayerCharacterのプール生成時初期値 通常 ready時生成</summary>
        public const int SETUP_PLAYER_CHARA_POOL_NUM = 0;
        /// <summary>BasePlayerCharacterのプール戻し時初期値  通常 ready時生成</summary>
        public const int BACK_PLAYER_CHARA_POOL_NUM = 1;

        /// <summary>BasePlayerCharacterのプールサイズ制限値 セーブ 初期化時生成</summary>
        public const int LIMIT_PLAYER_CHARA_POOL_NUM_SAVE = 0;
        /// <summary>BasePlayerCharacterのプール生成時初期値 セーブ 初期化時生成</summary>
        public const int SETUP_PLAYER_CHARA_POOL_NUM_SAVE = 0;
        /// <summary>BasePlayerCharacterのプール戻し時初期値  セーブ 初期化時生成</summary>
        public const int BACK_PLAYER_CHARA_POOL_NUM_SAVE = 0;

        /// <summary>スキルエフェクトのプールサイズ制限値 通常 ready時生成</summary>
        public const int LIMIT_SKILL_POOL_NUM = 1;
        /// <summary>スキルエフェクトのプール生成時初期値 通常 ready時生成</summary>
        public const int SETUP_SKILL_POOL_NUM = 1;
        /// <summary>スキルエフェクトのプール戻し時初期値  通常 ready時生成</summary>
        public const int BACK_SKILL_POOL_NUM = 0;

        /// <summary>スキルエフェクトのプールサイズ制限値 セーブ 初期化時生成</summary>
        public const int LIMIT_SKILL_POOL_NUM_SAVE = 1;
        /// <summary>スキルエフェクトのプール生成時初期値 セーブ 初期化時生成</summary>
        public const int SETUP_SKILL_POOL_NUM_SAVE = 1;
        /// <summary>スキルエフェクトのプール戻し時初期値  セーブ 初期化時生成</summary>
        public const int BACK_SKILL_POOL_NUM_SAVE = 0;

        /// <summary>SP攻撃エフェクトのプールサイズ制限値 通常 ready時生成</summary>
        public const int LIMIT_SP_ATTACK_POOL_NUM = 1;
        /// <summary>SP攻撃エフェクトのプール生成時初期値 通常 ready時生成</summary>
        public const int SETUP_SP_ATTACK_POOL_NUM = 0;
        /// <summary>SP攻撃エフェクトのプール戻し時初期値  通常 ready時生成</summary>
        public const int BACK_SP_ATTACK_POOL_NUM = 1;

        /// <summary>SP攻撃エフェクトのプールサイズ制限値 セーブ 初期化時生成</summary>
        public const int LIMIT_SP_ATTACK_POOL_NUM_SAVE = 1;
        /// <summary>SP攻撃エフェクトのプール生成時初期値 セーブ 初期化時生成</summary>
        public const int SETUP_SP_ATTACK_POOL_NUM_SAVE = 0;
        /// <summary>SP攻撃エフェクトのプール戻し時初期値  セーブ 初期化時生成</summary>
        public const int BACK_SP_ATTACK_POOL_NUM_SAVE = 1;

        /// <summary>数字画像のプールサイズ制限値 通常 ready時生成</summary>
        public const int LIMIT_FLY_NUMBER_POOL_NUM = 200;
        /// <summary>数字画像のプール生成時初期値 通常 ready時生成</summary>
        public const int SETUP_FLY_NUMBER_POOL_NUM = 200;
        /// <summary>数字画像のプール戻し時初期値  通常 ready時生成</summary>
        public const int BACK_FLY_NUMBER_POOL_NUM = 0;

        /// <summary>数字画像のプールサイズ制限値 セーブ 初期化時生成</summary>
        public const int LIMIT_FLY_NUMBER_POOL_NUM_SAVE = 120;
        /// <summary>数字画像のプール生成時初期値 セーブ 初期化時生成</summary>
        public const int SETUP_FLY_NUMBER_POOL_NUM_SAVE = 120;
        /// <summary>数字画像のプール戻し時初期値  セーブ 初期化時生成</summary>
        public const int BACK_FLY_NUMBER_POOL_NUM_SAVE = 0;

        /// <summary>文字列テキストのプールサイズ制限値 通常 ready時生成</summary>
        public const int LIMIT_FLY_TEXT_POOL_NUM = 5;
        /// <summary>文字列テキストのプール生成時初期値 通常 ready時生成</summary>
        public const int SETUP_FLY_TEXT_POOL_NUM = 5;
        /// <summary>文字列テキストのプール戻し時初期値  通常 ready時生成</summary>
        public const int BACK_FLY_TEXT_POOL_NUM = 0;

        /// <summary>文字列テキストのプールサイズ制限値 セーブ 初期化時生成</summary>
        public const int LIMIT_FLY_TEXT_POOL_NUM_SAVE = 5;
        /// <summary>文字列テキストのプール生成時初期値 セーブ 初期化時生成</summary>
        public const int SETUP_FLY_TEXT_POOL_NUM_SAVE = 5;
        /// <summary>文字列テキストのプール戻し時初期値  セーブ 初期化時生成</summary>
        public const int BACK_FLY_TEXT_POOL_NUM_SAVE = 0;

        /// <summary>HPゲージのプールサイズ制限値 通常 ready時生成</summary>
        public const int LIMIT_HP_GAUGE_POOL_NUM = 120;
        /// <summary>HPゲージのプール生成時初期値 通常 ready時生成</summary>
        public const int SETUP_HP_GAUGE_POOL_NUM = 100;
        /// <summary>HPゲージのプール戻し時初期値  通常 ready時生成</summary>
        public const int BACK_HP_GAUGE_POOL_NUM = 0;

        /// <summary>HPゲージのプールサイズ制限値 セーブ 初期化時生成</summary>
        public const int LIMIT_HP_GAUGE_POOL_NUM_SAVE = 120;
        /// <summary>HPゲージのプール生成時初期値 セーブ 初期化時生成</summary>
        public const int SETUP_HP_GAUGE_POOL_NUM_SAVE = 100;
        /// <summary>HPゲージのプール戻し時初期値  セーブ 初期化時生成</summary>
        public const int BACK_HP_GAUGE_POOL_NUM_SAVE = 0;

        /// <summary>自動回収用アイテムのプールサイズ制限値 通常 ready時生成</summary>
        public const int LIMIT_AUTO_COLLECT_ITEM_POOL_NUM = 8;
        /// <summary>自動回収用アイテムのプール生成時初期値 通常 ready時生成</summary>
        public const int SETUP_AUTO_COLLECT_ITEM_POOL_NUM = 0;
        /// <summary>自動回収用アイテムのプール戻し時初期値  通常 ready時生成</summary>
        public const int BACK_AUTO_COLLECT_ITEM_POOL_NUM = 4;

        /// <summary>自動回収用アイテムのプールサイズ制限値 セーブ 初期化時生成</summary>
        public const int LIMIT_AUTO_COLLECT_ITEM_POOL_NUM_SAVE = 5;
        /// <summary>自動回収用アイテムのプール生成時初期値 セーブ 初期化時生成</summary>
        public const int SETUP_AUTO_COLLECT_ITEM_POOL_NUM_SAVE = 0;
        /// <summary>自動回収用アイテムのプール戻し時初期値  セーブ 初期化時生成</summary>
        public const int BACK_AUTO_COLLECT_ITEM_POOL_NUM_SAVE = 4;

        /// <summary>地面設置アイテムのプールサイズ制限値 通常 ready時生成</summary>
        public const int LIMIT_GROUND_ITEM_POOL_NUM = 2;
        /// <summary>地面設置アイテムのプール生成時初期値 通常 ready時生成</summary>
        public const int SETUP_GROUND_ITEM_POOL_NUM = 0;
        /// <summary>地面設置アイテムのプール戻し時初期値  通常 ready時生成</summary>
        public const int BACK_GROUND_ITEM_POOL_NUM = 0;

        /// <summary>地面設置アイテムのプールサイズ制限値 セーブ 初期化時生成</summary>
        public const int LIMIT_GROUND_ITEM_POOL_NUM_SAVE = 1;
        /// <summary>地面設置アイテムのプール生成時初期値 セーブ 初期化時生成</summary>
        public const int SETUP_GROUND_ITEM_POOL_NUM_SAVE = 0;
        /// <summary>地面設置アイテムのプール戻し時初期値  セーブ 初期化時生成</summary>
        public const int BACK_GROUND_ITEM_POOL_NUM_SAVE = 0;
        #endregion

        /// <summary>
        /// 個別pool数 取得
        /// </summary>
        /// <param name="assetName">取得するプール専用ゲームオブジェクトの名称</param>
        /// <param name="limitNum">通常 ready時生成 プールサイズ制限値</param>
        /// <param name="setupNum">通常 ready時生成 生成値</param>
        /// <param name="backNum">通常 ready時生成 戻り値</param>
        /// <param name="limitNumSave">セーブ 初期化時生成 プールサイズ制限値</param>
        /// <param name="setupNumSave">セーブ 初期化時生成 生成値</param>
        /// <param name="backNumSave">セーブ 初期化時生成 戻り値</param>
        public static void GetPoolNumbers(string assetName, out int limitNum, out int setupNum, out int backNum, out int limitNumSave, out int setupNumSave, out int backNumSave)
        {
            // Start from the default sizes; every block below overwrites all six values, so when
            // several name checks match, the last matching block decides the result.
            limitNum = LIMIT_DEFAULT_POOL_NUMBER;
            setupNum = SETUP_DEFAULT_POOL_NUMBER;
            backNum = BACK_DEFAULT_POOL_NUMBER;
            limitNumSave = LIMIT_DEFAULT_POOL_NUMBER_SAVE;
            setupNumSave = SETUP_DEFAULT_POOL_NUMBER_SAVE;
            backNumSave = BACK_DEFAULT_POOL_NUMBER_SAVE;

            // Charge-skill and chara-aura effects get 2 pooled in normal mode and none in save
            // mode.
            if (assetName.StartsWith("eff_a_charge_skill01") ||
                assetName.StartsWith("eff_a_chara_aura_"))
            {
                limitNum = 2;
                setupNum = 0;
                backNum = 2;
                limitNumSave = 0;
                setupNumSave = 0;
                backNumSave = 0;
            }

            // The chara-change and SP-full-aura effects keep one instance in normal mode and none
            // in save mode.
            if (assetName.StartsWith("eff_a_chara_change") ||
                assetName.StartsWith("eff_a_sp_full_aura"))
            {
                limitNum = 1;
                setupNum = 0;
                backNum = 1;
                limitNumSave = 0;
                setupNumSave = 0;
                backNumSave = 0;
            }

            // Burn effects pool 3 in normal mode; save mode allows 1 but creates none up front and
            // returns none.
            if (assetName.StartsWith("eff_a_burn_s") ||
                assetName.StartsWith("eff_a_burn01"))
            {
                limitNum = 3;
                setupNum = 0;
                backNum = 3;
                limitNumSave = 1;
                setupNumSave = 0;
                backNumSave = 0;
            }

            // This test uses Contains, not StartsWith, so the skill bonus name matches anywhere in
            // the asset name; such assets get the large "many" pool, 40 created up front and up to
            // 80 in normal mode.
            if (assetName.Contains("eff_a_skill_bonus"))
            {
                limitNum = LIMIT_MANY_POOL_NUMBER;
                setupNum = SETUP_MANY_POOL_NUMBER;
                backNum = BACK_MANY_POOL_NUMBER;
                limitNumSave = LIMIT_MANY_POOL_NUMBER_SAVE;
                setupNumSave = SETUP_MANY_POOL_NUMBER_SAVE;
                backNumSave = BACK_MANY_POOL_NUMBER_SAVE;
            }

            // Must stay after the checks above: any "eff_a_state_" name, including buff and debuff
            // effects, is overwritten here whatever matched earlier.
            if (assetName.StartsWith(PREFIX_STATE_EFFECT))
            {
                // Stun state effects use the stun sizes, 5 in normal mode and 0 in save mode,
                // written as literals that match the STUN constants.
                if (assetName.StartsWith("eff_a_state_stun"))
                {
                    limitNum = 5;
                    setupNum = 0;
                    backNum = 5;
                    limitNumSave = 0;
                    setupNumSave = 0;
                    backNumSave = 0;
                }
                else
                {
                    limitNum = LIMIT_STATE_EFFECT_POOL_NUMBER;
                    setupNum = SETUP_STATE_EFFECT_POOL_NUMBER;
                    backNum = BACK_STATE_EFFECT_POOL_NUMBER;
                    limitNumSave = LIMIT_STATE_EFFECT_POOL_NUMBER_SAVE;
                    setupNumSave = SETUP_STATE_EFFECT_POOL_NUMBER_SAVE;
                    backNumSave = BACK_STATE_EFFECT_POOL_NUMBER_SAVE;
                }
            }

            // Field effects are checked last, so they always end with 5 in normal mode and a limit
            // of 3 in save mode. These literals match the FIELD_EFFECT constants.
            if (assetName.StartsWith(PREFIX_FIELD_EFFECT))
            {
                limitNum = 5;
                setupNum = 0;
                backNum = 5;
                limitNumSave = 3;
                setupNumSave = 0;
                backNumSave = 0;
            }
        }

        /// <summary>
        /// 一覧から指定のキー・バリューを取得します。
        /// </summary>
        /// <param name="target">対象のリスト</param>
        /// <param name="key">キー名</param>
        /// <param name="value">取得できた場合のバリュー</param>
        /// <returns>指定のキーがあった場合に<c>true</c>を、無い場合に<c>false</c>を返す。</returns>
        public static bool TryGetValue(List<AssetInfo.EffectKvp> target, string key, out List<AssetInfo.Effect> value)
        {
            // value is null whenever false is returned, including when target is null.
            value = null;
            if (target != null)
            {
                // Linear scan; when a key appears more than once, the first entry wins.
                foreach (AssetInfo.EffectKvp kvp in target)
                {
                    if (kvp.Key == key)
                    {
                        value = kvp.Value;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 既定のリストにキー・バリューを追加します。
        /// </summary>
        /// <param name="target">対象のリスト</param>
        /// <param name="key">キー名</param>
        /// <param name="value">追加するバリュー</param>
        public static void Add(List<AssetInfo.EffectKvp> target, string key, List<AssetInfo.Effect> value)
        {
            // A list created here is only local: the caller's reference stays null and never sees
            // the added entry. Callers must pass an existing list.
            if (target == null)
            {
                target = new List<AssetInfo.EffectKvp>();
            }
            int pos = -1;
            // Only the last entry with this key is removed, so any earlier duplicates stay in the
            // list.
            for (int i = target.Count - 1; i >= 0; --i)
            {
                if (target[i].Key == key)
                {
                    pos = i;
                    break;
                }
            }
            if (pos >= 0)
            {
                target.RemoveAt(pos);
            }

            // The new pair always goes to the end, so replacing a key also moves it to the last
            // position.
            AssetInfo.EffectKvp kvp = new AssetInfo.EffectKvp();
            kvp.Key = key;
            kvp.Value = value;
            target.Add(kvp);
        }
    }
}
