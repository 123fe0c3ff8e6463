/*
 * Fills the deck-select enemy panel from the stage and episode master records. The episode's
 * recommended rank is shown as the level, and up to three icons are filled. The icons take the
 * stage's NPC characters first, then its huge bosses, and any left over are hidden. Nothing
 * changes if either master record is missing.
 */
namespace Jalsato.Service.Noraneco
{
    using Master;

    public class BattleDeckSelectEnemyInfoWidget : Common.Widget
    {
        public Common.UIImage enemyBg;
        public Common.UIText enemyLvValue;
        public Common.UIImage enemyLv;
        public CommonIconWidget enemyBoss3;
        public CommonIconWidget enemyBoss2;
        public CommonIconWidget enemyBoss1;
        public CommonButtonWidget showEnemyDetail;
        public Common.UIText enemyInfoTitle;

        public void Init(int masterStageId, int masterStoryEpisodeId)
        {
            var element = Jalsato.Master.MasterWrapperBase<StoryStage, StoryStage.Element, int>.Get(masterStageId);
            if (element == null)
            {
                return;
            }

            var storyEpisode = Jalsato.Master.MasterWrapperBase<StoryEpisode, StoryEpisode.Element, int>.Get(masterStoryEpisodeId);
            if (storyEpisode == null)
            {
                return;
            }

            this.enemyLvValue.text = storyEpisode.recommendRank.ToString();

            // Icons are filled in boss 1, 2, 3 order.
            var icons = new CommonIconWidget[]
            {
                this.enemyBoss1, this.enemyBoss2, this.enemyBoss3
            };

            var characterIds = element.GetNpcCharacterIdList();
            var hugeBossIds = element.GetHugeBossIdList();
            // Icon i shows a boss at index i minus the NPC count; for example, with 1 NPC and 2
            // bosses, icon 1 shows boss 0 and icon 2 shows boss 1.
            for (int i = 0; i < icons.Length; i++)
            {
                if (i < characterIds.Count)
                {
                    Debug.LogWarning("TODO : IMPLEMENT ME!!");

                    icons[i].gameObject.SetActive(true);
                }
                else if (i - characterIds.Count < hugeBossIds.Count)
                {
                    // Looks up the boss by its position offset past the characters.
                    var hugeBoss = Jalsato.Master.MasterWrapperBase<HugeBoss, HugeBoss.Element, int>.Get(hugeBossIds[i - characterIds.Count]);
                    icons[i].InitializeHugeBossMode(hugeBoss.id, hugeBoss.element);
                }
                else
                {
                    // 表示する必要が無い
                    icons[i].gameObject.SetActive(false);
                }

                // Tapping is disabled on every icon, hidden ones included.
                icons[i].DisableTap();
            }
        }
    }
}
