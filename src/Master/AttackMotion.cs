/*
 * Declares the attack motion master, with one row per move. setId ties the move to a set, no
 * orders it within that set, and the remaining fields hold attack and poise values plus timings.
 * Rows are keyed by id.
 */
using System;
using Jalsato.Master;

namespace Jalsato.Service.Noraneco.Master
{
    /// <summary>
    /// Attack motion.
    /// </summary>
    public class AttackMotion : MasterBase<AttackMotion.Element>
    {
        /// <summary>
        /// startupTime, activeRecoveryTime, activeTime and recoveryTime are all counted in frames,
        /// like jugglingExtraDuration, not in seconds.
        /// </summary>
        [Serializable]
        public class Element : IMasterElement<Int32>
        {
            /** ID */
            public Int32 id;
            /** アセットのmasterId */
            public Int32 setId;
            /** 何番目の技か。0，1，2... */
            public Int32 no;
            /** 攻撃力 */
            public Int32 attack;
            /** 崩し値 */
            public Int32 poiseBreak;
            /** 受けた崩し値補正係数 */
            public Single incomingPoiseBreakRate;
            /** 突き上げ攻撃の場合の追加ダウン時間(単位：フレーム) */
            public Int32 jugglingExtraDuration;
            /** 攻撃モーションの入力受付開始タイミング(単位：フレーム) */
            public Int32 startupTime;
            /** 攻撃入力持続開始タイミング(単位：フレーム) */
            public Int32 activeRecoveryTime;
            /** 攻撃判定発生時間(単位：フレーム) */
            public Int32 activeTime;
            /** Attack、AirAttackどちらも回収区間が終わったところが回収の終わり */
            public Int32 recoveryTime;

            
            public Int32 GetKey()
            {
                return id;
            }
        }
    }
}
