/*
 * Lets the player pick up to nine weapons as materials for upgrading one target weapon. Picks are
 * kept in a dictionary keyed by weapon, with a pick order numbered from 1. Init stores the target,
 * sort settings and callbacks, then Refresh recomputes the predicted level and skill level,
 * rebuilds the list and updates the SC cost label. Each tap goes through OnSelect, which toggles
 * the pick, renumbers the rest, recomputes cost and predictions, and redraws the nodes through
 * OnUpdate. Update drives a pulsing alpha that OnAnimation applies to the skill-up marker.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{
	public class WeaponUpgradeMaterialListWidget : CommonListBaseWidget
	{
		/// <summary>
		/// Length in seconds of one full fade-out-and-back cycle of the skill-up marker.
		/// </summary>
		private const float EFFECT_TIME = 3f;	// エフェクトの点滅時間

		public GameObject				listItem;			// 素材名、レベルなどを格納するフレーム
		public UIWeaponUpgradeMaterialSelectList	weaponIconList;			// 素材一覧
		public Jalsato.Service.Common.UIText	totalScNumValue;	// 所持SCの数値
		public CommonButtonWidget			clear;				// クリアボタン
		public CommonButtonWidget			decide;				// 決定ボタン

		private float		animationTimer;			// アニメーション用のタイマー

		// intにするとエフェクトが点滅しない
		private float		animationColor;			// アニメーション用のカラー

		IWeapon upgradeWeapon;		// 進化元のオブジェクト

		private WeaponSortType	sortType;						// ソートの種類
		private SortOrder		sortOrder;						// ソートの向き
		/// <summary>
		/// Each number stays within 1..Count with no gaps, because RemoveComposeMaterial shifts
		/// down the numbers above the removed one.
		/// </summary>
		private Dictionary<IWeapon, ComposeMaterial> composeMaterials	= new Dictionary<IWeapon, ComposeMaterial>();	// 合成に使用する進化先のリスト
		private System.Action		onSelect;					// 選択時のイベント
		private System.Action<IWeapon>	onPressing;					// 長押し時のイベント

		private int levelAfterCompose;
		private int skillLevelAfterCompose;

		/// <summary>
		/// 武器強化画面での素材を選択するリストの初期化
		/// </summary>
		public void Init(WeaponSortType sortType, SortOrder sortOrder, IWeapon upgradeWeapon, System.Action onSelect, Action<IWeapon> onPressing)
		{
			this.upgradeWeapon	= upgradeWeapon;
			this.sortType		= sortType;
			this.sortOrder		= sortOrder;
			this.onSelect		= onSelect;
			this.onPressing     = onPressing;

			listItem.gameObject.SetActive(false);
			listDescription.text = MasterText.Localize( "ui_list_description_weapon_upgrade_material" );

			Refresh();
		}

		/// <summary>
		/// リストの更新
		/// </summary>
		public void Refresh()
		{
			// CanCompose reads the predicted level and skill level, so they are refreshed before
			// the list and its nodes are rebuilt.
			CalculateLevelAfterCompose();

			CreateWeaponList();
			UpdateRequiredScNum();
			sortLabelText.text      = UISortMenuUtility.GetWeaponSortTypeName(sortType);
		}

		/// <summary>
		/// ソートを行う。
		/// </summary>
		public void Sort( WeaponSortType sortType, SortOrder sortOrder )
		{
			this.sortType  = sortType;
			this.sortOrder = sortOrder;
			
			Refresh();
		}

		/// <summary>
		/// 描画更新
		/// </summary>
		private void Update()
		{
			// Wrapping by subtraction keeps the timer within 0 to 3 seconds without losing the
			// overshoot past 3.
			animationTimer += Time.deltaTime;
			if( animationTimer > EFFECT_TIME )
			{
				animationTimer -= EFFECT_TIME;
			}

			float hue = animationTimer % EFFECT_TIME;
			// hue2 is a triangle wave that rises from 0 to 1 and falls back to 0 across each
			// 3-second cycle, so the alpha below is 1 at 0s, 1 - 0.5³ = 0.875 at 0.75s and 0 at
			// 1.5s.
			float hue2 = hue < EFFECT_TIME * 0.5f ? hue / (EFFECT_TIME * 0.5f) : (EFFECT_TIME - hue) / (EFFECT_TIME * 0.5f);
			animationColor = 1.0f - hue2 * hue2 * hue2;
		}

		/// <summary>
		/// 合成素材に追加
		/// </summary>
		/// <param name="weapon">追加する武器</param>
		private void AddComposeMaterial(IWeapon weapon)
		{
			// At nine picks further additions are silently ignored; OnUpdate also greys out
			// unpicked nodes at this limit.
			if( composeMaterials.Count >= 9 )
			{
				return;
			}

			// The new pick gets the next order number, so a third pick is shown as 3. Add throws
			// on a duplicate key, which is why OnSelect only calls this for weapons not already
			// picked.
			composeMaterials.Add(weapon, new ComposeMaterial(composeMaterials.Count + 1));

			UpdateRequiredScNum();

			CalculateLevelAfterCompose();
		}

		/// <summary>
		/// 合成素材から除外
		/// </summary>
		/// <param name="weapon">除外する武器</param>
		private void RemoveComposeMaterial(IWeapon weapon)
		{
			// Removing pick 2 from picks 1, 2 and 3 turns 3 into 2. The indexer throws if the
			// weapon is absent, so callers check ContainsKey first.
			int number = composeMaterials[weapon].number;

			// Changing number inside the loop works because ComposeMaterial is a class, so each
			// value is a shared reference.
			foreach (ComposeMaterial material in composeMaterials.Values)
			{
				if (material.number > number)
				{
					material.number -= 1;
				}
			}

			composeMaterials.Remove(weapon);

			UpdateRequiredScNum();

			CalculateLevelAfterCompose();
		}

		/// <summary>
		/// 必要なSC数の更新
		/// </summary>
		public void UpdateRequiredScNum()
		{
			int requiredSc = upgradeWeapon.my.GetScToCompose(new List<IWeapon>(composeMaterials.Keys).ToArray());
			totalScNumValue.text = requiredSc.ToString("N0");
			// The cost is tinted with the negative colour when the player's SC is below it.
			if( GameDataManager.Instance.player.sc.amount < requiredSc )
			{
				totalScNumValue.text = UIUtility.AddColorTag(totalScNumValue.text, UIUtility.NegativeColor);
			}
		}

		/// <summary>
		/// 所持数が変化したら使用する。
		/// </summary>
		void CreateWeaponList()
		{
			IWeaponCollection weaponCollection = GameDataManager.Instance.player.weaponCollection;
			List<IWeapon>     weapons			= new List<IWeapon>();
			foreach( IWeapon weapon in weaponCollection )
			{
				if( weapon == upgradeWeapon )
				{
					continue;
				}
				// Weapons for which GetOwner returns something are left out of the material list.
				if( weapon.my.GetOwner() != null )
				{
					continue;
				}

				weapons.Add( weapon );
			}

			weaponIconList.InitializeWithInstantiate( weapons.ToArray(), listItem.GetComponent<UIWeaponUpgradeMaterialSelectListNode>(), sortType, sortOrder, OnSelect, OnUpdate, onPressing, true );
			weaponIconList.onAnimation = OnAnimation;

			// 所持数
			listItemNumValue.text	= string.Format("{0}/{1}", weapons.Count, GameDataManager.Instance.player.weaponCollection.capacity );
		}

		/// <summary>
		/// リストを押した時の処理
		/// </summary>
		void OnSelect( IWeapon weapon )
		{
			// CanCompose is evaluated against the predictions made before this tap changes the
			// picks.
			bool canCompose = CanCompose(weapon);

			if( composeMaterials.ContainsKey( weapon ) )
			{
				RemoveComposeMaterial(weapon);
			}
			else if( canCompose )
			{
				AddComposeMaterial(weapon);
			}

			weaponIconList.Refresh();

			if (onSelect != null)
			{
				onSelect();
			}
		}

		/// <summary>
		/// リストの内容を更新する。
		/// </summary>
		void OnUpdate( IWeapon weapon, UIWeaponUpgradeMaterialSelectListNode node )
		{
			// The skill-up marker appears only on weapons with the same evolve origin as the
			// target.
			bool isSkillUp = (weapon.masterWeapon.evolveOriginMasterWeaponId == upgradeWeapon.masterWeapon.evolveOriginMasterWeaponId);
			node.skillup.enabled = isSkillUp;

			if( composeMaterials.ContainsKey(weapon))
			{
				node.selected.enabled = true;
				node.number.enabled = true;
				node.number.text = composeMaterials[weapon].number.ToString();
				// Picked weapons show their order number and have their icon disabled.
				node.icon.Disable();
			}
			else
			{
				node.selected.enabled = false;
				node.number.enabled = false;
				bool canCompose = CanCompose(weapon);

				// Once nine weapons are picked, every unpicked node is disabled whatever
				// CanCompose says.
				if (composeMaterials.Count >= 9)
				{
					canCompose = false;
				}

				if (canCompose)
				{
					node.icon.Enable();
				}
				else
				{
					node.icon.Disable();
				}
			}
		}

		void OnAnimation( IWeapon weapon, UIWeaponUpgradeMaterialSelectListNode node )
		{
			Color color = node.skillup.color;
			color.a = animationColor;
			node.skillup.color = color;
		}

		/// <summary>
		/// クリアボタンが押された時
		/// </summary>
		public void Clear()
		{
			// Refresh then recomputes the predictions, cost and list from the empty selection.
			composeMaterials.Clear();
			Refresh();
		}

		/// <summary>
		/// 取得
		/// </summary>
		/// <returns>合成対象リスト</returns>
		public List<IWeapon> GetComposeMaterials()
		{
			List<IWeapon> list = new List<IWeapon>();
			foreach (IWeapon weapon in composeMaterials.Keys)
			{
				list.Add(weapon);
			}

			return list;
		}

		/// <summary>
		/// 合成後のレベルをあらかじめ計算しておく
		/// </summary>
		private void CalculateLevelAfterCompose()
		{
			List<IWeapon> weapons = GetComposeMaterials();

			// 同じ種族の進化元からしか経験値が入らないため
			int levelUpExp = 0;
			// Each material with the same evolve origin adds one skill exp. For example, skillExp
			// 5 with two such materials predicts exp 7.
			foreach (IWeapon weapon in weapons)
			{
				if (weapon.masterWeapon.evolveOriginMasterWeaponId == upgradeWeapon.masterWeapon.evolveOriginMasterWeaponId)
				{
					++levelUpExp;
				}
			}

			levelAfterCompose = upgradeWeapon.my.GetLevelAfterCompose( weapons );
			skillLevelAfterCompose = GetWeaponSkillLevelBySkillExp(upgradeWeapon.skillLevel, upgradeWeapon.skillExp + levelUpExp);
		}

		/// <summary>
		/// 武器が合成素材になれるか判定
		/// </summary>
		/// <returns>判定結果</returns>
		private bool CanCompose(IWeapon weapon)
		{
			// まず経験値量から判定
			bool canCompose = (levelAfterCompose < upgradeWeapon.masterWeapon.maxLevel);

			// 同じ種族の進化元からしかスキル経験値が入らないため
			bool canSkillUp = (upgradeWeapon.masterWeapon.evolveOriginMasterWeaponId == weapon.masterWeapon.evolveOriginMasterWeaponId);

			// A skill already predicted at the maximum level cannot be raised further by this
			// weapon.
			if (skillLevelAfterCompose >= MasterExchange.GetWeaponSkillLevelMax())
			{
				canSkillUp = false;
			}

			// A weapon is allowed while the level can still rise or while it can still raise the
			// skill.
			return canCompose || canSkillUp;
		}

		/// <summary>
		/// スキル経験値から武器スキルLvを計算して返す
		/// </summary>
		/// <param name="exp">スキルEXP</param>
		/// <returns>スキルLv</returns>
		private int GetWeaponSkillLevelBySkillExp(int baseLevel, int exp)
		{
			// Walks up from the current level and returns the first level whose next threshold
			// exceeds exp. With base 2, exp 7 and thresholds 6 for level 3 and 10 for level 4, it
			// returns 3. If no threshold is exceeded, the maximum level is returned.
			for (int level = baseLevel, max = MasterExchange.GetWeaponSkillLevelMax(); level < max; level++)
			{
				if (exp < upgradeWeapon.my.GetRequiredSkillExpToLevel(level + 1))
				{
					return level;
				}
			}

			return MasterExchange.GetWeaponSkillLevelMax();
		}

		/// <summary>
		/// Holds the pick order shown on a selected node.
		/// </summary>
		private class ComposeMaterial
		{
			public int number;      // セット番号

			public ComposeMaterial(int number)
			{
				this.number = number;
			}
		}
	}
}
