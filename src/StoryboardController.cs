/*
 * Runs a scripted dialogue scene. A story piece's timeline is a list of frames, and each frame
 * holds commands that place the left and right characters, swap the background, show dialogue,
 * play sound, open cut-ins or start timed waits. Setup, or SetupAsync followed by PreloadData,
 * picks the piece from a collection and sets endFrame. Sprites are gathered into one keyed
 * dictionary by SetResources, either at once or after PreLoadResources, which Update steps each
 * frame. InitializeRuntime wires the buttons, and each progress tap calls Next, which settles
 * pending transitions and cut-ins, advances currentFrame and calls LoadFrame. The shared flags
 * waitForCount, scenarioLoaded and hasOnStoryEndCalled gate that progress.
 */
using System;
using System.Collections;
using Jalsato.Master;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Noraneco.Sound;
using UnityEngine;
using UnityEngine.UI;

namespace Jalsato.Service.Noraneco
{
	/// <summary>
	/// With this attribute, Update also ticks in the editor; execMode starts at EditMode and only
	/// InitializeRuntime switches it to RuntimeMode.
	/// </summary>
	[ExecuteInEditMode]
	public class StoryboardController : NoranecoViewController
	{
		/// <summary>
		/// Hidden by setting its color to transparentWhite rather than by deactivating it, so the
		/// alpha decides whether it is visible.
		/// </summary>
		public Jalsato.Service.Common.UIImage     background;
		/// <summary>
		/// Character A is always the left speaker and B the right one, as SetCharacter maps them.
		/// </summary>
		public StoryboardCharacter             storyboardCharacterA;
		public StoryboardCharacter             storyboardCharacterB;
		public Jalsato.Service.Common.UIButton    progressButton;

		/// <summary>
		/// Index into storyPiece.timeline. LoadFrame does nothing when it is at or past the
		/// timeline count, and hides the background when it is negative.
		/// </summary>
		public int                             currentFrame;
		/// <summary>
		/// Setup and SetupAsync take this from storyPiece.duration, while PreloadData and
		/// LoadStoryScenario take it from timeline.Count. Next stops advancing at endFrame - 1.
		/// </summary>
		public int                             endFrame;
		public string                          dialogue;
		public Jalsato.Service.Common.UIButton    skipButton;
		public bool                            beforeBattle               = false;
		public StoryCommands.DialogueType      currentDialogueType;
		public ExecMode                        execMode = ExecMode.EditMode;

		public StoryboardTextFieldWidget       textField;
		public StoryboardLogFieldWidget        logField;
		public StoryboardTextLogItemWidget     logTextItem;
		public TalkReferenceWindowWidget       talkReference;
		public TalkCharacterCutinWidget        rightCutinWidget, leftCutinWidget;

		public CanvasGroup                     sceneLocator;
		public bool                            isStorySeen;

		/// <summary>
		/// White with zero alpha, so fading between this and Color.white changes only the alpha and
		/// not the tint.
		/// </summary>
		private static readonly Color          transparentWhite = new Color(1f, 1f, 1f, 0f);
		/// <summary>
		/// Slide-in moves a character from its out position to its in position: A goes from x -900
		/// to -128 and B from 900 to 128.
		/// </summary>
		private static readonly Vector2        charAInPos       = new Vector2(-128, 0);
		private static readonly Vector2        charBInPos       = new Vector2(128, 0);
		private static readonly Vector2        charAOutPos      = new Vector2(-900, 0);
		private static readonly Vector2        charBOutPos      = new Vector2(900, 0);

		// this piece is required to enable horizontal character transition before voice triggers.
		private LTDescr characterATransition;  // register this because this method seems to be overlapped with SetCharacter Transitions for Character A;
		private LTDescr characterBTransition;  // register this because this method seems to be overlapped with SetCharacter Transitions for Character B;
		/// <summary>
		/// Set by SetCharacter for HoloIn or HoloOut and cleared on that side's next SetCharacter
		/// call. On a tap, Next reads them to jump the hologram animator straight to its end state.
		/// </summary>
		private bool holoATransitionIn;
		private bool holoATransitionOut;
		private bool holoBTransitionIn;
		private bool holoBTransitionOut;

		/// <summary>
		/// Set by a CharacterIntroduction command. While set, Next closes the cut-in and reloads
		/// the frame instead of advancing.
		/// </summary>
		private bool leftCutin;
		private bool rightCutin;

		/// <summary>
		/// Deactivates the widget 0.1 s after Next starts its exit animation, so that animation has
		/// a moment before the widget disappears.
		/// </summary>
		public IEnumerator DisableRightCutin()
		{
			yield return new WaitForSeconds(0.1f);
			rightCutinWidget.gameObject.SetActive(false);
		}

		public IEnumerator DisableLeftCutin()
		{
			yield return new WaitForSeconds(0.1f);
			leftCutinWidget.gameObject.SetActive(false);
		}


		public int                             skitId;
		public StoryPiece                      storyPiece;
		public StoryCollection                 storyCollection;
		/// <summary>
		/// -1 means nothing is playing. The stored ids let a new voice or SE stop the previous one
		/// first.
		/// </summary>
		private int playingVoiceUniqueId = -1;
		private int playingSEUniqueId = -1;

		/// <summary>
		/// Holds only the waits started by CharacterIntroduction and LoadCharacterWithEffect, so
		/// Next can stop them. The wait started for AddDialogue is not stored here.
		/// </summary>
		private Coroutine                      waitDialogue;
		/// <summary>
		/// Set by InitializeRuntime and LoadStoryScenario. InitController does not clear it, and
		/// Next returns early while it is false.
		/// </summary>
		private bool                           scenarioLoaded;
		public bool                            isBGMEnabled = true;

		/// <summary>
		/// Shared by Next and the skip button, so that through those two paths the end callback
		/// runs once per InitController.
		/// </summary>
		private bool                           hasOnStoryEndCalled = false;

		public Action OnStoryEnd;

		/// <summary>
		/// A running stored wait has already incremented currentFrame when it started, so stopping
		/// it sets frameAlreadyAdvanced to avoid a second step. For example, frame 3 holds
		/// LoadCharacterWithEffectL: the wait moves currentFrame to 4, and a tap stops the wait and
		/// loads frame 4 directly. Completing the tweens here runs their end callbacks.
		/// </summary>
		public void Next()
		{
			bool frameAlreadyAdvanced = false;
			if(waitDialogue != null)
			{
				this.StopCoroutine( waitDialogue );
				waitDialogue = null;
				frameAlreadyAdvanced = true;
				// fixed end animation not called by next
				if( characterATransition != null) characterATransition.callOnCompletes();
				if( characterBTransition != null) characterBTransition.callOnCompletes();
			}

			// block progress if there is an incoming command to wait for counts
			if (waitForCount)
				return;

			//	block progress if we aren't ready
			if( !scenarioLoaded )
				return;

			// A tap during a hologram transition snaps the animator to its final state instead of
			// waiting for the animation.
			if(holoATransitionIn)
				storyboardCharacterA.holoCharacter.animator.Play("showIdle");
			if(holoBTransitionIn)
				storyboardCharacterB.holoCharacter.animator.Play("showIdle");

			if(holoATransitionOut)
				storyboardCharacterA.holoCharacter.animator.Play("hideIdle");
			if(holoBTransitionOut)
				storyboardCharacterB.holoCharacter.animator.Play("hideOut");

			// Cancelling with true runs the tween's completion, so the character lands at its
			// target instead of stopping midway.
			if (characterATransition != null)
				if (LeanTween.isTweening(characterATransition.id))
					LeanTween.cancel(characterATransition.id, true);

			if (characterBTransition != null)
				if (LeanTween.isTweening(characterBTransition.id))
					LeanTween.cancel(characterBTransition.id, true);
			
			// The frame was already advanced by the intro wait. This only closes the cut-in,
			// restores the text field and loads that frame, then returns so no end check runs.
			if (rightCutin)
			{
				rightCutinWidget.OnExitAnimation();
				rightCutin = false;
			
				StartCoroutine(DisableRightCutin());
				textField.gameObject.SetActive(true);
				LoadFrame();
				return;
			}
			else if (leftCutin)
			{
				leftCutinWidget.OnExitAnimation();
				leftCutin = false;
			
				StartCoroutine(DisableLeftCutin());
				textField.gameObject.SetActive(true);
				LoadFrame();
				return;
			}
			else
			{
				// load next frame for next command or end dialog once reached the end of storyboard and run onStoryEnd
				if( frameAlreadyAdvanced && currentFrame < endFrame )
				{
					LoadFrame();
				}
				else if( currentFrame < endFrame - 1 )
				{
					currentFrame ++;
					LoadFrame();
				}
				else
				{
					// should end story after reaching the end
					// call callback when story has ended
					if(OnStoryEnd != null && !hasOnStoryEndCalled)
					{
						hasOnStoryEndCalled = true;
						OnStoryEnd();
					}
				}
			}
		}

		/// <summary>
		/// Resets the per-run state: back to frame 0, both characters present but fully
		/// transparent, text field shown with the log hidden, loading flags cleared.
		/// </summary>
		public void InitController()
		{
			currentFrame = 0;
			hasOnStoryEndCalled = false;

			storyboardCharacterA.Initialize(true);
			storyboardCharacterB.Initialize(false);

			storyboardCharacterA.normalCharacter.color = storyboardCharacterA.normalCharacterFace.color = transparentWhite;
			storyboardCharacterB.normalCharacter.color = storyboardCharacterB.normalCharacterFace.color = transparentWhite;

			logField.gameObject.SetActive(false);
			textField.gameObject.SetActive(true);

			isLoading = false;
			isReady = false;

			progressButton.EnableMultipleClicks ();
			progressButton.EnableDoubleClicks ();
		}

		public void Reset()
		{
			storyboardCharacterA.Initialize(true);
			storyboardCharacterB.Initialize(false);
			textField.Initialize();
		}

		/// <summary>
		/// Synchronous path: sprites are taken with GetLoadedSprite, so their bundles must already
		/// be loaded. The call then finishes with InitializeRuntime, so progress works right away.
		/// A null collection returns before anything changes.
		/// </summary>
		public void Setup(StoryCollection collection, StoryCommands.DialogueType type, bool showBackground, Action storyEnd)
		{
			if (collection == null){
				return;
			}

			InitController();

			skitId = collection.skitId;
			storyCollection = collection;
			currentDialogueType = type;

			storyPiece = collection.GetStoryPiece(type);
			endFrame = (int)storyPiece.duration;
			// Wraps the caller's callback so the progress KPI is sent before it, even when
			// storyEnd is null.
			OnStoryEnd = () => {
				SendStoryKPI();
				if (storyEnd != null)
					storyEnd();
			};

			var resources = StoryboardUtility.GetStoryboardResource(storyPiece, false, AssetLoader.AssetType.None);
			SetResources(resources);
			InitializeRuntime();

			GetComponent<Canvas>().sortingOrder = 9102;

			// Without a background, the image asset is released and the image is turned fully
			// transparent.
			if(showBackground) return;

			// Unreference background image if story is not on BG
			if(background != null){
				background.UnrefAsset();
				background.color = new Color(0,0,0,0);
			}
		}

		/// <summary>
		/// Same as Setup but without gathering resources or calling InitializeRuntime. On a fresh
		/// controller, scenarioLoaded stays false and Next does nothing until InitializeRuntime
		/// runs, typically after PreloadData has made isReady true.
		/// </summary>
		public void SetupAsync(StoryCollection collection, StoryCommands.DialogueType type, bool showBackground, Action storyEnd)
		{
			if (collection == null) {
				return;
			}

			InitController();

			skitId = collection.skitId;
			storyCollection = collection;
			currentDialogueType = type;

			storyPiece = collection.GetStoryPiece(type);
			endFrame = (int)storyPiece.duration;
			OnStoryEnd = () => {
				SendStoryKPI();
				if (storyEnd != null) {
					storyEnd ();
				}
			};

			if(showBackground) return;

			// Unreference background image if story is not on BG
			if(background != null){
				background.UnrefAsset();
				background.color = new Color(0,0,0,0);
			}
		}

		/// <summary>
		/// Creating the iterator runs none of its body; Update steps it while isLoading is true. A
		/// missing piece still sets isReady, so a caller polling isReady does not wait forever.
		/// </summary>
		public void PreloadData(StoryCommands.DialogueType dialogueType)
		{
			if(storyCollection == null) {
				Debug.LogError("StoryCollection not assigned");
				return;
			}

			storyPiece = storyCollection.GetStoryPiece(dialogueType);
			if(storyPiece == null) {
				Debug.LogError("Skit ID not found: {0}", storyCollection.skitId);
				isReady = true;
				return;
			}

			preloader = PreLoadResources();
			endFrame = storyPiece.timeline.Count;

			isLoading = true;
		}

		/// <summary>
		/// The log's close button and the text field's open-log button switch between the two
		/// panels, so only one of them is active at a time.
		/// </summary>
		public void SetupLogOpenCloseButtons()
		{
			logField.closeButton.button.onUpAction = delegate() {
				logField.gameObject.SetActive(false);
				textField.gameObject.SetActive(true);
			};

			textField.openLogButton.onUpAction = delegate() {
				logField.gameObject.SetActive(true);
				StartCoroutine(OpenLogField());
				textField.gameObject.SetActive(false);
			};
		}

		/// <summary>
		/// Offsets the list container by its own height and scrolls the list to normalized position
		/// (0,0), then yields once until the end of the frame.
		/// </summary>
		public IEnumerator OpenLogField()
		{
			logField.listContainer.anchoredPosition = new Vector2(0, logField.listContainer.sizeDelta.y);
			logField.list.normalizedPosition = new Vector2(0,0);
			yield return new WaitForEndOfFrame();
		}

		/// <summary>
		/// Links the log field and its item template, hides both cut-ins and enables runtime mode.
		/// If no resource dictionary was built, it logs and ends the story at once, without wiring
		/// the buttons.
		/// </summary>
		public void InitializeRuntime()
		{
			textField.gameObject.SetActive(true);
			logField.logItem = logTextItem;
			logTextItem.gameObject.SetActive( false );
			textField.logField = logField;

			SetupLogOpenCloseButtons();

			rightCutinWidget.gameObject.SetActive(false);
			leftCutinWidget.gameObject.SetActive(false);

			execMode = ExecMode.RuntimeMode;

			if (storyboardResources == null)
			{
				Debug.LogError(string.Format("No asset found for skit: {0}", storyCollection.skitId));
				OnStoryEnd();
				return;
			}

			// The skip button uses the same guard as Next, so skipping after the story has ended,
			// or ending after a skip, runs no second callback.
			skipButton.onUpAction = () => {
				if (OnStoryEnd == null || hasOnStoryEndCalled)
					return;

				hasOnStoryEndCalled = true;

				// call callback when story has ended
				OnStoryEnd();
			};

			scenarioLoaded = true;

			// The forward SE is attached only when the settings allow sound effects; the handler
			// is attached either way.
			if(Settings.SharedInstance ().AllowedSE())
				progressButton.SetSe ("se_common_scene_message_forward");
			progressButton.onUpAction = this.Next;
		}

		/// <summary>
		/// Percent of frames reached, counting the current one. For example, with currentFrame 4
		/// and endFrame 10, (4 + 1) / 10 * 100 = 50, and frame 9 gives 100.
		/// </summary>
		public void SendStoryKPI()
		{
			// KPI measurement
			var progress = (float)(currentFrame + 1) / (float)endFrame * 100;
			StoryboardUtility.SendSkitKPI(storyCollection.skitId, currentDialogueType, (int)progress, !isStorySeen);
		}

		/// <summary>
		/// Reloads the piece for the given type, recomputes endFrame from the timeline and shows
		/// the current frame. A missing collection ends the story instead.
		/// </summary>
		public void LoadStoryScenario(StoryCommands.DialogueType dialogueType)
		{
			if(storyCollection == null){
				Debug.LogError("StoryCollection not found");
				OnStoryEnd();
				return;
			}

			storyPiece = storyCollection.GetStoryPiece(dialogueType);
			endFrame = storyPiece.timeline.Count;

			InitializeDialogues();
			scenarioLoaded = true;
		}

		/// <summary>
		/// Only checks the type: BeforeBattle and AfterBattle do nothing more here, and any other
		/// type logs and ends the story.
		/// </summary>
		public void LoadBattleScenario(StoryCommands.DialogueType dialogueType)
		{
			if(storyCollection == null){
				Debug.LogError("StoryCollection not found");
				OnStoryEnd();
				return;
			}

			switch( dialogueType )
			{
			case StoryCommands.DialogueType.BeforeBattle:
				break;
			case StoryCommands.DialogueType.AfterBattle:
				break;
			default:
				Debug.LogError("Incorrect dialogue type specified");
				OnStoryEnd();
				break;
			}
		}

		/// <summary>
		/// Each MoveNext runs PreLoadResources up to its next yield, so the loaded-assets check
		/// runs once per frame until it completes and clears isLoading.
		/// </summary>
		private void Update()
		{
			if( isLoading && preloader != null ){
				preloader.MoveNext();
			}
		}


		// Assign Completed Sprite resources
		public void SetResources(System.Collections.Generic.List<StoryResource> resourceData)
		{
			// Builds a new dictionary each call. Plain sprites are keyed by assetKey, and talk
			// sprites by assetKey plus _body and _face1 to _face4. GetCharacterSprite later looks
			// these keys up as charaTalk_ plus the asset name.
			storyboardResources = new System.Collections.Generic.Dictionary<string, Sprite>();
			var assetBundles = new System.Collections.Generic.List<string>();

			for( int i = 0; i < resourceData.Count; i++ )
			{
				if( resourceData[i].type == StoryResourceType.Sprite )
				{
					// A repeated key is skipped rather than added, so the first entry for a key
					// wins.
					if(storyboardResources.ContainsKey(resourceData[i].assetKey))
						continue;

					var temp = AssetLoader.GetLoadedSprite(resourceData[i].assetBundleName.ToLower(), resourceData[i].assetName);
					storyboardResources.Add(resourceData[i].assetKey, temp);
				}
				else if (resourceData[i].type == StoryResourceType.CharacterTalkSprite)
				{
					// Only the _body key is checked, so one entry for a talk sprite stands for all
					// five of its keys.
					if(storyboardResources.ContainsKey(resourceData[i].assetKey + "_body"))
						continue;

					storyboardResources.Add(resourceData[i].assetKey + "_body", AssetLoader.GetLoadedSprite(resourceData[i].assetBundleName.ToLower(), resourceData[i].assetName, resourceData[i].assetName + "_body"));
					storyboardResources.Add(resourceData[i].assetKey + "_face1", AssetLoader.GetLoadedSprite(resourceData[i].assetBundleName.ToLower(), resourceData[i].assetName, resourceData[i].assetName + "_face1"));
					storyboardResources.Add(resourceData[i].assetKey + "_face2", AssetLoader.GetLoadedSprite(resourceData[i].assetBundleName.ToLower(), resourceData[i].assetName, resourceData[i].assetName + "_face2"));
					storyboardResources.Add(resourceData[i].assetKey + "_face3", AssetLoader.GetLoadedSprite(resourceData[i].assetBundleName.ToLower(), resourceData[i].assetName, resourceData[i].assetName + "_face3"));
					storyboardResources.Add(resourceData[i].assetKey + "_face4", AssetLoader.GetLoadedSprite(resourceData[i].assetBundleName.ToLower(), resourceData[i].assetName, resourceData[i].assetName + "_face4"));
				}
				else if (resourceData[i].type == StoryResourceType.BGM)
				{
					assetBundles.Add(resourceData[i].assetBundleName.ToLower());
				}
			}
		}

		/// <summary>
		/// Iterator created by PreloadData and advanced by Update while isLoading is true.
		/// </summary>
		private IEnumerator preloader;
		private bool isLoading = false;
		/// <summary>
		/// Set when preloading finishes, or right away in PreloadData when the piece is missing.
		/// </summary>
		public bool isReady = false;
		private System.Collections.Generic.Dictionary<string, Sprite> storyboardResources;
		/// <summary>
		/// Adds a fixed talk sprite under the key talk to the piece's resource list, requests two
		/// bundles and polls AssetLoader.allAssetsReady once per frame. Only then does it build the
		/// sprite dictionary and flip the loading flags.
		/// </summary>
		public IEnumerator PreLoadResources()
		{
			var resourceData = StoryboardUtility.GetStoryboardResource(storyPiece, true, AssetLoader.AssetType.None);
			resourceData.Add(new StoryResource()
			{
				assetBundleName="ui/uiimage/talk.unity3d",
				assetKey="talk",
				assetName="hologram_light",
				type=StoryResourceType.Sprite
			});

			AssetLoader.LoadAssets(new string[]{"sounds/se/home.unity3d", "ui/uiimage/talk.unity3d"}, AssetLoader.AssetType.None, false, 0);


			while(!AssetLoader.allAssetsReady) yield return null;
			SetResources(resourceData);

			isLoading = false;
			isReady = true;
		}

		/// <summary>
		/// Reloads the piece for currentDialogueType, resets the text field and clears the log list
		/// before showing the current frame.
		/// </summary>
		public void InitializeDialogues()
		{
			storyPiece = storyCollection.GetStoryPiece(currentDialogueType);
			textField.Initialize();

			logField.listContainer.Clear();
			LoadFrame();
		}

		/// <summary>
		/// Uses the key stored by the last LoadBackground that found its sprite. When the lookup
		/// returns null, the image is kept but made transparent.
		/// </summary>
		public void UpdateCurrentBackground()
		{
			var targetSprite = GetBackgroundSprite(backgroundSelectionIndex);
			if (background.sprite != targetSprite)
			{
				background.sprite = targetSprite;
			}

			background.color = background.sprite == null ? transparentWhite : UnityEngine.Color.white;
			background.gameObject.SetActive(true);
		}

		/// <summary>
		/// When the key is missing from an existing dictionary, this also makes the background
		/// transparent before logging, and it returns null.
		/// </summary>
		public Sprite GetBackgroundSprite(string backgroundId)
		{
			if (storyboardResources != null)
			{
				if (storyboardResources.ContainsKey(backgroundId))
				{
					return storyboardResources[backgroundId];
				}

				background.color = transparentWhite;
			}

			Debug.LogError("BackgroundID not found. : " + backgroundId);

			return null;
		}

		/// <summary>
		/// Only faces 1 to 4 exist. 0 and anything above 4 return null, while a negative index
		/// falls through to GetCharacterSprite, which returns the body sprite for it.
		/// </summary>
		public Sprite GetCharacterFaceSprite(Jalsato.Service.Noraneco.Master.Asset.Element cast, int faceIndex)
		{
            if (faceIndex == 0 || faceIndex > 4)
            {
                return null;
            }

			return GetCharacterSprite(cast, faceIndex);
		}

		/// <summary>
		/// For asset name abc, face 2 looks up charaTalk_abc_face2, and any index of 0 or less
		/// looks up charaTalk_abc_body. A missing face key logs and returns null right away.
		/// </summary>
		public Sprite GetCharacterSprite(Jalsato.Service.Noraneco.Master.Asset.Element cast, int faceIndex)
		{
			if (storyboardResources != null)
			{
				if (cast == null)
				{
					Debug.LogError("Asset unknown");
					return null;
				}

				var charName = "charaTalk_" + cast.assetName;
				if(faceIndex > 0)
				{
					var faceKey = string.Format("{0}_face{1}", charName, faceIndex);

					if(storyboardResources.ContainsKey(faceKey))
					{
						return storyboardResources[faceKey];
					}
					else
					{
						Debug.LogError("Unknown asset name. : " + faceKey);
						return null;
					}
				}
				else
				{
					charName += "_body";
				}

				if(storyboardResources.ContainsKey(charName)) {
					return storyboardResources[charName];
				}
			}
			Debug.LogError("CharacterId specified not found in Asset. : " + cast.id);
			return null;
		}

        /// <summary>
        /// Returns an empty string when the id is not numeric, the asset is unknown or the name
        /// does not localize. When the name contains ], it returns the text between the first and
        /// second ], so [x]Name gives Name.
        /// </summary>
        private static string GetCharacterNameFromResourceId(string id)
        {
            int assetId;
            if (!int.TryParse(id, out assetId))
            {
                return string.Empty;
            }

            var asset = Jalsato.Master.MasterWrapperBase<Asset, Asset.Element, int>.Get(assetId);
            if (asset == null)
            {
                return string.Empty;
            }

            var localized = MasterText.Localize(asset.name);
            if (localized == null)
            {
                return string.Empty;
            }

            if (!localized.Contains("]"))
            {
                return localized;
            }

            string[] names = localized.Split(']');
            localized = names[1];
            
            return localized;
        }

		/// <summary>
		/// Called when a ResumePerformer command hides this controller.
		/// </summary>
		public System.Action resumePerformerCallback;
		/// <summary>
		/// Duration is in milliseconds, with 0 meaning 500. LoadFrame already advanced the frame
		/// when it started this, so the frame ends two past the PlayTitleIn frame before OnStoryEnd
		/// runs, and that is the value SendStoryKPI reports when OnStoryEnd came from Setup.
		/// </summary>
		private IEnumerator PlayTitleInExec(int duration)
		{
			if(duration == 0) duration = 500;
			yield return new WaitForSeconds( duration/1000f );
			currentFrame ++;
			onPlayTitleInDone();
			OnStoryEnd();
		}
		/// <summary>
		/// After the delay, it loads the frame that follows, which LoadFrame already advanced to
		/// when it started this.
		/// </summary>
		private IEnumerator PlayAwakeExec(int duration)
		{
			if(duration == 0) duration = 500;
			yield return new WaitForSeconds( duration/1000f );

			onPlayAwakeDone();
			LoadFrame();
		}
		public System.Action onPlayAwake;
		public System.Action onPlayAwakeDone;
		public System.Action onPlayTitleIn;
		public System.Action onPlayTitleInDone;

		/// <summary>
		/// Applies only character, background and dialogue commands of the current frame, with no
		/// sound, waits or frame advance. The background starts transparent, so it stays hidden
		/// unless the frame loads one.
		/// </summary>
		public void InitFrame()
		{
			// Load Background
			background.color = transparentWhite;

			if (storyPiece.timeline.Count == 0)
				return;

			StoryData storyData = storyPiece.timeline[currentFrame];

			if( storyData.commands == null )
				return;

			StoryData.StoryDataCommand addDialogueCommand = null;

			foreach( StoryData.StoryDataCommand command in storyData.commands )
			{
				switch( command.commandType )
				{
				case StoryCommands.Action.LoadCharacterL:
					SetCharacter( SpeakerSide.Left, command );
                    textField.leftCharacterName = GetCharacterNameFromResourceId(command.resourceId);
					break;
				case StoryCommands.Action.LoadCharacterR:
					//load right character
					SetCharacter( SpeakerSide.Right, command );
                    textField.rightCharacterName = GetCharacterNameFromResourceId(command.resourceId);
					break;
				case StoryCommands.Action.AddDialogue:
					addDialogueCommand = command;
					break;
				case StoryCommands.Action.LoadBackground:
					if (storyboardResources != null)
					{
						if (command.resourceId.ToLower() == "none")
							background.color = transparentWhite;
						else {
							var bgId = StoryboardUtility.SkitAssetIdToAssetName(command.resourceId);
							background.color = UnityEngine.Color.white;

							if(storyboardResources.ContainsKey(bgId))
								backgroundSelectionIndex = bgId;

							UpdateCurrentBackground();
						}
					}
					break;
				}

			}

			// if there is a dialogue in this frame
			if (addDialogueCommand != null)
			{
				if (addDialogueCommand.resourceId.ToLower() == "none")
				{
					textField.gameObject.SetActive(false);
					return;
				}

				textField.ShowCurrentFrame(addDialogueCommand, true);
			}
		}

		/// <summary>
		/// currentFrame is incremented before the delay, so when shouldLoadNextFrame is true the
		/// following frame is the one loaded. For example, timeCount 1500 waits 1.5 s. With
		/// shouldBlock, the progress button is hidden and waitForCount makes Next and LoadFrame
		/// return early. The button is restored at the end in either case.
		/// </summary>
		private IEnumerator WaitDialogue(int timeCount, bool shouldLoadNextFrame = true, bool shouldBlock = true)
		{

			if(shouldBlock){
				progressButton.interactable = false;
				progressButton.gameObject.SetActive(false);
				waitForCount = true;
			}
			currentFrame++;

			yield return new WaitForSeconds(timeCount/1000.0f);
			waitDialogue = null;
			progressButton.interactable = true;
			progressButton.gameObject.SetActive(true);
			waitForCount = false;

			if( shouldLoadNextFrame == true )
				LoadFrame();
		}

		public void ClearFrame()
		{
			textField.gameObject.SetActive(false);
		}

		/// <summary>
		/// Set only by a blocking WaitDialogue and cleared when that wait completes.
		/// </summary>
		private bool waitForCount = false;

		/// <summary>
		/// Collected from the frame's commands and reset at the start of each LoadFrame. They play
		/// only when the same frame has an AddDialogue with a left or right speaker.
		/// </summary>
		private string voiceAsset = null;
		private string seAsset = null;
		/// <summary>
		/// Keeps the last background key that was found, so a LoadBackground with an unknown key
		/// shows the previous background again.
		/// </summary>
		private string backgroundSelectionIndex = string.Empty;
		/// <summary>
		/// Commands run in list order. PlayAwaken, PlayTitleIn, ResumePerformer,
		/// CharacterIntroduction and LoadCharacterWithEffect return at once, skipping the rest of
		/// the frame and its dialogue.
		/// </summary>
		public void LoadFrame(bool showDialogue=true)
		{
			if (waitForCount) return;
			
			voiceAsset = null;
			seAsset = null;

			if (storyPiece == null) return;
			if (storyPiece.timeline.Count == 0 || storyPiece.timeline.Count <= currentFrame) return;

			if (currentFrame < 0)
			{
				background.color = transparentWhite;
				return;
			}

			//	make sure our background is enabled
			background.gameObject.SetActive(true);

			// Load Frame
			var storyData = storyPiece.timeline[currentFrame];

			if (storyData.commands == null)
				return;

			StoryData.StoryDataCommand addDialogueCommand = null;

			foreach (StoryData.StoryDataCommand command in storyData.commands)
			{
				switch (command.commandType)
				{
					// Without a handler, it returns without advancing or starting anything, and
					// the next tap moves past this frame.
					case StoryCommands.Action.PlayAwaken:
						if(onPlayAwake != null){
							onPlayAwake();

							StartCoroutine(PlayAwakeExec( command.argument1 ));
							currentFrame++;
						}
						return;
					case StoryCommands.Action.PlayTitleIn:
						if(onPlayTitleIn != null){
							onPlayTitleIn();

							StartCoroutine(PlayTitleInExec( command.argument1 ));
							currentFrame++;
						}
						return;
					// Advances past itself before hiding, so resuming continues from the next
					// frame.
					case StoryCommands.Action.ResumePerformer:
					{
						//	resume performer functionality
						currentFrame++;
						Hide();

						if(resumePerformerCallback != null)
							resumePerformerCallback();
						return;
					}
					case StoryCommands.Action.LoadCharacterL:
						SetCharacter(SpeakerSide.Left, command);
                        textField.leftCharacterName = GetCharacterNameFromResourceId(command.resourceId);
						break;

					case StoryCommands.Action.LoadCharacterR:
						//load right character
						SetCharacter(SpeakerSide.Right, command);
                        textField.rightCharacterName = GetCharacterNameFromResourceId(command.resourceId);
						break;

					// The item sprite is replaced only when its key is found; otherwise the window
					// shows its previous sprite.
					case StoryCommands.Action.LoadItem:
						if (storyboardResources != null)
						{
							var key = StoryboardUtility.SkitAssetIdToAssetName(command.resourceId);
							
							if (key != null && storyboardResources.ContainsKey(key))
							{
								talkReference.sprite = storyboardResources[key];
							}
						}
						talkReference.gameObject.SetActive(true);
						talkReference.OnEntryAnimation();
						break;

					case StoryCommands.Action.UnloadItem:
						talkReference.OnExitAnimation();
						break;

					case StoryCommands.Action.AddDialogue:
						addDialogueCommand = command;
						break;
					
					case StoryCommands.Action.LoadBackground:
						if (storyboardResources != null)
						{
							if(command.resourceId.ToLower() == "none"){
								background.color = transparentWhite;
							}else{
								var bgId = StoryboardUtility.SkitAssetIdToAssetName(command.resourceId);

							background.color = UnityEngine.Color.white;
							if (storyboardResources.ContainsKey(bgId))
									backgroundSelectionIndex = bgId;

								UpdateCurrentBackground();
							}
						}
						break;

					case StoryCommands.Action.PlaySE:
						seAsset = command.resourceId;
						break;
					
					case StoryCommands.Action.PlayVoice:
						voiceAsset = command.resourceId;
						break;

				// argument1 0 opens the right cut-in and any other value opens the left one.
				// argument2 is a blocking wait in milliseconds that ends without loading a frame,
				// so the next tap goes through Next's cut-in branch.
				case StoryCommands.Action.CharacterIntroduction:

					// show cut-in
					int getAssetId;
					if(int.TryParse(command.resourceId, out getAssetId)){

						var asset = MasterWrapperBase<Jalsato.Service.Noraneco.Master.Asset, Jalsato.Service.Noraneco.Master.Asset.Element, int>.Get(getAssetId);
					
						var cast = MasterWrapperBase<Jalsato.Service.Noraneco.Master.Asset, Jalsato.Service.Noraneco.Master.Asset.Element, int>.Get(getAssetId);

						var localize = MasterText.Localize(cast.name);
						var description = MasterText.Localize(cast.description);

						var tex = rightCutinWidget.contentText.font.material.mainTexture;
						tex.filterMode = FilterMode.Bilinear;

						tex = leftCutinWidget.contentText.font.material.mainTexture;
						tex.filterMode = FilterMode.Bilinear;

						textField.gameObject.SetActive(false);
						textField.Initialize();

						if(command.argument1 == 0) // right cutin
						{
							rightCutinWidget.Setup(GetCharacterSprite(asset, 0), localize, description);
							rightCutinWidget.gameObject.SetActive(true);
							rightCutinWidget.OnEntryAnimation();
							rightCutin = true;
						}
						else
						{
							leftCutinWidget.Setup(GetCharacterSprite(asset, 0), localize, description);
							leftCutinWidget.gameObject.SetActive(true);
							leftCutinWidget.OnEntryAnimation();
							leftCutin = true;
						}

					}

					//	local argument2 as waitFrame
					waitDialogue = StartCoroutine(WaitDialogue(command.argument2, false));
					return;

				// Clears the text and places the character, then waits argument2 + 1000 ms without
				// blocking before loading the next frame; a tap ends the wait early through Next.
				// For example, argument2 500 gives 1.5 s.
				case StoryCommands.Action.LoadCharacterWithEffectL:
				case StoryCommands.Action.LoadCharacterWithEffectR:
					//	force clear our text field;
					textField.gameObject.SetActive (false);
					textField.Initialize ();

					if(command.commandType == StoryCommands.Action.LoadCharacterWithEffectL){
						SetCharacter(SpeakerSide.Left, command);
					}else{
						SetCharacter(SpeakerSide.Right, command);
					}

					//	local argument as waitFrame time
					waitDialogue = StartCoroutine( WaitDialogue(command.argument2 + 1000, true, false) );
					return;
				// None stops all BGM, and a track that is already the current one is not
				// restarted.
				case StoryCommands.Action.PlayBGM:
					if (isBGMEnabled)
					{
						if(Settings.SharedInstance ().AllowedBGM ()){

							if(command.resourceId.ToLower () == "none"){
								NoranecoSoundEngine.GetInstance().StopAll(Jalsato.Service.Noraneco.Sound.SoundParameter.Category.BGM, true);
							}else if(NoranecoSoundEngine.GetInstance().currentBGM != command.resourceId){
								NoranecoSoundEngine.GetInstance().Play(command.resourceId, true, 0.5f);
							}
						}
					}
					break;

				case StoryCommands.Action.ClearDialogue:
					break;

				case StoryCommands.Action.ChangeExpressionCharacterA:
					break; // not implemented yet

				case StoryCommands.Action.ChangeExpressionCharacterB:
					break; // not implemented yet

				case StoryCommands.Action.LoadNextConversation:
					break;

				}
			}

			// if there is a dialogue in this frame
			if (addDialogueCommand != null)
			{
				// The wait is not stored in waitDialogue and it blocks progress. argument3 0 loads
				// the next frame when it ends. For example, argument2 2000 with argument3 0 hides
				// the progress button for 2 s and then shows the next frame.
				if (addDialogueCommand.argument2 > 0) {
					StartCoroutine(WaitDialogue(addDialogueCommand.argument2, addDialogueCommand.argument3 == 0));
				}

				// A none dialogue clears the text and skips focus and sound for this frame.
				if (addDialogueCommand.resourceId.ToLower() == "none")
				{
					textField.gameObject.SetActive(false);
					textField.Initialize();
					return;
				}

				textField.gameObject.SetActive(true);

				//	show our character
				textField.gameObject.SetActive(true);
				textField.ShowCurrentFrame(addDialogueCommand, true);

				// The speaker is focused and the other side dimmed. Any previous voice or SE is
				// stopped first, so sounds from earlier frames do not overlap the new ones.
				if (textField.speakerSide == SpeakerSide.Left)
				{
					storyboardCharacterA.Focus();
					storyboardCharacterB.UnFocus();

					if(voiceAsset != null)
					{
						if (playingVoiceUniqueId != -1)
							NoranecoSoundEngine.GetInstance().Stop(playingVoiceUniqueId, false, -1f);

						playingVoiceUniqueId = NoranecoSoundEngine.GetInstance().Play(voiceAsset, false, 0.5f);
					}

					if(seAsset != null)
					{
						if (playingSEUniqueId != -1)
							NoranecoSoundEngine.GetInstance().Stop(playingSEUniqueId, false, -1f);

						playingSEUniqueId = NoranecoSoundEngine.GetInstance().Play(seAsset, false, 0.5f);
					}
				}	// right character
				else if (textField.speakerSide == SpeakerSide.Right)
				{
					storyboardCharacterA.UnFocus();
					storyboardCharacterB.Focus();

					if(voiceAsset != null)
					{
						if (playingVoiceUniqueId != -1)
							NoranecoSoundEngine.GetInstance().Stop(playingVoiceUniqueId, false, -1f);

						playingVoiceUniqueId = NoranecoSoundEngine.GetInstance().Play(voiceAsset, false, 0.5f);
					}

					if(seAsset != null)
					{
						if (playingSEUniqueId != -1)
							NoranecoSoundEngine.GetInstance().Stop(playingSEUniqueId, false, -1f);

						playingSEUniqueId = NoranecoSoundEngine.GetInstance().Play(seAsset, false, 0.5f);
					}
				}
				else
				{
					// no speaker is shown...the dialog MUST be some thought box or smth
					storyboardCharacterA.Focus();
					storyboardCharacterB.Focus();
				}
			}
		}


		/// <summary>
		/// Left uses character A and right uses B, and that side's hologram flags are cleared. A
		/// non-numeric resourceId disables the character when it is none and otherwise does
		/// nothing. argument1 selects the entry or exit effect, argument2 is its duration and
		/// argument3 the face index.
		/// </summary>
		private void SetCharacter(SpeakerSide speakerSide, StoryData.StoryDataCommand cmd)
		{
			Vector2 inPos, outPos;
			StoryboardCharacter storyboardCharacter;
			if (speakerSide == SpeakerSide.Left)
			{
				storyboardCharacter = storyboardCharacterA;
				holoATransitionIn = holoATransitionOut = false;
				inPos = charAInPos;
				outPos = charAOutPos;
			}
			else
			{
				storyboardCharacter = storyboardCharacterB;
				holoBTransitionIn = holoBTransitionOut = false;
				inPos = charBInPos;
				outPos = charBOutPos;
			}

			int assetId;
			Asset.Element cast;

			if (Int32.TryParse(cmd.resourceId, out assetId))
			{
				cast = MasterWrapperBase<Jalsato.Service.Noraneco.Master.Asset, Jalsato.Service.Noraneco.Master.Asset.Element, int>.Get(assetId);
			}
			else
			{
				//	null case: disable current character
				if(cmd.resourceId.ToLower() == "none"){
					storyboardCharacter.Disable();
				}
				return;
			}

			if (cast == null)
			{
				Debug.LogError("Character with AssetID not found: " + assetId);
				return;
			}
			
			var characterEntryType = (StoryCommands.CharacterEntryExitAction)cmd.argument1;
			storyboardCharacter.gameObject.SetActive(true);
			
			var offset = new Vector2(cast.faceOffsetX, cast.faceOffsetY);
			var body = GetCharacterSprite(cast, 0);
			var faceSprite = GetCharacterFaceSprite(cast, cmd.argument3);
			storyboardCharacter.SetCharacter(body, offset, faceSprite);

			switch(characterEntryType)
			{
				case StoryCommands.CharacterEntryExitAction.SlideIn:
					storyboardCharacter.normalCharacterHolder.gameObject.SetActive(true);
					storyboardCharacter.SetCharacter(body, offset, faceSprite);
					if (speakerSide == SpeakerSide.Left)
					{
						// The field is passed by ref so Slide can store its tween where Next
						// completes or cancels it.
						storyboardCharacter.Slide(ref characterATransition, outPos, inPos, cmd.argument2);
					}
					else
					{
						storyboardCharacter.Slide(ref characterBTransition, outPos, inPos, cmd.argument2);
					}
					break;
				
				case StoryCommands.CharacterEntryExitAction.SlideOut:
					storyboardCharacter.normalCharacterHolder.gameObject.SetActive(true);
					storyboardCharacter.SetCharacter(body, offset, faceSprite);
					if (speakerSide == SpeakerSide.Left)
					{
						storyboardCharacter.Slide(ref characterATransition, inPos, outPos, cmd.argument2);
					}
					else
					{
						storyboardCharacter.Slide(ref characterBTransition, inPos, outPos, cmd.argument2);
					}
					break;
				
				case StoryCommands.CharacterEntryExitAction.FadeIn:
					storyboardCharacter.normalCharacterHolder.gameObject.SetActive(true);
					storyboardCharacter.SetCharacter(body, offset, faceSprite);
					if (speakerSide == SpeakerSide.Left)
					{
						storyboardCharacter.Fade(ref characterATransition, transparentWhite, Color.white, cmd.argument2, inPos);
					}
					else
					{
						storyboardCharacter.Fade(ref characterBTransition, transparentWhite, Color.white, cmd.argument2, inPos);
					}
					break;
					
				case StoryCommands.CharacterEntryExitAction.FadeOut:
					storyboardCharacter.normalCharacterHolder.gameObject.SetActive(true);
					storyboardCharacter.SetCharacter(body, offset, faceSprite);
					if (speakerSide == SpeakerSide.Left)
					{
						storyboardCharacter.Fade(ref characterATransition, Color.white, transparentWhite, cmd.argument2, inPos);
					}
					else
					{
						storyboardCharacter.Fade(ref characterBTransition, Color.white, transparentWhite, cmd.argument2, inPos);
					}
					break;

				// The animator trigger starts the hologram; the flag lets a tap in Next jump to
				// its idle state.
				case StoryCommands.CharacterEntryExitAction.HoloIn:
					storyboardCharacter.SetHoloCharacter(body, offset, faceSprite);
					if (speakerSide == SpeakerSide.Left)
					{
						holoATransitionIn = true;
					}
					else
					{
						holoBTransitionIn = true;
					}
					storyboardCharacter.holoCharacter.animator.SetTrigger("Show");
					break;
				
				case StoryCommands.CharacterEntryExitAction.HoloOut:
					storyboardCharacter.SetHoloCharacter(body, offset, faceSprite);
					if (speakerSide == SpeakerSide.Left)
					{
						holoATransitionOut = true;
					}
					else
					{
						holoBTransitionOut = true;
					}
					storyboardCharacter.holoCharacter.animator.SetTrigger("Hide");
					NoranecoSoundEngine.GetInstance().Play("se_home_scenario_comlink_off", false, 0.5f);
					break;
				// Hides the character instantly by making it transparent, with no tween.
				case StoryCommands.CharacterEntryExitAction.NormalOut:
					storyboardCharacter.normalCharacterHolder.gameObject.SetActive(true);
					storyboardCharacter.SetCharacterColor(transparentWhite);
					break;
				// Places the character at its in position immediately, with no transition.
				case StoryCommands.CharacterEntryExitAction.NoEffect:
					storyboardCharacter.normalCharacterHolder.gameObject.SetActive(true);
					storyboardCharacter.normalCharacterHolder.anchoredPosition = inPos;
					break;
			}
		}
	}
}
