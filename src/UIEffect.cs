/*
 * OnFinish runs the optional callback and then marks the effect ended; Kill destroys the effect's
 * game object.
 */
using System;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
	public class UIEffect : MonoBehaviour 
	{
		private bool isEnd = false;

		public Action onFinish;

		public UIEffect()
		{
		}

		public bool IsEnd()
		{
			return isEnd;
		}

		public void Kill()
		{
			Destroy(gameObject);
		}

		public void OnFinish()
		{
			if (onFinish != null) onFinish();

			isEnd = true;
		}
	}
}
