/*
 * Performs the gamelib login sequence as its own polled state machine, driven by Initialize
 * through Update and read through Done, IsUnderMaintenance and AnErrorOccured. It first checks
 * server status, then, if the device changed, asks the player to agree to a migration and updates
 * the user token, before logging in through GGLP, fetching the player id and authorizing with
 * GGLK's keyword filter. Callbacks from these libraries only set fields, which the wait states
 * poll to pick the next state. Hard failures either throw from a callback or show a popup that
 * restarts the app.
 */
using System;
using JalsatoGameLib;
using UnityEngine;
using Jalsato.Service.Noraneco.Master;
using System.Collections.Generic;
using Jalsato.Service.Noraneco.ServerAPI;

namespace Jalsato.Service.Noraneco {
	public class InitializeGamelib {
		// 他で使われてないので注意
		static bool gglInitialized = false;

		/// <summary>
		/// Both nullable flags stay null until a dialog or library callback answers; the states
		/// poll for a non-null value.
		/// </summary>
		bool? gglMigrationAgreed = null;
		bool? gglMigrationStatus = null;
		bool gglLoginDone = false;
		bool gglResetKeywordFilter = false;
		bool gglKeywordFilterLoginDone = false;
		bool gglQueryXuidDone = false;
		/// <summary>
		/// Holds the failing code, or 0 on success, so StateLoginWait can tell maintenance (10006)
		/// from a normal login.
		/// </summary>
		int gglLoginResultCode;
		MaintenanceGet maintenanceGet;

	#region StateMachine
		Jalsato.Ville.StateMachine mStateMachine;

		public InitializeGamelib() {
			initState();
		}

		public bool Done {
			get;
			private set;
		}

		public bool IsUnderMaintenance {
			get;
			private set;
		}

		public bool AnErrorOccured {
			get;
			private set;
		}

		public void Update() {
			execState ();
		}

		public bool exited {
			get { return mStateMachine.Exited; }
		}

		void initState() {
			mStateMachine = new Ville.StateMachine ("InitializeGamelib");
			mStateMachine.Spawn( StateStart );
		}

		void execState() {
			mStateMachine.Exec ();
		}
	#endregion

		void StateCheckServerStatus() {
			maintenanceGet = new MaintenanceGet();
			CommunicationEngine.GetInstance().AddCommand( maintenanceGet );
			mStateMachine.SwitchTo( StateWaitCheckServerStatus );
		}

		void StateDone() {
			Done = true;
			mStateMachine.Exit ();
		}

		void StateInitialize() {
			if ( !GGLP.isDeviceChanged() ) {
				mStateMachine.SwitchTo( StateLogin );
			} else {
				// OK and Cancel set gglMigrationAgreed, which StateMigrate polls.
				Popup.ShowMessage(
					string.Empty,
					MasterText.Localize("ggl_pa_device_change"),
					() => { gglMigrationAgreed = true; }, //OK Button
					() => { gglMigrationAgreed = false; }, //Cancel Button
					Popup.PopupButtonType.None, Popup.PopupButtonType.None );

				mStateMachine.SwitchTo( StateMigrate );
			}
		}

		void StateKeywordFilterLogin() {
			GGLKeywordFilterLogin();
			mStateMachine.SwitchTo(StateKeywordFilterLoginWait);
		}

		void GGLKeywordFilterLogin() {
			gglKeywordFilterLoginDone = false;

			string appId = "YOUR_KEYWORD_FILTER_APP_ID";
			string appKey = "YOUR_KEYWORD_FILTER_APP_KEY";
			var customerInfo = new Dictionary<string, string>();
			// The cached player id, converted to text, is the keyword filter user id.
			string userId = "" + NoranecoConstants.CachedPlayerId;

			Action callback = () => {
				GGLKeywordFilterDownloadWordList();
			};

			// Code 14 shows a popup with the moderation UUID and throws only after OK; any other
			// code throws at once.
			Action<int, string> errorCallback = ( code, message ) => {
				var errorMessage = "GGL: Moderation : Authorize Failure (" + code + " " + message + ")";
				if ( code == 14 ) {
					string uuid = GGLK.GetUUID();
					string ggLockMessage = MasterText.Localize( "ggl_14" ) + ( uuid == null ? string.Empty : "\nModeration ID: " + uuid );
					Popup.ShowMessage( string.Empty, ggLockMessage, () => {
						throw new NoranecoException( errorMessage, false );
					}, Popup.PopupButtonType.None );
				} else {
					throw new System.InvalidOperationException( errorMessage );
				}
			};

			GGLK.InitializeService(appId, appKey, customerInfo);
			// Authorization is reset after a code-20 login failure or an agreed migration.
			if (gglResetKeywordFilter || gglMigrationAgreed == true)
				GGLK.ResetAuthorization();
			GGLK.Authorize(userId, callback, errorCallback);
		}

		void GGLKeywordFilterDownloadWordList() {
			// Done is set on success and failure alike, so a failed word list update only logs a
			// warning.
			GGLK.UpdateKeywordList( () => {
				gglKeywordFilterLoginDone = true;
			}, ( code, error ) => {
				Debug.LogWarning("GGL: " + code + "/" + error);
				gglKeywordFilterLoginDone = true;
			} );
		}

		void StateKeywordFilterLoginWait() {
			if (gglKeywordFilterLoginDone)
				mStateMachine.SwitchTo( StateDone );
		}

		void StateLogin() {
			GGLLogin();
			mStateMachine.SwitchTo( StateLoginWait );
		}

		void GGLLogin()
		{
			string appId = "YOUR_GAMELIB_APP_ID";
			string appKey = "YOUR_GAMELIB_APP_KEY";
			var customerInfo = new Dictionary<string, string>();
			customerInfo["storeType"] = "google";

			var customerId = string.Empty;
			// Success also clears Initialize.DoAllLogins, so later startups skip the logins.
			System.Action callback = () => {
				gglLoginResultCode = 0;
				gglLoginDone = true;
				Initialize.DoAllLogins = false;
			};

			Action<int, string> errorCallback = ( code, message ) => {
				var errorMessage = "GGL: Authorize Failure (" + code + " " + message + ")";
				gglLoginResultCode = code;
				// For 14, 20 and 1000 gglLoginDone stays false, so StateLoginWait keeps waiting
				// until the popup's restart; 20 also clears authorization and every PlayerPrefs
				// key and re-enables all logins. 10006 finishes the login so StateLoginWait can
				// report maintenance; any other code throws.
				switch ( code ) {
				case 14: {
					string uuid = GGLP.getUUID();
					string ggLockMessage = MasterText.Localize( "ggl_14" ) + ( uuid == null ? string.Empty : "\nID: " + uuid );
					OpenPopupAndRestart(ggLockMessage);
					}
					break;
				case 20:
					GGLP.resetAuthorization();
		            PlayerPrefs.DeleteAll();
					PlayerPrefs.Save();
					Initialize.DoAllLogins = true;
					gglResetKeywordFilter = true;
					OpenPopupAndRestart(MasterText.Localize("ggl_20"));
					break;
				case 1000: // Network Unreachable
					OpenPopupAndRestart(MasterText.Localize("error_msg_network_unreachable"));
					break;
				case 10006:
					gglLoginDone = true;
					break;
				default:
					throw new NoranecoException( MasterText.Localize( "ggl_0" ), errorMessage, true );
				}
			};

			if (gglInitialized == false) {
				GGLP.initialize(appId, appKey, customerInfo);
				gglInitialized = true;
			}
			GGLP.authorize(customerId, callback, errorCallback);
		}

		/// <summary>
		/// 指定メッセージを表示してタイトルへ戻る
		/// </summary>
		/// <param name="message">Message.</param>
		void OpenPopupAndRestart(string message)
		{
			Popup.ShowMessage(string.Empty, message , () => {
				NoranecoMain.Instance.Restart();
			}, Popup.PopupButtonType.None);
		}

		void StateLoginWait() {
			if ( gglLoginDone ) {
				if ( gglLoginResultCode == 10006 ) {
					IsUnderMaintenance = true;
					mStateMachine.SwitchTo( StateDone );
				} else {
					mStateMachine.SwitchTo( StateQueryXuid );
				}
			}
		}

		void StateMigrate() {
			if ( gglMigrationAgreed == null ) {
				return;
			}

			// Agreeing updates the user token, and the wait state retries login or restarts
			// depending on the result; declining restarts at once.
			if ( gglMigrationAgreed == true ) {
				GGLP.updateUserToken(
					() => {
						gglMigrationStatus = true;
					},
					( code, error ) => {
						Debug.LogWarning("GGL: " + code + "/" + error);

						//コードに紐づいたメッセージをトーストで表示
						var key = "ggl_" + code;
						// A missing text is detected by Localize returning its key, and ggl_0 is
						// used instead.
						var errorMessage = MasterText.Localize( key );
						if ( errorMessage == key ) {
							errorMessage = MasterText.Localize( "ggl_0" );
						}
						Toast.SharedInstance().PopupMessage( errorMessage, Color.yellow );

						gglMigrationStatus = false;
				} );
				mStateMachine.SwitchTo( StateWaitMigrate );
			} else {
				mStateMachine.SwitchTo( StateRestart );
			}

		}

		void StateQueryXuid() {
			GGLQueryXuid();
			mStateMachine.SwitchTo( StateQueryXuidWait );
		}

		void GGLQueryXuid() {
			gglQueryXuidDone = false;

			// On success the numeric xuid becomes the cached player id shared with the
			// communication engine, NoranecoMain and the push tag; failure re-enables all logins
			// before throwing.
			GGLP.queryXUserIdWithRetry(
				( response ) => {
					NoranecoConstants.CachedPlayerId = Convert.ToInt32( response.getXuid() );
					CommunicationEngine.GetInstance().SetPlayerId( NoranecoConstants.CachedPlayerId );
					NoranecoMain.Instance.UserId = NoranecoConstants.CachedPlayerId;
					Pushwoosh.Instance.SetStringTag( "UserId", response.getXuid() );
					gglQueryXuidDone = true;
			}, ( code, error ) => {
				Initialize.DoAllLogins = true;
				throw new System.InvalidOperationException( "GGL: QueryXuid Failure (" + code + " " + error + ")" );
			}, 3);

		}

		void StateQueryXuidWait() {
			if ( gglQueryXuidDone ) {
				// int.MaxValue is treated as not set, which stops startup with an exception.
				if ( NoranecoConstants.CachedPlayerId == int.MaxValue ) {
					throw new System.InvalidOperationException( "PlayerId must be set" );
				}
				mStateMachine.SwitchTo( StateKeywordFilterLogin );
			}
		}

		void StateRestart() {
			// Restart is requested once, then the machine idles in StateWaitRestart.
			NoranecoMain.Instance.Restart( false );
			mStateMachine.SwitchTo( StateWaitRestart );
		}

		void StateStart() {
			mStateMachine.SwitchTo( StateCheckServerStatus );
		}

		void StateWaitCheckServerStatus() {
			if ( maintenanceGet.response == null ) {
				return;
			}
		
			// Any server error is reported through AnErrorOccured rather than IsUnderMaintenance.
			if ( maintenanceGet.response.error == ServerAPI.Error.NONE ) {
				mStateMachine.SwitchTo( StateInitialize );
			} else {
				AnErrorOccured = true;
				mStateMachine.SwitchTo( StateDone );
			}
		}

		void StateWaitMigrate() {
			if ( gglMigrationStatus == null ) {
				return;
			}

			if ( gglMigrationStatus == true ) {
				mStateMachine.SwitchTo( StateLogin );
			} else {
				mStateMachine.SwitchTo( StateRestart );
			}
		}

		void StateWaitRestart() {
		}
	}
}
