#pragma warning disable 1591

namespace Jalsato.Service.Noraneco.GameData
{
	public partial class Player
	{
		/// <summary>
		/// プロバイダーからのメッセージに関する情報を保持するコンテナクラスです。
		/// プレゼントボックス画面が出来るまではMMで受け取りたかったのでサーバーから受け取ったこれらのデータをプレイヤーデータに保持しています。
		/// </summary>
		public class ProviderMessage
		{
			/// <summary>
			/// プロバイダーからのメッセージのID
			/// </summary>
			public int id { get; private set; }

			/// <summary>
			/// プロバイダーからのメッセージの件名
			/// </summary>
			public string subject { get; private set; }

			/// <summary>
			/// プロバイダーからのメッセージのテキスト
			/// </summary>
			public string message { get; private set; }

			/// <summary>
			/// プロバイダーからのメッセージの送信日時
			/// </summary>
			public int sendAt { get; private set; }

			/// <summary>
			/// プロバイダーからのメッセージの有効期限
			/// </summary>
			public int expireAt { get; private set; }

			/// <summary>
			/// プロバイダーからのメッセージの開封日時
			/// </summary>
			public int readAt { get; private set; }

			/// <summary>
			/// プロバイダーからのメッセージのIDをセット
			/// </summary>
			public void SetId(int id)
			{
				// These setters exist because the properties have private setters; each one only
				// stores the value without checking it.
				this.id = id;
			}

			/// <summary>
			/// プロバイダーからのメッセージの件名をセット
			/// </summary>
			public void SetSubject(string subject)
			{
				this.subject = subject;
			}

			/// <summary>
			/// プロバイダーからのメッセージのテキストをセット
			/// </summary>
			public void SetMessage(string message)
			{
				this.message = message;
			}

			/// <summary>
			/// プロバイダーからのメッセージの送信日時をセット
			/// </summary>
			public void SetSendAt(int sendAt)
			{
				this.sendAt = sendAt;
			}

			/// <summary>
			/// プロバイダーからのメッセージの有効期限をセット
			/// </summary>
			public void SetExpireAt(int expireAt)
			{
				this.expireAt = expireAt;
			}

			/// <summary>
			/// プロバイダーからのメッセージの開封日時をセット
			/// </summary>
			public void SetReadAt(int readAt)
			{
				// readAt is stored as given; the value that means "unread" is not decided here.
				this.readAt = readAt;
			}
		}

		/// <summary>
		/// プロバイダーからのメッセージ件数を保持するコンテナクラスです。
		/// </summary>
		public class ProviderMessageCount
		{
			/// <summary>
			/// プロバイダーからのメッセージ件数
			/// </summary>
			public int count { get; private set; }

			/// <summary>
			/// プロバイダーからの未開封メッセージ件数
			/// </summary>
			public int unread { get; private set; }

			/// <summary>
			/// プロバイダーからのメッセージ件数をセット
			/// </summary>
			public void SetCount(int count)
			{
				// count and unread are set separately, so nothing here keeps unread less than or
				// equal to count.
				this.count = count;
			}

			/// <summary>
			/// プロバイダーからの未開封メッセージ件数をセット
			/// </summary>
			public void SetUnread(int unread)
			{
				this.unread = unread;
			}
		}
	}
}
