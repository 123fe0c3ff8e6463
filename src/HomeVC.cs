namespace Jalsato.Service.Noraneco
{
	/// <summary>
	/// The UIManager view name of HomeController.
	/// </summary>
	public static class HomeVC
	{
		public const string CLASS_NAME = "home";
	}
}
