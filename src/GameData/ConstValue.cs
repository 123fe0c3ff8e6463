namespace Jalsato.Service.Noraneco.GameData
{
	/// <summary>
	/// Fixed values of the game data.
	/// </summary>
	public static class ConstValue
	{
		/// <summary>
		/// Index of a quest mission in an episode's mission states.
		/// </summary>
		public enum QuestMissionNo
		{
			No1 = 0,
			No2 = 1,
			No3 = 2,
		}
	}
}
