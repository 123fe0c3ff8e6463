/*
 * Expedition variant of the quest map symbol that overrides the tint and wave colors per stage
 * state and sets a treasure chest on the plate item. The chest follows the reward of the chapter's
 * first episode: rare or normal, open once the chapter is done and closed otherwise, or none when
 * no reward applies. Each difficulty change reruns the base handling and then refreshes the chest.
 */
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
	public class UIExpeditionMapSymbol : UIQuestMapSymbol {

		public UIExpeditionMapSymbol() : base() {}

		/// <summary>
		/// Cleared stages are greyed, current and still stages stay white, and any other state
		/// falls back to grey.
		/// </summary>
		protected override Color32 GetSymbolMultipliedColor(StageState state)
		{
			switch (state)
			{
				case StageState.Cleared:
					return UIQuestMapSymbol.grayColor;

				case StageState.Current:
					return Color.white;

				case StageState.Still:
					return Color.white;
			}
			return UIQuestMapSymbol.grayColor;
		}

		protected override Color32 GetSymbolWaveColor(StageState state)
		{
			switch (state)
			{
				case StageState.Cleared:
					return UIQuestMapSymbol.clearWaveColor;

				case StageState.Current:
					return UIQuestMapSymbol.currentWaveColor;

				case StageState.Still:
					return Color.black;
			}
			return Color.black;
		}

	    public void UpdateChestSate()
	    {
	        //宝箱
	        Noraneco.Master.StoryEpisode.Element masterEpisode =	chapter.episodes[0].masterStoryEpisode;
	        // A reward id of 0 or less means no chest, and so does an id that resolves to no
	        // reward record.
	        if (masterEpisode.masterStoryRewardId > 0)
	        {
	            Noraneco.Master.StoryReward.Element masterStoryReward = Noraneco.Master.MasterStoryReward.Get (masterEpisode.masterStoryRewardId);

	            if(masterStoryReward != null)
	            {
	                if (chapter.IsDone())
	                {
	                    if (masterStoryReward.chestType == Noraneco.Master.StoryReward.ChestType.Rare)
	                    {
	                        plateItem.SetChest (StagePlateItem.ChestState.RareOpen);
	                    }
	                    else
	                    {
	                        plateItem.SetChest (StagePlateItem.ChestState.NormalOpen);
	                    }
	                }
	                else
	                {
	                    if (masterStoryReward.chestType == Noraneco.Master.StoryReward.ChestType.Rare)
	                    {
	                        plateItem.SetChest (StagePlateItem.ChestState.RareClose);
	                    }
	                    else
	                    {
	                        plateItem.SetChest (StagePlateItem.ChestState.NormalClose);
	                    }

	                }
	            }
	            else
	            {
	                plateItem.SetChest(StagePlateItem.ChestState.None);
	            }
	        }
	        else
	        {
	            plateItem.SetChest(StagePlateItem.ChestState.None);
	        }
	    }


	    public override void OnChangeDifficulty( StageState state, StageState lineState )
	    {
	        base.OnChangeDifficulty (state, lineState);
	        // The chest state is refreshed after the base handler on every difficulty change.
	        UpdateChestSate ();
	    }

	}
}
