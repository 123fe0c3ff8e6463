namespace Jalsato.Service.Noraneco
{
	/// <summary>
	/// The UIManager view name of ModalWindowMController.
	/// </summary>
	public static class ModalWindowMVC
	{
		public const string CLASS_NAME = "modalWindowM";
	}
}
