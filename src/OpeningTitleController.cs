/*
 * Title screen controller. Awake prepares the Google Play widget using the local user's
 * authentication state, wires the tap-to-start button and hides it, and wires the support button.
 * The support button opens the "modalWindowS" view in support mode. Choosing support there creates
 * an AccountTransfer, which OnUpdate advances every frame until it reports that it has exited.
 * shouldBlockEvent starts true, is cleared when ShowTapToStart reveals the prompt, and is set
 * again after the tap. isSupportButtonOpen stays true from opening the support modal until its
 * header close button is pressed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{
	public class OpeningTitleController : NoranecoViewController {

		public TitleInfomationWidget titleInformation;
		public TitleProgressBarWidget titleProgress;
		public TitleSupportButtonWidget titleSupportButton;
		public TitleTapToStartWidget titleTapToStart;
		public TitleGooglePlayAssetWidget googlePlayWidget;
		public System.Action onTapToStart;
		public CanvasGroup tapToStartImage;
		public OpeningTitleWidget openingTitleWidget;
	 	public SkipPerformerWidget skipPerformerWidget;

		private AccountTransfer _accountTransfer;

		public bool isSupportButtonOpen;


		protected override void Awake()
		{
			base.Awake();

			isSupportButtonOpen = false;
			shouldBlockEvent = true;

			if (googlePlayWidget == null) 
			{
				googlePlayWidget = GetComponentInChildren<TitleGooglePlayAssetWidget>();
			}
			googlePlayWidget.gameObject.SetActive(false);
			googlePlayWidget.isOpeningTitle = true;
			googlePlayWidget.gameObject.SetActive(true);
			// The widget receives the authentication state as it stands at Awake time.
			googlePlayWidget.Switch(Social.localUser.authenticated);

			if (titleTapToStart != null)
			{
				titleTapToStart.titleTapToStartButton.onUpAction = TapToStart;
				titleTapToStart.gameObject.SetActive(false);
			}

			this.titleSupportButton.support.interactable = true;
			titleSupportButton.support.onUpAction = () => 
			{
				isSupportButtonOpen = true;

				var modalWindowController = (ModalWindowSController)UIManager.instance.AddView("modalWindowS", null);
				modalWindowController.SetSupportMode(() => 
				{
					_accountTransfer = new AccountTransfer();
				});
				// Uses += so the close button keeps its existing handler and only adds the flag
				// reset.
				modalWindowController.headerWidget.close.button.onUpAction += () =>
				{
					isSupportButtonOpen = false;
				};
			};
		}

		public void Init(System.Action onTapToStart)
		{
			this.onTapToStart = onTapToStart;
		}

		/// <summary>
		/// TapToStart用のImageを表示し、画面をタップ可能にする
		/// </summary>
		public void ShowTapToStart()
		{
			//この時点で表示するのでblockEvent解除
			this.shouldBlockEvent = false;

			titleTapToStart.gameObject.SetActive(true);
			// Ping-pongs the image alpha between its current value and 0.25, taking 1.5 seconds
			// each way, and loops until the tween is cancelled.
			LeanTween.alphaCanvas(this.tapToStartImage, 0.25f, 1.5f).setLoopPingPong().setEaseInOutCubic();
		}

		public void SetUserID(int userId)
		{
			// For example, a userId of 1234 shows as "ID:1234".
			titleInformation.userId.text = string.Format("ID:{0}", userId);
		}

		public void SetBuildVersion(string buildVersion)
		{
			titleInformation.version.text = buildVersion;
		}

		private void TapToStart()
		{
			if (onTapToStart != null)
			{
				onTapToStart();
			}

			// Runs after the callback and returns events to the blocked state that Awake starts
			// in.
			this.shouldBlockEvent = true;
		}

		protected override void OnUpdate()
		{
			base.OnUpdate ();

			if (_accountTransfer != null)
			{
				_accountTransfer.Update();

				// Dropping the finished transfer stops the updates and lets a later support choice
				// create a fresh one.
				if (_accountTransfer.exited == true) 
				{
					_accountTransfer = null;
				}
			}
		}
	}
}
