/*
 * Adapts the quest map 3D view to a guild battle stage. It sets fixed camera defaults, builds a
 * single Normal-difficulty map with swipe and chapter arrows turned off, and hides the plate item
 * on each map symbol. Init records the selected chapter as the zoom target. ZoomInStage jumps the
 * camera crane to that chapter's symbol, fades the black overlay out and then spins the crane
 * around the vertical axis.
 */
using UnityEngine;

using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;
namespace Jalsato.Service.Noraneco
{
	public class GuildBattleMap3DController : QuestMap3DControllerBase
	{
		/// <summary>
		/// 初期のクレーン角度を返す
		/// </summary>
		protected override Vector3 GetCameraCraneDeffaultPosition()
		{
			return new Vector3(15f, 0f, 0f);
		}

		/// <summary>
		/// 初期のカメラ位置を返す
		/// </summary>
		protected override Vector3 GetCameraDeffaultPosition()
		{
			return new Vector3(0f, 0.9f, -33f);
		}

		/// <summary>
		/// カメラが移動する最大距離を返す
		/// </summary>
		protected override float GetCameraMoveDistance()
		{
			return 36.6f;
		}

		/// <summary>
		/// 下準備
		/// </summary>
		public void Init(QuestMapController questMap, Player.Part originPart, StoryEpisode.Element selection)
		{
			this.InitCommon(questMap, originPart, selection, StoryPart.QuestModeDifficulty.Normal);
			questMap.tapArea.gameObject.SetActive(true);
			//スワイプを無効化する
			questMap.swipe.SetEnable(false);

			questMap.singleArrowWidget.ShowNextArrow(false);
			questMap.singleArrowWidget.ShowBackArrow(false);

			this.zoomTargetID = selection.masterStoryChapterId;
		}

		/// <summary>
		///途中からのズームを実行する(外から呼ばれる用)
		/// </summary> 
		public void ZoomInStage(int masterStoryChapterId)
		{
			this.ShowStart();
			// The crane is placed directly on the chosen chapter's symbol, so the camera orbits
			// that stage.
			Vector3 targetLocalPosition = this.mapSymbols[masterStoryChapterId].gameObject.transform.localPosition;
			this.cameraCrane.transform.localPosition = targetLocalPosition;

			// Tweens the crane to the 15-degree default tilt returned above in half a second,
			// while the overlay fades over one second.
			LeanTween.rotate(this.cameraCrane, this.GetCameraCraneDeffaultPosition(), 0.5f).setEase(LeanTweenType.easeOutExpo);
			LeanTween.alphaCanvas(this.questMap.black.GetComponent<CanvasGroup>(), 0f, 1f).setEase(LeanTweenType.easeOutQuart);

			this.mainCamera.gameObject.transform.localPosition = GetCameraDeffaultPosition();
			// One full turn takes 90 seconds, and setRepeat(-1) repeats it with no end.
			LeanTween.rotateAround(this.cameraCrane, Vector3.up, 360, 90).setEase(LeanTweenType.linear).setRepeat(-1);
		}

		/// <summary>
		/// はじめから開始する
		/// </summary>
		public void ShowStart()
		{
			// Normalized time 1 starts ShowIdle at the end of its state.
			animator.Play("ShowIdle", 0, 1f);
			showBild();
			OnCloudHide();
			OnMapUIHide();
			selectStartBild();
		}

		/// <summary>
		/// クラウン作成メソッド(消耗イベントではExplorePlate表示サイン消す)(バックのオブジェクトも)
		/// </summary>
		protected override UIQuestMapSymbol CreateMapSymbol(Player.Chapter chapter, Player.Chapter chapterHard)
		{
			// The hard-mode chapter is dropped by passing null, so only the normal chapter builds
			// the symbol.
			var mapSymbol = base.CreateMapSymbol(chapter, null);

			//消耗のイベントなので探索不可のPlateを消す
			mapSymbol.plateItem.gameObject.SetActive(false);
			return mapSymbol;
		}
	}
}
