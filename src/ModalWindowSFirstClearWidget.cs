/*
 * Shows a first-clear reward modal. Init fills the description from a localized template and the
 * quest name, then looks up a story reward set by id and fills one icon and one label from it. If
 * no set is found, both are hidden. The reward's type decides which icon mode is used and how the
 * label is built. The Animator cached in Awake plays the show and hide states.
 */
using UnityEngine;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;

namespace Jalsato.Service.Noraneco
{
	public class ModalWindowSFirstClearWidget : Widget
	{
		// ボタン
		public CommonButtonWidget centerButtonNormal;

		public RectTransform footer;
		public UIText description;

		//サイド
		public UIImage sideLine;

		//アイテム
		public UIText itemNameAndNum;
		public CommonIconWidget commonIcon;

		public UIImage firstClearImage;

		//エフェクト
		public CanvasGroup effects;

		/// <summary>
		/// Set in Awake, so the animation methods depend on Awake having run before they are
		/// called.
		/// </summary>
		private Animator animator;

		public CommonIconWidget itemIcon;
		public UIText itemName;


		private void Awake()
		{
			animator = GetComponent<Animator>();
		}

		public void OnEntryAnimation()
		{
			// Layer 0 at normalized time 0, which restarts the state from its beginning even if it
			// is already playing.
			animator.Play("ShowStart", 0, 0f);
		}

		public void OnExitAnimation()
		{
			animator.Play("HideStart", 0, 0f);
		}

		// 初期化 
		public void Init(string questName, int masterStoryRewardSetId)
		{
			SetRewards(questName, masterStoryRewardSetId);

		}

		private void SetRewards(string questName, int masterStoryRewardSetId)
		{
			//報酬
			description.text = string.Format(MasterText.Localize("quest_reward_desc_0001"), questName);

			// A null result takes the else branch, which hides the icon object and disables the
			// label so no content from an earlier reward stays visible.
			StoryRewardSet.Element rewardSet = StoryRewardSet.Get(masterStoryRewardSetId);

			if(rewardSet != null) {
				SetReward(itemIcon, itemName, rewardSet);
			} else {
				itemIcon.gameObject.SetActive(false);
				itemName.enabled = false;
			}

		}

		private void SetReward(CommonIconWidget icon, UIText itemName, StoryRewardSet.Element rewardSet)
		{
			// Turns the icon and label back on in case an earlier call with a missing set hid
			// them.
			icon.gameObject.SetActive(true);
			itemName.enabled = true;

			switch(rewardSet.rewardType) {
			case StoryRewardSet.RewardType.Hc:
				icon.InitializeHCMode(rewardSet.quantity);
				icon.DisableTap();
				icon.Enable();
				// Currency label is the localized name, a line break, then the count, e.g.
				// quantity 300 gives the name over "×300".
				itemName.text = MasterText.Localize("hc_name") + "\n×" + rewardSet.quantity;
				break;
			case StoryRewardSet.RewardType.Sc:
				icon.InitializeSCMode(rewardSet.quantity);
				icon.DisableTap();
				icon.Enable();
				itemName.text = MasterText.Localize("sc_name") + "\n×" + rewardSet.quantity;
				break;
			case StoryRewardSet.RewardType.Character:
				// Character rewards show the name without a count; if the lookup fails, only an
				// error is logged and the icon stays active with whatever it last showed.
				Master.Object.Element masterObject = Master.Object.Get(rewardSet.rewardId);
				if (masterObject != null)
				{
					icon.InitializeCharacterMode(masterObject);
					icon.DisableTap();
					icon.Enable();
					itemName.text = MasterText.Localize(masterObject.name);
				}
				else
				{
					Debug.LogError("MasterObject not found : " + rewardSet.rewardId);
				}
				break;
			case StoryRewardSet.RewardType.Weapon:
				// The icon is set up before the weapon lookup, so a missing weapon leaves the icon
				// shown and the label text unchanged.
				icon.InitializeWeaponMode(rewardSet.rewardId);
				icon.DisableTap();
				icon.Enable();
				Master.Weapon.Element weapon = Master.Weapon.Get(rewardSet.rewardId);
				if(weapon != null) {
					itemName.text = MasterText.Localize(weapon.name) + "\n×" + rewardSet.quantity;
				}

				break;
			case StoryRewardSet.RewardType.Item:
				icon.InitializeItemMode(rewardSet.rewardId);
				icon.DisableTap();
				icon.Enable();
				Item.Element item = Item.Get(rewardSet.rewardId);
				if(item != null) {
					itemName.text = MasterText.Localize(item.name) + "\n×" + rewardSet.quantity;
				}
				break;
			default:
				// Unknown types hide the icon and blank the label, but the label itself stays
				// enabled.
				icon.gameObject.SetActive(false);
				itemName.text = "";
				Debug.LogError("unknown rewardType = " + rewardSet.rewardType);
				break;
			}
		}
	}
}
