/*
 * Master row holding a quest id, a segment id and a tips id. It is keyed by its own id, not by the
 * quest or tips id.
 */
using Jalsato.Master;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco.Master
{
    public class QuestTips : MasterBase<QuestTips.Element> {

        [System.Serializable]
        public class Element : IMasterElement<int>
        {
            public int id;		
		    public int masterQuestId;
		    public int segmentId;
		    public int masterTipsId;

            public int GetKey()
            {
                return id;
            }
        }

    }
}
