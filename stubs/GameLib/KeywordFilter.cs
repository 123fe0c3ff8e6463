// Stand-in for the keyword-filter kit's verdicts and its NG-word list.
using System;
using System.Collections.Generic;

namespace JalsatoGameLib
{
    public static class KeywordFilter
    {
        public enum Result
        {
            /// <summary>The text was checked and is allowed.</summary>
            SAFE,
            /// <summary>There was nothing to search (empty text).</summary>
            SEARCH_RESULT_EMPTY,
            /// <summary>The text contains a listed word.</summary>
            NG,
        }

        /// <summary>The words the filter rejects (matched case-insensitively anywhere in the text).</summary>
        public static readonly List<string> NgWords = new List<string> { "fuck", "shit", "bitch", "死ね", "殺す" };

        public static Result Check(string text)
        {
            if (string.IsNullOrEmpty(text)) return Result.SEARCH_RESULT_EMPTY;
            foreach (var w in NgWords)
                if (text.IndexOf(w, StringComparison.OrdinalIgnoreCase) >= 0) return Result.NG;
            return Result.SAFE;
        }
    }
}
