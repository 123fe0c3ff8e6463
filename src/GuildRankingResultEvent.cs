/*
 * Fetches the guild battle result. When it carries a reward id and UIGuildUtility says it can be
 * received, the coroutine sends the receive request and shows the ranking result view until its
 * callback fires. The view is removed one second after that callback. Every exit goes through End,
 * which calls onFinish and then SetFinish.
 */
using System.Collections;
using UnityEngine;
using Jalsato.Service.Noraneco.GameData;

namespace Jalsato.Service.Noraneco
{
    /// <summary>
    /// ギルドランキング報酬イベントクラス.
    /// </summary>
    public class GuildRankingResultEvent : UIEvent
    {
        private System.Action onFinish;

        public GuildRankingResultEvent(int sceneBitFlag, System.Action onFinish)
        : base(sceneBitFlag, EventType.Cancellable)
        {
            // Adding to a null delegate field leaves it holding just this callback; a null
            // argument leaves it null.
            this.onFinish += onFinish;
        }

        public override void Execute()
        {
            UIEventManager.Instance.StartCoroutine(CoroutineWaitingFinish());
        }

        private IEnumerator CoroutineWaitingFinish()
        {
            bool finishRequest = false;
         
            GuildBattleResult guildBattleResult = null;
            ErrorCode errorCode = ErrorCode.Ok;

            // The callback only copies its values; the coroutine polls finishRequest each frame
            // and reads them afterwards.
            GameDataManager.Instance.player.GetGuildBattleResult((ErrorCode error, GuildBattleResult result) =>
            {
                finishRequest = true;

                errorCode = error;
                guildBattleResult = result;
            });

            while (!finishRequest)
            {
                yield return null;
            }

            // The || short-circuits, so the reward id is read only when the request returned Ok; a
            // reward id of 0 means there is nothing to receive.
            if (errorCode != ErrorCode.Ok || guildBattleResult.masterGuildBattleRewardId == 0)
            {
                End();
                yield break;
            }


            if (!UIGuildUtility.CanRecevieGuildReward(guildBattleResult))
            {
                End();
                yield break;
            }

            if (guildBattleResult.masterGuildBattleRewardId != 0)
            {
                // finishRequest is reused as the flag for the result view's close callback.
                finishRequest = false;

                // 報酬受け取りリクエスト
                UIGuildUtility.RecieveGuildReward();

                GuildRankingResultController guildRankingResult = Jalsato.Service.Common.UIManager.instance.AddView("guildRankingResult") as GuildRankingResultController;

                // Raises the result view's Canvas so it draws over canvases with a lower sorting
                // order.
                guildRankingResult.GetComponent<Canvas>().sortingOrder = 9001;
                guildRankingResult.Init(guildBattleResult, 
                () =>
                {
                    finishRequest = true;
                });

                while (!finishRequest)
                {
                    yield return null;
                }

                // The view stays on screen one more second after its callback before it is
                // removed.
                yield return new WaitForSeconds(1.0f);

                Jalsato.Service.Common.UIManager.instance.RemoveView(guildRankingResult);
            }
            
            End();
        }

        private void End()
        {
            if (this.onFinish != null)
            {
                this.onFinish();
            }

            SetFinish();
        }
    }
}
