/*
 * Answers queries on the tips master by scanning every row of instance in order, building a new
 * list on each call whose elements are the master's own rows. GetRandom builds on GetLoadingTips,
 * so a random pick only comes from rows whose useLoadingTips is 1.
 */
using Jalsato.Master;
using Jalsato.Service.Noraneco.Master;
using System.Collections.Generic;

namespace Jalsato.Service.Noraneco.Master
{
    public class MasterTips : MasterWrapperBase<Tips, Tips.Element, int> {

        public static List<Tips.Element> GetByTipsType(Tips.Type type)
        {
            var list = new List<Tips.Element>();
            foreach(var i in instance)
            {
                if(i.type == type)
                {
                    list.Add(i);
                }
            }
            return list;
        }

        public static List<Tips.Element> GetByTipsId(int tipId)
        {
            var list = new List<Tips.Element>();
            foreach (var i in instance)
            {
                if (i.tipId == tipId)
                {
                    list.Add(i);
                    // Stops at the first row with a matching tipId, so the list holds at most one
                    // element, or none when no row matches.
                    break;                
                }
            }
            return list;
        }

        /// <summary>
        /// Loading画面用のTips群を取得する
        /// </summary>
        public static List<Tips.Element> GetLoadingTips()
        {
            var list = new List<Tips.Element>();
            foreach (var i in instance)
            {
                if (i.useLoadingTips == 1)
                {
                    list.Add(i);
                }
            }
            return list;
        }

        /// <summary>
        /// マスタよりTipsをランダムに取得する(loading時に使用)
        /// </summary>
        public static Tips.Element GetRandom()
        {
            var l = GetLoadingTips();
            var length = l.Count;

            // The int overload of Random.Range excludes its upper bound, so with 4 loading tips
            // index runs 0 to 3. With none, index is 0 and the next line throws, so at least one
            // row needs useLoadingTips set to 1.
            var index = UnityEngine.Random.Range(0, length);

            return l[index];
        }
    }
}
