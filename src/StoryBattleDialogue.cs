/*
 * Holds one story battle dialogue line with its position, text, duration and tap setting.
 */
namespace Jalsato.Service.Noraneco
{
	public class StoryBattleDialogue
	{
		public enum PositionType
		{
			Top,
			Bottom,
			Mini
		}

		public int resourceId;
		public PositionType positionType;
		public string message;
		public float duration;
		public bool isTappable;

		public int castNameId;
	}
}
