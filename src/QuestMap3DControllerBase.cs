/*
 * Runs a 3D quest map in which a camera crane slides along x from page to page, and chapter
 * symbols, their floating plates and the lines between them are built for a window of pages around
 * the current one. InitCommon has to run first: it stores the part, selection and difficulty,
 * loads the templates, wires the arrows and swipe, walks the chapter chain into connectionChapters
 * and builds the first page. After that, navigation, stage select, stage clear and difficulty
 * changes all work on the shared mapSymbols (keyed by chapter id), currentPageIndex and
 * zoomTargetID. The stage-clear sequence is a timeline of Invoke calls by method name, and it ends
 * by calling the onFinishAnimation callback.
 */
using Jalsato.Master;
using Jalsato.Service.Common;
using static Jalsato.Service.Noraneco.GameData.Player;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using QuestModeDifficulty = Jalsato.Service.Noraneco.Master.StoryPart.QuestModeDifficulty;

namespace Jalsato.Service.Noraneco
{
	public class QuestMap3DControllerBase : NoranecoViewController
	{
		/// <summary>
		/// Pivot that every camera tween moves and rotates; its local x picks the page, as
		/// GetCameraCranePosition computes.
		/// </summary>
		public GameObject cameraCrane;

		public Camera mainCamera;

		public Animator animator;

		public Transform mapSymbolTransform;

		public UIImage mapImage;

		/// <summary>
		/// Supplies the shared UI used here: arrows, swipe, tap area, plate template, plate parent
		/// and the black overlay.
		/// </summary>
		protected QuestMapController questMap;

		/// <summary>
		/// Template loaded in LoadResource and cloned once per chapter symbol by CreateMapSymbol.
		/// </summary>
		protected UIQuestMapSymbol mapSymbolBase;

		/// <summary>
		/// Cloud decoration; every placement keeps it 15 units left of the crane's x.
		/// </summary>
		protected GameObject mapDeco;

		protected Part originPart;

		protected QuestModeDifficulty difficulty;

		protected Jalsato.Service.Noraneco.Master.StoryEpisode.Element selection;

		protected int currentPageIndex;

		/// <summary>
		/// Chapter id of the symbol focused by the select and clear animations; a value of 0 tells
		/// OnStageClearAnimation that PrepareStageClearAnimation was not called.
		/// </summary>
		protected int zoomTargetID;

		/// <summary>
		/// Keyed by the normal chapter's master id; after BuildMap it holds only symbols for pages
		/// within two of currentPageIndex.
		/// </summary>
		protected Dictionary<int, UIQuestMapSymbol> mapSymbols = new Dictionary<int, UIQuestMapSymbol>();

		/// <summary>
		/// Every chapter on the chain built by GetConnetionChapters, each paired with its
		/// difficulty variant and keyed by master chapter id.
		/// </summary>
		protected Dictionary<int, QuestMap3DControllerBase.MapChapter> connectionChapters = new Dictionary<int, QuestMap3DControllerBase.MapChapter>();

		/// <summary>
		/// Kept so that BuildMap can reattach it to symbols it creates later.
		/// </summary>
		protected System.Action<Chapter, Chapter> onTapAction;

		private System.Action onFinishAnimation;

		/// <summary>
		/// Read by CoroutineTreasureBox to look up the chest type.
		/// </summary>
		protected int masterStoryRewardId;

		protected virtual Vector3 GetCameraCraneDeffaultPosition()
		{
			return new Vector3(15f, 0f, 0f);
		}

		protected virtual Vector3 GetCameraDeffaultPosition()
		{
			return new Vector3(0f, 0f, -60f);
		}

		protected virtual float GetCameraMoveDistance()
		{
			return 36.6f;
		}

		/// <summary>
		/// The default offset plus one move distance per page; for page 2 with the base values x =
		/// 15 + 2 * 36.6 = 88.2, giving (88.2, 0, 0).
		/// </summary>
		protected Vector3 GetCameraCranePosition(int pageIndex)
		{
			Vector3 cameraCraneDeffaultPosition = this.GetCameraCraneDeffaultPosition();
			cameraCraneDeffaultPosition.x += (float)pageIndex * this.GetCameraMoveDistance();
			return cameraCraneDeffaultPosition;
		}

		protected void InitCommon(QuestMapController questMap, Part originPart, Jalsato.Service.Noraneco.Master.StoryEpisode.Element selection, QuestModeDifficulty difficulty)
		{
			this.questMap = questMap;
			this.originPart = originPart;
			this.selection = selection;
			this.difficulty = difficulty;
			this.LoadResource();
			// The field of view is scaled against a 16:9 reference; on a 4:3 screen aspectScale =
			// 1.7778 / 1.3333 ≈ 1.333, so the FOV widens by a third.
			float aspectScale = 1.7777778f / this.mainCamera.aspect;
			this.mainCamera.fieldOfView *= aspectScale;
			// The plate is only a template for CreateMapSymbol to clone, so the original stays
			// hidden.
			this.questMap.plateItem.gameObject.SetActive(false);
			// The overlay starts opaque and OnEntryAnimation fades it out.
			this.questMap.black.GetComponent<CanvasGroup>().alpha = 1f;
			this.questMap.singleArrowWidget.ShowNextArrow(false);
			this.questMap.singleArrowWidget.ShowBackArrow(false);
			this.questMap.singleArrowWidget.backDeck.EnableDoubleClicks();
			this.questMap.singleArrowWidget.nextDeck.EnableDoubleClicks();
			this.questMap.singleArrowWidget.backDeck.onUpAction = delegate()
			{
				this.OnPrevMapAnimation();
			};
			this.questMap.singleArrowWidget.nextDeck.onUpAction = delegate()
			{
				this.OnNextMapAnimation();
			};
			// Swiping left advances to the next page and swiping right goes back; the Can/MovePage
			// checks inside each handler reject moves to pages that can't be reached.
			this.questMap.swipe.SetOnSwipeAction(delegate(UISwipe.SwipeDirection dir)
			{
				if (dir == UISwipe.SwipeDirection.Left)
				{
					this.OnNextMapAnimation();
					return;
				}
				if (dir == UISwipe.SwipeDirection.Right)
				{
					this.OnPrevMapAnimation();
				}
			});
			// CanMovePage and BuildMap both read connectionChapters, so it has to be filled before
			// the page index is checked and the map is built.
			this.connectionChapters = this.GetConnetionChapters(originPart);
			this.currentPageIndex = this.GetInitialPageIndex(difficulty);
			this.BuildMap();
			this.OnSwitchPage();
			// If the initial page is not reachable, SwitchPage rebuilds around page 0 and runs the
			// hook again.
			if (!this.CanMovePage(this.currentPageIndex))
			{
				this.SwitchPage(0);
			}
		}

		/// <summary>
		/// Cancels all tweens on the crane and camera, including the endless orbit started by
		/// OnZoomInSelectStage, so none of them keeps running against a destroyed object.
		/// </summary>
		private void OnDestroy()
		{
			LeanTween.cancel(this.cameraCrane);
			LeanTween.cancel(this.mainCamera.gameObject);
		}

		protected virtual void LoadResource()
		{
			this.mapSymbolBase = Resources.Load<UIQuestMapSymbol>("QuestMap/quest_map_symbol");
			// The decoration becomes a sibling of the symbol root, so it shares that parent's
			// local space with the crane-relative placements.
			GameObject mapDeco = UnityEngine.Object.Instantiate<GameObject>(Resources.Load<GameObject>("QuestMap/map_deco_001"));
			mapDeco.transform.SetParent(this.mapSymbolTransform.parent);
			this.mapDeco = mapDeco;
			string assetBundlePath = UIUtility.GetQuestMapAssetBundlePath("qmap_story_001");
			string imageName = "qmap_story_001";
			this.mapImage.LoadAssetBundleImage(imageName, assetBundlePath, null);
		}

		/// <summary>
		/// Projects each symbol into screen space twice: at height 5 to place the plate and at
		/// height 0.5 to place its button, so the label floats above the symbol and the button sits
		/// near its base. OnUpdate calls it every frame, so the plates follow camera tweens.
		/// </summary>
		private void UpdatePlatePosition()
		{
			foreach (UIQuestMapSymbol symbol in this.mapSymbols.Values)
			{
				Vector3 position = symbol.gameObject.transform.position;
				position.y = 5f;
				if (symbol.plateItem != null)
				{
					Vector2 screenPoint = RectTransformUtility.WorldToScreenPoint(this.mainCamera, position);
					symbol.plateItem.transform.position = screenPoint;
					position.y = 0.5f;
					screenPoint = RectTransformUtility.WorldToScreenPoint(this.mainCamera, position);
					symbol.plateItem.button.transform.position = screenPoint;
				}
			}
		}

		protected override void OnUpdate()
		{
			this.UpdatePlatePosition();
			base.OnUpdate();
		}

		public void OnEntryAnimation()
		{
			this.animator.Play("ShowStart", 0, 0f);
			// With no selection the camera flies in from the zoomed-out pose; with a selection it
			// snaps straight to the page pose and the deco position is derived from it.
			if (this.selection == null)
			{
				this.OnZoomInShowStart();
			}
			else
			{
				this.cameraCrane.transform.localPosition = this.GetCameraCranePosition(this.currentPageIndex);
				this.cameraCrane.transform.localRotation = Quaternion.Euler(new Vector3(27f, 30f, 0f));
				this.mainCamera.transform.localPosition = this.GetCameraDeffaultPosition();
				this.mapDeco.transform.localPosition = new Vector3(this.cameraCrane.transform.localPosition.x - 15f, this.cameraCrane.transform.localPosition.y, this.cameraCrane.transform.localPosition.z);
			}
			this.showBild();
			LeanTween.alphaCanvas(this.questMap.black.GetComponent<CanvasGroup>(), 0f, 1f).setEase(LeanTweenType.easeOutQuart);
		}

		/// <summary>
		/// Mirrors the entry: the camera pulls back over 1/6 s while the black overlay fades back
		/// to opaque.
		/// </summary>
		public void OnExitAnimation()
		{
			this.animator.Play("HideStart", 0, 0f);
			this.OnZoomOutHideStart();
			LeanTween.alphaCanvas(this.questMap.black.GetComponent<CanvasGroup>(), 1f, 0.16666667f).setEase(LeanTweenType.easeInQuart);
		}

		/// <summary>
		/// Maps the cleared id to its normal chapter's id, the key used in mapSymbols. It then
		/// hides the next chapter's plate, sets that symbol to Still and hides the target's line,
		/// so showNextStage can reveal them later.
		/// </summary>
		public void PrepareStageClearAnimation(int masterStoryChapterId)
		{
			this.zoomTargetID = masterStoryChapterId;
			Chapter originChapter = this.GetOriginChapter(masterStoryChapterId);
			if (originChapter != null)
			{
				this.zoomTargetID = originChapter.masterStoryChapter.id;
			}
			Chapter nextChapter = this.GetNextChapter(this.zoomTargetID);
			if (nextChapter != null && this.mapSymbols.ContainsKey(nextChapter.masterStoryChapter.id))
			{
				UIQuestMapSymbol nextSymbol = this.mapSymbols[nextChapter.masterStoryChapter.id];
				nextSymbol.SetState(UIQuestMapSymbol.StageState.Still);
				nextSymbol.plateItem.gameObject.SetActive(false);
				this.mapSymbols[this.zoomTargetID].lineRenderer.enabled = false;
			}
		}

		/// <summary>
		/// A zero zoomTargetID means the prepare step was skipped; it then runs here, just before
		/// the animation starts.
		/// </summary>
		public void OnStageClearAnimation(int masterStoryChapterId, int masterStoryRewardId, System.Action onFinish)
		{
			this.onFinishAnimation = onFinish;
			this.masterStoryRewardId = masterStoryRewardId;
			if (this.zoomTargetID == 0)
			{
				Debug.LogWarning("not prepared StageClearAnimation");
				this.PrepareStageClearAnimation(masterStoryChapterId);
			}
			this.OnTestStageClearAnimation();
		}

		/// <summary>
		/// Timeline from now: zoom in at 0 s, clear effects at 1/3 s, zoom out and show the other
		/// symbols again at 1.5 s, reveal the next stage at 2.33 s, finish at 3.33 s. Invoke
		/// resolves these by method name, so renaming any of the targets silently drops that step.
		/// </summary>
		public virtual void OnTestStageClearAnimation()
		{
			// On Hard the target is mapped to the normal chapter id, because symbols are keyed by
			// normal ids.
			if (this.difficulty == QuestModeDifficulty.Hard)
			{
				Chapter originChapter = this.GetOriginChapter(this.zoomTargetID);
				if (originChapter != null)
				{
					this.zoomTargetID = originChapter.masterStoryChapter.id;
				}
			}
			if (!this.mapSymbols.ContainsKey(this.zoomTargetID))
			{
				Debug.LogError("chapter not found :" + this.zoomTargetID);
				this.OnFinishAnimation();
				return;
			}
			this.OnZoomInClearStage(this.mapSymbols[this.zoomTargetID].gameObject.transform.localPosition);
			this.selectStartBild();
			base.Invoke("delayStageClear", 0.33333334f);
			base.Invoke("OnZoomOut", 1.5f);
			base.Invoke("stageClearEnd", 1.5f);
			base.Invoke("showNextStage", 2.3333333f);
			base.Invoke("OnFinishAnimation", 3.3333333f);
		}

		private void stageClearEnd()
		{
			this.selectEndBild();
		}

		/// <summary>
		/// Marks the target cleared: its plate tint eases to white over 1/3 s, the new label gives
		/// way to the clear label, and the effect label fades in and then out while it rises from y
		/// -200 to -150 and then -100.
		/// </summary>
		private void delayStageClear()
		{
			NoranecoSoundEngine.GetInstance().Play("se_common_base_clear", false, 0.5f);
			this.mapSymbols[this.zoomTargetID].OnStageClear();
			StagePlateItem plateItem = this.mapSymbols[this.zoomTargetID].plateItem;
			UIImage clearPlate = plateItem.GetComponentInChildren<UIImage>();
			LeanTween.value(clearPlate.gameObject, clearPlate.color, Color.white, 0.33333334f).setEase(LeanTweenType.easeInOutSine).setOnUpdate(delegate(Color val)
			{
				clearPlate.color = val;
			});
			plateItem.newLabel.gameObject.SetActive(false);
			plateItem.clearLabel.gameObject.SetActive(true);
			LeanTween.alphaCanvas(plateItem.effectLabel, 1f, 1f).setEase(LeanTweenType.easeOutExpo).setOnComplete(delegate()
			{
				LeanTween.alphaCanvas(plateItem.effectLabel, 0f, 1f).setEase(LeanTweenType.easeInOutExpo);
			});
			plateItem.effectLabel.transform.localPosition = new Vector3(0f, -200f, 0f);
			LeanTween.moveLocalY(plateItem.effectLabel.gameObject, -150f, 1f).setEase(LeanTweenType.easeOutExpo).setOnComplete(delegate()
			{
				LeanTween.moveLocalY(plateItem.effectLabel.gameObject, -100f, 1f).setEase(LeanTweenType.easeInOutExpo);
			});
		}

		/// <summary>
		/// With no next chapter to show, the queued OnFinishAnimation is cancelled and the finish
		/// runs at once, so the callback runs only once.
		/// </summary>
		private void showNextStage()
		{
			Chapter nextChapter = this.GetNextChapter(this.zoomTargetID);
			if (nextChapter == null)
			{
				base.CancelInvoke("OnFinishAnimation");
				this.OnFinishAnimation();
				return;
			}
			Chapter chapter = nextChapter;
			// On Hard the line colour follows the hard chapter's state, but the symbol is still
			// looked up by the normal chapter id.
			if (this.difficulty == QuestModeDifficulty.Hard)
			{
				chapter = this.GetDifficultyChapter(nextChapter);
			}
			if (!this.mapSymbols.ContainsKey(nextChapter.masterStoryChapter.id))
			{
				Debug.LogError("mapSymbol not found:" + nextChapter.masterStoryChapter.id);
				base.CancelInvoke("OnFinishAnimation");
				this.OnFinishAnimation();
				return;
			}
			UIQuestMapSymbol nextSymbol = this.mapSymbols[nextChapter.masterStoryChapter.id];
			nextSymbol.OnChangeCurrent();
			nextSymbol.plateItem.gameObject.SetActive(true);
			UIQuestMapSymbol targetSymbol = this.mapSymbols[this.zoomTargetID];
			targetSymbol.lineRenderer.enabled = true;
			// New or Playable gets the new colour, Disable hides the line, and any other state
			// gets the cleared colour, the same rule SetupMapLine applies.
			if (chapter.currentState == StoryNodeState.New || chapter.currentState == StoryNodeState.Playable)
			{
				targetSymbol.lineRenderer.material.color = UIUtility.mapLineColorNew;
			}
			else if (chapter.currentState == StoryNodeState.Disable)
			{
				targetSymbol.lineRenderer.material.color = UIUtility.mapLineColorDisable;
				targetSymbol.lineRenderer.enabled = false;
			}
			else
			{
				targetSymbol.lineRenderer.material.color = UIUtility.mapLineColorCleard;
			}
			StagePlateItem plateItem = nextSymbol.plateItem;
			UIImage newPlate = plateItem.newLabel;
			NoranecoSoundEngine.GetInstance().Play("se_common_base_new", false, 0.5f);
			LeanTween.value(newPlate.gameObject, newPlate.color, Color.white, 0.33333334f).setEase(LeanTweenType.easeInOutSine).setOnUpdate(delegate(Color val)
			{
				newPlate.color = val;
			});
			plateItem.newLabel.gameObject.SetActive(true);
			plateItem.clearLabel.gameObject.SetActive(false);
			LeanTween.alphaCanvas(plateItem.effectLabel, 1f, 1f).setEase(LeanTweenType.easeOutExpo).setOnComplete(delegate()
			{
				LeanTween.alphaCanvas(plateItem.effectLabel, 0f, 1f).setEase(LeanTweenType.easeInOutExpo);
			});
			plateItem.effectLabel.transform.localPosition = new Vector3(0f, -200f, 0f);
			LeanTween.moveLocalY(plateItem.effectLabel.gameObject, -150f, 1f).setEase(LeanTweenType.easeOutExpo).setOnComplete(delegate()
			{
				LeanTween.moveLocalY(plateItem.effectLabel.gameObject, -100f, 1f).setEase(LeanTweenType.easeInOutExpo);
			});
		}

		/// <summary>
		/// While zoomed on a stage the tap area is shown and swipe and arrows are disabled. The id
		/// must belong to a built symbol, because the lookup is not checked.
		/// </summary>
		public void OnSelectStartAnimation(int mastersStoryChapterId)
		{
			this.questMap.tapArea.gameObject.SetActive(true);
			this.questMap.swipe.SetEnable(false);
			this.questMap.singleArrowWidget.ShowNextArrow(false);
			this.questMap.singleArrowWidget.ShowBackArrow(false);
			this.zoomTargetID = mastersStoryChapterId;
			this.OnZoomInSelectStage(this.mapSymbols[this.zoomTargetID].gameObject.transform.localPosition);
			this.selectStartBild();
		}

		/// <summary>
		/// Restores swipe and the arrows, showing each arrow only if its neighbouring page can be
		/// reached.
		/// </summary>
		public void OnSelectEndAnimation()
		{
			this.questMap.tapArea.gameObject.SetActive(false);
			this.questMap.swipe.SetEnable(true);
			this.questMap.singleArrowWidget.ShowNextArrow(this.CanMovePage(this.currentPageIndex + 1));
			this.questMap.singleArrowWidget.ShowBackArrow(this.CanMovePage(this.currentPageIndex - 1));
			this.OnZoomOut();
			this.selectEndBild();
		}

		public void OnEntryTestModeClearAnimation()
		{
			this.questMap.singleMapClear.OnEntryAnimation();
		}

		public void OnExitTestModeClearAnimation()
		{
			this.questMap.singleMapClear.OnExitAnimation();
		}

		/// <summary>
		/// Swipe and both arrow decks stay disabled during the 0.5 s crane slide. SwitchPage runs
		/// only when the tween completes, so symbols are rebuilt around the new page after the
		/// camera arrives.
		/// </summary>
		public void OnNextMapAnimation()
		{
			if (!this.CanMovePage(this.currentPageIndex + 1))
			{
				return;
			}
			this.questMap.swipe.SetEnable(false);
			this.questMap.singleArrowWidget.backDeck.enabled = false;
			this.questMap.singleArrowWidget.nextDeck.enabled = false;
			int newPageIndex = this.currentPageIndex + 1;
			Vector3 cameraCranePosition = this.GetCameraCranePosition(newPageIndex);
			this.OnCameraChapterMove(cameraCranePosition, delegate()
			{
				this.questMap.singleArrowWidget.backDeck.enabled = true;
				this.questMap.singleArrowWidget.nextDeck.enabled = true;
				this.questMap.swipe.SetEnable(true);
				this.SwitchPage(newPageIndex);
			}, 0f);
		}

		public void OnPrevMapAnimation()
		{
			if (!this.CanMovePage(this.currentPageIndex - 1))
			{
				return;
			}
			this.questMap.swipe.SetEnable(false);
			this.questMap.singleArrowWidget.backDeck.enabled = false;
			this.questMap.singleArrowWidget.nextDeck.enabled = false;
			int newPageIndex = this.currentPageIndex - 1;
			Vector3 cameraCranePosition = this.GetCameraCranePosition(newPageIndex);
			this.OnCameraChapterMove(cameraCranePosition, delegate()
			{
				this.questMap.singleArrowWidget.backDeck.enabled = true;
				this.questMap.singleArrowWidget.nextDeck.enabled = true;
				this.questMap.swipe.SetEnable(true);
				this.SwitchPage(newPageIndex);
			}, 0f);
		}

		/// <summary>
		/// Starts two coroutines side by side: every symbol's show animation at once, and the
		/// staggered street reveal.
		/// </summary>
		protected void showBild()
		{
			base.StartCoroutine(this.callShowBild());
			base.StartCoroutine(this.callShowStreet());
		}

		protected void selectStartBild()
		{
			base.StartCoroutine(this.callSelectHideBild());
		}

		private void selectEndBild()
		{
			base.StartCoroutine(this.callSelectShowBild());
		}

		private IEnumerator callShowBild()
		{
			foreach (UIQuestMapSymbol ui in this.mapSymbols.Values)
			{
				ui.OnShowStart();
			}
			yield return null;
		}

		private IEnumerator callShowStreet()
		{
			// Spreads the street reveals over about 0.3 s; with 6 symbols each one waits 0.05 s
			// after its own reveal.
			float delay = 0.3f / (float)this.mapSymbols.Count;
			yield return new WaitForSeconds(0.33333334f);
			foreach (UIQuestMapSymbol ui in this.mapSymbols.Values)
			{
				ui.OnShowStreetStart();
				yield return new WaitForSeconds(delay);
			}
			yield return null;
		}

		/// <summary>
		/// Hides every symbol except the zoom target, so only the focused stage stays visible;
		/// callSelectShowBild undoes this.
		/// </summary>
		private IEnumerator callSelectHideBild()
		{
			foreach (KeyValuePair<int, UIQuestMapSymbol> pair in this.mapSymbols)
			{
				if (pair.Key != this.zoomTargetID)
				{
					pair.Value.OnSelectHideStart();
				}
			}
			yield return null;
		}

		private IEnumerator callSelectShowBild()
		{
			foreach (KeyValuePair<int, UIQuestMapSymbol> pair in this.mapSymbols)
			{
				if (pair.Key != this.zoomTargetID)
				{
					pair.Value.OnSelectShowStart();
				}
			}
			yield return null;
		}

		protected void OnZoomInShowStart()
		{
			// The fly-in starts 15 units right of the page pose (base x 30 against 15), tilted 20°
			// and 110 back, and eases into the page pose over 1 s.
			Vector3 position = new Vector3(30f, 0f, 0f);
			position.x += (float)this.currentPageIndex * this.GetCameraMoveDistance();
			this.cameraCrane.transform.localPosition = position;
			this.cameraCrane.transform.localEulerAngles = new Vector3(20f, 0f, 0f);
			this.mainCamera.gameObject.transform.localPosition = new Vector3(0f, 0f, -110f);
			Vector3 cameraCranePosition = this.GetCameraCranePosition(this.currentPageIndex);
			LeanTween.moveLocal(this.cameraCrane, cameraCranePosition, 1f).setEase(LeanTweenType.easeOutExpo);
			LeanTween.rotate(this.cameraCrane, new Vector3(27f, 30f, 0f), 1f).setEase(LeanTweenType.easeOutExpo);
			LeanTween.moveLocal(this.mainCamera.gameObject, this.GetCameraDeffaultPosition(), 1f).setEase(LeanTweenType.easeOutExpo);
			this.mapDeco.transform.localPosition = new Vector3(cameraCranePosition.x - 15f, cameraCranePosition.y, cameraCranePosition.z);
		}

		/// <summary>
		/// Returns to the fixed start pose at x 30 whatever the current page is, over 1/6 s.
		/// </summary>
		protected void OnZoomOutHideStart()
		{
			float duration = 0.16666667f;
			LeanTween.moveLocal(this.cameraCrane, new Vector3(30f, 0f, 0f), duration).setEase(LeanTweenType.easeInOutSine);
			LeanTween.rotate(this.cameraCrane, new Vector3(20f, 0f, 0f), duration).setEase(LeanTweenType.easeInOutSine);
			LeanTween.moveLocal(this.mainCamera.gameObject, new Vector3(0f, 0f, -110f), duration).setEase(LeanTweenType.easeInOutSine);
		}

		/// <summary>
		/// Cancelling the crane tweens first stops the endless orbit from OnZoomInSelectStage
		/// before the camera returns to the page pose. Input stays guarded until the camera tween
		/// completes.
		/// </summary>
		protected void OnZoomOut()
		{
			GameSceneManager.Instance.GuardInput(true);
			this.OnCloudShow();
			this.OnMapUIShow();
			LeanTween.cancel(this.cameraCrane);
			LeanTween.moveLocal(this.cameraCrane, this.GetCameraCranePosition(this.currentPageIndex), 0.5f).setEase(LeanTweenType.easeOutExpo);
			LeanTween.rotate(this.cameraCrane, new Vector3(27f, 30f, 0f), 0.5f).setEase(LeanTweenType.easeOutExpo);
			LeanTween.moveLocal(this.mainCamera.gameObject, this.GetCameraDeffaultPosition(), 0.5f).setEase(LeanTweenType.easeOutExpo).setOnComplete(delegate()
			{
				GameSceneManager.Instance.GuardInput(false);
			});
		}

		/// <summary>
		/// After the 0.5 s zoom, input is released and the crane orbits 180° over 12 s with an
		/// ease-in, then loops 360° every 20 s forever (setRepeat(-1)) until OnZoomOut or OnDestroy
		/// cancels it.
		/// </summary>
		protected void OnZoomInSelectStage(Vector3 targetPosition)
		{
			GameSceneManager.Instance.GuardInput(true);
			this.OnCloudHide();
			this.OnMapUIHide();
			LeanTween.moveLocal(this.cameraCrane, targetPosition, 0.5f).setEase(LeanTweenType.easeOutExpo);
			LeanTween.rotate(this.cameraCrane, new Vector3(20f, 75f, 0f), 0.5f).setEase(LeanTweenType.easeOutExpo);
			LeanTween.moveLocal(this.mainCamera.gameObject, new Vector3(5f, 3f, -42f), 0.5f).setEase(LeanTweenType.easeOutExpo).setOnComplete(delegate()
			{
				GameSceneManager.Instance.GuardInput(false);
				LeanTween.rotateAround(this.cameraCrane, Vector3.up, 180f, 12f).setEase(LeanTweenType.easeInSine).setOnComplete(delegate()
				{
					LeanTween.rotateAround(this.cameraCrane, Vector3.up, 360f, 20f).setEase(LeanTweenType.linear).setRepeat(-1);
				});
			});
		}

		/// <summary>
		/// Same framing as the select zoom except the camera x is 0 instead of 5, with no input
		/// guard and no orbit, because the clear timeline drives the rest.
		/// </summary>
		protected void OnZoomInClearStage(Vector3 targetPosition)
		{
			this.OnCloudHide();
			this.OnMapUIHide();
			LeanTween.moveLocal(this.cameraCrane, targetPosition, 0.5f).setEase(LeanTweenType.easeOutExpo);
			LeanTween.rotate(this.cameraCrane, new Vector3(20f, 75f, 0f), 0.5f).setEase(LeanTweenType.easeOutExpo);
			LeanTween.moveLocal(this.mainCamera.gameObject, new Vector3(0f, 3f, -42f), 0.5f).setEase(LeanTweenType.easeOutExpo);
		}

		/// <summary>
		/// Only the crane tween carries onFinish; the deco follows 15 units to the left with the
		/// same duration and delay, so the two stay in step.
		/// </summary>
		protected void OnCameraChapterMove(Vector3 targetPosition, System.Action onFinish, float delay = 0f)
		{
			LTDescr craneTween = LeanTween.moveLocal(this.cameraCrane, targetPosition, 0.5f).setEase(LeanTweenType.easeOutExpo).setOnComplete(onFinish);
			LTDescr decoTween = LeanTween.moveLocal(this.mapDeco, new Vector3(targetPosition.x - 15f, targetPosition.y, targetPosition.z), 0.5f).setEase(LeanTweenType.easeOutExpo);
			if (delay > 0f)
			{
				craneTween.setDelay(delay);
				decoTween.setDelay(delay);
			}
		}

		protected void OnCloudShow()
		{
			// Restarts every particle system under the deco.
			ParticleSystem[] particleSystems = this.mapDeco.GetComponentsInChildren<ParticleSystem>();
			for (int i = 0; i < particleSystems.Length; i++)
			{
				particleSystems[i].Play();
			}
		}

		public void OnCloudHide()
		{
			// Live particles are made fully transparent before Stop, so the clouds vanish at once
			// instead of fading out over their lifetime. The buffer is sized to maxParticles so
			// that every live particle can be read back.
			ParticleSystem[] particleSystems = this.mapDeco.GetComponentsInChildren<ParticleSystem>();
			for (int i = 0; i < particleSystems.Length; i++)
			{
				ParticleSystem.Particle[] particleBuffer = new ParticleSystem.Particle[particleSystems[i].main.maxParticles];
				int count = particleSystems[i].GetParticles(particleBuffer);
				for (int j = 0; j < count; j++)
				{
					particleBuffer[j].startColor = new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, 0);
				}
				particleSystems[i].SetParticles(particleBuffer, count);
				particleSystems[i].Stop();
			}
		}

		public void OnChangeDifficultyAnimation(System.Action onFinish = null)
		{
			base.StartCoroutine(this.changeDifficulty(onFinish));
		}

		/// <summary>
		/// Goes through the symbols in chapterIndex order, one every 1/30 s (10 symbols take about
		/// 0.33 s). Each symbol's successor is the symbol whose from equals its id; a line is drawn
		/// to the successor and coloured by the successor's state, and the line is hidden when
		/// there is no successor.
		/// </summary>
		private IEnumerator changeDifficulty(System.Action onFinish)
		{
			List<UIQuestMapSymbol> sortedSymbols = new List<UIQuestMapSymbol>();
			foreach (UIQuestMapSymbol ui2 in this.mapSymbols.Values)
			{
				sortedSymbols.Add(ui2);
			}
			sortedSymbols.Sort((UIQuestMapSymbol a, UIQuestMapSymbol b) => a.chapterIndex - b.chapterIndex);
			foreach (UIQuestMapSymbol ui in sortedSymbols)
			{
				UIQuestMapSymbol nextSymbol = null;
				foreach (UIQuestMapSymbol symbol in this.mapSymbols.Values)
				{
					if (ui.originChapter.masterStoryChapter.id == symbol.originChapter.masterStoryChapter.from)
					{
						nextSymbol = symbol;
						break;
					}
				}
				if (nextSymbol != null && nextSymbol.chapter != null)
				{
					Vector3[] points = new Vector3[]
					{
						ui.transform.localPosition,
						nextSymbol.transform.localPosition
					};
					ui.lineRenderer.SetPositions(points);
					ui.lineRenderer.enabled = (nextSymbol.chapter.currentState != StoryNodeState.Disable);
					ui.lineRenderer.useWorldSpace = true;
					ui.OnChangeDifficulty(nextSymbol.chapter.currentState);
				}
				else
				{
					ui.OnChangeDifficulty(StoryNodeState.Disable);
					ui.lineRenderer.enabled = false;
				}
				yield return new WaitForSeconds(0.033333335f);
			}
			if (onFinish != null)
			{
				onFinish();
			}
			yield return null;
		}

		private void callTreasureBoxEntry()
		{
			// The coroutine runs on GameSceneManager, so it does not depend on this controller's
			// own coroutine host.
			SingletonMonoBehaviour<GameSceneManager>.Instance.StartCoroutine(this.CoroutineTreasureBox());
		}

		private void callTreasureBoxExit()
		{
			SingletonMonoBehaviour<GameSceneManager>.Instance.StartCoroutine(this.CoroutineTreasureBoxExit());
		}

		public void OnTreasureBoxExit()
		{
			this.callTreasureBoxExit();
		}

		/// <summary>
		/// Runs only the last two steps of the clear timeline: the reveal at 0.83 s and the finish
		/// one second later. zoomTargetID must already be set.
		/// </summary>
		public void ShowNextStage(System.Action onFinish)
		{
			this.onFinishAnimation = onFinish;
			base.Invoke("showNextStage", 0.8333333f);
			base.Invoke("OnFinishAnimation", 1.8333334f);
		}

		/// <summary>
		/// Returns the normal chapter registered for the id, or null when the id is not in
		/// connectionChapters.
		/// </summary>
		protected virtual Chapter GetOriginChapter(int masterStoryChapterId)
		{
			if (!this.connectionChapters.ContainsKey(masterStoryChapterId))
			{
				return null;
			}
			return this.connectionChapters[masterStoryChapterId].normal;
		}

		protected virtual Chapter GetDifficultyChapter(Chapter chapter)
		{
			return chapter;
		}

		/// <summary>
		/// Symbol positions are stored in hundredths, so a master X of 1250 places the symbol at x
		/// 12.5. A missing prefab returns null before anything is instantiated, and
		/// CreateMapSymbolsInPage skips it. Otherwise a plate is cloned under stagePlates, and the
		/// mesh prefab is nested under a clone of the symbol template scaled 1.3.
		/// </summary>
		protected virtual UIQuestMapSymbol CreateMapSymbol(Chapter chapter, Chapter chapterHard)
		{
			string path = "QuestMap/" + chapter.masterStoryChapter.symbolAssetName;
			Vector3 localPosition = new Vector3((float)chapter.masterStoryChapter.symbolPositionX / 100f, 0f, (float)chapter.masterStoryChapter.symbolPositionZ / 100f);
			GameObject prefab = Resources.Load<GameObject>(path);
			if (prefab == null)
			{
				Debug.LogError("prefab not found:" + path);
				return null;
			}
			StagePlateItem stagePlateItem = UnityEngine.Object.Instantiate<StagePlateItem>(this.questMap.plateItem);
			stagePlateItem.name = "plate" + chapter.masterStoryChapter.id;
			stagePlateItem.transform.SetParent(this.questMap.stagePlates.transform);
			stagePlateItem.transform.localScale = Vector3.one;
			stagePlateItem.gameObject.SetActive(true);
			stagePlateItem.SetChest(StagePlateItem.ChestState.None);
			UIQuestMapSymbol symbol = UnityEngine.Object.Instantiate<UIQuestMapSymbol>(this.mapSymbolBase);
			GameObject meshObject = UnityEngine.Object.Instantiate<GameObject>(prefab);
			meshObject.name = "map_symbol_mesh";
			symbol.name = "symbol" + chapter.masterStoryChapter.id;
			symbol.transform.SetParent(this.mapSymbolTransform);
			symbol.transform.localPosition = localPosition;
			symbol.transform.localScale = Vector3.one * 1.3f;
			symbol.symbolMesh = meshObject.GetComponent<MeshRenderer>();
			meshObject.transform.SetParent(symbol.transform);
			meshObject.transform.localPosition = Vector3.zero;
			meshObject.transform.localScale = Vector3.one;
			symbol.Initialize(chapter, chapterHard, stagePlateItem, this.difficulty);
			symbol.lineRenderer.enabled = false;
			stagePlateItem.Initialize(symbol.chapter);
			return symbol;
		}

		/// <summary>
		/// A page can be reached when some chapter on it (going by the normal chapter's pageIndex)
		/// has a non-null, non-disabled variant for the current difficulty, and its predecessor in
		/// connectionChapters, matched by normal.id against from, is done. Any difficulty other
		/// than Normal uses the hard variant. Negative pages and a null chain are always
		/// unreachable.
		/// </summary>
		protected bool CanMovePage(int pageIndex)
		{
			if (pageIndex < 0)
			{
				return false;
			}
			if (this.connectionChapters == null)
			{
				return false;
			}
			foreach (QuestMap3DControllerBase.MapChapter mapChapter in this.connectionChapters.Values)
			{
				if (mapChapter.normal.masterStoryChapter.pageIndex == pageIndex)
				{
					Chapter chapter = (this.difficulty != QuestModeDifficulty.Normal) ? mapChapter.hard : mapChapter.normal;
					bool isPrevDone = false;
					foreach (QuestMap3DControllerBase.MapChapter prevMapChapter in this.connectionChapters.Values)
					{
						if (prevMapChapter.normal.id == mapChapter.normal.masterStoryChapter.from)
						{
							Chapter prevChapter = (this.difficulty != QuestModeDifficulty.Normal) ? prevMapChapter.hard : prevMapChapter.normal;
							if (prevChapter.IsDone())
							{
								isPrevDone = true;
							}
						}
					}
					if (chapter != null && chapter.currentState != StoryNodeState.Disable && isPrevDone)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Ids that already have a symbol are skipped, so repeated BuildMap calls keep existing
		/// symbols; negative pages are ignored.
		/// </summary>
		private void CreateMapSymbolsInPage(int pageIndex)
		{
			if (pageIndex < 0)
			{
				return;
			}
			foreach (QuestMap3DControllerBase.MapChapter mapChapter in this.connectionChapters.Values)
			{
				if (mapChapter.normal.masterStoryChapter.pageIndex == pageIndex)
				{
					if (!this.mapSymbols.ContainsKey(mapChapter.normal.masterStoryChapter.id))
					{
						UIQuestMapSymbol symbol = this.CreateMapSymbol(mapChapter.normal, mapChapter.hard);
						if (symbol != null)
						{
							this.mapSymbols.Add(mapChapter.normal.masterStoryChapter.id, symbol);
						}
					}
				}
			}
		}

		/// <summary>
		/// A symbol can be tapped only when it has a chapter that is not disabled and it lies on
		/// the current page.
		/// </summary>
		protected virtual bool IsTappable(UIQuestMapSymbol symbol)
		{
			return symbol.chapter != null && symbol.chapter.currentState != StoryNodeState.Disable && this.currentPageIndex == symbol.pageIndex;
		}

		/// <summary>
		/// Keeps a five-page window: with current page 3, symbols on pages 1 to 5 stay and those on
		/// 0 or 6 are destroyed along with their plates. Missing symbols are then created nearest
		/// page first, and arrows, tap state, tap actions and lines are refreshed.
		/// </summary>
		private void BuildMap()
		{
			List<int> pageIndices = new List<int>
			{
				this.currentPageIndex - 2,
				this.currentPageIndex - 1,
				this.currentPageIndex,
				this.currentPageIndex + 1,
				this.currentPageIndex + 2
			};
			List<UIQuestMapSymbol> removeSymbols = new List<UIQuestMapSymbol>();
			foreach (UIQuestMapSymbol symbol in this.mapSymbols.Values)
			{
				if (!pageIndices.Contains(symbol.pageIndex))
				{
					removeSymbols.Add(symbol);
				}
			}
			foreach (UIQuestMapSymbol removeSymbol in removeSymbols)
			{
				UnityEngine.Object.Destroy(removeSymbol.plateItem.gameObject);
				removeSymbol.plateItem = null;
				this.mapSymbols.Remove(removeSymbol.originChapter.id);
				UnityEngine.Object.Destroy(removeSymbol.gameObject);
			}
			this.CreateMapSymbolsInPage(this.currentPageIndex);
			this.CreateMapSymbolsInPage(this.currentPageIndex + 1);
			this.CreateMapSymbolsInPage(this.currentPageIndex + 2);
			this.CreateMapSymbolsInPage(this.currentPageIndex - 1);
			this.CreateMapSymbolsInPage(this.currentPageIndex - 2);
			this.questMap.singleArrowWidget.ShowNextArrow(this.CanMovePage(this.currentPageIndex + 1));
			this.questMap.singleArrowWidget.ShowBackArrow(this.CanMovePage(this.currentPageIndex - 1));
			foreach (UIQuestMapSymbol activeSymbol in this.mapSymbols.Values)
			{
				activeSymbol.plateItem.button.enabled = this.IsTappable(activeSymbol);
				activeSymbol.SetOnTapAction(this.onTapAction);
			}
			this.BuildMapLines();
		}

		/// <summary>
		/// Hook for subclasses, called after each rebuild that changes the page.
		/// </summary>
		protected virtual void OnSwitchPage()
		{
		}

		/// <summary>
		/// Each line belongs to the predecessor and runs from it to this symbol. A from of 0 marks
		/// the first chapter of a part, so the predecessor is taken as the previous part's final
		/// chapter. Nothing is drawn when the predecessor has no symbol in the window.
		/// </summary>
		private void BuildMapLines()
		{
			foreach (UIQuestMapSymbol symbol in this.mapSymbols.Values)
			{
				int fromChapterId = symbol.originChapter.masterStoryChapter.from;
				if (fromChapterId == 0)
				{
					Part prevPart = this.GetPartDataById(symbol.originChapter.part.masterStoryPart.from);
					if (prevPart != null)
					{
						Chapter finalChapter = this.GetFinalChapter(prevPart);
						if (finalChapter != null)
						{
							fromChapterId = finalChapter.masterStoryChapter.id;
						}
					}
				}
				if (this.mapSymbols.ContainsKey(fromChapterId))
				{
					UIQuestMapSymbol prevSymbol = this.mapSymbols[fromChapterId];
					if (symbol.chapter != null && symbol.chapter.currentState != StoryNodeState.Disable)
					{
						this.SetupMapLine(prevSymbol, symbol);
					}
					else
					{
						this.SetupMapLine(prevSymbol, null);
					}
				}
			}
		}

		/// <summary>
		/// The final chapter is the first one in part order whose master end is positive.
		/// </summary>
		private Chapter GetFinalChapter(Part storyPart)
		{
			if (storyPart == null)
			{
				return null;
			}
			foreach (Chapter chapter in storyPart.chapters)
			{
				if (chapter.masterStoryChapter.end > 0)
				{
					return chapter;
				}
			}
			return null;
		}

		/// <summary>
		/// A missing next symbol hides the predecessor's line. Otherwise the line is set in world
		/// space between the two local positions, and its colour or visibility follows the next
		/// chapter's state.
		/// </summary>
		public void SetupMapLine(UIQuestMapSymbol prevSymbol, UIQuestMapSymbol nextSymbol)
		{
			if (prevSymbol == null || nextSymbol == null)
			{
				prevSymbol.lineRenderer.enabled = false;
				return;
			}
			Vector3[] points = new Vector3[]
			{
				prevSymbol.transform.localPosition,
				nextSymbol.transform.localPosition
			};
			prevSymbol.lineRenderer.SetPositions(points);
			prevSymbol.lineRenderer.useWorldSpace = true;
			prevSymbol.lineRenderer.enabled = true;
			if (nextSymbol.chapter.currentState == StoryNodeState.New || nextSymbol.chapter.currentState == StoryNodeState.Playable)
			{
				prevSymbol.lineRenderer.material.color = UIUtility.mapLineColorNew;
				return;
			}
			if (nextSymbol.chapter.currentState == StoryNodeState.Disable)
			{
				prevSymbol.lineRenderer.material.color = UIUtility.mapLineColorDisable;
				prevSymbol.lineRenderer.enabled = false;
				return;
			}
			prevSymbol.lineRenderer.material.color = UIUtility.mapLineColorCleard;
		}

		/// <summary>
		/// Stores the action for symbols built later and applies it to the current ones now.
		/// </summary>
		public void SetOnTapStageAction(System.Action<Chapter, Chapter> action)
		{
			this.onTapAction = action;
			foreach (UIQuestMapSymbol symbol in this.mapSymbols.Values)
			{
				symbol.SetOnTapAction(this.onTapAction);
			}
		}

		protected void SwitchPage(int newPageIndex)
		{
			this.currentPageIndex = newPageIndex;
			this.BuildMap();
			this.OnSwitchPage();
		}

		protected virtual UIQuestMapSymbol GetPrevMapSymbol(int masterStoryChapterId)
		{
			if (!this.mapSymbols.ContainsKey(masterStoryChapterId))
			{
				return null;
			}
			// Reads from off the symbol's active chapter, then returns that predecessor only if it
			// is in the current window.
			int fromId = this.mapSymbols[masterStoryChapterId].chapter.masterStoryChapter.from;
			if (!this.mapSymbols.ContainsKey(fromId))
			{
				return null;
			}
			return this.mapSymbols[fromId];
		}

		protected virtual Chapter GetNextChapter(int masterStoryChapterId)
		{
			return StoryUtility.Instance.GetNextChapter(masterStoryChapterId);
		}

		protected virtual Part GetPartDataById(int masterStoryPartId)
		{
			return StoryUtility.Instance.GetPartDataById(masterStoryPartId);
		}

		protected virtual Part GetNextPart(int masterStoryPartId)
		{
			return StoryUtility.Instance.GetNextPart(masterStoryPartId);
		}

		/// <summary>
		/// Walks back through from links to the earliest chapter reachable from the part's first
		/// chapter, then forward through GetNextChapter, so the chain can cross part boundaries.
		/// The part must have at least one chapter, and the ContainsKey check keeps a repeated id
		/// from throwing.
		/// </summary>
		protected virtual Dictionary<int, QuestMap3DControllerBase.MapChapter> GetConnetionChapters(Part part)
		{
			Dictionary<int, QuestMap3DControllerBase.MapChapter> chapters = new Dictionary<int, QuestMap3DControllerBase.MapChapter>();
			Chapter chapter = part.chapters[0];
			for (;;)
			{
				Chapter prevChapter = StoryUtility.Instance.GetChapterDataById(chapter.masterStoryChapter.from);
				if (prevChapter == null)
				{
					break;
				}
				chapter = prevChapter;
			}
			for (;;)
			{
				if (!chapters.ContainsKey(chapter.masterStoryChapter.id))
				{
					chapters.Add(chapter.masterStoryChapter.id, new QuestMap3DControllerBase.MapChapter(chapter, this.GetDifficultyChapter(chapter)));
				}
				Chapter nextChapter = StoryUtility.Instance.GetNextChapter(chapter.masterStoryChapter.id);
				if (nextChapter == null)
				{
					break;
				}
				chapter = nextChapter;
			}
			return chapters;
		}

		/// <summary>
		/// Symbols switch difficulty first. If the target page is two or more pages away (for
		/// example 0 to 3), the screen fades to black and the camera snaps before the rebuild. For
		/// a closer target the lines animate in place, the camera slides after 0.3 s, and
		/// SwitchPage waits until that animation finishes. Input is guarded until the rebuild is
		/// done.
		/// </summary>
		public void ChangeDifficulty(QuestModeDifficulty difficulty)
		{
			this.difficulty = difficulty;
			GameSceneManager.Instance.GuardInput(true);
			int tagetPage = this.GetInitialPageIndex(difficulty);
			foreach (UIQuestMapSymbol symbol in this.mapSymbols.Values)
			{
				symbol.SetDifficulty(difficulty);
				symbol.plateItem.button.enabled = this.IsTappable(symbol);
			}
			if (!this.CanMovePage(tagetPage))
			{
				Debug.LogWarning("can not move page:" + tagetPage);
				// An unreachable target page falls back to page 0.
				tagetPage = 0;
			}
			if (System.Math.Abs(tagetPage - this.currentPageIndex) >= 2)
			{
				CameraFade.FadeToBlack(0.25f, 0f, delegate
				{
					CameraFade.FadeFromBlack(0.25f, 0f, null);
					this.questMap.singleArrowWidget.ShowNextArrow(false);
					this.questMap.singleArrowWidget.ShowBackArrow(false);
					Vector3 cameraCranePosition = this.GetCameraCranePosition(tagetPage);
					this.cameraCrane.transform.localPosition = cameraCranePosition;
					this.mapDeco.transform.localPosition = new Vector3(cameraCranePosition.x - 15f, cameraCranePosition.y, cameraCranePosition.z);
					this.questMap.swipe.SetEnable(true);
					this.SwitchPage(tagetPage);
					foreach (UIQuestMapSymbol pageSymbol in this.mapSymbols.Values)
					{
						pageSymbol.UpdateStageState();
						pageSymbol.plateItem.Initialize(pageSymbol.chapter);
					}
					GameSceneManager.Instance.GuardInput(false);
				});
				return;
			}
			this.questMap.singleArrowWidget.ShowNextArrow(false);
			this.questMap.singleArrowWidget.ShowBackArrow(false);
			this.OnChangeDifficultyAnimation(delegate
			{
				this.questMap.swipe.SetEnable(true);
				this.SwitchPage(tagetPage);
				GameSceneManager.Instance.GuardInput(false);
			});
			this.OnCameraChapterMove(this.GetCameraCranePosition(tagetPage), delegate()
			{
			}, 0.3f);
		}

		/// <summary>
		/// Private, but reached through Invoke by name from the clear and next-stage timelines.
		/// </summary>
		private void OnFinishAnimation()
		{
			if (this.onFinishAnimation != null)
			{
				this.onFinishAnimation();
			}
		}

		/// <summary>
		/// Returns early if the view or the reward row is missing. A Normal chest maps to NORMAL
		/// and any other type to BIG, and the view stays open after the 3 s wait until
		/// CoroutineTreasureBoxExit removes it.
		/// </summary>
		private IEnumerator CoroutineTreasureBox()
		{
			OpenTreasureBoxController controller = (OpenTreasureBoxController)UIManager.instance.AddView("openTreasureBox", null);
			if (controller == null)
			{
				yield break;
			}
			Jalsato.Service.Noraneco.Master.StoryReward.Element masterStoryReward = MasterWrapperBase<Jalsato.Service.Noraneco.Master.StoryReward, Jalsato.Service.Noraneco.Master.StoryReward.Element, int>.Get(this.masterStoryRewardId);
			if (masterStoryReward == null)
			{
				yield break;
			}
			controller.gameObject.SetActive(true);
			controller.canvas.sortingOrder = 9002;
			controller.Init((masterStoryReward.chestType == Jalsato.Service.Noraneco.Master.StoryReward.ChestType.Normal) ? FullScreenTreasureBoxWidget.BoxRank.NORMAL : FullScreenTreasureBoxWidget.BoxRank.BIG, null, null);
			controller.OnEntryAnimation();
			yield return new WaitForSeconds(3f);
			yield break;
		}

		/// <summary>
		/// Plays the exit animation on the view and removes it once the 1.7 s exit has had time to
		/// play.
		/// </summary>
		private IEnumerator CoroutineTreasureBoxExit()
		{
			OpenTreasureBoxController controller = (OpenTreasureBoxController)UIManager.instance.AddView("openTreasureBox", null);
			if (controller == null)
			{
				yield break;
			}
			controller.OnExitAnimation();
			yield return new WaitForSeconds(1.7f);
			UIManager.instance.RemoveView(controller);
			yield break;
		}

		protected virtual void OnMapUIShow()
		{
		}

		protected virtual void OnMapUIHide()
		{
		}

		/// <summary>
		/// Base page is 0; subclasses can choose a start page per difficulty.
		/// </summary>
		protected virtual int GetInitialPageIndex(QuestModeDifficulty difficulty)
		{
			return 0;
		}

		private void RemoveMapSymbols()
		{
			// The values are copied first, because removing from a Dictionary while enumerating it
			// throws.
			List<UIQuestMapSymbol> symbols = new List<UIQuestMapSymbol>();
			foreach (UIQuestMapSymbol symbol in this.mapSymbols.Values)
			{
				symbols.Add(symbol);
			}
			foreach (UIQuestMapSymbol removeSymbol in symbols)
			{
				UnityEngine.Object.Destroy(removeSymbol.plateItem.gameObject);
				removeSymbol.plateItem = null;
				this.mapSymbols.Remove(removeSymbol.originChapter.id);
				UnityEngine.Object.Destroy(removeSymbol.gameObject);
			}
		}

		/// <summary>
		/// Resets to page 0, snaps the camera to the page pose, destroys every symbol and then
		/// rebuilds the chapter chain and the map for the new part.
		/// </summary>
		public void ChangePart(Part newPart)
		{
			this.currentPageIndex = 0;
			this.originPart = newPart;
			this.selection = null;
			this.cameraCrane.gameObject.transform.localPosition = this.GetCameraCranePosition(0);
			this.mainCamera.transform.localPosition = this.GetCameraDeffaultPosition();
			this.RemoveMapSymbols();
			this.connectionChapters = this.GetConnetionChapters(this.originPart);
			this.BuildMap();
		}

		/// <summary>
		/// Pairs a chapter with the variant GetDifficultyChapter returns for it; in the base class
		/// both are the same object.
		/// </summary>
		protected class MapChapter
		{
			public MapChapter(Chapter normal, Chapter hard)
			{
				this.normal = normal;
				this.hard = hard;
			}

			public Chapter normal;

			public Chapter hard;
		}
	}
}
