namespace Jalsato.Service.Noraneco
{
	/// <summary>
	/// Scene masks for UIEvent constructors.
	/// </summary>
	public static class UIEventType
	{
		/// <summary>
		/// Every scene bit set: the event runs in whatever scene is current.
		/// </summary>
		public const int TutorialMove = ~0;
	}
}
