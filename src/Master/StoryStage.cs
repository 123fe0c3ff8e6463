/*
 * Declares story stage rows whose id lists are stored as comma-separated strings.
 * GetNpcCharacterIdList, GetHugeBossIdList and GetKeyMasterItemIds parse those strings into
 * integer lists on every call, through CsvToIntList and CsvToList. Each call returns a new list,
 * so a caller can change it without affecting the row or other callers.
 */
using System;
using System.Collections.Generic;
using Jalsato.Service.Noraneco;
using Jalsato.Master;

namespace Jalsato.Service.Noraneco.Master
{
    public class StoryStage : MasterBase<StoryStage.Element>
    {
        [Serializable]
        public class Element : IMasterElement<Int32>
        {
            public Int32 id;
            /** マスターモブキャラID群 */
            public String masterNpcCharacterIds;
            /** マスターボスID群 */
            public String masterHugeBossIds;
            /** クリアタイム回数 */
            public String clearTimes;
            /** クリアタイム秒数 */
            public String clearTimeBonuses;
            /** バトルのタイプ */
            public Int32 battleType;
            /** マスターアイテムID群 */
            public String keyMasterItemIds;

            public Int32 GetKey()
            {
                return id;
            }

            public List<Int32> GetNpcCharacterIdList()
            {
                return CsvToIntList(masterNpcCharacterIds);
            }

            public List<Int32> GetHugeBossIdList()
            {
                return CsvToIntList(masterHugeBossIds);
            }

            public List<Int32> GetKeyMasterItemIds()
            {
                return CsvToIntList(keyMasterItemIds);
            }

            /// <summary>
            /// Delegate shaped like Int32.TryParse, so CsvToList can take that method group.
            /// </summary>
            private delegate bool TryParse<T>(string valueString, out T value);

            private List<Int32> CsvToIntList(string csv)
            {
                return CsvToList<Int32>(csv, Int32.TryParse);
            }

            /// <summary>
            /// Null or either placeholder string gives an empty list. Otherwise the text is split
            /// on commas and every piece that parses is added, in order. For example, "3,x,5" gives
            /// [3, 5], and a piece too large for Int32 is dropped the same way.
            /// </summary>
            private static List<T> CsvToList<T>(String csv, TryParse<T> tryParse)
            {
                var ret = new List<T>();
                if (csv == null || csv == "__EMPTY__" || csv == "EMPTY PLACEHOLDER")
                {
                    return ret;
                }
                // Trim removes double-quote characters only at the two ends. A quote inside the
                // value stays, so the piece that holds it fails to parse.
                var items = csv.Trim('"').Split(',');
                foreach (var item in items)
                {
                    T id;
                    // Int32.TryParse accepts surrounding whitespace, so "1, 2" gives [1, 2]. A
                    // piece that fails is skipped without logging.
                    if (tryParse(item, out id))
                    {
                        ret.Add(id);
                    }
                }
                return ret;
            }
        }
    }
}
