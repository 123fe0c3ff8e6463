using System;
using UnityEngine;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	/// <summary>
	/// Shows a message for 3 seconds of real time, measured with realtimeSinceStartup, so it is not
	/// affected by timescale. After that it hides and sets isEnd.
	/// </summary>
	public class BattleEventMessageWidget : Widget
	{
		public UIText eventMessage;
		public RectTransform message;
		private CanvasGroup canvasGroup;
		private float showBegin;
		public Action onFinish;
		public bool isEnd = true;

		public void Start()
		{
			canvasGroup = GetComponent<CanvasGroup>();
			canvasGroup.alpha = 0.0f;
			canvasGroup.blocksRaycasts = false;
		}
		void Update() {
			// Once the 3 seconds are up, this branch runs once. That means onFinish
			// fires a single time until ShowMessage is called again.
			if(!isEnd && showBegin+3.0f < Time.realtimeSinceStartup){
				canvasGroup.alpha = 0.0f;
				isEnd = true;
				if(onFinish != null)
					onFinish();
			}
		}
		public void Cancel()
		{
			canvasGroup.alpha = 0.0f;
		}

		public void ShowMessage(string message)
		{
			this.message.gameObject.SetActive(true);
			canvasGroup.alpha = 1.0f;
			eventMessage.text = message;
			showBegin = Time.realtimeSinceStartup;
			isEnd = false;
		}
	}
}
