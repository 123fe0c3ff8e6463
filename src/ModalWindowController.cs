namespace Jalsato.Service.Noraneco
{
	/// <summary>
	/// Shared values of the modal window controllers.
	/// </summary>
	public static class ModalWindowController
	{
		/// <summary>
		/// Passed as the scene bit mask of the home popup events, so System is the Home scene bit.
		/// </summary>
		public enum Priority
		{
			System = (int)SceneType.Home,
		}
	}
}
