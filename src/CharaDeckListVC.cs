namespace Jalsato.Service.Noraneco
{
	/// <summary>
	/// The UIManager view name of CharaDeckListController.
	/// </summary>
	public static class CharaDeckListVC
	{
		public const string CLASS_NAME = "charaDeckList";
	}
}
