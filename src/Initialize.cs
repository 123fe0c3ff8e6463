/*
 * Runs startup as a polled state machine: each Update executes the current state, and waiting
 * states return without switching until a server reply, login, download or dialog completes. With
 * DoAllLogins set, the path runs through GS.Authenticate and InitializeGamelib before the meta
 * request; otherwise the cached player id is used and the meta request comes first. Meta, master
 * data, startup assets, home data and GemUpdate follow, and Done turns true only in StateDone.
 * Errors end in popups that quit or restart while the machine idles in an empty state.
 */
using System;
using UnityEngine;
using Jalsato.Ville;
using Jalsato.Service.Noraneco.ServerAPI;
using Jalsato.Service.Common;
using JalsatoGameLib;

namespace Jalsato.Service.Noraneco {
	public class Initialize {
		const string ALERT_BATTLE_UI_NAME = "alertBattle";
		const string ALERT_WAITING_UI_NAME = "alertWaiting";

		/// <summary>
		/// Static across instances: InitializeGamelib clears it after a successful login and sets
		/// it again on some failures; when false, StateLoginGameCenter skips the logins and reuses
		/// the cached player id.
		/// </summary>
		static bool doAllLogins = true;
		public static bool DoAllLogins {
			get { return doAllLogins; }
			set { doAllLogins = value; }
		}

		/// <summary>
		/// Each of these is created by one state and polled by the wait state that follows it.
		/// </summary>
		ServerAPI.MetaAll metaAll;
		InitializeGamelib initializeGamelib;
		GemUpdate gemUpdate;
		/// <summary>
		/// waitForDownloadConfirmation keeps StateWaitMaster from reopening its dialog each frame,
		/// and confirmDownloading is set by the dialog's OK; StateLoadMaster clears both before
		/// switching there.
		/// </summary>
		bool waitForDownloadConfirmation;
		bool confirmDownloading;

		public Initialize() {
			initState();
		}
		public bool Done {
			get;
			private set;
		}

		public int MaxStatus {
			get;
			private set;
		}

		public int Status {
			get;
			private set;
		}

		public int Percent {
			get;
			private set;
		}

		public bool Downloading {
			get;
			private set;
		}

		public void Update() {
			execState ();
		}

		/// <summary>
		/// The asset loader callbacks pass their current value as startPercent.
		/// </summary>
		private void ProgressingStatus( int progress, int max, int startPercent, bool isDownload = false )
		{
			Status = progress;
			MaxStatus = max;

			Downloading = isDownload;

			UpdateProgressPercent( startPercent );
		}

		private void UpdateProgressPercent( int percent )
		{
			Percent = percent;
		}

		private void DownLoadedOfInitAsset()
		{
			UIPlayerPrefs.SetInt( UIPlayerPrefs.PREFS_FLAG_INIT_DOWNLOAD, 1 );
		}

		private bool IsDownLoadOfInitAsset()
		{
			return ( UIPlayerPrefs.GetInt( UIPlayerPrefs.PREFS_FLAG_INIT_DOWNLOAD, 0 ) != 0 );
		}

		/// <summary>
		/// Four steps until the startup download has completed once, matching the step 4 reported
		/// before the confirmation dialog; three afterwards.
		/// </summary>
		private int GetMaxProgress()
		{
			if ( IsDownLoadOfInitAsset() ) {
				return 3;
			}

			return 4;
		}

	#region StateMachine
		Jalsato.Ville.StateMachine mStateMachine;
		string playerData;

		public bool exited {
			get { return mStateMachine.Exited; }
		}

		void initState() {
			mStateMachine = new Jalsato.Ville.StateMachine ( "Initialize" );
			mStateMachine.Spawn (new System.Action (StateLogin));
		}

		void execState() {
			mStateMachine.Exec ();
		}

		void SwitchTo(System.Action nextState) {
			mStateMachine.SwitchTo (nextState);
		}
	#endregion

		void StateDevEditPlayerName() {
			SwitchTo (StateDevWaitPlayerName);
		}

		void StateDevWaitPlayerName() {
			SwitchTo (StateGemUpdate);
		}

		void StateDone() {
			Screen.sleepTimeout = SleepTimeout.SystemSetting;
			Done = true;
			mStateMachine.Exit ();
		}

		void StateGemUpdate() {
			UpdateProgressPercent( 90 );

			gemUpdate = new GemUpdate ();
			mStateMachine.SwitchTo (StateWaitGemUpdate);
		}

		void StateInitializeGamelib() {
			ProgressingStatus( 1, GetMaxProgress(), 99, false );

			initializeGamelib = new InitializeGamelib ();
			SwitchTo (StateWaitInitializeGamelib);
		}

		void StateLoadAsset()
		{
			// Until this load finishes the stored flag stays unset, so StateLoadMaster keeps
			// routing through the confirmation dialog.
			if ( AssetLoader.Instance.finishStartupLoading == true ) {
				DownLoadedOfInitAsset();

				ProgressingStatus( 1, 1, 20 );

				//バトル用ファイル情報を初期化
				Noraneco.Map.AssetInfoMaster.SharedInstance().Init();

				//全アセットロードが終わっているため、通常アセットのキャッシュをクリアする
				AssetLoader.Clear( AssetLoader.AssetType.None );
				// The callback only stores the JSON; StateLoadPlayer waits for it and for master
				// data before parsing.
				HomeGet homeGetCommand = new HomeGet();
				homeGetCommand.onReceiveResponse = ( ServerAPI.HomeGet.Response response ) => {
					playerData = response.json;
				};
				CommunicationEngine.GetInstance().AddCommand( homeGetCommand );
				SwitchTo( StateLoadPlayer );
			}
		}

		void StateLoadMaster()
		{
			if ( AssetLoader.Instance.canLoading == false ) {
				// Two bands with integer division: the init download fills 33 to 66 (60 gives 20 +
				// 33 = 53), then measured loading fills from 66 (90 gives 30 + 66 = 96).
				UpdateProgressPercent( Mathf.Min( AssetLoader.GetPercentOfInitDownloading() / 3, 33 ) + 33 );
			} else {
				UpdateProgressPercent( AssetLoader.Instance.GetMeasureLoadingProgress() / 3 + 66 );
			}

			if ( AssetLoader.initialized && AssetLoader.allAssetsReady ) {
				UpdateProgressPercent( 100 );
				Master.MasterManager.Instance.Load();
				if ( IsDownLoadOfInitAsset() == false ) {
					ProgressingStatus( 4, GetMaxProgress(), 1 );
					waitForDownloadConfirmation = false;
					confirmDownloading = false;
					SwitchTo (StateWaitMaster);
				} else {
					AssetLoader.Instance.LoadStartupAssets( ( int progress, int max, int current ) => {
						ProgressingStatus( progress, max, current, true );
					});
					SwitchTo (StateLoadAsset);
				}
			}
		}

		void StateLoadPlayer()
		{
			// For example, master load progress 60 gives 20 + 30 = 50.
			var progress = 20 + Master.MasterManager.Instance.loadProgress / 2;
			UpdateProgressPercent( progress );

			if ( playerData != null && Master.MasterManager.Instance.ready == true ) {
				GameDataManager.Load( playerData );

				GameDataManager.Instance.player.story.RequestBasicStory( null );

				UpdateProgressPercent( 80 );

				var name = GameDataManager.Instance.player.name;
				// An empty name passes through the two dev name states, which switch straight on
				// to StateGemUpdate.
				if ( string.IsNullOrEmpty( name ) ) {
					SwitchTo( StateDevEditPlayerName );
				} else {
					// 移行画面に飛ばずにタイトル画面に付く際、必ず通すこと
					// 新規にダウンロードが発生するタイミングかも
					SwitchTo( StateGemUpdate );
				}
			}
		}

		void StateLogin() {
			SwitchTo( StateLoginGameCenter );
		}

		void StateLoginGameCenter() {
			if ( DoAllLogins ) {
				// The callback only updates the title widget, preferring openingTitle over title
				// and doing nothing if neither exists; the machine moves on without waiting for
				// it.
				GS.Authenticate( (success) => {
					ViewController titleViewController = UIManager.instance.GetView("openingTitle") != null ? UIManager.instance.GetView("openingTitle") : UIManager.instance.GetView("title");
					if ( titleViewController == null ) {
						return;
					}
					var gs = titleViewController.GetComponentInChildren<TitleGooglePlayAssetWidget>();
					gs.Switch(success);
				} );
				SwitchTo(StateInitializeGamelib);
			} else {
				// Without logins, the player id cached by an earlier InitializeGamelib run is used
				// and the gamelib step is skipped.
				CommunicationEngine.GetInstance().SetPlayerId( NoranecoConstants.CachedPlayerId );
				NoranecoMain.Instance.UserId = NoranecoConstants.CachedPlayerId;
				SwitchTo( StateRequestMeta );
			}
		}

		/// <summary>
		/// Same text and behaviour as StatePopupMaintenance: restart on OK while the machine idles
		/// in StateWaitRestart.
		/// </summary>
		void StatePopupError() {
			Popup.ShowMessage( Master.MasterText.Localize( "server_1_title" ),
							   Master.MasterText.Localize( "server_1" ),
							   () => { //! OK Button 処理																 
					NoranecoMain.Instance.Restart();
				}, Popup.PopupButtonType.None );
			SwitchTo( StateWaitRestart );
		}

		void StatePopupMaintenance() {
			Popup.ShowMessage( Master.MasterText.Localize( "server_1_title" ),
							   Master.MasterText.Localize( "server_1" ),
							   () => { //! OK Button 処理																 
					NoranecoMain.Instance.Restart();
				}, Popup.PopupButtonType.None );
			SwitchTo( StateWaitRestart );
		}

		void StateRequestMeta() {
			ProgressingStatus( 2, GetMaxProgress(), 98 );

			metaAll = new ServerAPI.MetaAll ();
			CommunicationEngine.GetInstance ().AddCommand (metaAll);
			SwitchTo (StateWaitMeta);
		}

		void StateWaitGemUpdate() {
			gemUpdate.Update ();

			if (gemUpdate.exited) {
				UpdateProgressPercent( 100 );

				// A failed gem update only shows its error; startup still completes.
				if ( gemUpdate.success == false ) {
					UIUtility.ShowMessage( Master.MasterText.Localize( "ggl_pa_migration_wrong_code_title" ), gemUpdate.gglError, null );
				}

				mStateMachine.SwitchTo( StateDone );
			}
		}

		void StateWaitInitializeGamelib() {
			initializeGamelib.Update ();

			if (initializeGamelib.Done) {
				// Maintenance is checked before the error flag.
				if (initializeGamelib.IsUnderMaintenance) {
					SwitchTo (StatePopupMaintenance);
				} else if (initializeGamelib.AnErrorOccured) {
					SwitchTo (StatePopupError);
				} else {
					SwitchTo (StateRequestMeta);
				}
			}
		}

		void StateWaitMaster() {
			if (Master.MasterManager.Instance.ready == false) {
				UpdateProgressPercent( Master.MasterManager.Instance.loadProgress );
			} else {
				if (waitForDownloadConfirmation == false) {
					UpdateProgressPercent( 100 );

					waitForDownloadConfirmation = true;

					// Shown once; the size is at least 1, and both time estimates are divided by
					// 60 with truncation and raised to at least 1 (Wi-Fi) and 2 (mobile), so a
					// Wi-Fi 150 gives 2 and a mobile 30 gives 0, raised to 2.
					var downloadWarning = (ModalWindowSController)UIManager.instance.AddView ("modalWindowS", "opening_downloader");
					long temporaryAssetsSize;
					int temporaryAssetsCount;
					AssetLoader.Instance.GetStartupAssetsSizeMByte( out temporaryAssetsSize, out temporaryAssetsCount );
					int sizeMbyte = Mathf.Max( (int)temporaryAssetsSize, 1 );
					long timeOfWifi = AssetLoader.Instance.GetDownloadTimeOfWifiByMByte( sizeMbyte, temporaryAssetsCount ) / 60;
					long timeOfMobile = AssetLoader.Instance.GetDownloadTimeOfMobileByMByte( sizeMbyte, temporaryAssetsCount ) / 60;
					int minWifi = Mathf.Max( (int)timeOfWifi, 1 );
					int minMobile = Mathf.Max( (int)timeOfMobile, 2 );
					downloadWarning.SetDataDownloadMode (Master.MasterText.Localize ("modal_s_opening_download"),
						Master.MasterText.Localize ("option_download_attention"),
						Master.MasterText.Localize ("opening_download_description"),
						string.Format( Master.MasterText.Localize ("option_download_filesize"), sizeMbyte, minWifi, minMobile ), () => {

							downloadWarning.Close ();
							confirmDownloading = true;
						},null);
				}

				// Polled each frame after the dialog opens; the load then starts with the same
				// callback as the direct path in StateLoadMaster.
				if (confirmDownloading) {
					AssetLoader.Instance.LoadStartupAssets( ( int progress, int max, int current ) => {
						ProgressingStatus( progress, max, current, true );
					});

					SwitchTo (StateLoadAsset);
				}
			}
		}

		void StateWaitMeta() {
			if ( metaAll.response == null ) {
				return;
			}

			if ( metaAll.response.error == ServerAPI.Error.UNDER_MAINTENANCE ) { // ! 404状態はサーバーメンテ中
				SwitchTo( StatePopupMaintenance );
			} else if ( metaAll.response.error != ServerAPI.Error.NONE ) {
				bool foundNewVersion = metaAll.response.error == ServerAPI.Error.APP_VERSION_INVALID;

				// Keys come from the error number, so 5 looks up server_5 and server_5_title; a
				// Localize result equal to its key counts as missing and falls back to the
				// server_0 texts.
				string code = "server_" + (int)metaAll.error;
				string title = code + "_title";
				string contents = Master.MasterText.Localize( code );
				if ( contents == code )
					contents = Master.MasterText.Localize( "server_0" );
				string titleText = Master.MasterText.Localize( title );
				if ( titleText == title )
					titleText = Master.MasterText.Localize( "server_0_title" );
				// Only an invalid app version opens the store page before quitting; StateWaitQuit
				// keeps the machine idle meanwhile.
				Popup.ShowMessage (titleText, contents, () => {
					if (foundNewVersion) {
						Application.OpenURL("market://details?id=com.example.game");
					}
					Application.Quit ();
				}, Popup.PopupButtonType.None);
				SwitchTo (StateWaitQuit);
			} else {
				// Sleep stays disabled through loading until StateDone restores it.
				Screen.sleepTimeout = SleepTimeout.NeverSleep;
				ProgressingStatus( 3, GetMaxProgress(), 5, false );

				// Set before StateLoadMaster, which polls the asset loader initialised here with
				// the CDN address, and before the later HomeGet request.
				CommunicationEngine.APIRoot = metaAll.response.www + "/";
				ServerTime.SetTime(metaAll.response.serverTime);
				AssetLoader.Instance.Init (metaAll.response.cdn);
				ErrorReporter.Instance.Send();

				UIUtility.NORANECO_ROOT_URL 				  = metaAll.response.webview;
				UIUtility.NORANECO_INFORMATION_URL 			  = metaAll.response.webview + "/announcement";
				UIUtility.NORANECO_QA_URL 					  = metaAll.response.webview + "/qa";
				UIUtility.NORANECO_GACHA_RATE_URL 			  = metaAll.response.webview + "/gacha";
				UIUtility.NORANECO_EVENT_INFOMATION_URL		  = metaAll.response.webview + "/event";

				SwitchTo( StateLoadMaster );
			}
		}

		void StateWaitQuit() {
		}

		void StateWaitRestart() {
		}
		
	}
}
