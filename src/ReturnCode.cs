using Jalsato.Service.Noraneco.GameData;

namespace Jalsato.Service.Noraneco
{
	/// <summary>
	/// Result codes of the game data checks.
	/// </summary>
	public static class ReturnCode
	{
		public const ErrorCode OK = ErrorCode.Ok;
	}
}
