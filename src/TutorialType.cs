namespace Jalsato.Service.Noraneco
{
	/// <summary>
	/// Scene masks for tutorial tips events, named after the screen the tips belong to.
	/// </summary>
	public static class TutorialType
	{
		public const int CHARA_DECK = (int)SceneType.CharacterDeck;
	}
}
