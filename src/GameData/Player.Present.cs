#pragma warning disable 1591

namespace Jalsato.Service.Noraneco.GameData
{
	// MEMO: postコンポーネントの代わりです。当面のあいだプレゼントボックス機能を実装できないのでプレゼントデータを入れておくクラスを用意しました
	public partial class Player
	{
		/// <summary>
		/// プレゼントに関する情報を保持するコンテナクラスです。
		/// プレゼントボックス画面が出来るまではMMで受け取りたかったのでサーバーから受け取ったこれらのデータをプレイヤーデータに保持しています。
		/// </summary>
		public class Present
		{
			/// <summary>
			/// プレゼントの種類を指定します。
			/// SCは魔女の証券、HCは魔女の涙、itemはアイテム、weaponは武器、characterは少女、マテリアルデータ、GCはギルドコイン
			/// 画面に数字が来ている場合はサーバーから受け取ったままのデータで、それを数値に変換します。
			/// </summary>
			public enum Category
			{
				/// <summary> 魔女の証券(SC) </summary>
				Sc = 1,
				/// <summary> 魔女の涙(HC) </summary>
				Hc = 2,
				/// <summary> アイテム </summary>
				Item = 3,
				/// <summary> 武器 </summary>
				Weapon = 4,
				/// <summary> 少女 </summary>
				Character = 5,
				/// <summary> マテリアルデータ </summary>
				Material = 6,
				/// <summary> ギルドコイン(GC) </summary>
				Gc = 7
			}

			/// <summary>
			/// プレゼント
			/// </summary>
			public int id { get; private set; }

			/// <summary>
			/// プレゼント種別
			/// <see cref="Category"/>
			/// </summary>
			public Category category { get; private set; }

			/// <summary>
			/// マスタの登録ID
			/// </summary>
			public int masterId { get; private set; }

			/// <summary>受け取る個数</summary>
			public int quantity { get; private set; }

			/// <summary>受け取れる期限</summary>
			public int expireAt { get; private set; }

			/// <summary>受け取った日時</summary>
			public int receivedAt { get; private set; }

			/// <summary> 受け取るために入力するメッセージ </summary>
			public string message { get; private set; }

			/// <summary>受取りに失敗した場合のエラーコード</summary>
			public ErrorCode receiveErrorCode { get; set; }

			/// <summary>New表示をするか</summary>
			public bool isNew { get; set; }

			/// <summary> レスポンスデータを見て初期化する </summary>
			public void Init(int id, Category category, int masterId, int quantity, string message, int expireAt, int receivedAt)
			{
				// Init overwrites every field except receiveErrorCode and isNew, which keep
				// whatever values they held before.
				this.id = id;
				this.category = category;
				this.masterId = masterId;
				this.quantity = quantity;
				this.message = message;
				this.expireAt = expireAt;
				this.receivedAt = receivedAt;
			}

			/// <summary> 受け取り時間を記録 </summary>
			public void StampReceviedTime(int now)
			{
				// receivedAt is an int timestamp like expireAt, so the value passed in should use
				// the same units as the server data.
				receivedAt = now;
			}
		}
	}
}
