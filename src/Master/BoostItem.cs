/*
 * Declares the boost item master. Each row shares its id with an item master row and holds a
 * purchase price in HC, an effect duration and five boost amounts. GetKey returns that shared id.
 */
using System;
using Jalsato.Master;

namespace Jalsato.Service.Noraneco.Master
{
    /// <summary>
    /// Boost item.
    /// </summary>
    public class BoostItem : MasterBase<BoostItem, BoostItem.Element, int>
    {
        /// <summary>
        /// All five boost fields are plain Int32 amounts; this class does not combine them or apply
        /// availableTime.
        /// </summary>
        [Serializable]
        public class Element : IMasterElement<Int32>
        {
            /** ID == MasterItem.Elementのid */
            public Int32 id;
            /** クイックビルドで購入する時に必要なHC */
            public Int32 buyHc;
            /** 効果時間 */
            public Int32 availableTime;

            /** 戦力上昇量 */
            public Int32 scBoost;
            /** プレイヤー経験値上昇量 */
            public Int32 playerExpBoost;
            /** キャラの強化上昇数 */
            public Int32 characterEnhanceMaterialBoost;
            /** キャラの進化素材獲得数上昇 */
            public Int32 characterEvolveMaterialBoost;
            /** 装備の素材獲得数上昇 */
            public Int32 weaponEvolveMaterialBoost;

            public Int32 GetKey()
            {
                return id;
            }
        }
    }
}
