namespace Jalsato.Service.Noraneco
{
	/// <summary>
	/// The UIManager view name of StoryboardController.
	/// </summary>
	public static class StoryboardVC
	{
		public const string CLASS_NAME = "Storyboard";
	}
}
