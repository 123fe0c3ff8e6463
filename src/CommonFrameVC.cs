namespace Jalsato.Service.Noraneco
{
	/// <summary>
	/// The UIManager view name of CommonFrameController.
	/// </summary>
	public static class CommonFrameVC
	{
		public const string CLASS_NAME = "commonFrame";
	}
}
