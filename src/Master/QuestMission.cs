/*
 * Master row pairing a quest mission id with its description text, keyed by id through GetKey.
 */
using Jalsato.Master;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco.Master
{
    public class QuestMission : MasterBase<QuestMission, QuestMission.Element, int> {

        [System.Serializable]
        public class Element : IMasterElement<int>
        {
            public int id;
            public string description;

            public int GetKey()
            {
                return id;
            }
        }

    }
}
