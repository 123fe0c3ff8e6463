#pragma warning disable 162
#pragma warning disable 219
#pragma warning disable 414
using System;
using System.Collections.Generic;
namespace Jalsato.Service.Noraneco.Master
{
    public class MasterExchange : Jalsato.Master.MasterWrapperBase<Exchange, Exchange.Element, int>
    {
        /// <summary>
        /// 0 means not computed yet. The cached maximums are stored statically and reset by
        /// MasterManager.Restart, before the table reloads.
        /// </summary>
        private static int characterActiveSkillLevelMax = 0;

        private static int characterPassiveSkillLevelMax = 0;

        private static int weaponSkillLevelMax = 0;

        /// <summary>
        /// Clearing all three caches makes the next getter calls recompute from the current table.
        /// </summary>
        public static void ResetSkillLevelMax()
        {
            characterActiveSkillLevelMax = characterPassiveSkillLevelMax = weaponSkillLevelMax = 0;
        }

        /// <summary>
        /// Each call scans the whole table and sorts a new list, so callers get their own copy
        /// every time.
        /// </summary>
        public static List<Exchange.Element> GetRate(Exchange.Type type)
        {
            List<Exchange.Element> list = new List<Exchange.Element>();
            foreach (Exchange.Element current in instance)
            {
                if (current.type == type)
                {
                    list.Add(current);
                }
            }
            // List.Sort is not stable, so rows with equal fromValue may come back in any relative
            // order.
            list.Sort(new Comparison<Exchange.Element>((Exchange.Element left, Exchange.Element right) => left.fromValue.CompareTo(right.fromValue)));
            return list;
        }

        /// <summary>
        /// Requires an exact fromValue match and returns the first match in table order. It returns
        /// 0 with a warning when none matches, so a stored toValue of 0 looks the same as a missing
        /// row.
        /// </summary>
        public static int GetToValueByTypeAndFromValue(Exchange.Type type, int from)
        {
            foreach (Exchange.Element current in instance)
            {
                if (current.type == type && current.fromValue == from)
                {
                    return current.toValue;
                }
            }
            Debug.LogWarning("cannot find fromValue " + from + " of type " + type);
            return 0;
        }

        public static int GetMaxToValueByTypeAndFromValue(Exchange.Type type, int from)
        {
            Exchange.Element maxByTypeAndFromValue = MasterExchange.GetMaxByTypeAndFromValue(type, from);
            // int.MinValue signals that no row was found.
            return (maxByTypeAndFromValue != null) ? maxByTypeAndFromValue.toValue : int.MinValue;
        }

        public static Exchange.Element GetMaxByTypeAndFromValue(Exchange.Type type, int from)
        {
            List<Exchange.Element> rate = MasterExchange.GetRate(type);
            // The search walks the sorted list from the top down and returns the first row at or
            // below from. With rows at 1, 10 and 20 and from = 15, it returns the row at 10. With
            // from = 0, it returns null.
            for (int i = rate.Count - 1; i >= 0; i--)
            {
                if (rate[i].fromValue <= from)
                {
                    return rate[i];
                }
            }
            Debug.LogWarning("cannot find fromValue " + from + " of type " + type);
            return null;
        }

        public static int GetCharacterActiveSkillLevelMax()
        {
            if (MasterExchange.characterActiveSkillLevelMax <= 0)
            {
                // Passing int.MaxValue selects the row with the highest fromValue, and that
                // fromValue is cached as the level cap.
                Exchange.Element maxByTypeAndFromValue = MasterExchange.GetMaxByTypeAndFromValue(Exchange.Type.CharacterActiveSkillLevelToRequiredExp, 2147483647);
                // If no row exists, the cache stays 0 and the search runs again on every call.
                MasterExchange.characterActiveSkillLevelMax = ((maxByTypeAndFromValue == null) ? 0 : maxByTypeAndFromValue.fromValue);
            }
            return MasterExchange.characterActiveSkillLevelMax;
        }

        public static int GetCharacterPassiveSkillLevelMax()
        {
            if (MasterExchange.characterPassiveSkillLevelMax <= 0)
            {
                Exchange.Element maxByTypeAndFromValue = MasterExchange.GetMaxByTypeAndFromValue(Exchange.Type.CharacterPassiveSkillLevelToRequiredExp, 2147483647);
                MasterExchange.characterPassiveSkillLevelMax = ((maxByTypeAndFromValue == null) ? 0 : maxByTypeAndFromValue.fromValue);
            }
            return MasterExchange.characterPassiveSkillLevelMax;
        }

        public static int GetWeaponSkillLevelMax()
        {
            if (MasterExchange.weaponSkillLevelMax <= 0)
            {
                Exchange.Element maxByTypeAndFromValue = MasterExchange.GetMaxByTypeAndFromValue(Exchange.Type.WeaponSkillLevelToRequiredExp, 2147483647);
                MasterExchange.weaponSkillLevelMax = ((maxByTypeAndFromValue == null) ? 0 : maxByTypeAndFromValue.fromValue);
            }
            return MasterExchange.weaponSkillLevelMax;
        }

        public static int GetLimitBreakMasterItemIdByCharacterRarity(int rarity)
        {
            // Uses the floor lookup, so a rarity between two listed values takes the lower row's
            // toValue.
            return MasterExchange.GetMaxToValueByTypeAndFromValue(Exchange.Type.CharacterRarityToMasterItemIdOnDuplicate, rarity);
        }

        public static int GetFriendCountMax(int playerRank)
        {
            return MasterExchange.GetMaxToValueByTypeAndFromValue(Exchange.Type.PlayerRankToFriendCountMax, playerRank);
        }

        /// <summary>
        /// Requires an exact day match with no floor search, and returns defaultValue when the day
        /// is not listed.
        /// </summary>
        public static int GetHcNumTicketGemBox(int day, int defaultValue)
        {
            List<Exchange.Element> rate = MasterExchange.GetRate(Exchange.Type.TicketGemBox);
            foreach (Exchange.Element current in rate)
            {
                if (day == current.fromValue)
                {
                    return current.toValue;
                }
            }
            return defaultValue;
        }
    }
}
#pragma warning restore 162
#pragma warning restore 219
#pragma warning restore 414
