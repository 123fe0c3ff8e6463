/*
 * Declares the AI master table, whose rows tune enemy behaviour: three condition slots,
 * attack-distance bounds, stance weights, up to five attack combos and dodge rates. Each row is
 * keyed by its id through GetKey. The file adds no logic, so what the codes and rates mean is
 * decided wherever these rows are read.
 */
using System;
using Jalsato.Master;

namespace Jalsato.Service.Noraneco.Master
{
    /// <summary>
    /// Table type for MasterBase in its single-argument form, with Element as the row type; the
    /// class adds no members beyond the nested Element.
    /// </summary>
    public class AI : MasterBase<AI.Element>
    {
        /// <summary>
        /// One row per id. Each numbered slot pairs a value with its own settings: condition 1 to 3
        /// is a code with two float parameters, and combo 1 to 5 is a string with its probability.
        /// Adding a slot means adding all of its fields together. Nothing here checks ranges or
        /// that the probabilities add up.
        /// </summary>
        [Serializable]
        public class Element : IMasterElement<Int32>
        {
            /** ID */
            public Int32 id;
            /** GroupID */
            public Int32 groupId;
            /** 行動条件1種類 */
            public Int32 useCondition1;
            /** 行動条件1パラメータ1 */
            public Single useCondition1Parameter1;
            /** 行動条件1パラメータ2 */
            public Single useCondition1Parameter2;
            /** 行動条件2種類 */
            public Int32 useCondition2;
            /** 行動条件2パラメータ1 */
            public Single useCondition2Parameter1;
            /** 行動条件2パラメータ2 */
            public Single useCondition2Parameter2;
            /** 行動条件3種類 */
            public Int32 useCondition3;
            /** 行動条件3パラメータ1 */
            public Single useCondition3Parameter1;
            /** 行動条件3パラメータ2 */
            public Single useCondition3Parameter2;
            /** 攻撃する時に移動する距離の最小 */
            public Single minimumAttackDistance;
            /** 攻撃する時に移動する距離の最大 */
            public Single maximumAttackDistance;
            /** 攻撃する時に移動する距離の理想値 */
            public Single preferredAttackDistance;
            /** 硬直時間 */
            public Int32 comboRecoveryTime;
            /** 攻撃派判定割合 */
            public Single attackProbability;
            /** 防御派判定割合 */
            public Single defendProbability;
            /** 急接近派判定割合 */
            public Single approachProbability;
            /** 攻撃コンボ1 */
            public String combo1;
            /** 攻撃コンボ1ランダム割合 */
            public Single combo1Probability;
            /** 攻撃コンボ2 */
            public String combo2;
            /** 攻撃コンボ2コンボランダム割合 */
            public Single combo2Probability;
            /** 攻撃コンボ3 */
            public String combo3;
            /** 攻撃コンボ3ランダム割合 */
            public Single combo3Probability;
            /** 攻撃コンボ4 */
            public String combo4;
            /** 攻撃コンボ4ランダム割合 */
            public Single combo4Probability;
            /** 攻撃コンボ5 */
            public String combo5;
            /** 攻撃コンボ5ランダム割合 */
            public Single combo5Probability;
            /** 防御派時の回避率 */
            public Single defendDodgeProbability;
            /** 急接近派時の回避率 */
            public Single approachDodgeProbability;
            /** 緊急回避発動率（攻撃一発を無条件で回復） */
            public Single emergencyEvadeProbability;
            /** 攻撃対象(0:全体、1:プレイヤー、2:味方AI) */
            public Int32 target;

            /// <summary>
            /// Satisfies IMasterElement&lt;Int32&gt; by returning id unchanged, so two rows with
            /// the same id give the same key.
            /// </summary>
            public Int32 GetKey()
            {
                return id;
            }
        }
    }
}
