/*
 * Lazily creates a shared instance that runs a word through GGLK.Filter. It reports through a
 * callback whether the word passed and supplies a localized error message when it fails.
 */
using System;
using JalsatoGameLib;
using Jalsato.Service.Noraneco;
using Jalsato.Service.Noraneco.Master;

public class Moderation
{
	private static Moderation instance = null;
	
	public static Moderation Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new Moderation();
			}
			
			return instance;
		}
	}
	
	public Moderation()
	{
	}
	
	public static void Destroy()
	{
		instance = null;
	}
	
	public string GetErrorString(String word)
	{
		return string.Format(MasterText.Localize("ggl_kf_message"), word);
	}
	
	public void ValidateWord(String word, Action<Boolean, String> onCompletion)
	{
		GGLK.Filter(word, (result) =>
		{
			// Both SAFE and SEARCH_RESULT_EMPTY count as passing; any other result gives false and
			// the formatted message.
			if (result == KeywordFilter.Result.SAFE || result == KeywordFilter.Result.SEARCH_RESULT_EMPTY)
			{
				onCompletion(true, null);
			}
			else
			{
				onCompletion(false, GetErrorString(word));
			}
		});
	}
}
