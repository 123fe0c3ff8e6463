/*
 * Mirrors the shared DebugSettingData.instance into a panel of UI toggles and input fields, and
 * writes the panel back into it. Awake loads the confirm-window prefab and then calls
 * LoadSettings. LoadSettings re-reads stored data and copies each value into its control.
 * ApplySettings copies every control back, converting the UID text to an integer, then saves and
 * reloads. Actions that wipe data or restart the game go through OpenConfirmWindow, which needs
 * the prefab from Awake and runs the given action only when OK is clicked.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Jalsato.Service.Noraneco
{
	public class DebugSettingWindow : MonoBehaviour
	{
		/// <summary>
		/// Inspector-assigned controls, each paired with the same-named member of
		/// DebugSettingData.instance in both LoadSettings and ApplySettings, so a new setting must
		/// be added to both methods or it will display without saving, or save without displaying.
		/// </summary>
		public DebugToggle hudControlToggle;
		public DebugToggle showClearedEpisodesToggle;
		public DebugToggle skipDialogueToggle;
		public DebugToggle skipTutorialToggle;
		public DebugToggle showFriendInviteToggle;
		public DebugToggle show3DHomeToggle;
		public DebugToggle enableOpeningToggle;
		/// <summary>
		/// Text fields like this one are copied as raw strings in both directions with no parsing;
		/// only uIDOverrideField is converted to a number.
		/// </summary>
		public DebugInput debugSoundField;
		public DebugToggle debugShortcutToggle;
		public DebugToggle guildChatDebugLogModeToggle;
		public DebugInput tutorialTestField;
		public DebugToggle conquestReloadToggle;

		public DebugToggle selectStageControlToggle;
		public DebugToggle temporaryMapToggle;
		public DebugInput changingStageTimeField;
		public DebugInput changingStageWeatherField;
		public DebugInput changingStageHeatHazeField;

		public DebugToggle selectCharaToggle;
		public DebugToggle selectMasterCharaToggle;

		public DebugToggle battleShortcutToggle;
		public DebugToggle skipPerformanceToggle;
		public DebugToggle battleSkipToggle;
		public DebugToggle battleTimeEnabledToggle;
		public DebugToggle battleResultToggle;
		public DebugToggle battleDebugMenuToggle;
		public DebugToggle showLoadingTimeToggle;
		public DebugToggle showDeepLoadingTimeToggle;
		public DebugToggle showSPGaugeToggle;
		public DebugToggle skipBattlePerformanceToggle;
		public DebugToggle showDebugMessageToggle;

		public DebugToggle skipStoryboardToggle;

		public DebugToggle multiBattleModeToggle;

		public DebugToggle useCharacterElementToggle;
		public DebugToggle suppressWeaponElementToggle;

		public DebugToggle invisibleControllerToggle;

		public DebugToggle asyncResLoadToggle;

		public DebugInput uIDOverrideField;

		public DebugToggle reviewReminderToggle;

		/// <summary>
		/// Filled in Awake by Resources.Load; it is null if the resource is missing or is not a
		/// GameObject, and OpenConfirmWindow would then fail to instantiate it.
		/// </summary>
		private GameObject confirmWindowPrefab;

		/// <summary>
		/// Trims surrounding whitespace before parsing, so " 42 " gives 42, while "", "-" or "abc"
		/// give defaultValue.
		/// </summary>
		private int GetIntValue(string value, int defaultValue)
		{
			int result = 0;
			value = value.Trim();
			if (Int32.TryParse(value, out result))
			{
				return result;
			}
			return defaultValue;
		}

		/// <summary>
		/// Same pattern as GetIntValue but for floats; with no culture argument, TryParse uses the
		/// current culture's decimal separator.
		/// </summary>
		private float GetFloatValue(string value, float defaultValue)
		{
			float result = 0.0F;
			value = value.Trim();
			if (Single.TryParse(value, out result))
			{
				return result;
			}
			return defaultValue;
		}

		public void LoadSettings()
		{
			// Starts by re-reading stored data, so the controls show persisted values rather than
			// unsaved in-memory edits.
			DebugSettingData.instance.Load();

			this.hudControlToggle.toggle.isOn = DebugSettingData.instance.hudControl;
			this.showClearedEpisodesToggle.toggle.isOn = DebugSettingData.instance.showClearedEpisodes;
			this.skipDialogueToggle.toggle.isOn = DebugSettingData.instance.skipDialogue;
			this.skipTutorialToggle.toggle.isOn = DebugSettingData.instance.skipTutorial;
			this.showFriendInviteToggle.toggle.isOn = DebugSettingData.instance.showFriendInvite;
			this.show3DHomeToggle.toggle.isOn = DebugSettingData.instance.show3DHome;
			this.enableOpeningToggle.toggle.isOn = DebugSettingData.instance.enableOpening;
			this.debugSoundField.input.text = DebugSettingData.instance.debugSound;
			this.debugShortcutToggle.toggle.isOn = DebugSettingData.instance.debugShortcut;
			this.guildChatDebugLogModeToggle.toggle.isOn = DebugSettingData.instance.guildChatDebugLogMode;
			this.tutorialTestField.input.text = DebugSettingData.instance.tutorialTest;
			this.conquestReloadToggle.toggle.isOn = DebugSettingData.instance.conquestReload;

			this.selectStageControlToggle.toggle.isOn = DebugSettingData.instance.selectStageControl;
			this.temporaryMapToggle.toggle.isOn = DebugSettingData.instance.temporaryMap;
			this.changingStageTimeField.input.text = DebugSettingData.instance.changingStageTime;
			this.changingStageWeatherField.input.text = DebugSettingData.instance.changingStageWeather;
			this.changingStageHeatHazeField.input.text = DebugSettingData.instance.changingStageHeatHaze;

			this.selectCharaToggle.toggle.isOn = DebugSettingData.instance.selectChara;
			this.selectMasterCharaToggle.toggle.isOn = DebugSettingData.instance.selectMasterChara;

			this.battleShortcutToggle.toggle.isOn = DebugSettingData.instance.battleShortcut;
			this.skipPerformanceToggle.toggle.isOn = DebugSettingData.instance.skipPerformance;
			this.battleSkipToggle.toggle.isOn = DebugSettingData.instance.battleSkip;
			this.battleTimeEnabledToggle.toggle.isOn = DebugSettingData.instance.battleTimeEnabled;
			this.battleResultToggle.toggle.isOn = DebugSettingData.instance.battleResult;
			this.battleDebugMenuToggle.toggle.isOn = DebugSettingData.instance.battleDebugMenu;
			this.showLoadingTimeToggle.toggle.isOn = DebugSettingData.instance.showLoadingTime;
			this.showDeepLoadingTimeToggle.toggle.isOn = DebugSettingData.instance.showDeepLoadingTime;
			this.showSPGaugeToggle.toggle.isOn = DebugSettingData.instance.showSPGauge;
			this.skipBattlePerformanceToggle.toggle.isOn = DebugSettingData.instance.skipBattlePerformance;
			this.showDebugMessageToggle.toggle.isOn = DebugSettingData.instance.showDebugMessage;

			this.skipStoryboardToggle.toggle.isOn = DebugSettingData.instance.skipStoryboard;

			this.multiBattleModeToggle.toggle.isOn = DebugSettingData.instance.multiBattleMode;

			this.useCharacterElementToggle.toggle.isOn = DebugSettingData.instance.useCharacterElement;
			this.suppressWeaponElementToggle.toggle.isOn = DebugSettingData.instance.suppressWeaponElement;

			this.invisibleControllerToggle.toggle.isOn = DebugSettingData.instance.invisibleController;

			this.asyncResLoadToggle.toggle.isOn = DebugSettingData.instance.asyncResLoad;

			// Restricting the field to integers keeps its text parseable by GetIntValue in
			// ApplySettings, though an empty or lone "-" entry still gets through.
			this.uIDOverrideField.input.contentType = InputField.ContentType.IntegerNumber;
			this.uIDOverrideField.input.text = DebugSettingData.instance.uIDOverride.ToString();

			this.reviewReminderToggle.toggle.isOn = DebugSettingData.instance.reviewReminder;
		}

		public void ApplySettings()
		{
			DebugSettingData.instance.hudControl = this.hudControlToggle.toggle.isOn;
			DebugSettingData.instance.showClearedEpisodes = this.showClearedEpisodesToggle.toggle.isOn;
			DebugSettingData.instance.skipDialogue = this.skipDialogueToggle.toggle.isOn;
			DebugSettingData.instance.skipTutorial = this.skipTutorialToggle.toggle.isOn;
			DebugSettingData.instance.showFriendInvite = this.showFriendInviteToggle.toggle.isOn;
			DebugSettingData.instance.show3DHome = this.show3DHomeToggle.toggle.isOn;
			DebugSettingData.instance.enableOpening = this.enableOpeningToggle.toggle.isOn;
			DebugSettingData.instance.debugSound = this.debugSoundField.input.text;
			DebugSettingData.instance.debugShortcut = this.debugShortcutToggle.toggle.isOn;
			DebugSettingData.instance.guildChatDebugLogMode = this.guildChatDebugLogModeToggle.toggle.isOn;
			DebugSettingData.instance.tutorialTest = this.tutorialTestField.input.text;
			DebugSettingData.instance.conquestReload = this.conquestReloadToggle.toggle.isOn;

			DebugSettingData.instance.selectStageControl = this.selectStageControlToggle.toggle.isOn;
			DebugSettingData.instance.temporaryMap = this.temporaryMapToggle.toggle.isOn;
			DebugSettingData.instance.changingStageTime = this.changingStageTimeField.input.text;
			DebugSettingData.instance.changingStageWeather = this.changingStageWeatherField.input.text;
			DebugSettingData.instance.changingStageHeatHaze = this.changingStageHeatHazeField.input.text;

			DebugSettingData.instance.selectChara = this.selectCharaToggle.toggle.isOn;
			DebugSettingData.instance.selectMasterChara = this.selectMasterCharaToggle.toggle.isOn;

			DebugSettingData.instance.battleShortcut = this.battleShortcutToggle.toggle.isOn;
			DebugSettingData.instance.skipPerformance = this.skipPerformanceToggle.toggle.isOn;
			DebugSettingData.instance.battleSkip = this.battleSkipToggle.toggle.isOn;
			DebugSettingData.instance.battleTimeEnabled = this.battleTimeEnabledToggle.toggle.isOn;
			DebugSettingData.instance.battleResult = this.battleResultToggle.toggle.isOn;
			DebugSettingData.instance.battleDebugMenu = this.battleDebugMenuToggle.toggle.isOn;
			DebugSettingData.instance.showLoadingTime = this.showLoadingTimeToggle.toggle.isOn;
			DebugSettingData.instance.showDeepLoadingTime = this.showDeepLoadingTimeToggle.toggle.isOn;
			DebugSettingData.instance.showSPGauge = this.showSPGaugeToggle.toggle.isOn;
			DebugSettingData.instance.skipBattlePerformance = this.skipBattlePerformanceToggle.toggle.isOn;
			DebugSettingData.instance.showDebugMessage = this.showDebugMessageToggle.toggle.isOn;

			DebugSettingData.instance.skipStoryboard = this.skipStoryboardToggle.toggle.isOn;

			DebugSettingData.instance.multiBattleMode = this.multiBattleModeToggle.toggle.isOn;

			DebugSettingData.instance.useCharacterElement = this.useCharacterElementToggle.toggle.isOn;
			DebugSettingData.instance.suppressWeaponElement = this.suppressWeaponElementToggle.toggle.isOn;

			DebugSettingData.instance.invisibleController = this.invisibleControllerToggle.toggle.isOn;

			DebugSettingData.instance.asyncResLoad = this.asyncResLoadToggle.toggle.isOn;

			// Unparseable text falls back to 0, so clearing the field stores a UID override of 0.
			DebugSettingData.instance.uIDOverride = this.GetIntValue(
				this.uIDOverrideField.input.text, 0);

			DebugSettingData.instance.reviewReminder = this.reviewReminderToggle.toggle.isOn;

			// The data is saved first and then re-read through Load, the same call LoadSettings
			// starts with, so the instance holds what was just stored.
			DebugSettingData.instance.Save();
			DebugSettingData.instance.Load();
		}

		// Use this for initialization
		private void Awake()
		{
			// Must come before any confirm button is used, since OpenConfirmWindow instantiates
			// this prefab.
			this.confirmWindowPrefab = Resources.Load("Prefabs/DevUI/ConfirmWindow") as GameObject;

			// Awake runs once per object, so this is the only automatic refresh; hiding and
			// re-showing the window does not reload the controls.
			LoadSettings();
		}

		public void OnResetID()
		{
			// Wipes every PlayerPrefs key and restarts through NoranecoMain, but only after the
			// user confirms.
			this.OpenConfirmWindow(() => {
				PlayerPrefs.DeleteAll();
				NoranecoMain.Instance.Restart(true);
			});
		}

		public void OnResetButtonClick()
		{
			// The controls are refreshed from the reset data, and nothing here calls Save, so the
			// values are not written to storage until Apply.
			DebugSettingData.instance.Reset();
			LoadSettings();
		}

		public void OnCancelButtonClick()
		{
			// Hides the window without ApplySettings; edited controls keep their values when the
			// window is shown again, because LoadSettings is not re-run.
			this.gameObject.SetActive(false);
		}

		public void OnApplyButtonClick()
		{
			// Settings are written before the window is hidden, so they are applied even though
			// the panel disappears immediately.
			ApplySettings();
			this.gameObject.SetActive(false);
		}

		public void OnCacheClearButtonClick()
		{
			this.OpenConfirmWindow(() => {
				Jalsato.Ville.ClientCache.Clear();
			});
		}

		public void OnPlayerPrefsClearButtonClick()
		{
			this.OpenConfirmWindow(() => {
				// Save flushes the deletion to disk right away instead of waiting for PlayerPrefs'
				// own write.
				PlayerPrefs.DeleteAll();
				PlayerPrefs.Save();
				Debug.Log("Delete PlayerPrefs.");

				// Reloads the debug data after the wipe so both the instance and the controls
				// match the now-empty storage.
				DebugSettingData.instance.Load();
				LoadSettings();
			});
		}

		private void OpenConfirmWindow(Action onConfirm)
		{
			// Each call creates a new window, so repeated clicks stack several confirm dialogs.
			var confirmWindow = GameObject.Instantiate(this.confirmWindowPrefab);
			// Removes the "(Clone)" suffix Unity appends to instantiated objects.
			confirmWindow.name = confirmWindow.name.Replace("(Clone)", string.Empty);
			// Passing false keeps the prefab's local layout rather than its world position under
			// the new parent.
			confirmWindow.transform.SetParent(this.transform, false);

			// The OK and Cancel buttons are found by child path, so renaming them in the prefab
			// breaks this lookup.
			var okButton = confirmWindow.transform.FindChild("ConfirmWindow/OKButton").GetComponent<Button>();
			okButton.onClick.AddListener(() => {
				// The action runs before the dialog is destroyed, so it executes while the confirm
				// window still exists.
				onConfirm();
				GameObject.Destroy(confirmWindow);
			});

			var cancelButton = confirmWindow.transform.FindChild("ConfirmWindow/CancelButton").GetComponent<Button>();
			cancelButton.onClick.AddListener(() => {
				GameObject.Destroy(confirmWindow);
			});
		}
	}
}
