using Jalsato.Master;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco.Master
{
    /// <summary>
    /// Links a mission to a mission or quest that must come first before it is shown.
    /// </summary>
    public class MissionRevealCondition : MasterBase<MissionRevealCondition.Element> {

        [System.Serializable]
        public class Element : IMasterElement<int>
        {
            public int id;
            public int masterMissionId;
            public int conditionMissionId;
            public int conditionQuestId;

            public int GetKey()
            {
                return id;
            }
        }

    }
}
