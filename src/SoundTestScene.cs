/*
 * Developer sound-test scene: after the base enter it spawns the SoundTest prefab from Resources
 * and hides the common frame, and on exit it destroys that instance and stops UI events. It
 * borrows TitleScene.State as its state type.
 */
using Jalsato.Service.Common;
using System.Collections;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
	/// <summary>
	/// サウンドテストシーン
	/// </summary>
	public class SoundTestScene : BaseScene<TitleScene.State>
	{
		private GameObject imageTestGo;
		protected SoundTestScene() : base(SceneType.SoundTestScene)
		{
		}

		public static SoundTestScene Create()
		{
			return new SoundTestScene();
		}

		public override IEnumerator OnBeforeEnter()
		{
			yield return base.OnBeforeEnter();
		}

		public override IEnumerator OnEnter()
		{
			yield return base.OnEnter();

			// Kept in imageTestGo so that OnExit can destroy it.
			imageTestGo = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/DevUI/SoundTest"));

			SetCommonFrame();
			commonFrameController.gameObject.SetActive(false);			
		}


		public override IEnumerator OnExit()
		{
			UIEventManager.Instance.shouldExecute = false;
			GameObject.Destroy(imageTestGo);
			yield break;
		}

		public override IEnumerator OnAfterExit()
		{
			yield return base.OnAfterExit();

		}

		public override void Destroy()
		{
			base.Destroy();
		}

	}
}
