/*
 * Builds expedition scene data by resolving its part data from a master story part's id.
 */
using UnityEngine;
using Jalsato.Service.Noraneco.Master;
namespace Jalsato.Service.Noraneco
{
    public class ExpeditionSceneData : QuestSceneData
    {
        public ExpeditionSceneData(StoryPart.Element masterStoryPart)
        {
            // Only the element's id is read; the result is stored in the inherited partData.
            this.partData = StoryUtility.Instance.GetPartDataById(masterStoryPart.id);
        }
    }
}
