#pragma warning disable 162
#pragma warning disable 219
#pragma warning disable 414
namespace Jalsato.Service.Noraneco.Master
{
    public class HugeBoss : Jalsato.Master.MasterBase<HugeBoss.Element>
    {
        [System.Serializable]
        public class Element : Jalsato.Master.IMasterElement<int>
        {
            public int id;
            public string name;
            /// <summary>
            /// element is a plain int, not ElementType, so a row and the enum agree only when their
            /// numbers match.
            /// </summary>
            public int element;
            public int GetKey()
            {
                return this.id;
            }
        }

        public enum ElementType
        {
            None = 0,
            Fire = 1,
            Water = 2,
            Thunder = 3,
            Plant = 4,
            Light = 5,
            Dark = 6,
        }
    }
}
#pragma warning restore 162
#pragma warning restore 219
#pragma warning restore 414
