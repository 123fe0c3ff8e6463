/*
 * Localizes text keys from the text table, and loads that table from Resources on first use if no
 * instance exists yet.
 */
using System;

using Jalsato.Master;

namespace Jalsato.Service.Noraneco.Master
{
	public class MasterText : MasterWrapperBase<Text, Text.Element, string>
	{
		public static bool ExistsJapanese(string key)
		{
			if (instance == null)
			{
				// If the asset at Master/master_Text is missing, instance stays null and the
				// lookup below still runs.
				var textData = UnityEngine.Resources.Load("Master/master_Text") as UnityEngine.ScriptableObject;
				if (textData != null)
				{
					instance = new MasterText();
					instance.SetData(textData);
				}
			}
			// Qualified with the base type so that the call reaches the inherited static lookup
			// rather than the Get declared in this class.
			var element = MasterWrapperBase<Text, Text.Element, string>.Get(key);
			return element != null && !string.IsNullOrEmpty(element.japanese);
		}

		public static string Localize(string key)
		{
			if (instance == null)
			{
				// Load text data
				var textData = UnityEngine.Resources.Load("Master/master_Text") as UnityEngine.ScriptableObject;
				if (textData != null)
				{
					instance = new MasterText();
					instance.SetData(textData);
				}
			}
			Text.Element text = MasterWrapperBase<Text, Text.Element, string>.Get(key);
			if (text == null)
			{
				Debug.LogWarning("no text for " + key);
				// Falls back to the key itself, so an untranslated key shows up as raw text.
				return key;
			}
			// Turns each two-character backslash-n sequence stored in the data into a real line
			// break.
			return text.japanese.Replace("\\n", "\n");
		}

		/// <summary>
		/// Hides the inherited Get, so any call through a MasterText reference throws.
		/// </summary>
		public new Text Get(string key)
		{
			// don't use this method
			throw new ApplicationException("use Localize method instead");
		}
	}
}
