/*
 * Requests the home data from the server and loads the response into GameDataManager. The
 * coroutine queues the command, shows the communication indicator and waits each frame until the
 * response handler has run. It then calls onFinish, stops the indicator and finishes.
 */
using System.Collections;

namespace Jalsato.Service.Noraneco
{

    /// <summary>
    /// Home_Indexの取得.
    /// </summary>
    public class HomeGetEvent : UIEvent
    {
        private System.Action onFinish;

        public HomeGetEvent(int sceneBitFlag, System.Action onFinish)
        : base(sceneBitFlag, EventType.Cancellable)
        {
            this.onFinish += onFinish;
        }

        public override void Execute()
        {
            UIEventManager.Instance.StartCoroutine(CoroutineWaitingFinish());
        }

        private IEnumerator CoroutineWaitingFinish()
        {
            bool finishRequest = false;
            ServerAPI.HomeGet homeGet = new ServerAPI.HomeGet();

            // Attached before AddCommand, so the handler is in place by the time the command is
            // queued.
            homeGet.onReceiveResponse += (response) =>
            {
                GameDataManager.Load(response.json);

                finishRequest = true;
            };
            CommunicationEngine.GetInstance().AddCommand(homeGet);
            GameSceneManager.Instance.PlayUnderCommunication(true);

            while (!finishRequest)
            {
                yield return null;
            }

            // コールバックが存在したら実行
            if(onFinish != null)
            {
                // onFinish runs while the indicator is still showing and before SetFinish.
                onFinish();
            }

            GameSceneManager.Instance.StopUnderCommunication();

            SetFinish();
        }
    }
}
