/*
 * Picks a random world tip from the whole master list. The int Random.Range excludes its upper
 * bound, so an empty list makes the indexer throw.
 */
using Jalsato.Master;
using Jalsato.Service.Noraneco.Master;
using UnityEngine;

namespace Jalsato.Service.Noraneco.Master
{
    public class MasterWorldTips : MasterWrapperBase<WorldTips, WorldTips.Element, int> {

        /// <summary>
        /// Tipsをランダムに取得する(loading時に使用)
        /// </summary>
        public static WorldTips.Element GetRandom()
        {
            int index = Random.Range(0, MasterWorldTips.instance.master.list.Count);
            return MasterWorldTips.instance.master.list[index];
        }
    }
}
