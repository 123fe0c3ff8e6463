/*
 * Names the sort keys, sort directions and filter bits used by the list screens. The filter enums
 * give one bit to each value, so several can be OR-ed into one mask. Each sort enum numbers its
 * keys from zero in the order they are declared.
 */
namespace Jalsato.Service.Noraneco
{
    public enum SortOrder
    {
        /// <summary>
        /// None is -1 so that Ascending is 0, which means an unset field defaults to Ascending, not
        /// None.
        /// </summary>
        None = -1,
        Ascending,
        Descending,
    }

    /// <summary>
    /// Each rarity takes its own bit, so RARITY_2 | RARITY_5 is 2 | 16 = 18.
    /// </summary>
    public enum FilterType {
        RARITY_1 = 1 << 0,
        RARITY_2 = 1 << 1,
        RARITY_3 = 1 << 2,
        RARITY_4 = 1 << 3,
        RARITY_5 = 1 << 4,
        RARITY_6 = 1 << 5,
    }

    public enum CharaFilter
    {
        LargeSword = 1 << 0,
        DoubleSword = 1 << 1,
        Hummer = 1 << 2,
        Knuckle = 1 << 3,
        Fire = 1 << 4,
        Water = 1 << 5,
        Thunder = 1 << 6,
        Plant = 1 << 7,
        /// <summary>
        /// All sets bits 0 to 23, which covers the eight filters above, so masking with it keeps
        /// every weapon and element bit.
        /// </summary>
        All = 0xFFFFFF,
    }

    public enum CharaSortType
    {
        TimeStamp,
        Deck,
        WeaponCategory,
        Rarity,
        Cost,
        Level,
        Element,
        Hp,
        Attack,
        Defense,
        SpCharge,
        Critical,
        SkillNum,
        Tutorial,
        // The sort menus' names: the same sort as the member each equals.
        GetOrder = TimeStamp,
        Lv = Level,
        HP = Hp,
        Attribute = Element,
        // Sorts that have no key of their own here.
        Aw = 14,
        Race = 15,
        SkillGroup = 16,
    }

    public enum PresentBoxSortType
    {
        TimeStamp,
    }

    public enum PresentBoxHistorySortType
    {
        TimeStamp,
    }

    public enum ItemSortType
    {
        Id,
        NewUnsorted,
        CreateTime,
    }

    public enum FriendSortType
    {
        TimeStamp,
    }

    public enum GuildRankingSortType
    {
        Ranking,
    }

    public enum GuildMemberSortType
    {
        Ranking,
    }

    public enum MissionSortType
    {
        TimeStamp,
    }

    public enum MissionHistorySortType
    {
        TimeStamp,
    }

    public enum ChatSortType
    {
        TimeStamp,
    }

    public enum Filter {
        None                = 0,
        ConquestBattle      = 1 << 0,
        ConquestTrick       = 1 << 1,
    }

    public enum DeckSortType
    {
        index,
    }
}
