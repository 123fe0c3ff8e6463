/*
 * Base class for tutorial events that play a generic storyboard skit before their own step.
 * Preload loads the story collection by id, waits for its callback, then builds a hidden
 * storyboard and waits until it and all assets are ready. Execute fades it in. When the story
 * ends, it fades out, is removed, and OnFinish runs; by default OnFinish just ends the event.
 * Subclasses do their setup before calling base.Preload and override OnFinish for what follows the
 * skit.
 */
using UnityEngine;
using System.Collections;
using Jalsato.Service.Noraneco.GameData;
using Master=Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	public class TutorialSkitEvent : UIEvent
	{
		private StoryCollection storyCollection;
		private StoryboardController storyboardController;
		/// <summary>
		/// Used both to load the collection and as the key of the storyboard view.
		/// </summary>
		private int genericStorySkitId;

		public TutorialSkitEvent(int skitId, int sceneBitFlag) : base(sceneBitFlag, EventType.Cancellable)
		{
			genericStorySkitId = skitId;
		}

		public override IEnumerator Preload()
		{
			bool isStoryCollectionReady = false;
			StoryboardUtility.LoadStoryboard(genericStorySkitId, StoryCollectionType.Generic, (board) =>
			{
				// isStoryCollectionReady is set for every result; a missing board ends the
				// event below.
				if (this != null && board != null)
				{
					storyCollection = board;
				}
				isStoryCollectionReady = true;
			});
			// Polls until the load callback has run, whatever its result.
			while (!isStoryCollectionReady)
				yield return null;

			//storycollectionはあったが会話本体がなかった場合も終了
			if (storyCollection == null || !storyCollection.ContainsDialogue(StoryCommands.DialogueType.Generic))
			{
				SetFinish();
				yield break;
			}

			storyboardController = UIManager.instance.AddView(StoryboardVC.CLASS_NAME, genericStorySkitId.ToString()) as StoryboardController;
			storyboardController.isBGMEnabled = false;
			storyboardController.isStorySeen = false;
			storyboardController.SetupAsync(storyCollection, StoryCommands.DialogueType.Generic, false, null);
			// Kept hidden until Execute fades it in.
			storyboardController.Hide();
			storyboardController.OnStoryEnd = () =>
			{
				storyboardController.SendStoryKPI();
				// Fades out over 0.25 seconds. The view is removed and the field cleared before
				// OnFinish runs.
				storyboardController.FadeSelf(0f, 0.25f, () =>
				{
					UIManager.instance.RemoveView(storyboardController);
					storyboardController = null;
					OnFinish();
					SingletonMonoBehaviour<GameSceneManager>.Instance.SetEnableEscapeKey(true);
				});
			};
			storyboardController.PreloadData(StoryCommands.DialogueType.Generic);

			while (!storyboardController.isReady ||
				!AssetLoader.allAssetsReady)
				yield return null;

			storyboardController.InitializeRuntime();
			storyboardController.LoadFrame(true);
			// 9102 places the skit above the 9100 tutorial overlay.
			storyboardController.GetComponent<Canvas>().sortingOrder = 9102;
			yield return new WaitForEndOfFrame();
		}

		public override void Execute()
		{
			// The escape key stays disabled while the skit runs and is re-enabled by the story-end
			// handler.
			SingletonMonoBehaviour<GameSceneManager>.Instance.SetEnableEscapeKey(false);
			OnStart();
			storyboardController.gameObject.SetActive(true);
			storyboardController.FadeSelf(1f, 0.5f, () =>
			{
				storyboardController.Show();
			});
			// The base call runs the onStart callback.
			base.Execute();
        }

		protected virtual void OnStart()
		{
		}

		protected virtual void OnFinish()
		{
			SetFinish();
		}
	}
}
