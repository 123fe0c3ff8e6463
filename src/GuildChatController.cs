using UnityEngine;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
    /// <summary>
    /// ギルドチャットの画面.
    /// </summary>
    public class GuildChatController : NoranecoViewController
    {
        /// <summary>
        /// Only Close and Open accept taps; Opening and Closing ignore them until the tween ends.
        /// </summary>
        public enum State
        {
            Close,
            Opening,
            Open,
            Closing,
        }

        /// <summary>
        /// Chat panel x positions: off screen when closed, on screen when open; it slides over 0.2
        /// seconds.
        /// </summary>
        private const float CLOSE_X = 1000.0f;
        private const float OPEN_X = -110.0f;
        private const float INTERVAL = 0.2f;

        public UIButton black;
        public RectTransform wrapper;
        public GuildChatMenuWidget guildChatMenu;
        public GuildChatWidget guildChat;
        public CanvasGroup canvasGroup;
        private State state;
        /// <summary>
        /// バッチの数
        /// </summary>
        private int badgeNum;

        /// <summary>
        /// 初期化処理
        /// </summary>
        public void Init()
        {
            this.state = State.Close;
            this.badgeNum = 0;
            // Both the backdrop and the menu button toggle the panel through Open.
            this.black.onUpAction = ()=>{
                this.Open();
            };
            this.guildChatMenu.openButton.onUpAction = ()=>{
                this.Open();
            };
            guildChatMenu.Init ();

            this.guildChat.badge.gameObject.SetActive(false);
            this.black.gameObject.SetActive(false);
        }

        /// <summary>
        /// Acts as a toggle despite its name: closed opens and open closes.
        /// </summary>
        private void Open()
        {
            switch (state) {
            case State.Close:
                this.Opening ();
                break;
            case State.Open:
                this.Closing ();
                break;
            default:
                break;
            }
        }

        private void Switch(State state)
        {
            this.state = state;
            switch (state) {
            case State.Close:
                // バッジがない場合表示させない
                this.guildChat.badge.gameObject.SetActive(badgeNum > 0);
                this.EnableTapArea(false);
                Singleton<GuildChatManager>.Instance.CloseChat();
                break;
            case State.Open:
                // 開いた場合はバッジを非表示
                this.guildChat.badge.gameObject.SetActive(false);
                this.EnableTapArea(true);
                Singleton<GuildChatManager>.Instance.OpenChat();
                break;
            default:
                break;
            }
        }

        /// <summary>
        /// The backdrop stays transparent; the CanvasGroup is used only to block or pass touches.
        /// </summary>
        private void EnableTapArea(bool flag)
        {
            this.black.gameObject.SetActive(flag);
            // blocksRaycast読み取りにalphaいる
            CanvasGroup cg = this.black.GetComponent<CanvasGroup>();
            cg.alpha = 0;
            cg.blocksRaycasts = flag;
            cg.interactable = flag;
        }

        private void Opening()
        {
            // 開いている状態から、状態を切り替えた場合バッジが残るので、あらかじめ消しておく。
            this.guildChat.badge.gameObject.SetActive(false);
            // Touches are blocked during the slide and released when it completes.
            this.black.GetComponent<CanvasGroup>().blocksRaycasts = true;
            guildChatMenu.guildChatMessageList.SetFocusLatest ();
            this.Switch(State.Opening);
            this.wrapper.anchoredPosition = new Vector2(CLOSE_X, 0);
            LeanTween.moveX(this.wrapper, OPEN_X, INTERVAL).setEase(LeanTweenType.easeOutQuad).setOnComplete(()=>{
                this.black.GetComponent<CanvasGroup>().blocksRaycasts = false;
                guildChatMenu.guildChatMessageList.SetFocusLatest ();
                this.wrapper.anchoredPosition = new Vector2(OPEN_X, 0);
                this.Switch(State.Open);
            });
        }

        private void Closing()
        {
            this.black.GetComponent<CanvasGroup>().blocksRaycasts = true;
            this.Switch(State.Closing);
            this.wrapper.anchoredPosition = new Vector2(OPEN_X, 0);
            LeanTween.moveX(this.wrapper, CLOSE_X, INTERVAL).setEase(LeanTweenType.easeOutQuad).setOnComplete(()=>{
                this.black.GetComponent<CanvasGroup>().blocksRaycasts = false;
                this.wrapper.anchoredPosition = new Vector2(CLOSE_X, 0);
                this.Switch(State.Close);
            });
        }

        public void PostForList(string message)
        {
            this.guildChatMenu.guildChatMessageList.Post(message);
            this.guildChatMenu.guildChatInput.Clear();
        }

        public void SetBadge(int num)
        {
            // The badge shows only while closed; the number text updates in every state.
            this.guildChat.badge.gameObject.SetActive(this.state == State.Close && num > 0);
            this.guildChat.badgeNum.text = num.ToString();
        }

    }
}
