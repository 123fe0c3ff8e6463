/*
 * Shows the localized title of the battle's story episode on the quest panel of deck selection.
 */
namespace Jalsato.Service.Noraneco
{
    using Master;

    public class BattleDeckSelectQuestInfoWidget : Common.Widget
    {
        public Common.UIImage questTitleBg;
        public Common.UIImage questLine;
        public Common.UIText questTitle;

        public void Init(BattleInfo battleInfo)
        {
            this.questTitle.text = MasterText.Localize(battleInfo.masterStoryEpisode.episodeTitle);
        }
    }
}
