/*
 * Shows the player's expedition deck as three character slots cloned from one template unit, and
 * switches every slot together between a stats view and a skills view. Init stores the detail
 * callbacks, wires the two toggle buttons, clones the slots once, fills them from the deck and
 * ends in the stats view. Refresh reads the current deck and gives each slot its character, or
 * null when the deck is shorter. BuildPrefab must run before Refresh, SetOnCharaChange or
 * SetOnWeaponChange, because they all walk characterUnits, which BuildPrefab creates.
 * ShowWeaponDetail blocks this screen's input until the weapon detail view calls back.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.Master;
using UnityEngine.UI;

namespace Jalsato.Service.Noraneco
{
	/// <summary>
	/// 
	/// Prehab中のWidget、コンポーネントは関係ないのでGreeの基底QuestCharacterUnitWidgetは継承しない
	/// </summary>
	public class ExpeditionBattleDeckSelectTeamUnitWidget : Widget
	{
		public CommonButtonWidget goBattle;
		public RectTransform frame;
		public RectTransform unitAllEmpty;
		public UIText onSkillLabel;
		public UIImage onSkill;
		public UIText switchSkillLabel;
		public UIButton switchSkill;
		public UIText onStatusLabel;
		public UIImage onStatus;
		public UIText switchStatusLabel;
		public UIButton switchStatus;
		public RectTransform switchButton;
		public RectTransform character3;
		public RectTransform character2;
		public CommonButtonWidget charaEmptyChange;
		public UIText emptyLabel;
		public RectTransform empty;
		public UIText weaponSkillName;
		public UIText weaponSkillLabel;
		public CommonButtonWidget weaponSkillInfo;
		public UIText charaPassiveSkillName;
		public UIText charaPassiveSkillLabel;
		public UIText charaActiveSkillName;
		public UIText charaActiveSkillLabel;
		public CommonButtonWidget charaSkillInfo;
		public RectTransform skill;

		public UIImage illustration;
		public UIImage hpGaugeBar;
		public UIGauge hpGauge;
		public CommonIconWidget weaponIcon;
		public UIImage rare;
		public UIText criticalValue;
		public UIText criticalLabel;
		public UIText spChargeValue;
		public UIText spChargeLabel;
		public UIText defenseValue;
		public UIText defenseLabel;
		public UIText attackValue;
		public UIText attackLabel;
		public UIText hpValue;
		public UIText hpLabel;
		public CommonButtonWidget characterChange;
		public RectTransform buttons;
		public RectTransform status;
		public UIText charaName;
		public UIText lvValue;
		public RectTransform character1;
		public RectTransform characters;
		public UIText description;

		/// <summary>
		/// 最大デッキ数
		/// </summary>
		private const int DECK_CHARACTER_MAX	= 3;

		/// <summary>
		/// キャラクター能力表示プレハブ
		/// </summary>
		public UIExpeditionDeckCharaStatusUnit charaStatusUnit;

		/// <summary>
		/// キャラクターユニット
		/// </summary>
		public UIExpeditionDeckCharaStatusUnit[] characterUnits;

		/// <summary>
		/// 初期化終了フラグ
		/// </summary>
		bool isInitialized	= false;

		/// <summary>
		/// Set by Init and handed to every slot again on each Refresh, so slots refreshed later
		/// keep the same handlers.
		/// </summary>
		System.Action<Character> onCharaDetail;
		System.Action<GameData.Weapon> onWeaponDetail;

		/// <summary>
		/// 初期化&デッキの反映処理
		/// </summary>
		public void Init (Action<Character> onCharaDetail, Action<GameData.Weapon> onWeaponDetail)
		{
			this.onCharaDetail = onCharaDetail;
			this.onWeaponDetail = onWeaponDetail;

			description.text = MasterText.Localize ("ui_expedition_common_attention");

			unitAllEmpty.gameObject.SetActive (false);
			// The skill button shows while the stats view is active and the status button shows
			// while the skills view is active, so each tap flips to the other view.
			switchSkill.onUpAction = ShowCharacterSkill;
			switchStatus.onUpAction = ShowCharacterStatus;

			// BuildPrefab must come first: Refresh indexes characterUnits, which is still
			// unassigned until BuildPrefab allocates it.
			BuildPrefab ();
			Refresh ();

			ShowCharacterStatus ();
		}

		/// <summary>
		/// キャラクター表示ユニットを複製
		/// </summary>
		public void BuildPrefab ()
		{
			// 指定した回数分複製する場合でも複製済みの場合は、何もしない
			if (isInitialized) {
				// Repeated Init calls reuse the three existing clones instead of stacking more
				// under characters.
				return;
			}

			isInitialized	= true;

			// 初期状態で非表示に
			charaStatusUnit.gameObject.SetActive (false);

			// The template was just deactivated and only serves as the source for clones; the
			// array holds exactly DECK_CHARACTER_MAX (3) slots.
			characterUnits	= new UIExpeditionDeckCharaStatusUnit [DECK_CHARACTER_MAX];
			for (int i=0; i<DECK_CHARACTER_MAX; i++) {
				// 複製
				GameObject obj	= (GameObject)UnityEngine.Object.Instantiate (charaStatusUnit.gameObject);
				// Passing false keeps the clone's local layout values relative to characters
				// instead of preserving its world position.
				obj.transform.SetParent (characters.transform, false);
				// The clone copies the template's inactive state, so it has to be switched on
				// explicitly.
				obj.SetActive (true);

				UIExpeditionDeckCharaStatusUnit widget	= obj.GetComponent<UIExpeditionDeckCharaStatusUnit> ();
				characterUnits [i]	= widget;
			}
		}

		/// <summary>
		/// デッキの情報をUnitに反映
		/// </summary>
		public void Refresh ()
		{
			// 現在のデッキを取得
			List<Character> deckCharacters	= GameDataManager.Instance.player.expedition.deckCharacters;

			// Loops over slots, not deck members. With two deck characters, slots 0 and 1 get them
			// and slot 2 gets null and shows as empty. Deck entries past the third are not shown.
			for (int i=0; i<characterUnits.Length; i++) {
				// デッキの空きを考慮して、デッキのキャラクター数と繰り返し回数を決める必要がある
				if (i < deckCharacters.Count) {
					characterUnits [i].Init (i, deckCharacters [i]);
				} else {
					characterUnits [i].Init (i, null);
				}

				// Handlers are reassigned on every refresh along with the slot contents.
				characterUnits [i].SetOnCharaDetail (onCharaDetail);
				characterUnits [i].SetOnWeaponDetail (onWeaponDetail);
			}

			// 能力表示状態で更新
			ShowCharacterStatus ();
		}

		/// <summary>
		/// 名前タップイベントハンドラ設定
		/// </summary>
		/// <param name="action">Action.</param>
		public void SetOnCharaChange (Action<int, Character> action)
		{
			// Applies the same handler to all three slots; each slot calls it with its own data.
			for (int i=0; i<characterUnits.Length; i++) {
				characterUnits [i].SetOnCharaChange (action);
			}
		}

		/// <summary>
		/// 武器アイコンタップイベントハンドラ設定
		/// </summary>
		/// <param name="action">Action.</param>
		public void SetOnWeaponChange (Action<int, Character> action)
		{
			for (int i=0; i<characterUnits.Length; i++) {
				characterUnits [i].SetOnWeaponChange (action);
			}
		}

		/// <summary>
		/// キャラクター能力を表示
		/// </summary>
		void ShowCharacterStatus ()
		{
			// All slots switch first; the header then shows the status marker and offers the skill
			// button.
			foreach (UIExpeditionDeckCharaStatusUnit unit in characterUnits) {
				unit.ShowCharacterStatus ();
			}

			onSkill.gameObject.SetActive (false);
			switchSkill.gameObject.SetActive (true);
			
			onStatus.gameObject.SetActive (true);
			switchStatus.gameObject.SetActive (false);
		}
		
		/// <summary>
		/// キャラクタースキルを表示
		/// </summary>
		void ShowCharacterSkill ()
		{
			// Mirrors ShowCharacterStatus: all slots switch to skills, the skill marker shows and
			// the status button is offered.
			foreach (UIExpeditionDeckCharaStatusUnit unit in characterUnits) {
				unit.ShowCharacterSkill ();
			}

			onSkill.gameObject.SetActive (true);
			switchSkill.gameObject.SetActive (false);
			
			onStatus.gameObject.SetActive (false);
			switchStatus.gameObject.SetActive (true);
		}
		
		/// <summary>
		/// キャラ詳細画面表示
		/// </summary>
		void ShowCharaDetail (ICharacter character)
		{
			// Opens the "charaDetail" view with an empty completion callback, so nothing here
			// reacts when it closes.
			CharaDetailController controller = UIManager.instance.AddView ("charaDetail", null) as CharaDetailController;
			controller.Init (character, () => {
			});
		}
		
		/// <summary>
		/// 武器詳細画面表示
		/// </summary>
		public void ShowWeaponDetail (IWeapon weapon)
		{
			// Requires the parent to carry both a CanvasGroup and an Animator. Input to the parent
			// is blocked and it is shown hidden while the weapon detail view is open.
			CanvasGroup parentCanvas	= transform.parent.GetComponent<CanvasGroup> ();
			parentCanvas.blocksRaycasts	= false;

			Animator animator		= transform.parent.GetComponent<Animator> ();
			animator.Play ("HideIdle");

			var controller = UIManager.instance.AddView ("weaponDetail", null) as WeaponDetailController;
			controller.Init (weapon, () => {
				// HACK アニメーションを強制的にShownに
				animator.Play ("ShowIdle");
				// Input and the shown state come back only inside the view's callback. If the
				// callback never runs, the parent stays hidden and ignores taps.
				parentCanvas.blocksRaycasts	= true;
			});
		}
	}
}
