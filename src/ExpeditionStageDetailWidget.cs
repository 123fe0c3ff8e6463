/*
 * Fills a stage detail panel for one story episode with the localized episode title and one row
 * per boss officer of the episode's quest. Initialize resolves the master episode and quest and
 * passes both to SetEnemyInfo. SetEnemyInfo collects up to officerCountMax officer ids from the
 * quest. It then finds the player's expedition chapter for the episode to read current and max
 * boss HP, and fills the enemyInfoList rows in reverse officer order. Each row gets an icon, name,
 * HP gauge and weak-element hint, and rows beyond the officer count are hidden.
 */
namespace Jalsato.Service.Noraneco
{

using System;
using System.Collections.Generic;
using System.Linq;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Noraneco.GameData;
using static Jalsato.Service.Noraneco.GameData.Player;
using UnityEngine;

public class ExpeditionStageDetailWidget : Widget
{
    public UIImage bg;
    public CommonButtonWidget goBattle;
    public RectTransform boss3;
    public RectTransform boss2;
    public UIText bossDescription;
    public UIImage hpGaugeBar;
    public UIGauge bossHpGauge;
    public UIText bossName;
    public UIText bossNum;
    public CommonIconWidget bossIcon;
    public RectTransform boss1;
    public UIText bossLabel;
    public RectTransform enemy;
    public UIImage stageTitleBg;
    public UIText stageTitle;
    public List<UIExpeditionEnemyInfo> enemyInfoList;

    /// <summary>
    /// Upper bound on boss slots read from the quest.
    /// </summary>
    private int officerCountMax = 3;

    /// <summary>
    /// Entry point; expects masterStoryEpisodeId to resolve to an episode whose masterQuestId and
    /// chapter also resolve.
    /// </summary>
    public void Initialize(int masterStoryEpisodeId)
    {
        var masterStoryEpisode = StoryEpisode.Get(masterStoryEpisodeId);
        // step1 set episode title
        stageTitle.text = MasterText.Localize(masterStoryEpisode.episodeTitle);
        var masterQuest = Quest.Get(masterStoryEpisode.masterQuestId);
        SetEnemyInfo(masterStoryEpisode, masterQuest);
    }

    /// <summary>
    /// Builds the officer id list, finds the boss HP state in the player's expedition progress,
    /// then writes every row in enemyInfoList, either filled or hidden.
    /// </summary>
    private void SetEnemyInfo(StoryEpisode.Element masterStoryEpisode, Quest.Element masterQuest)
    {
        var masterQuestId = masterStoryEpisode.masterQuestId;
        var questOfficerList = new List<int>();
        for (var i = 0; i < officerCountMax; i++)
        {
            int officer;
            // Missing officer slots are skipped rather than stored as placeholders, so
            // questOfficerList is compacted; with slots 0 and 2 present it holds two ids.
            if (MasterQuest.TryGetOfficerObjectId(masterQuestId, i, out officer) == false)
            {
                continue;
            }
            questOfficerList.Add(officer);
        }

        var masterStoryChapter = StoryChapter.Get(masterStoryEpisode.masterStoryChapterId);

        var expedition = GameDataManager.Instance.player.expedition;
        // The expedition part is picked by the chapter's story part id, then its chapters are
        // searched for the episode's chapter; the code after the loop relies on a match being
        // found.
        var currentPart = expedition.parts[masterStoryChapter.masterStoryPartId];
        Chapter currentChapter = null;
        foreach (var _chapter in currentPart.chapters)
        {
            if (_chapter.masterStoryChapter.id == masterStoryEpisode.masterStoryChapterId)
            {
                currentChapter = _chapter;
                break;
            }
        }
        // Boss HP is always taken from the chapter's first episode, whichever episode was passed
        // in.
        var episode = currentChapter.episodes[0];
        var currentHp = episode.GetBossHp();
        var maxHp = episode.GetBossMaxHp();

        for (var i = 0; i < enemyInfoList.Count; i++)
        {
            var enemyInfo = enemyInfoList[i];
            if (i < questOfficerList.Count)
            {
                // Slots are filled in reverse, so with 3 officers display row 0 gets officer 2 and
                // row 2 gets officer 0. The index is counted from the end of questOfficerList.
                var index = questOfficerList.Count - i - 1;
                if (index < 0)
                {
                    Debug.LogError("unexpected index: " + index);
                    continue;
                }
                var masterOfficer = Master.Object.Get(questOfficerList[index]);
                enemyInfo.bossIcon.InitializeCharacterMode(masterOfficer.id, true);
                enemyInfo.bossIcon.HideRarity();
                enemyInfo.bossLabel.text = string.Format(MasterText.Localize("ui_expedition_boss_label_format"), i + 1);
                enemyInfo.gameObject.SetActive(true);

                enemyInfo.bossName.text = MasterText.Localize(masterOfficer.name);
                enemyInfo.bossIcon.DisableTap();
                var gauge = 1f;
                // The gauge stays full (1) when either HP list is null or too short for this
                // officer's index.
                if (maxHp != null && currentHp != null && index < maxHp.Count && index < currentHp.Count)
                {
                    // A boss at zero HP shows an empty gauge and a disabled icon; the zero check
                    // also keeps the division below from being reached with a zero numerator.
                    if (currentHp[index] == 0)
                    {
                        gauge = 0f;
                        enemyInfo.bossIcon.Disable();
                    }
                    else
                    {
                        // Example: currentHp 300 and maxHp 1200 give a gauge of 0.25.
                        gauge = (float)currentHp[index] / (float)maxHp[index];
                    }
                }
                enemyInfo.hpGauge.value = gauge;
                enemyInfo.hpGauge.targetGraphic.color = UIUtility.UIColor_Hp_Green;
                var weakElementName = UIUtility.GetElementName(UIUtility.GetWeakElement(masterOfficer.element));
                // The quest's own strong-element buff is added to the global battle parameter;
                // both are integers in hundredths, so 20 + 130 = 150.
                var strongElementRatio = masterQuest.strongElementBuff + (int)BattleParameter.Get(UIUtility.BATTLE_PARAMETER_ID_STRONG_ELEMENT_RATIO).value;

                var descriptionFormat = MasterText.Localize("ui_expedition_strong_element_format");
                // Dividing by 100f turns the hundredths into a multiplier, so 150 is shown as 1.5
                // through the localized format.
                enemyInfo.description.text = string.Format(descriptionFormat, weakElementName, strongElementRatio / 100f);
            }
            else
            {
                // Rows beyond the number of officers found are hidden, so a quest with one boss
                // shows a single row.
                enemyInfo.gameObject.SetActive(false);
            }
        }
    }
}
}
