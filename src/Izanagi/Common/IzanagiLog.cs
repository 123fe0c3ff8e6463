using System.Text;

namespace Izanagi.Common
{
	/// <summary>
	/// Log output of the protocol layer.
	/// </summary>
	public class IzanagiLog
	{
		public static void PrintMessage(string message)
		{
			UnityEngine.Debug.Log("[Izanagi] " + message);
		}

		/// <summary>
		/// Bytes as upper-case hex pairs, e.g. "0A1B".
		/// </summary>
		public static string BytesToStr(byte[] bytes)
		{
			if (bytes == null) {
				return string.Empty;
			}
			var builder = new StringBuilder(bytes.Length * 2);
			foreach (var b in bytes) {
				builder.Append(b.ToString("X2"));
			}
			return builder.ToString();
		}
	}
}
