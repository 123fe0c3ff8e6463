#pragma warning disable 162
#pragma warning disable 219
#pragma warning disable 414
namespace Jalsato.Service.Noraneco.Master
{
    public class LoadingTips : Jalsato.Master.MasterBase<LoadingTips.Element>
    {
        [System.Serializable]
        public class Element : Jalsato.Master.IMasterElement<int>
        {
            public int id;
            public int masterEpisodeId;
            public int battleAfter;
            public int priority;
            public LoadingTips.Type type;
            public int masterId;
            public string title;
            public string description;
            public int assetId;
            public int GetKey()
            {
                return this.id;
            }
        }

        public enum Type
        {
            /// <summary>
            /// Type starts at 0, so a row with no type value reads as Character.
            /// </summary>
            Character = 0,
            World = 1,
            Tips = 2,
            Extra = 3,
        }
    }
}
#pragma warning restore 162
#pragma warning restore 219
#pragma warning restore 414
