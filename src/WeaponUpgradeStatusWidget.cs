/*
 * Shows a weapon's level, attack, defense, critical, exp gauge and passive skill level and exp.
 * Init sets the name, category icon and evolve icons, then calls Refresh. Refresh snapshots base
 * exp and levels from the weapon and previews the state after adding the materials' devoted exp.
 * StartExpGuageAnimation replays from those snapshots to whatever exp and skillExp the weapon
 * holds when the tweens start. It chains one LeanTween per level crossed and loops a counter sound
 * until the last exp tween ends. Level lookups begin at the snapshotted base levels, so Refresh
 * must run before any animation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;
using UnityEngine;
using UnityEngine.UI;

namespace Jalsato.Service.Noraneco
{
	public class WeaponUpgradeStatusWidget : Widget
	{
		public UIText passiveSkillValue;
		public UIImage skillGaugePlusBar;
		public UIImage skillGaugeBar;
		public UIGauge skillGauge;
		public UIText passiveSkillExpValue;
		public UIText passiveSkillLvResultValue;
		public UIImage passiveSkillLvArrow;
		public UIText passiveSkillLvCurrentValue;
		public UIText passiveSkillTitle;
		public CommonButtonWidget passiveSkillInfo;
		public RectTransform passiveSkill;
		public UIText totalExpValue;
		public UIText restExpValue;
		public UIImage expGaugePlusBar;
		public UIImage expGaugeBar;
		public UIGauge expGauge;
		public UIText lvResultValue;
		public UIImage lvArrow;
		public UIText lvCurrentValue;
		public UIText criticalResultValue;
		public UIImage criticalArrow;
		public UIText criticalValue;
		public UIText criticalLabel;
		public UIText defenseResultValue;
		public UIImage defenseArrow;
		public UIText defenseValue;
		public UIText defenseLabel;
		public UIText attackResultValue;
		public UIImage attackArrow;
		public UIText attackValue;
		public UIText attackLabel;
		public UIText weaponName;
		public UIImage weaponElement;
		public UIImage weaponType;
		public UIImage evolutionIcon3Off;
		public UIImage evolutionIcon3On;
		public RectTransform evolutionIcon3;
		public UIImage evolutionIcon2Off;
		public UIImage evolutionIcon2On;		
		public RectTransform evolutionIcon2;
		public UIImage evolutionIcon1Off;
		public UIImage evolutionIcon1On;
		public RectTransform evolutionIcon1;
		public UIText evolutionLabel;
		public RectTransform evolution;
		public RectTransform parameter;

		/// <summary>
		/// Duration for a full level's gauge; a partial level gets a proportional share of it.
		/// </summary>
		private const float EXP_GAUGE_ANIMATION_TIME_IN_SECONDS = 0.75f;
		/// <summary>
		/// PlayCountupSE uses this as the number of seconds between counter sound plays.
		/// </summary>
		private const float PASSIVE_SKILL_EXP_GAUGE_MIN_VALUE = 0.05f;

		/// <summary>
		/// Snapshots taken in Refresh. Level lookups start from them, and every before/after
		/// comparison uses them as the "before" side.
		/// </summary>
		private int baseExp;
		private int baseLevel;
		private int baseSkillExp;
		private int baseSkillLevel;
		/// <summary>
		/// The value the running tweens have reached. Each chained StartExpGuageTween or
		/// StartSkillExpGuageTween reads it to know which level to continue from.
		/// </summary>
		private int currentExp;
		private int currentSkillExp;
		private Action onLevelUp;
		private Action onFinish;
		private Coroutine countupCoroutine;
		/// <summary>
		/// Keeps PlayCountupSE looping; StopCountupSE clears it together with the coroutine handle.
		/// </summary>
		private bool isExecuteCountup;
		/// <summary>
		/// Icon i is shown when i is below the current evolve count, or the max count for the off
		/// icons; see SetEvolveCount.
		/// </summary>
		public UIImage[] evolveOnIcons;
		public UIImage[] evolveOffIcons;
		private IWeapon weapon;

		public void Init(IWeapon upgradeWeapon, IList<IWeapon> materials)
		{
			weapon = upgradeWeapon;

			SetWeaponName(MasterText.Localize(weapon.masterWeapon.name));
			SetWeaponCategory(weapon.masterWeapon.category);
			weaponElement.gameObject.SetActive(false);			
			SetEvolveCount(weapon.masterWeapon.GetEvolvedCount(), weapon.masterWeapon.GetMaxEvolvedCount());
			Refresh(materials);
		}

		/// <summary>
		/// Tweens are keyed on the two text GameObjects, so cancelling them stops update callbacks
		/// from touching a destroyed widget.
		/// </summary>
		private void OnDestroy()
		{
			//走っているTween（ゲージアニメーションの途中中断用
			LeanTween.cancel(restExpValue.gameObject);
			LeanTween.cancel(passiveSkillExpValue.gameObject); 
			StopCountupSE();
		}

		/// <summary>
		/// Example: weapon exp 500 plus 300 devoted by materials renders the preview at 800, while
		/// baseExp stays 500 for the before values.
		/// </summary>
		public void Refresh(IList<IWeapon> materials)
		{
			baseExp = weapon.exp;
			baseLevel = weapon.level;
			baseSkillExp = weapon.skillExp;
			baseSkillLevel = weapon.skillLevel;

			// 現在の合成素材消費合計獲得経験値
			var composeTotalExp = weapon.exp + weapon.my.GetDevotedExpToCompose(materials);

			UpdateWeaponStatus(composeTotalExp);

			// 現在の合成素材消費合計獲得スキル経験値
			var composeTotalSkillExp = weapon.skillExp + weapon.my.GetDevotedSkillExpToCompose(materials);

			UpdateWeaponSkillExp(composeTotalSkillExp);

			passiveSkillInfo.gameObject.SetActive(UIUtility.GetWeaponPassiveSkillCount(weapon.masterWeapon) > 0);
		}

		/// <summary>
		/// Example below max: level 2 starts at 100 and level 3 at 250; exp 160 gives a gauge of
		/// 60/150 = 0.4 and the text 60/150. At level 1 the start stays 0, so exp counts from zero.
		/// </summary>
		private void UpdateWeaponSkillExp(float exp)
		{
			var level = GetWeaponSkillLevelBySkillExp((int)exp);
			float nextLevelExp_dec = 0f, nowLevelExp_dec = 0, nextNextLvExp_dec = 0f;

			// At max level the gauge is full, and the text shows the last level's span over
			// itself.
			if (level >= MasterExchange.GetWeaponSkillLevelMax())
			{
				nextNextLvExp_dec = weapon.my.GetRequiredSkillExpToLevel(level);
				nowLevelExp_dec = weapon.my.GetRequiredSkillExpToLevel(level - 1);
				nextLevelExp_dec = (int)nextNextLvExp_dec - (int)nowLevelExp_dec;

				skillGauge.value = 1f;
			}
			else
			{
				// 現在のレベルでの累積経験値セット
				if (level > 1)
				{
					nowLevelExp_dec = weapon.my.GetRequiredSkillExpToLevel(level);
				}
				nextNextLvExp_dec = weapon.my.GetRequiredSkillExpToLevel(level + 1);
				nextLevelExp_dec = exp - nowLevelExp_dec;
				if (nextLevelExp_dec > 0)
				{
					float ratio_dec = (float)nextLevelExp_dec / (float)(nextNextLvExp_dec - nowLevelExp_dec);
					skillGauge.value = ratio_dec;
				}
				else
				{
					skillGauge.value = 0;
				}
			}

			// NOTE: 表記回りの面倒な処理をここに記載しています
			// 他の経験値ゲージもそうですが UI まわりは毎回雑な処理になるので気をつけてください
			// という注意書きを残しておきます。

			// 進化素材ベースで確定のラベル音声がレベルアップするか
			var willLevelUp = baseSkillLevel < level;

			// レベル表示の変更があるかどうかで更新処理を追加
			if (willLevelUp)
			{
				// Example: base level 2 previewed at 4 shows Lv.2 in the current label and a
				// coloured "4 (+2)/max" in the result label.
				var passiveLevelText = string.Format("{0} (+{1})", level, level - baseSkillLevel);
				passiveLevelText = UIUtility.AddColorTag(passiveLevelText, UIUtility.UIColor_LightGreen2);
				passiveSkillLvCurrentValue.text = string.Format("Lv.{0}", baseSkillLevel);
				passiveSkillLvResultValue.text = string.Format("{0}/{1}", passiveLevelText, MasterExchange.GetCharacterPassiveSkillLevelMax()); // 進化後Levelの部分
			}
			else
			{
				passiveSkillLvCurrentValue.text = string.Format("Lv.{0}/{1}", level, MasterExchange.GetCharacterPassiveSkillLevelMax()); // 進化前Levelの部分
			}

			// 素材消費でレベルアップするかどうか切り替える
			passiveSkillLvResultValue.enabled = willLevelUp;
			passiveSkillLvArrow.enabled = willLevelUp;

			SetWeaponSkillExp((int)nextLevelExp_dec, (int)nextNextLvExp_dec - (int)nowLevelExp_dec);

			// Skill names are looked up for the previewed level, not for the base level.
			passiveSkillValue.text = UIUtility.GetWeaponPassiveSkillNames(weapon.masterWeapon.id, level);
		}

		public void SetWeaponName(string name)
		{
			weaponName.text = name;
		}

		/// <summary>
		/// Only the four listed categories change the sprite name; any other value keeps the
		/// previous imageName, yet Initialize still runs.
		/// </summary>
		public void SetWeaponCategory(int category)
		{
			switch((Master.Weapon.Category)category)
			{
			case Master.Weapon.Category.DoubleSword:
				weaponType.imageName = "doubleSwordIcon";
				break;
			case Master.Weapon.Category.LargeSword:
				weaponType.imageName = "largeSwordIcon";
				break;
			case Master.Weapon.Category.Knuckle:
				weaponType.imageName = "knuckleIcon";
				break;
			case Master.Weapon.Category.Hammer:
				weaponType.imageName = "hammerIcon";
				break;
			}
			weaponType.Initialize();
		}

		/// <summary>
		/// The result text is always written, but it and the arrow are shown only on an increase.
		/// Example: 100 to 120 shows "120 (+20)".
		/// </summary>
		public void SetAttackPoint(int attack, int attackAfter)
		{
			attackValue.text = attack.ToString();
			attackResultValue.text = string.Format("{0} (+{1})", attackAfter, attackAfter - attack);

			attackResultValue.enabled = attack < attackAfter;
			attackArrow.enabled = attack < attackAfter;
		}

		public void SetDefensePoint(int defense, int defenseAfter)
		{
			defenseValue.text = defense.ToString();
			defenseResultValue.text = string.Format("{0} (+{1})", defenseAfter, defenseAfter - defense);

			defenseResultValue.enabled = defense < defenseAfter;
			defenseArrow.enabled = defense < defenseAfter;
		}

		public void SetCriticalPoint(int critical, int criticalAfter)
		{
			criticalValue.text = critical.ToString();
			criticalResultValue.text = string.Format("{0} (+{1})", criticalAfter, criticalAfter - critical);

			criticalResultValue.enabled = critical < criticalAfter;
			criticalArrow.enabled = critical < criticalAfter;
		}

		public void SetGainExp(int value)
		{
			totalExpValue.text = string.Format("獲得経験値：{0:N0}", UIUtility.AddColorTag(value.ToString(), Color.white));
		}

		public void SetRestExp(int value)
		{
			restExpValue.text = string.Format("あと {0:N0}", UIUtility.AddColorTag(value.ToString(), Color.white));
		}

		/// <summary>
		/// Same display rule as the passive skill level: the result label and arrow appear only
		/// when levelAfter exceeds level.
		/// </summary>
		public void SetLevel(int level, int levelAfter, int maxLevel)
		{
			var willLevelUp = level < levelAfter;

			// レベル表示の変更があるかどうかで更新処理を追加
			if (willLevelUp)
			{
				var lvText = string.Format("{0} (+{1})", levelAfter, levelAfter - level);
				lvText = UIUtility.AddColorTag(lvText, UIUtility.UIColor_LightGreen2);
				lvCurrentValue.text = string.Format("Lv.{0}", level); // 進化前Levelの部分
				lvResultValue.text = string.Format("{0}/{1}", lvText, maxLevel); // 進化後Levelの部分
			}
			else
			{
				lvCurrentValue.text = string.Format("Lv.{0}/{1}", level, maxLevel); // 進化前Levelの部分
			}

			// 素材消費でレベルアップするかどうか切り替える
			lvResultValue.enabled = willLevelUp;
			lvArrow.enabled = willLevelUp;
		}

		public void SetExpGuage(float ratio)
		{
			expGauge.value = ratio;
		}

		/// <summary>
		/// Level comes from exp; the stats compare base level against that level. Example: level 5
		/// starts at 1000 and level 6 at 1500; exp 1200 gives a gauge of 0.4 and 300 exp remaining.
		/// At max level the gauge is full and the remaining exp is 0.
		/// </summary>
		public void UpdateWeaponStatus(float exp)
		{
			var level = GetWeaponLevelByExp((int)exp);

			SetLevel(baseLevel, level, weapon.masterWeapon.maxLevel);
			SetAttackPoint(weapon.GetAttackAtLevel(baseLevel), weapon.GetAttackAtLevel(level));
			SetDefensePoint(weapon.GetDefenseAtLevel(baseLevel), weapon.GetDefenseAtLevel(level));
			SetCriticalPoint(weapon.GetCriticalAtLevel(baseLevel), weapon.GetCriticalAtLevel(level));

			var gainExp = exp - baseExp;

			if (level >= weapon.masterWeapon.maxLevel)
			{
				SetGainExp((int)gainExp);
				SetRestExp(0);
				SetExpGuage(1);
			}
			else
			{
				var thisLevelExp = weapon.my.GetRequiredExpToLevel(level);
				var nextLevelExp = weapon.my.GetRequiredExpToLevel(level + 1);

				float ratio = 0;

				// When both thresholds are equal the ratio stays 0 instead of dividing by zero.
				if (nextLevelExp > thisLevelExp)
				{
					ratio = (exp - thisLevelExp) / (nextLevelExp - thisLevelExp);
				}

				SetGainExp((int)gainExp);
				SetRestExp((int)(nextLevelExp - thisLevelExp - (exp - thisLevelExp)));
				SetExpGuage(ratio);
			}
		}

		/// <summary>
		/// The base state is rendered immediately. The gauge sound and the counter loop start only
		/// after the delay, which matches the tweens' own delay.
		/// </summary>
		public void StartExpGuageAnimation(Action onLevelUp, Action onFinish, float delay = 0)
		{
			this.currentExp = baseExp;
			this.currentSkillExp = baseSkillExp;
			this.onLevelUp = onLevelUp;
			this.onFinish = onFinish;
			isExecuteCountup = true;

			StartCoroutine(WaitCoroutine(delay,
				delegate {
					NoranecoSoundEngine.GetInstance().Play("se_common_gauge_increase", false, 0.5f);
					countupCoroutine = StartCoroutine(PlayCountupSE());
				}
			));

			UpdateWeaponStatus(baseExp);

			StartExpGuageTween(delay);
			StartSkillExpGuageTween(delay);
		} 

		/// <summary>
		/// Replays the counter sound until StopCountupSE clears the flag.
		/// </summary>
		private IEnumerator PlayCountupSE()
		{
			while (isExecuteCountup){
				NoranecoSoundEngine.GetInstance().Play("se_common_counter_increase", false, 0.5f);
				yield return new WaitForSeconds(PASSIVE_SKILL_EXP_GAUGE_MIN_VALUE);
			}
		}

		public void StopCountupSE()
		{
			if (countupCoroutine != null) {
				StopCoroutine(countupCoroutine);
				countupCoroutine = null;
			}
			isExecuteCountup = false;
		}



		private IEnumerator WaitCoroutine(float time, Action onFinish) 
		{
			yield return new WaitForSeconds(time);
			onFinish();
		}

		/// <summary>
		/// Below the weapon's level, the tween runs to the next threshold for the remaining
		/// fraction of the time, then fills the gauge, calls onLevelUp and chains again with no
		/// delay. Example: span 1000 to 2000 with currentExp 1250 lasts 0.75 × 0.75 = 0.5625
		/// seconds. At the final level it tweens to weapon.exp, timed by that value's place within
		/// its level.
		/// </summary>
		public void StartExpGuageTween(float delay = 0)
		{
			var level = GetWeaponLevelByExp(currentExp);
			var thisLevelExp = weapon.my.GetRequiredExpToLevel(level);
			var nextLevelExp = weapon.my.GetRequiredExpToLevel(level + 1);

			if (level < weapon.level)
			{
				float timeRatio = 1 - (float)(currentExp - thisLevelExp) / (float)(nextLevelExp - thisLevelExp);

				LeanTween.value(restExpValue.gameObject, currentExp, nextLevelExp, EXP_GAUGE_ANIMATION_TIME_IN_SECONDS * timeRatio)
				.setOnUpdate(UpdateExpGauge)
				.setOnComplete(delegate {
					SetGainExp((int)(nextLevelExp - baseExp));
					SetRestExp(0);
					SetExpGuage(1);
					// onLevelUp and onFinish are called without null checks, so
					// StartExpGuageAnimation needs both to be non-null.
					onLevelUp();
					StartExpGuageTween();
				})
				.setDelay(delay)
				.setEase(LeanTweenType.linear);
			}
			else
			{
				float timeRatio = (float)(weapon.exp - thisLevelExp) / (float)(nextLevelExp - thisLevelExp);

				LeanTween.value(restExpValue.gameObject, currentExp, weapon.exp, EXP_GAUGE_ANIMATION_TIME_IN_SECONDS * timeRatio)
				.setOnUpdate(UpdateExpGauge)
				.setOnComplete(delegate {
					// 強制的にSE停止
					NoranecoSoundEngine.GetInstance().Stop("se_common_gauge_increase", true, -1f);
					StopCountupSE();
					// Only this final branch stops the sounds and reports completion; the skill
					// tween ends silently.
					onFinish();
				})
				.setDelay(delay)
				.setEase(LeanTweenType.linear);
			}
		}

		/// <summary>
		/// Chains per level in the same way as the exp tween, but uses no callbacks. At the passive
		/// skill max, the thresholds are those of the last level's span.
		/// </summary>
		public void StartSkillExpGuageTween(float delay = 0)
		{
			var level = GetWeaponSkillLevelBySkillExp(currentSkillExp);

			var thisLevelExp = 0;
			var nextLevelExp = 0;

			if (level >= MasterExchange.GetCharacterPassiveSkillLevelMax())
			{
				thisLevelExp = weapon.my.GetRequiredSkillExpToLevel(level - 1);
				nextLevelExp = weapon.my.GetRequiredSkillExpToLevel(level);
			}
			else
			{
				thisLevelExp = weapon.my.GetRequiredSkillExpToLevel(level);
				nextLevelExp = weapon.my.GetRequiredSkillExpToLevel(level + 1);
			}

			if (level < weapon.skillLevel)
			{
				float timeRatio = 1 - (float)(currentSkillExp - thisLevelExp) / (float)(nextLevelExp - thisLevelExp);

				LeanTween.value(passiveSkillExpValue.gameObject, currentSkillExp, nextLevelExp, EXP_GAUGE_ANIMATION_TIME_IN_SECONDS * timeRatio)
					.setOnUpdate(UpdateSkillExpGauge)
					.setOnComplete(delegate {
					UpdateWeaponSkillExp(nextLevelExp);
					StartSkillExpGuageTween();
				})
					.setDelay(delay)
					.setEase(LeanTweenType.linear);
			}
			else
			{
				float timeRatio = (float)(weapon.skillExp - thisLevelExp) / (float)(nextLevelExp - thisLevelExp);

				LeanTween.value(passiveSkillExpValue.gameObject, currentSkillExp, weapon.skillExp, EXP_GAUGE_ANIMATION_TIME_IN_SECONDS * timeRatio)
					.setOnUpdate(UpdateSkillExpGauge)
					.setOnComplete(delegate {
					UpdateWeaponSkillExp(weapon.skillExp);
				})
					.setDelay(delay)
					.setEase(LeanTweenType.linear);
			}
		}

		/// <summary>
		/// Truncates the value to an int for the chaining state but renders with the raw value.
		/// </summary>
		private void UpdateSkillExpGauge(float value)
		{
			currentSkillExp = (int)value;
			UpdateWeaponSkillExp(value);
		}

		private void UpdateExpGauge(float value)
		{
			currentExp = (int)value;
			UpdateWeaponStatus(value);
		}

		/// <summary>
		/// Jumps straight to the final values. It does not stop the count-up sound or call onFinish
		/// itself.
		/// </summary>
		public void SkipGaugeAnimation()
		{
			// ゲージのアニメーションを除外する
			LeanTween.cancel(restExpValue.gameObject);
			LeanTween.cancel(passiveSkillExpValue.gameObject);

			UpdateWeaponStatus(weapon.exp);
			UpdateWeaponSkillExp(weapon.skillExp);
		}

		/// <summary>
		/// Example: current 1 and max 3 shows off icons 0 to 2 and on icon 0.
		/// </summary>
		private void SetEvolveCount(int current, int max)
		{
			for (int i = 0; i < evolveOffIcons.Length; i++) {
				evolveOffIcons[i].gameObject.SetActive(i < max);
			}
			for (int i = 0; i < evolveOnIcons.Length; i++) {
				evolveOnIcons[i].gameObject.SetActive(i < current);
			}
		}

		private void SetWeaponSkillExp(int exp, int max)
		{
			var text = string.Format("{0}/{1}", exp, max);
			passiveSkillExpValue.text = string.Format("あと {0}", UIUtility.AddColorTag(text, Color.white));
		}

		// レベルアップ演出に合わせて経験値を計算
		private int GetWeaponLevelByExp(int exp)
		{
			// Scans from baseLevel up and returns the first level whose next threshold exceeds
			// exp, so a level below baseLevel is never returned. Example: base 3, level 4 at 300,
			// level 5 at 600, exp 450 returns 4.
			for (int i = baseLevel; i < weapon.masterWeapon.maxLevel; ++i) {

				if (exp < weapon.my.GetRequiredExpToLevel(i + 1)) {
					return i;
				}
			}
			return weapon.masterWeapon.maxLevel;
		}

		// レベルアップ演出に合わせて経験値を計算
		private int GetWeaponSkillLevelBySkillExp(int exp)
		{
			// Same scan for skill levels, starting at baseSkillLevel and capped at the weapon
			// skill max.
			var maxLevel = MasterExchange.GetWeaponSkillLevelMax();

			for (int i = baseSkillLevel; i < maxLevel; ++i) {

				if (exp < weapon.my.GetRequiredSkillExpToLevel(i + 1)) {
					return i;
				}
			}
			return maxLevel;
		}

		/// <summary>
		/// Enable and Disable toggle the passive skill info button's own state and its interactable
		/// flag together.
		/// </summary>
		public void Enable()
		{
			passiveSkillInfo.Enable();
			passiveSkillInfo.button.interactable = true;
		}

		public void Disable()
		{
			passiveSkillInfo.Disable();
			passiveSkillInfo.button.interactable = false;
		}
	}
}
