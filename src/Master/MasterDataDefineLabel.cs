namespace Jalsato.Service.Noraneco.Master
{
    /// <summary>
    /// Labels of master data values.
    /// </summary>
    public static class MasterDataDefineLabel
    {
        /// <summary>
        /// StoryPart.Element.type values of the event quests.
        /// </summary>
        public enum StoryPartType
        {
            /// <summary>
            /// Each label takes its number from StoryPart.StoryPartType, so a
            /// StoryPart.Element.type value compares with it directly, and a change to that enum's
            /// values changes these too.
            /// </summary>
            LIMITED = (int)StoryPart.StoryPartType.Event,
            EASY_EVENT = (int)StoryPart.StoryPartType.MondayEvent,
            NORMAL_EVENT = (int)StoryPart.StoryPartType.TuesdayEvent,
            TALENT_EVENT = (int)StoryPart.StoryPartType.WednesdayEvent,
            HARD_EVENT = (int)StoryPart.StoryPartType.ThursdayEvent,
            ORCALE_EVENT = (int)StoryPart.StoryPartType.FridayEvent,
            GOLD_EVENT = (int)StoryPart.StoryPartType.SaturdayEvent,
            TREASURE_EVENT = (int)StoryPart.StoryPartType.SundayEvent,
            ENERGY_BENEFIT = (int)StoryPart.StoryPartType.EnergyEvent,
        }
    }
}
