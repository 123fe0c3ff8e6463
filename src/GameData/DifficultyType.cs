namespace Jalsato.Service.Noraneco.GameData
{
	/// <summary>
	/// StoryPart.Element.difficultyLevel values (as Master.StoryPart.QuestModeDifficulty).
	/// </summary>
	public enum DifficultyType
	{
		Normal = 1,
		Hard = 2,
	}
}
