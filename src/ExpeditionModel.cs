namespace Jalsato.Service.Noraneco
{
	/// <summary>
	/// Expedition values.
	/// </summary>
	public static class ExpeditionModel
	{
		/// <summary>
		/// States of an expedition part, as the part's StoryNodeState.
		/// </summary>
		public static class STATUS
		{
			/// <summary>
			/// Not taking part: nothing of the part is playable.
			/// </summary>
			public const StoryNodeState NONE = StoryNodeState.Disable;
		}
	}
}
