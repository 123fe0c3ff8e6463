/*
 * Builds main story scene data by resolving its part data from a master story part's id.
 */
using Jalsato.Service.Noraneco.Master;
using UnityEngine;
namespace Jalsato.Service.Noraneco
{
    public class MainStorySceneData : QuestSceneData
    {
        public MainStorySceneData(StoryPart.Element masterStoryPart)
        {
            // This is the same id lookup ExpeditionSceneData performs; only the two class types
            // differ.
            this.partData = StoryUtility.Instance.GetPartDataById(masterStoryPart.id);
        }
    }
}
