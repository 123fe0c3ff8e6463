/*
 * Runs the debug settings panel as a singleton that wires its buttons to a DebugSettingWindow and
 * shows one of six part panels at a time. Start hides the panel, attaches listeners and reopens
 * the tab last stored in PlayerPrefs. It then applies saved data by opening or closing DebugHud
 * and copying the character-select flag. Open reaches OpenWindow through the singleton instance.
 */
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Jalsato.Service.Noraneco;

namespace Jalsato.Service.Noraneco {
public class DebugSetting : SingletonMonoBehaviour<DebugSetting> {

		public static string PREFS_DEBUG_LASTWDEBUGINDOW_OPEN = "lastDebugWindow";
		public Button openButton;
		public Button applyButton;
		public Button cancelButton;
		public Button resetButton;
		public Button cacheClearButton;
		public Button resetPlayerId;

		public DebugSettingWindow debugWindow;

		// 下部ボタン
		public Button P0;
		public Button P1;
		public Button P2;
		public Button P3;
		public Button P4;
		public Button P5;

		// 各パーツ
		public RectTransform partsRoot0;
		public RectTransform partsRoot1;
		public RectTransform partsRoot2;
		public RectTransform partsRoot3;
		public RectTransform partsRoot4;
		public RectTransform partsRoot5;

		// 簡易アニメーション用
		public GameObject window;


		public static void Initialize() {
			//ここの処理は不要です。処理の責任は各アイテムに持たせてあります。
			//各アイテムは、起動時に組み込まれた時に初期化処理を行います。
		}

		public static void Load() {
		}

		public static void Unload() {
		}

		public List<Transform> partsRootList;

		public static void Open() {
			instance.OpenWindow();
		}

		public void Start () {
			window.gameObject.SetActive( false );

			openButton.onClick.AddListener(() => {
				OpenWindow();
			});
			applyButton.onClick.AddListener(debugWindow.OnApplyButtonClick);
			cancelButton.onClick.AddListener(debugWindow.OnCancelButtonClick);
			resetButton.onClick.AddListener(debugWindow.OnResetButtonClick);
			cacheClearButton.onClick.AddListener(debugWindow.OnCacheClearButtonClick);
			resetPlayerId.onClick.AddListener(debugWindow.OnResetID);

			P0.onClick.AddListener(() => {
				TurnOnPartsRootByIndex(0);
			});
			P1.onClick.AddListener(() => {
				TurnOnPartsRootByIndex(1);
			});
			P2.onClick.AddListener(() => {
				TurnOnPartsRootByIndex(2);
			});
			P3.onClick.AddListener(() => {
				TurnOnPartsRootByIndex(3);
			});
			P4.onClick.AddListener(() => {
				TurnOnPartsRootByIndex(4);
			});
			P5.onClick.AddListener(() => {
				TurnOnPartsRootByIndex(5);
			});

			// A fresh install reads 0; a stored value outside 0 to 5 makes the lookup below throw.
			var index = PlayerPrefs.GetInt( PREFS_DEBUG_LASTWDEBUGINDOW_OPEN, 0 );
			TurnOnPartsRootByIndex(index);

			Init();

			var cg = openButton.GetComponent<CanvasGroup> ();
			// Fades the open button's CanvasGroup to alpha 0 over one second.
			LeanTween.alphaCanvas (cg, 0f, 1f);
		}
	
		private void Update () {
		
		}

		public void OpenWindow() {
			debugWindow.gameObject.SetActive( true );
			// Settings are reloaded on every open, not only the first.
			debugWindow.LoadSettings();
		}

		public void TurnOnPartsRootByIndex(int index) {

			// The list is built from the six fields only when the inspector left it empty; either
			// way the loop expects at least six entries.
			if (this.partsRootList == null || this.partsRootList.Count == 0) {
				partsRootList = new List<Transform>(){
					this.partsRoot0,
					this.partsRoot1,
					this.partsRoot2,
					this.partsRoot3,
					this.partsRoot4,
					this.partsRoot5,
				};
			}

			// All panels are hidden before the chosen one is shown, and the choice is saved so the
			// next Start reopens it.
			for (int i = 0; i < 6; i++) {
				this.partsRootList [i].gameObject.SetActive(false);
			}
			this.partsRootList [index].gameObject.SetActive(true);

			//最後に選択したUIを表示するように修正
			PlayerPrefs.SetInt (PREFS_DEBUG_LASTWDEBUGINDOW_OPEN, index);
		}

		//表示の初期化.
		private void Init() {
			if (DebugSettingData.instance.hudControl == true) {
				DebugHud.CreateUnlessExists ();
			}else{
				DebugHud.Close ();
			}

			DebugSelectCharacterData.CharacterSelectModeEnable = DebugSettingData.instance.selectChara;
		}

	}
}
