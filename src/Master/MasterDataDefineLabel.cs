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
            LIMITED = StoryPart.StoryPartType.Event,
            EASY_EVENT = StoryPart.StoryPartType.MondayEvent,
            NORMAL_EVENT = StoryPart.StoryPartType.TuesdayEvent,
            TALENT_EVENT = StoryPart.StoryPartType.WednesdayEvent,
            HARD_EVENT = StoryPart.StoryPartType.ThursdayEvent,
            ORCALE_EVENT = StoryPart.StoryPartType.FridayEvent,
            GOLD_EVENT = StoryPart.StoryPartType.SaturdayEvent,
            TREASURE_EVENT = StoryPart.StoryPartType.SundayEvent,
            ENERGY_BENEFIT = StoryPart.StoryPartType.EnergyEvent,
        }
    }
}
