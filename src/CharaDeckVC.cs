namespace Jalsato.Service.Noraneco
{
	/// <summary>
	/// The UIManager view name of CharaDeckController.
	/// </summary>
	public static class CharaDeckVC
	{
		public const string CLASS_NAME = "charaDeck";
	}
}
