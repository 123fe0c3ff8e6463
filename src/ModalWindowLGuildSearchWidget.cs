/*
 * Lets the player search guilds by name, id, play style, join approval and a full-guild toggle,
 * shows the results as a list of reusable items, and sends a join request from an item. Init must
 * run first, because it stores the callbacks, creates the item cache and fills the style dropdown.
 * The search button calls SearchGuild, which sends the query to the server. FinishSearch receives
 * the reply and either reports an error, shows the not-applicable text, or has
 * BuildSearchGuildList fill the list. Each item calls back into RequestJoinGuild, and onVisit is
 * passed through to the items unchanged.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Jalsato.Service.Common;

using Jalsato.Service.Noraneco;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{
	public class ModalWindowLGuildSearchWidget : Widget
	{
		public UIText notApplicable;

		public UIButton listScrollViewItem;
		public RectTransform listContainer;
		public UIScrollView list;

		public CommonButtonWidget apply;
		public CommonButtonWidget visit;

		public UIText commentValue;

		public UIText lastTimeRankValue;
		public UIText lastTimeRankLabel;

		public UIText memberNumValue;
		public UIText memberNumLabel;

		public UIText autoApprovalValue;
		public UIText autoApprovalLabel;

		public UIText guildStyleValue;
		public UIText guildStyleLabel;

		public UIText guildMasterValue;
		public UIText guildMasterLabel;

		public UIText guildIdValue;
		public UIText guildIdLabel;

		public UIText guildName;
		public UIText rankNum;
		public GuildRankIconWidget rankIcon;

		public RectTransform listItem;

		public CommonButtonWidget searchStart;
		public UIButton checkFullGuild;
		public UIImage checkIcon;
		public UIText searchFullGuildLabel;

		public UIButton changeAutoApproval;
		public UIText searchAutoApprovalValue;
		public UIText searchAutoApprovalLabel;

		public UIButton changeStyle;
		public UIText searchStyleValue;
		public UIText searchStyleLabel;

		public UIText searchGuildIdValue;
		public UIButton inputGuildId;
		public UIText searchGuildIdLabel;

		public UIText searchGuildNameValue;
		public UIButton inputGuildName;
		public UIText searchGuildNameLabel;

		public RectTransform searchForm;
		public UnityEngine.UI.InputField guildIdInput;
		public UnityEngine.UI.InputField guildNameInput;
		public UnityEngine.UI.Dropdown guildStyle;
		public UnityEngine.UI.Dropdown guildApprove;
		public CommonButtonWidget searchButoton;
		public UnityEngine.UI.Toggle guildFull;
		public GameObject searchList;
		public UIGuildItem item;
		public Transform container;//スクロール場所

		// 検索結果格納用
		private IList<Guild> searchGuildList;
		// 表示用ゲームオブジェクトのキャッシュ　リストで利用する
		private List<GameObject> gameObjectList;

		/// <summary>
		/// Called as the OK action of the success modal after a join request; it is not called when
		/// the request fails.
		/// </summary>
		private System.Action onChange;
		/// <summary>
		/// Handed unchanged to every list item in BuildSearchGuildList.
		/// </summary>
		private System.Action<Guild, GuildScene.VisitType> onVisit;

		public void OnEntryAnimation()
		{
			GetComponent<Animator>().Play("ShowStart");
		}

		public void OnExitAnimation()
		{
			GetComponent<Animator>().Play("HideStart");
		}

		public void Init(
			System.Action onChange,
			System.Action<Guild, GuildScene.VisitType> onVisit)
		{
			// Callbacks are stored first, and the item cache created below must exist before
			// HideList runs, since HideList iterates it.
			this.onChange = onChange;
			this.onVisit = onVisit;

			// リスト表示用のゲームオブジェクトのキャッシュを作成
			gameObjectList = new List<GameObject>();

			// 検索ボタン
			searchButoton.button.onUpAction = SearchGuild;
			// Notフィールド非表示
			notApplicable.gameObject.SetActive(false);
			// リスト非表示
			searchList.gameObject.SetActive(false);

			// リスト非表示
			HideList();

			// ギルド方針リスト差し替え
			var options = guildStyle.options;
			// The dropdown's preset options are discarded and replaced by four entries: index 0 is
			// the "ーー" placeholder and indices 1 to 3 are localized styles. SearchGuild passes the
			// selected index straight to SetPlayStyle.
			options.Clear();

			var option = new UnityEngine.UI.Dropdown.OptionData();
			option.text = "ーー";
			options.Add(option);
			option = new UnityEngine.UI.Dropdown.OptionData();
			option.text = MasterText.Localize("guild_desc_0017");
			options.Add(option);
			option = new UnityEngine.UI.Dropdown.OptionData();
			option.text = MasterText.Localize("guild_desc_0018");
			options.Add(option);
			option = new UnityEngine.UI.Dropdown.OptionData();
			option.text = MasterText.Localize("guild_desc_0019");
			options.Add(option);

			// Starts on the placeholder entry, index 0.
			guildStyle.value = 0;
		}

		// ハイドメソッド
		private void HideList()
		{
			// Cached items are only deactivated here, so they stay in gameObjectList for reuse.
			foreach (GameObject go in gameObjectList)
			{
				go.SetActive(false);
			}
		}

		// リストにサーバーより取得したギルドリストを表示
		private void SearchGuild()
		{
			var guildName = guildNameInput.text;
			var guildId = 0;
			// TryParse sets guildId to 0 when the text is empty or not a number, so a non-numeric
			// id is sent as 0.
			if(int.TryParse(guildIdInput.text, out guildId))
			{
				// 数値に変換できなかった場合は無指定
			}
			var guildStyleValue = guildStyle.value;
			var guildApproveValue = guildApprove.value;
			var guildFullValue = guildFull.isOn;

			// This Guild object only carries the search conditions; the full-guild flag is passed
			// separately to SearchGuilds.
			Guild g = new Guild();
			g.SetName(guildName);
			g.SetId(guildId);
			// The approval dropdown's index is cast directly to Guild.JoinApproval, so the
			// dropdown order has to match that enum's order.
			g.SetJoinApproval((Jalsato.Service.Noraneco.GameData.Guild.JoinApproval)guildApproveValue);
			g.SetPlayStyle(guildStyleValue);

			// The communication indicator started here is stopped at the top of FinishSearch, on
			// both success and error.
			SingletonMonoBehaviour<GameSceneManager>.Instance.PlayUnderCommunication(true);
			GameDataManager.Instance.player.SearchGuilds(g, guildFullValue, 0, FinishSearch);
		}

		private void FinishSearch(ErrorCode errorCode, IList<Guild> guildList, int cur)
		{
			SingletonMonoBehaviour<GameSceneManager>.Instance.StopUnderCommunication();

			// On error, the previous results and searchGuildList are left as they are and only a
			// message is shown.
			if (errorCode != ErrorCode.Ok)
			{
				var modalWindowSController = (ModalWindowSController)UIManager.instance.AddView("modalWindowS");
				modalWindowSController.SetMessageOKMode(
					MasterText.Localize("guild_modal_title_0028"),
					MasterText.Localize("guild_desc_0037"),
					MasterText.Localize("button_label_0001"),
					CommonButtonWidget.CommonButtonType.Normal,
					null, null, null);
				return;
			}
			// Stored before the empty check so BuildSearchGuildList can read it. A null or empty
			// result hides every item and shows the not-applicable text instead.
			searchGuildList = guildList;

			notApplicable.gameObject.SetActive(false);
			if (guildList == null || guildList.Count <= 0) {
				HideList();
				notApplicable.gameObject.SetActive(true);
				return;
			}

			BuildSearchGuildList();
		}

		private void BuildSearchGuildList()
		{
			HideList();
			searchList.gameObject.SetActive(true);
			// The template item is activated while cloning so that Instantiate copies an active
			// object, and it is deactivated again at the end so only the clones show.
			item.gameObject.SetActive(true);

			var index = 0;
			var gameObjectListSize = gameObjectList.Count;
			UIGuildItem instanceGo = null;
			foreach (Guild g in searchGuildList)
			{
				// Cached items are reused by position. For example, with 3 cached and 5 results,
				// indices 0 to 2 are reused and 2 new clones are added, giving 5 cached. Cache
				// entries beyond the result count stay hidden from HideList.
				if (gameObjectListSize > index)
				{
					instanceGo = gameObjectList[index].GetComponent<UIGuildItem>();
				}
				else
				{
					instanceGo = Instantiate(item);
					gameObjectList.Add(instanceGo.gameObject);
				}

				instanceGo.gameObject.SetActive(true);

				var listItem =  instanceGo.GetComponent<RectTransform>();
				// Each item is reparented into the scroll container on every build, and its scale
				// is reset to one after the move.
				listItem.transform.SetParent(container);
				listItem.localScale = Vector3.one;

				// Each item gets its guild, this widget's join handler and the visit callback.
				instanceGo.Init(GuildScene.VisitType.Search,
				                g,
				                RequestJoinGuild,
				                onVisit);
				index++;
			}
			item.gameObject.SetActive(false);
		}

		private void RequestJoinGuild(Jalsato.Service.Noraneco.GameData.Guild guild)
		{

			Jalsato.Service.Noraneco.GameData.GuildJoinRequest guildJoinRequest;
			guildJoinRequest = new Jalsato.Service.Noraneco.GameData.GuildJoinRequest();
			guildJoinRequest.SetGuildId(guild.id);
			guildJoinRequest.SetPlayerId(NoranecoMain.Instance.UserId);

			SingletonMonoBehaviour<GameSceneManager>.Instance.PlayUnderCommunication(true);
			// The indicator is stopped inside the callback, before either modal is shown.
			GameDataManager.Instance.player.RequestJoinGuild(guildJoinRequest, (Jalsato.Service.Noraneco.GameData.ErrorCode error, int guildId) => {

				SingletonMonoBehaviour<GameSceneManager>.Instance.StopUnderCommunication();

				if (error == Jalsato.Service.Noraneco.GameData.ErrorCode.Ok)
				{
					var modalWindowSController = (ModalWindowSController)UIManager.instance.AddView("modalWindowS");
					// A returned guildId of 0 selects one title and message pair, and any other
					// value selects the other; both messages are formatted with the guild's name.
					string titleText = guildId == 0 ? MasterText.Localize("guild_modal_title_0010") : MasterText.Localize("guild_modal_title_0037");
					string msgText = guildId == 0 ? MasterText.Localize("guild_desc_0012") : MasterText.Localize("guild_desc_0043");
					modalWindowSController.SetMessageOKMode(
						titleText,
						string.Format(msgText, guild.name),
						MasterText.Localize("button_label_0001"),
						CommonButtonWidget.CommonButtonType.Normal, onChange, null, null);

				} else {
					var modalWindowSController = (ModalWindowSController)UIManager.instance.AddView("modalWindowS");
					modalWindowSController.SetMessageOKMode(
						MasterText.Localize("guild_modal_title_0009"),
						string.Format(
							MasterText.Localize("guild_desc_0013"), guild.name),
						MasterText.Localize("button_label_0001"),
						CommonButtonWidget.CommonButtonType.Normal, null, null, null);

				}
			});
		}
	}
}
