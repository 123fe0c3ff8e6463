namespace Jalsato.Ville
{
	/// <summary>
	/// TextUtility's conversions as string extensions.
	/// </summary>
	public static class TextUtilityExtensions
	{
		public static string CamelCaseToSeparated(this string pString, string separator)
		{
			return TextUtility.CamelCaseToSeparated(pString, separator);
		}
	}
}
