/*
 * Reveals the text given to SetTextCache one character every Speed seconds; SetTextCache must be
 * called before OnStart, which clears the Text and starts the coroutine.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class UITypeWriterText : MonoBehaviour
{
	private Text targetUIText;
	private string textCache;
	public float Speed = 0.2f;

	public void OnStart()
	{
		this.init();
		this.StartCoroutine(this.ProcessType());
	}

	public void SetTextCache(string text)
	{
		this.textCache = text;
	}

	private void init()
	{
		this.targetUIText = this.GetComponent<Text>();
		this.targetUIText.text = string.Empty;
	}

	private IEnumerator ProcessType()
	{
		// The shown length doubles as the index of the next character: once "ab" is shown,
		// textCache[2] is appended.
		while (this.targetUIText.text.Length < this.textCache.Length)
		{
			this.targetUIText.text += this.textCache[this.targetUIText.text.Length];
			yield return new WaitForSeconds(this.Speed);
		}
	}
}
