/*
 * Shows the item and weapon rewards of a battle result. Initialize merges the treasure list into
 * one ItemCollection per item id and per weapon id, then builds a sorted list with one entry per
 * id. LoadItem then adds one card every 0.1 s until the list runs out, and finally calls
 * onFinishEffect. Meanwhile a LeanTween counts up the SC gain, and a coroutine plays a counter
 * sound while countupCount is positive. Tapping a weapon reports its id through onWeaponDetail,
 * and new tappable weapons collect in newWeaponList. The OK button starts disabled until
 * OnNewItemHided; pressing it stops the sound loop and calls onNext.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using Jalsato.Service.Common;
using static Jalsato.Service.Noraneco.GameData.Player;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Master;

namespace Jalsato.Service.Noraneco
{


	public class BattleResultItemWidget : Widget
	{

		/// <summary>
		/// Totals every treasure entry that shares one id. num sums appendedQuantity, data keeps
		/// the first entry, and isQuantityOver stays true once any entry was capped or carried a
		/// present id.
		/// </summary>
		class ItemCollection
		{
			public BattleScene.AppendTreasureResult data;
			public bool isQuantityOver;
			public int num;

			public ItemCollection(BattleScene.AppendTreasureResult data)
			{
				this.isQuantityOver = false;
				this.num = 0;
				Add (data);
			}

			public void Add(BattleScene.AppendTreasureResult data)
			{
				this.num += data.appendedQuantity;
				if (this.data == null) {
					this.data = data;
				}
				// Example: a first entry with appendQuantity 3 and appendedQuantity 3, then a
				// second with appendQuantity 2 and appendedQuantity 1. num ends at 4, and the flag
				// turns true at the second entry; because the old value is OR'ed in, a later full
				// entry can't clear it. A nonzero presentId alone also sets it.
				isQuantityOver = ((data.appendedQuantity != data.appendQuantity) || isQuantityOver || data.presentId != 0);
			}
		}

		public UIImage bg;
		public UIButton item;
		public RectTransform listContainer;
		public UIScrollView list;
		public UIText itemNum;
		public UIText itemName;
		public CommonIconWidget itemIcon;
		public RectTransform listItem;
		public UIText scValue;
		public UIText scTitle;
		public RectTransform sc;
		public UIText questTitle;
		public RectTransform questInfo;
		public UIText titleEnglish;
		public UIText tItleJapanese;
		public RectTransform title;
		public CommonButtonWidget next;
		public UIText increaseItemActivate;
		public UIBattleResultItem listItemBase;
		private Coroutine countupCoroutine;

		private Dictionary<int, ItemCollection> itemDict;
		private Dictionary<int, ItemCollection> weaponDict;
		private int currentItemCount;
		private List<BattleScene.AppendTreasureResult> showList;
		private List<int> newWeaponList = new List<int>();
		private int countupCount;
		private bool pauseCountupSE;

		private System.Action onFinishEffect;
		private System.Action<int> onWeaponDetail;

		/// <summary>
		/// The template row stays hidden because LoadItem clones it. Scrolling stays off until
		/// ShowScrollbar finds overflow, and the boost label stays hidden until
		/// SetActiveIncreaseItem decides.
		/// </summary>
		private void Awake()
		{
			listItem.gameObject.SetActive (false);
			list.vertical = false;
			list.verticalScrollbar.gameObject.SetActive (false);
			increaseItemActivate.gameObject.SetActive (false);
		}

		/// <summary>
		/// Returns the live list, which LoadItem fills as it reaches new weapons, so its contents
		/// depend on how far the reveal has gone.
		/// </summary>
		public List<int> GetNewWeaponList()
		{
			return newWeaponList;
		}

		public void Initialize(BattleInfo battleInfo, BattleScene.ServerResult resultData, BattleScene.AppendResult appendResult, System.Action onNext, System.Action onFinishEffect, System.Action<int> onWeaponDetail)
		{
			this.onFinishEffect = onFinishEffect;
			this.onWeaponDetail = onWeaponDetail;

			next.buttonLabel.text = "OK";
			// Stopping countupCoroutine ends the sound loop, which otherwise never finishes on its
			// own.
			next.button.onUpAction = () => {
				StopCoroutine(this.countupCoroutine);
				onNext();
			};
			next.Disable (false);

			SetActiveIncreaseItem (resultData.result.IsItemBoosted ());

			questTitle.text = MasterText.Localize (battleInfo.masterStoryEpisode.episodeTitle);
			pauseCountupSE = false;
			// The loop starts before countupCount is raised below, and it simply waits frame by
			// frame until a count-up is running.
			countupCoroutine = StartCoroutine (PlayCountupSound ());

			showList = new List<BattleScene.AppendTreasureResult> ();

			this.itemDict = new Dictionary<int, ItemCollection>();
			this.weaponDict = new Dictionary<int, ItemCollection>();

			List<BattleScene.AppendTreasureResult> itemList = new List<BattleScene.AppendTreasureResult> ();
			List<BattleScene.AppendTreasureResult> weaponList = new List<BattleScene.AppendTreasureResult> ();

			// An entry with a nonzero item id counts as an item even if it also has a weapon id.
			// Entries with both ids zero are dropped. Only the first entry per id goes into the
			// lists, so each id gets exactly one card.
			foreach (var item in appendResult.treasureList) {
				var itemId = item.masterItemId;
				var weaponId = item.masterWeaponId;
				if (itemId != 0) {
					if (!itemDict.ContainsKey (itemId)) {
						itemDict.Add (itemId, new ItemCollection (item));
						itemList.Add (item);
					} else {
						itemDict [itemId].Add (item);
					}
				} else if (weaponId != 0) {
					if (!weaponDict.ContainsKey (weaponId)) {
						weaponDict.Add (weaponId, new ItemCollection (item));
						weaponList.Add (item);
					} else {
						weaponDict [weaponId].Add (item);
					}
				}
			}
			this.showList.AddRange (itemList);
			this.showList.AddRange(weaponList);
			this.showList.Sort(CompareItem);

			currentItemCount = 0;
			// LoadItem runs at once and then every 0.1 s. currentItemCount is its index into
			// showList.
			InvokeRepeating ("LoadItem", 0f, 0.1f);

			// countupCount counts running count-up tweens: it rises here and falls in
			// setOnComplete, and PlayCountupSound plays only while it is above zero.
			countupCount++;
			LeanTween
				.value (gameObject, 0f, (float)(resultData.player.scAfter - resultData.player.scBefore), 0.5f)
					.setEase (LeanTweenType.linear)
					.setOnUpdate ((float val, object obj) => {
				this.scValue.text = val.ToString ("N0");
			} )
				.setOnComplete (() => {
				countupCount--;
			} );
		}

		public void OnNewItemHided()
		{
			next.Enable(false);
		}

		/// <summary>
		/// Puts items before weapons, each group ascending by id. Item 5 against weapon 2 gives -1,
		/// so the item comes first; items 7 and 3 give 4, so item 3 comes first. Entries with
		/// neither id above zero compare equal.
		/// </summary>
		private int CompareItem(BattleScene.AppendTreasureResult a, BattleScene.AppendTreasureResult b)
		{
			if(a.masterItemId > 0 && b.masterItemId > 0)
			{
				return a.masterItemId - b.masterItemId;
			}
			else if(a.masterWeaponId > 0 && b.masterWeaponId > 0)
			{
				return a.masterWeaponId - b.masterWeaponId;
			}
			else if(a.masterItemId > 0)
			{
				return -1;
			}
			else if(b.masterItemId > 0)
			{
				return 1;
			}
			return 0;
		}

		/// <summary>
		/// Each call adds one card. Once every entry is shown, it calls onFinishEffect, and
		/// CancelInvoke stops the repeating call.
		/// </summary>
		private void LoadItem ()
		{
			if (currentItemCount == showList.Count) {
				this.onFinishEffect();
				CancelInvoke ();
				return;
			}

			var resultCard = GameObject.Instantiate (listItemBase.gameObject) as GameObject;
			var uIBattleResultItem = resultCard.GetComponent<UIBattleResultItem> ();

			// SetParent keeps the world transform by default, so the scale is reset to one to
			// match the container.
			uIBattleResultItem.transform.SetParent (listContainer);
			uIBattleResultItem.transform.localScale = Vector3.one;
			uIBattleResultItem.gameObject.SetActive (true);
			var treasure = showList [currentItemCount];

			if (treasure.masterItemId != 0) {
				uIBattleResultItem.icon.InitializeItemMode (treasure.masterItemId);
				// The red localized over text wins over the count. Otherwise the count is the sum
				// over every entry with that id.
				if (itemDict [treasure.masterItemId].isQuantityOver) {
					uIBattleResultItem.quantity.text = MasterText.Localize ("ui_battle_result_item_quantity_over");
					uIBattleResultItem.quantity.color = Color.red;
				} else if (itemDict [treasure.masterItemId].num > 0) {
					uIBattleResultItem.quantity.text = "×" + itemDict [treasure.masterItemId].num.ToString ();
					uIBattleResultItem.quantity.color = Color.white;
				} else {
					Debug.LogError ("unexpected num: " + itemDict [treasure.masterItemId].num);
					uIBattleResultItem.quantity.text = string.Empty;
				}

				var itemElement = Item.Get (treasure.masterItemId);
				if (itemElement != null) {
					uIBattleResultItem.itemNameValue.text = MasterText.Localize (itemElement.name);
				}
				uIBattleResultItem.icon.DisableTap ();

			} else if (treasure.masterWeaponId != 0) {
				uIBattleResultItem.icon.InitializeWeaponMode (treasure.masterWeaponId);
				if (weaponDict [treasure.masterWeaponId].isQuantityOver) {
					uIBattleResultItem.quantity.text = MasterText.Localize ("ui_battle_result_weapon_quantity_over");
					uIBattleResultItem.quantity.color = Color.red;
				} else if (weaponDict [treasure.masterWeaponId].num > 0) {
					uIBattleResultItem.quantity.text = "×" + weaponDict [treasure.masterWeaponId].num.ToString ();
					uIBattleResultItem.quantity.color = Color.white;
				} else {
					Debug.LogError ("unexpected num: " + weaponDict [treasure.masterWeaponId].num);
					uIBattleResultItem.quantity.text = string.Empty;
				}

				var weaponElement = Weapon.Get (treasure.masterWeaponId);
				if (weaponElement != null) {
					uIBattleResultItem.itemNameValue.text = MasterText.Localize (weaponElement.name);
					// Part weapons stay untappable and are never marked new. Other weapons open
					// their detail on tap and, when new, show a badge and are recorded.
					if (weaponElement.part == Weapon.Part.Part) {
						uIBattleResultItem.icon.DisableTap();
					} else {
						uIBattleResultItem.icon.EnableTap();
						uIBattleResultItem.icon.button.onUpAction = ()=>{
							// The lambda captures this call's treasure, so each card reports its
							// own weapon id.
							onWeaponDetail(treasure.masterWeaponId);
						};
						if (treasure.isNew) {
							uIBattleResultItem.icon.ShowNewIcon ();
							newWeaponList.Add (treasure.masterWeaponId);
						}
					}
				}
			} else {
				Debug.LogWarning ("Invalid item: masterItemId={0}, masterWeaponId={1}", treasure.masterItemId, treasure.masterWeaponId);
			}

			// The index advances even for invalid entries, so the reveal still reaches its end.
			currentItemCount++;
			// Waits one frame so the layout can update the container height. Once the content is
			// taller than the view, vertical scrolling and the bar turn on, and nothing here turns
			// them off again.
			StartCoroutine (ShowScrollbar ());
		}

		private IEnumerator ShowScrollbar(){
			yield return null;
			if (this.listContainer.rect.height > (this.list.transform as RectTransform).rect.height) {
				this.list.vertical = true;
				this.list.verticalScrollbar.gameObject.SetActive (true);
			}
		}

		/// <summary>
		/// Plays the counter sound every 0.05 s while a count-up runs and pauseCountupSE is false;
		/// otherwise it checks again each frame.
		/// </summary>
		private IEnumerator PlayCountupSound()
		{
			while (true) {
				if (countupCount > 0 && !pauseCountupSE) {
					NoranecoSoundEngine.GetInstance ().Play ("se_common_counter_increase", false, 0.5f);
					yield return new WaitForSeconds (0.05f);
				} else {
					yield return null;
				}
			}
		}

		/// <summary>
		/// setRepeat(-1) flips the label's visibility every 0.6 s with no end, which makes it
		/// blink. The null check keeps the callback from touching a destroyed label.
		/// </summary>
		private void SetActiveIncreaseItem(bool active)
		{
			this.increaseItemActivate.gameObject.SetActive (active);
			if (active) {
				increaseItemActivate.text = MasterText.Localize ("ui_battle_result_boost");
				LeanTween
					.delayedCall (0.6f, () => {
					if (this.increaseItemActivate == null) {
						return;
					}
					this.increaseItemActivate.gameObject.SetActive (!this.increaseItemActivate.gameObject.activeSelf);
				})
						.setRepeat (-1);
			}
		}
	}
}
