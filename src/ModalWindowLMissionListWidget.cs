/*
 * Shows the mission list and a mission history view inside a large modal, switching between the
 * two. Init stores the callbacks, hides both menus and starts InitCoroutine. That coroutine shows
 * the communication indicator, initializes the mission menu, waits for the mission manager's
 * normal data and then opens the menu. The history view is entered through a callback given to the
 * mission menu and left through one given to the history menu.
 */
using Jalsato.Service.Noraneco.Master;
using UnityEngine;
using System.Collections;

using Jalsato.Service.Common;
using Jalsato.Service.Noraneco;
using Jalsato.Service.Noraneco.GameData;

namespace Jalsato.Service.Noraneco
{
	public class ModalWindowLMissionListWidget : Widget
	{
		public UIButton historyListScrollViewItem;
		public RectTransform historyListContainer;
		public UIScrollView historyList;

		public CommonButtonWidget historyMove;
		public CommonButtonWidget historyComplete;
		public UIText historyItemNum;
		public CommonIconWidget historyItemIcon;
		public UIText historyDeadLine;
		public UIImage historyProcessGaugeBar;
		public UIGauge historyProcessGauge;
		public UIText historyProcessNum;
		public UIText historyDetail;
		public UIImage historyNewIcon;
		public RectTransform historyListItem;

		public CommonButtonWidget openListButton;

		public RectTransform missionHistory;
		public CommonButtonWidget allComplete;

		public UIButton missionListScrollViewItem;
		public RectTransform missionListContainer;
		public UIScrollView missionList;

		public CommonButtonWidget missionMove;
		public CommonButtonWidget missionComplete;
		public UIText missionItemNum;
		public CommonIconWidget missionItemIcon;
		public UIText missionDeadLine;
		public UIImage missionProcessGaugeBar;
		public UIGauge missionProcessGauge;
		public UIText missionProcessNum;
		public UIText missionDetail;
		public UIImage missionNewIcon;
		public RectTransform missionListItem;

		public UIText onEventLabel;
		public UIImage onEvent;
		public UIText switchEventLabel;
		public UIButton switchEvent;
		public UIText batchEventValue;
		public UIImage batchEvent;

		public UIText onWeeklyLabel;
		public UIImage onWeekly;
		public UIText switchWeeklyLabel;
		public UIButton switchWeekly;
		public UIText batchWeeklyValue;
		public UIImage batchWeekly;

		public UIText onDailyLabel;
		public UIImage onDaily;
		public UIText switchDailyLabel;
		public UIButton switchDaily;
		public UIText batchDailyValue;
		public UIImage batchDaily;

		public UIText onNormalLabel;
		public UIImage onNormal;
		public UIText switchNormalLabel;
		public UIButton switchNormal;
		public UIText batchNormalValue;
		public UIImage batchNormal;

		public RectTransform switchButton;
		public CommonButtonWidget switchHistoryButton;

		public RectTransform mission;

		public MissionMenu missionMenu;
		public MissionHistoryMenu missionHistoryMenu;

		/// <summary>
		/// Both callbacks are passed straight to missionMenu.Init and are not called here.
		/// </summary>
		System.Action onClose;
		System.Action<int, int> onUpdate;

		public void OnEntryAnimation()
		{
			GetComponent<Animator>().Play("ShowStart");
		}

		public void OnExitAnimation()
		{
			GetComponent<Animator>().Play("HideStart");
		}

		public void Init(System.Action<int, int> onUpdate, System.Action onClose)
		{
			this.onClose = onClose;
			this.onUpdate = onUpdate;
			missionMenu.gameObject.SetActive(false);
			missionHistoryMenu.gameObject.SetActive(false);

			StartCoroutine(InitCoroutine());
		}

		IEnumerator InitCoroutine()
		{
			SingletonMonoBehaviour<GameSceneManager>.Instance.PlayUnderCommunication(true);

			// Init runs before the wait, so the mission menu receives its callbacks while the data
			// is still loading.
			missionMenu.Init(OnShowMissionHistory, onUpdate, onClose);

			// Polls once per frame until the mission manager sets isFinishNormal, and the
			// indicator stays up until then.
			while (!Singleton<MissionManager>.Instance.isFinishNormal) {
				yield return null;
			}

			SingletonMonoBehaviour<GameSceneManager>.Instance.StopUnderCommunication();
			missionMenu.Open();
		}

		void OnShowMissionHistory()
		{
			missionMenu.gameObject.SetActive(false);
			missionHistoryMenu.gameObject.SetActive(true);
			// The history menu is initialized again on every visit, with OnShowMission as its way
			// back.
			missionHistoryMenu.Init(OnShowMission);
		}

		void OnShowMission()
		{
			// Returning only swaps visibility; the mission menu is not initialized or opened
			// again.
			missionMenu.gameObject.SetActive(true);
			missionHistoryMenu.gameObject.SetActive(false);
		}

		public void Close()
		{
			// Closing is handed to the mission menu only.
			missionMenu.Close();
		}
	}
}
