namespace Jalsato.Service.Noraneco.Master.Enum
{
    /// <summary>
    /// Values of the battle stage data.
    /// </summary>
    public static class BattleStageData
    {
        /// <summary>
        /// Quest.Element.weather: 0 or below is no weather; a number names the weather prefab.
        /// </summary>
        public enum Weather
        {
            Rain = 1,
        }
    }
}
