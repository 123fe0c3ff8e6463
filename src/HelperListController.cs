/*
 * Shows the helpers the player can take into a battle: Init wires the no-helper button, which
 * clears info.helper and continues, then starts GetHelperList. That coroutine reuses a list
 * already held by the widget, or requests one from the server while optionally preloading a helper
 * tutorial tip, waits for the reply and fills the widget. Tapping a helper icon goes to
 * onCharaDetail, and closing goes to onNext.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{
    public class HelperListController : NoranecoViewController
    {
        public HelperListNoHelperButtonWidget noHelperButtonWidget;
        public HelperListTitleWidget titleWidget;
        public HelperListHelperListViewWidget helperListWidget;
        public HelperListNoHelperWidget noHelperWidget;

        BattleInfo battleInfo;
        System.Action onNext;
        System.Action<Helper> onCharaDetail;

        protected override void Awake()
        {
            GetComponent<Canvas>().sortingOrder = 610;
        }

        public void Init(BattleInfo info, System.Action onNext, System.Action<Helper> onCharaDetail)
        {
            noHelperWidget.gameObject.SetActive(false);
            this.onNext = onNext;
            this.onCharaDetail = onCharaDetail;
            this.battleInfo = info;
            this.noHelperButtonWidget.noHelper.button.onUpAction = ()=> {
                info.helper = null;
                if (onNext != null) onNext();
            };

            StartCoroutine(GetHelperList());
        }

        IEnumerator GetHelperList()
        {
            // A list already held by the widget is reused: only friend marks and battle info are
            // refreshed, with no request.
            if(this.helperListWidget.AlreadyExistHelperList())
            {
                UpdateFriendMark();
                helperListWidget.SetBattleInfo(this.battleInfo);
                yield break;
            }

            SingletonMonoBehaviour<GameSceneManager>.Instance.PlayUnderCommunication(true);

            List<Helper> helperList = null;
            ErrorCode errorCode = ErrorCode.Ok;
            bool isFinish = false;
            // The callback only records results in captured locals; the request is issued before
            // the tips preload so both can progress, and the loop below waits for isFinish, which
            // may already be true.
            GameDataManager.Instance.player.GetHelperList((ErrorCode error, List<Helper> list) =>
            {
                helperList = list;
                errorCode = error;
                isFinish = true;
            });

            bool showHelperTips = Singleton<TutorialManager>.Instance.ShouldShowTips(TutorialManager.TIPS_ID_HELPER);
            if (showHelperTips)
            {
                // Event execution is switched off while the tip event is queued and preloaded, and
                // switched on again only after the list is set up and the indicator stopped.
                SingletonMonoBehaviour<UIEventManager>.Instance.shouldExecute = false;
                SingletonMonoBehaviour<UIEventManager>.Instance.Add(new TutorialTipsEvent(2048, TutorialManager.TIPS_ID_HELPER, false), -1);
                yield return SingletonMonoBehaviour<UIEventManager>.Instance.Preload();
            }

            while (!isFinish)
            {
                yield return null;
            }

            if (errorCode == ErrorCode.Ok)
            {
                this.helperListWidget.Init(this.battleInfo, helperList, this.OnPushIcon, this.Close);
            }
            // The empty-state widget is shown when the list has no entries.
            this.noHelperWidget.gameObject.SetActive(helperList.Count <= 0);

            SingletonMonoBehaviour<GameSceneManager>.Instance.StopUnderCommunication();

            if (showHelperTips)
            {
                SingletonMonoBehaviour<UIEventManager>.Instance.shouldExecute = true;
            }
        }

        public void Close()
        {
            if (onNext != null) onNext();
        }

        /// <summary>
        /// onCharaDetail is called without a null check, so Init must be given one.
        /// </summary>
        void OnPushIcon(Helper helper)
        {
            onCharaDetail(helper);
        }

        public void UpdateFriendMark()
        {
            var friendList = Singleton<FriendManager>.Instance.GetFriendList();
            // With no friend list, the existing marks are left as they are.
            if (friendList == null)
            {
                return;
            }
            this.helperListWidget.UpdateFriendMark(friendList);
        }
    }
}
