namespace Jalsato.Service.Noraneco.Master
{
	/// <summary>
	/// MasterText.Localize as a string extension: "key".Localize().
	/// </summary>
	public static class MasterTextExtensions
	{
		public static string Localize(this string key)
		{
			return MasterText.Localize(key);
		}
	}
}
