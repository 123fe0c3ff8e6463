/*
 * Converts identifiers between camel or Pascal case and lower-case text joined by a separator,
 * using regular expressions.
 */
using System;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;

namespace Jalsato.Ville {
    public class TextUtility
    {
		public static string CamelCaseToSeparated( string pString, string separator )
		{
			// Puts the separator before each uppercase letter that follows any character, then
			// lower-cases everything: "FooBar" → "foo_bar".
			return Regex.Replace( pString, ".([A-Z])", new MatchEvaluator((m)=>{ return m.ToString()[0] + separator + m.ToString()[1]; }) ).ToLower();
		}

        public static string CamelCaseToUnderscoreSeparated(string pString)
        {
			return TextUtility.CamelCaseToSeparated(pString, "_");
        }

        public static string UnderscoreSeparatedToCamelCase(string pString)
		{
			return Regex.Replace( pString, @"(?:_)([a-z])", new MatchEvaluator((m)=>{ return m.Groups[1].Value.ToUpper(); }) );
		}

        public static string UnderscoreSeparatedToPascalCase(string pString)
        {
			// Also capitalizes a leading lowercase letter: "foo_bar" → "FooBar". An underscore
			// before a non-lowercase character stays.
			return Regex.Replace( pString, @"(?:^|_)([a-z])", new MatchEvaluator((m)=>{ return m.Groups[1].Value.ToUpper(); }) );
        }
	}

}
