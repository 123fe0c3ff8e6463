using System;
using Jalsato.Master;

namespace Jalsato.Service.Noraneco.Master
{
    /// <summary>
    /// バフ/デバフ効果を定義
    /// </summary>
    public class Buff : MasterBase<Buff, Buff.Element, int>
    {
        /// <summary>
        /// 上昇効果を担保するifのカラム
        /// </summary>
        public enum TargetType
        {
            /// <summary>
            /// 何も該当しない場合(例：自らを支援するスキルなので常に無条件で効果を受ける場合。)
            /// </summary>
            None = 0,

            /// <summary>
            /// マップのタイプに該当する場合
            /// </summary>
            MapObjectType = 1,

            /// <summary>
            /// 実行しているアクションに該当する場合
            /// </summary>
            ActionType = 2,

            /// <summary>
            /// 異常状態の場合
            /// </summary>
            AbnormalState = 3,

            /// <summary>
            /// 属性が該当する場合
            /// </summary>
            Element = 4,

            /// <summary>
            /// 対象のHPが指定した割合以上を持っていた場合
            /// </summary>
            HpGreaterThanOrEqual = 5,

            /// <summary>
            /// 対象のHPが指定した割合以下の場合
            /// </summary>
            HpLessThanOrEqual = 6,

            /// <summary>
            /// 攻撃種類が該当する場合
            /// </summary>
            AttackType = 7,

            /// <summary>
            /// トリガーによって発動する場合
            /// </summary>
            Trigger = 8,
        }

        /// <summary>
        /// バトル画面テキスト色
        /// </summary>
        public enum BattleUITextColor
        {
            /// <summary>
            /// 白
            /// </summary>
            White = 0xffffff,

            /// <summary>
            /// 赤色
            /// </summary>
            BrightRed = 0xff4a5a,

            /// <summary>
            /// 暗い赤色
            /// </summary>
            DarkRed = 0xcc3b4b,

            /// <summary>
            /// 青色
            /// </summary>
            BrightBlue = 0x6abad7,

            /// <summary>
            /// 暗い青色
            /// </summary>
            DarkBlue = 0x5595ac,

            /// <summary>
            /// 緑色
            /// </summary>
            BrightGreen = 0x6ad79d,

            /// <summary>
            /// 暗い緑色
            /// </summary>
            DrakGreen = 0x55ac7e,
        }

        /// <summary>
        /// パラメータ操作値の種類
        /// </summary>
        public enum ParameterType
        {
            /// <summary>
            /// ポイントで加算
            /// </summary>
            Point = 0,

            /// <summary>
            /// パーセントで加算
            /// </summary>
            Percent = 1,
        }

        /// <summary>
        /// バフ/デバフの種類
        /// </summary>
        public enum Type
        {
            /// <summary>
            /// 上昇効果
            /// </summary>
            Buff = 1,

            /// <summary>
            /// 低下効果
            /// </summary>
            Debuff = 2,
        }

        /// <summary>
        /// 多重起動の種類
        /// </summary>
        public enum Action
        {
            /// <summary>
            /// アクションなし
            /// </summary>
            None = 0,

            /// <summary>
            /// 与ダメージ上昇
            /// </summary>
            DamageUp = 1,

            /// <summary>
            /// 異常状態発現確率上昇
            /// </summary>
            AbnormalStateProbabilityUp = 8,

            /// <summary>
            /// 異常状態防止
            /// </summary>
            PreventAbnormalState = 9,

            /// <summary>
            /// HP回復
            /// </summary>
            HpRecovery = 10,

            /// <summary>
            /// SP回復
            /// </summary>
            SkillPointsRecovery = 11,

            /// <summary>
            /// HP上昇
            /// </summary>
            HpUp = 12,

            /// <summary>
            /// 攻撃力上昇
            /// </summary>
            AttackPointUp = 13,

            /// <summary>
            /// 防御力上昇
            /// </summary>
            DefenseUp = 14,

            /// <summary>
            /// SP回復力上昇
            /// </summary>
            SkillRecoveryPointsUp = 15,

            /// <summary>
            /// クリティカル発動確率上昇
            /// </summary>
            CriticalHitProbabilityUp = 17,

            /// <summary>
            /// 移動速度上昇
            /// </summary>
            MoveSpeedUp = 21,

            /// <summary>
            /// 被ダメージSPチャージ上昇
            /// </summary>
            DamagedSkillRecoveryPointsUp = 23,

            /// <summary>
            /// SP技ダメージ上昇
            /// </summary>
            SkillDamageUp = 24,

            /// <summary>
            /// ガードダメージ減少
            /// </summary>
            GuardDamageDown = 25,

            /// <summary>
            /// ドレイン
            /// </summary>
            DrainDamage = 26,

            /// <summary>
            /// 戦力上昇
            /// </summary>
            ScUp = 27,

            /// <summary>
            /// 制限時間延長
            /// </summary>
            AddTime = 28,

            /// <summary>
            /// スタン
            /// </summary>
            AbnormalStateStun = 100,

            /// <summary>
            /// 恐怖
            /// </summary>
            AbnormalStateFear = 101,

            /// <summary>
            /// 弱体化
            /// </summary>
            AbnormalStateWeakness = 102,

            /// <summary>
            /// 減速
            /// </summary>
            AbnormalStateSlow = 103,

            /// <summary>
            /// 混乱
            /// </summary>
            AbnormalStateConfusion = 104,

            /// <summary>
            ///  毒
            /// </summary>
            AbnormalStatePoison = 105,

            /// <summary>
            ///  火傷
            /// </summary>
            AbnormalStateBurning = 106,
        }

        /// <summary>
        /// A buff holds up to two actions. Each action has two targets, a min/max parameter range,
        /// an exponent and a condition. The type, action and colour fields are stored as plain ints
        /// against the enums above.
        /// </summary>
        [Serializable]
        public class Element : IMasterElement<Int32>
        {
            /** ID */
            public Int32 id;
            /** バトル時に表示するテキスト */
            public String battleUIText;
            /** バトル時に表示するテキストの色 */
            public Int32 battleUITextColor;
            /** バフかデバフか */
            public Int32 type;
            /** 効果時間（秒単位）の最小値*/
            public Int32 timerMin;
            /** 効果時間（秒単位）の最大値*/
            public Int32 timerMax;
            /** 生存時間補正倍率 */
            public Single timerExponent;
            /** 多重起動のグループ */
            public Int32 group;
            /** アクション１ */
            public Int32 action1;
            /** ターゲットID１ */
            public Int32 action1Target1;
            /** ターゲット値を特定するID1 */
            public Int32 action1TargetValue1;
            /** ターゲットID２ */
            public Int32 action1Target2;
            /** ターゲット値を特定するID2 */
            public Int32 action1TargetValue2;
            /** パラメータ変数型 */
            public Int32 parameterType1;
            /** パラメータの変動値の下限 */
            public Int32 parameter1Min;
            /** パラメータの変動値の上限 */
            public Int32 parameter1Max;
            /** パラメータ補正倍率 */
            public Single parameter1Exponent;
            /** 適応条件（MasterConditionEffect.id） */
            public Int32 conditionEffectId1;
            /** アクション２ */
            public Int32 action2;
            /** ターゲットID１ */
            public Int32 action2Target1;
            /** ターゲット値を特定するID1 */
            public Int32 action2TargetValue1;            
            /** ターゲットID２ */
            public Int32 action2Target2;
            /** ターゲット値を特定するID2 */
            public Int32 action2TargetValue2;
            /** パラメータ変数型 */
            public Int32 parameterType2;
            /** パラメータの変動値の下限 */
            public Int32 parameter2Min;
            /** パラメータの変動値の上限 */
            public Int32 parameter2Max;
            /** パラメータ補正倍率 */
            public Single parameter2Exponent;
            /** 適応条件（MasterConditionEffect.id） */
            public Int32 conditionEffectId2;

            public Int32 GetKey()
            {
                return id;
            }
        }
    }
}
