#pragma warning disable 162
#pragma warning disable 219
#pragma warning disable 414
namespace Jalsato.Service.Noraneco.Master
{
    /// <summary>
    /// Master table of id records, each with a range and a category string, keyed by id.
    /// </summary>
    public class Id : Jalsato.Master.MasterBase<Id.Element>
    {
        [System.Serializable]
        public class Element : Jalsato.Master.IMasterElement<int>
        {
            public int id;
            public int range;
            public string category;
            public int GetKey()
            {
                return this.id;
            }
        }
    }
}
#pragma warning restore 162
#pragma warning restore 219
#pragma warning restore 414
