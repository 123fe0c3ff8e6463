/*
 * Animates a guild's rank change after a guild battle. Initialize(ResultData, onEnd) builds a
 * column of neighbouring guild rows from the before and after ranking lists and fades the panel
 * in. Half a second later ListAnimationStart scrolls the column by the number of overtaken guilds,
 * slides those rows down one slot and switches the self row to its post-battle data. Four seconds
 * after that the panel fades out, and the hide tween ends by calling onEnd and deactivating the
 * object. GetRankSortedDictionary fills rankUnitSelf and selfAfter while it merges the lists, and
 * OnMoveEnd reads selfAfter.
 */
using Jalsato.Master;
using Jalsato.Service.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
	public class GuildBattleResultRankingWidget : Widget
	{
		public CanvasGroup rankGroup;

		public CanvasGroup rankUnitOtherGroup;

		public CanvasGroup effectGroup;

		public GameObject rankUnit;

		public GuildGuildRankUnitWidget rankUnitSelf;

		/// <summary>
		/// Defaults only; Initialize overwrites both with the before and after ranks.
		/// </summary>
		public int currentRank = 100;

		public int targetRank = 90;

		private CanvasGroup canvasGroup;

		private List<GuildGuildRankUnitWidget> rankUnitList;

		/// <summary>
		/// Vertical distance in local units between row slots, used for row placement, the column
		/// scroll and the one-slot slide.
		/// </summary>
		private int heightSpace = 223;

		/// <summary>
		/// Initialize first sets this to the raw rank difference, then replaces it with the count
		/// of rows flagged to move; ListAnimationStart scrolls by this many slots.
		/// </summary>
		private int diffRank;

		/// <summary>
		/// Used by the test builders only: before-lists get 10 better and 3 worse ranks around the
		/// start rank, after-lists 3 better and 10 worse around the new rank.
		/// </summary>
		private int AROUND_SIZE_TO_MANY = 10;

		private int AROUND_SIZE_TO_FEW = 3;

		private Action onAnimationEnd;

		/// <summary>
		/// The self guild's post-battle entry, captured from the after list and shown by OnMoveEnd.
		/// </summary>
		private BattleScene.GuildRanker selfAfter;

		private void Awake()
		{
			// Needs a CanvasGroup on this object; alpha 0 keeps the panel hidden until
			// ShowAnimation fades it in.
			canvasGroup = GetComponent<CanvasGroup>();
			canvasGroup.alpha = 0f;
			Init();
		}

		public void OnEntryAnimation()
		{
			Init();
			ShowAnimation();
			// Invoke looks the method up by name, so renaming ListAnimationStart breaks this
			// without a compile error; the 0.5 s delay matches the fade-in.
			Invoke("ListAnimationStart", 0.5f);
		}

		public void OnExitAnimation()
		{
			HideAnimation();
		}

		private void ShowAnimation()
		{
			LeanTween.alphaCanvas(canvasGroup, 1f, 0.5f).setEase(LeanTweenType.easeInOutSine);
			// Starts the rank group at double size so the tween shrinks it back to normal while
			// the panel fades in.
			rankGroup.gameObject.transform.localScale = Vector3.one * 2f;
			LeanTween.scale(rankGroup.gameObject, Vector3.one, 0.5f).setEase(LeanTweenType.easeInOutCirc);
		}

		private void HideAnimation()
		{
			LeanTween.alphaCanvas(canvasGroup, 0f, 0.3f).setEase(LeanTweenType.easeInOutSine);
			// Fade and scale both take 0.3 s; only the completion of the scale tween triggers
			// OnHideAnimationEnd.
			LeanTween.scale(rankGroup.gameObject, Vector3.one * 1.5f, 0.3f).setEase(LeanTweenType.easeInExpo).setOnComplete((Action)OnHideAnimationEnd);
		}

		private void ListAnimationStart()
		{
			// The distance is one slot per flagged row and is negative, so the column moves down.
			// The duration is 0.05 s per row, clamped to 0.3–3 s: 10 rows give targetY -2230 and
			// 0.5 s, 2 rows give 0.3 s, and 100 rows give 3 s.
			float targetY = (float)(diffRank * -heightSpace);
			float totalTime = (float)diffRank * 0.05f;
			if (totalTime < 0.3f)
			{
				totalTime = 0.3f;
			}
			else if (totalTime > 3f)
			{
				totalTime = 3f;
			}
			rankUnitSelf.StartAnimation();
			// Three chained stages: after a 0.3 s delay, 10% of the distance in 0.15 s easing in,
			// then linearly to 90% over totalTime, then the last 10% in 0.15 s easing out.
			LeanTween.moveLocalY(rankUnitOtherGroup.gameObject, targetY * 0.1f, 0.15f).setEase(LeanTweenType.easeInSine).setDelay(0.3f)
				.setOnComplete((Action)delegate
				{
					LeanTween.moveLocalY(rankUnitOtherGroup.gameObject, targetY * 0.9f, totalTime).setEase(LeanTweenType.linear).setOnComplete((Action)delegate
					{
						LeanTween.moveLocalY(rankUnitOtherGroup.gameObject, targetY, 0.15f).setEase(LeanTweenType.easeOutSine).setOnComplete((Action)delegate
						{
							// Once the column lands, the overtaken rows slide, the self row takes
							// its new data and the effect fades in; the exit is again invoked by
							// method name.
							ListSlide();
							OnMoveEnd();
							rankUnitSelf.EndAnimation();
							LeanTween.alphaCanvas(effectGroup, 1f, 0.3f).setEase(LeanTweenType.easeOutSine);
							Invoke("OnExitAnimation", 4f);
						});
					});
				});
		}

		/// <summary>
		/// Each flagged row is updated, then moves down one slot over 0.3 s; unflagged rows stay
		/// where they are.
		/// </summary>
		private void ListSlide()
		{
			foreach (GuildGuildRankUnitWidget rankUnit in rankUnitList)
			{
				if (rankUnit.shouldMove)
				{
					rankUnit.UpdateAfterRank();
					GameObject obj = rankUnit.gameObject;
					LeanTween.moveLocalY(obj, obj.transform.localPosition.y - (float)heightSpace, 0.3f).setEase(LeanTweenType.easeInOutQuart);
				}
			}
		}

		public void Initialize(BattleScene.ResultData resultData, Action onEnd)
		{
			// Stored first because OnHideAnimationEnd calls it at the very end of the sequence.
			onAnimationEnd = onEnd;
			Initialize(resultData.guildRankingBefore, resultData.guildRankingAfter, resultData.guildRankingAroundBefore, resultData.guildRankingAroundAfter);
			OnEntryAnimation();
		}

		private void Initialize(int beforeRank, int afterRank, List<BattleScene.GuildRanker> aroundBefore, List<BattleScene.GuildRanker> aroundAfter)
		{
			// Built before anything else. Besides returning neighbours keyed by rank, it
			// initialises rankUnitSelf with the before entry and sets selfAfter.
			SortedDictionary<int, BattleScene.GuildRanker> rankSortedDictionary = GetRankSortedDictionary(beforeRank, afterRank, aroundBefore, aroundAfter);
			currentRank = beforeRank;
			targetRank = afterRank;
			effectGroup.alpha = 0f;
			// Rows from an earlier call are destroyed so that repeated Initialize calls do not
			// stack clones.
			if (rankUnitList != null)
			{
				for (int j = 0; j < rankUnitList.Count; j++)
				{
					UnityEngine.Object.Destroy(rankUnitList[j].gameObject);
				}
			}
			rankUnitList = new List<GuildGuildRankUnitWidget>();
			diffRank = currentRank - targetRank;
			int num = 0;
			// Counts the neighbours ranked worse than the before rank; these must sit below the
			// skipped slot 3.
			foreach (KeyValuePair<int, BattleScene.GuildRanker> item in rankSortedDictionary.Reverse())
			{
				if (item.Key > beforeRank)
				{
					num++;
				}
			}
			// The starting slot puts the worse rows just under slot 3. With 2 worse rows, num2
			// starts at 1 and they take slots 1 and 2. Reverse() walks from the worst rank upward.
			int num2 = 3 - num;
			int num3 = 0;
			foreach (KeyValuePair<int, BattleScene.GuildRanker> item in rankSortedDictionary.Reverse())
			{
				// Slot 3 (y = 0) is never given to a neighbour row; the row that would land there
				// goes to slot 4.
				if (num2 == 3)
				{
					num2++;
				}
				GameObject gameObject = UnityEngine.Object.Instantiate(rankUnit, Vector3.zero, Quaternion.identity);
				gameObject.transform.SetParent(rankUnitOtherGroup.gameObject.transform);
				// Maps a slot to local y as -669 + 223 × slot: slot 0 is -669, slot 2 is -223 and
				// slot 4 is 223, so better ranks sit higher.
				float num4 = -669f + (float)heightSpace * (float)num2;
				gameObject.transform.localPosition = new Vector3(0f, num4);
				gameObject.transform.localScale = Vector3.one;
				gameObject.name += num2.ToString();
				GuildGuildRankUnitWidget component = gameObject.GetComponent<GuildGuildRankUnitWidget>();
				// Flags the guilds that were overtaken: ranked better than beforeRank and no
				// better than afterRank. Going from 100 to 90 flags rankings 90 to 99, which is
				// ten rows.
				if (item.Value.guildBattleRanking < beforeRank && item.Value.guildBattleRanking >= afterRank)
				{
					component.shouldMove = true;
					num3++;
				}
				component.currentState = GuildGuildRankUnitWidget.UnitState.Other;
				component.Initialize(item.Value);
				rankUnitList.Add(component);
				num2++;
			}
			// The scroll uses the number of rows actually flagged, not the raw rank difference, so
			// neighbours missing from the lists shorten it.
			diffRank = num3;
			NoranecoSoundEngine.GetInstance().Play("se_common_guild_ranking_up1", false, 0.5f);
		}

		/// <summary>
		/// Merges both lists into one map keyed by ranking in ascending order. Before-list entries
		/// are added as they are, except the self guild's entry, which goes to rankUnitSelf;
		/// duplicate keys are logged and dropped. After-list entries other than the self guild are
		/// added only when their key is still free.
		/// </summary>
		private SortedDictionary<int, BattleScene.GuildRanker> GetRankSortedDictionary(int beforeRank, int afterRank, List<BattleScene.GuildRanker> aroundBefore, List<BattleScene.GuildRanker> aroundAfter)
		{
			SortedDictionary<int, BattleScene.GuildRanker> sortedDictionary = new SortedDictionary<int, BattleScene.GuildRanker>();
			foreach (BattleScene.GuildRanker item in aroundBefore)
			{
				if (sortedDictionary.ContainsKey(item.guildBattleRanking))
				{
					Debug.LogError("dictionary has set: " + item.guildBattleRanking);
				}
				else if (item.guildBattleRanking != beforeRank)
				{
					sortedDictionary.Add(item.guildBattleRanking, item);
				}
				else
				{
					rankUnitSelf.Initialize(item);
				}
			}
			foreach (BattleScene.GuildRanker item in aroundAfter)
			{
				if (afterRank == item.guildBattleRanking)
				{
					selfAfter = item;
					continue;
				}
				int num = item.guildBattleRanking;
				// A guild pushed down by the climb is one rank worse now, so it is keyed at its
				// old rank. Going from 100 to 90, a guild now 95th is keyed 94 and meets its
				// before-list entry there.
				if (afterRank < item.guildBattleRanking && beforeRank >= item.guildBattleRanking)
				{
					num--;
				}
				if (!sortedDictionary.ContainsKey(num))
				{
					sortedDictionary.Add(num, new BattleScene.GuildRanker(item, num));
				}
				else if (sortedDictionary[num].name != item.name)
				{
					Debug.LogError("name is different: " + item.name + ", " + sortedDictionary[num].name);
				}
			}
			return sortedDictionary;
		}

		private void Test2Rankup()
		{
			// Builds 14 before-rankers (90–103) and 14 after-rankers (95–108), with a climb from
			// 100 to 98.
			Test(100, 2);
		}

		private void Test20Rankup()
		{
			Test(100, 20);
		}

		/// <summary>
		/// Uses ranks 1 to 3 with a climb from 2 to 1; rank 2 in the after list carries the name of
		/// the old rank 1.
		/// </summary>
		private void TestFew()
		{
			List<BattleScene.GuildRanker> aroundBefore = new List<BattleScene.GuildRanker>();
			List<BattleScene.GuildRanker> aroundAfter = new List<BattleScene.GuildRanker>();
			int startRank = 2;
			int up = 1;
			for (int i = 1; i < 4; i++)
			{
				aroundBefore.Add(CreateTestRanker(i));
				if (i <= startRank - up)
				{
					aroundAfter.Add(CreateTestRanker(i));
				}
				else
				{
					aroundAfter.Add(CreateTestRanker(i, i - 1));
				}
			}
			Initialize(startRank, startRank - up, aroundBefore, aroundAfter);
		}

		/// <summary>
		/// Builds a climb to rank 1 from startRank; before-ranks at or below 1 and after-ranks
		/// below 1 are left out.
		/// </summary>
		private void TestTop(int startRank)
		{
			int up = startRank - 1;
			List<BattleScene.GuildRanker> aroundBefore = new List<BattleScene.GuildRanker>();
			List<BattleScene.GuildRanker> aroundAfter = new List<BattleScene.GuildRanker>();
			int num = startRank - AROUND_SIZE_TO_MANY;
			while (num <= startRank + AROUND_SIZE_TO_FEW)
			{
				if (num <= 1)
				{
					num++;
					continue;
				}
				aroundBefore.Add(CreateTestRanker(num));
				num++;
			}
			int num2 = startRank - up - AROUND_SIZE_TO_FEW;
			while (num2 <= startRank - up + AROUND_SIZE_TO_MANY)
			{
				if (num2 < 1)
				{
					num2++;
					continue;
				}
				if (num2 <= startRank - up)
				{
					aroundAfter.Add(CreateTestRanker(num2));
				}
				else
				{
					aroundAfter.Add(CreateTestRanker(num2, num2 - 1));
				}
				num2++;
			}
			Initialize(startRank, startRank - up, aroundBefore, aroundAfter);
		}

		/// <summary>
		/// Like Test, but ranks worse than startRank are left out of both lists, as if startRank
		/// were last place.
		/// </summary>
		private void TestBottom(int startRank, int up)
		{
			List<BattleScene.GuildRanker> aroundBefore = new List<BattleScene.GuildRanker>();
			List<BattleScene.GuildRanker> aroundAfter = new List<BattleScene.GuildRanker>();
			int num = startRank - AROUND_SIZE_TO_MANY;
			while (num <= startRank + AROUND_SIZE_TO_FEW)
			{
				if (num > startRank)
				{
					num++;
					continue;
				}
				aroundBefore.Add(CreateTestRanker(num));
				num++;
			}
			int num2 = startRank - up - AROUND_SIZE_TO_FEW;
			while (num2 <= startRank - up + AROUND_SIZE_TO_MANY)
			{
				if (num2 > startRank)
				{
					num2++;
					continue;
				}
				if (num2 <= startRank - up)
				{
					aroundAfter.Add(CreateTestRanker(num2));
				}
				else
				{
					aroundAfter.Add(CreateTestRanker(num2, num2 - 1));
				}
				num2++;
			}
			Initialize(startRank, startRank - up, aroundBefore, aroundAfter);
		}

		/// <summary>
		/// The after-list entries worse than the new rank are named after the rank above them, as
		/// if each had been pushed down one place.
		/// </summary>
		private void Test(int startRank, int up)
		{
			List<BattleScene.GuildRanker> aroundBefore = new List<BattleScene.GuildRanker>();
			List<BattleScene.GuildRanker> aroundAfter = new List<BattleScene.GuildRanker>();
			for (int i = startRank - AROUND_SIZE_TO_MANY; i <= startRank + AROUND_SIZE_TO_FEW; i++)
			{
				aroundBefore.Add(CreateTestRanker(i));
			}
			for (int j = startRank - up - AROUND_SIZE_TO_FEW; j <= startRank - up + AROUND_SIZE_TO_MANY; j++)
			{
				if (j <= startRank - up)
				{
					aroundAfter.Add(CreateTestRanker(j));
				}
				else
				{
					aroundAfter.Add(CreateTestRanker(j, j - 1));
				}
			}
			Initialize(startRank, startRank - up, aroundBefore, aroundAfter);
		}

		private void OnHideAnimationEnd()
		{
			// The callback runs before the object is deactivated.
			if (onAnimationEnd != null)
			{
				onAnimationEnd();
			}
			base.gameObject.SetActive(false);
		}

		private void OnMoveEnd()
		{
			NoranecoSoundEngine.GetInstance().Play("se_common_guild_ranking_up2", false, 0.5f);
			// If no after-list entry matched afterRank, selfAfter keeps its earlier value, which
			// is null on first use.
			rankUnitSelf.Initialize(selfAfter);
		}

		/// <summary>
		/// A preRank of -1 means the same as rank. The name comes from preRank, so a pushed-down
		/// ranker keeps its before-list name and passes the name check in GetRankSortedDictionary.
		/// </summary>
		private BattleScene.GuildRanker CreateTestRanker(int rank, int preRank = -1)
		{
			if (preRank == -1)
			{
				preRank = rank;
			}
			BattleScene.GuildRanker guildRanker = new BattleScene.GuildRanker();
			guildRanker.name = "ranker" + preRank;
			guildRanker.memberCount = rank + 10;
			guildRanker.guildBattleScore = 1000 - rank * 2;
			guildRanker.guildBattleRanking = rank;
			guildRanker.lastWeekRanking = 0;
			guildRanker.owner.name = "owner" + preRank;
			guildRanker.playStyle = rank % 3;
			return guildRanker;
		}

		private void Init()
		{
		}
	}
}
