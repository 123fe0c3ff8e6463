#pragma warning disable 162
#pragma warning disable 219
#pragma warning disable 414
namespace Jalsato.Service.Noraneco.Master
{
    public class ItemShop : Jalsato.Master.MasterBase<ItemShop, ItemShop.Element, int>
    {
        [System.Serializable]
        public class Element : Jalsato.Master.IMasterElement<int>
        {
            public int id;
            public int masterItemId;
            public int quantity;
            public int overwrite;
            public string description;
            public int priority;
            /// <summary>
            /// The window bounds are stored as strings and are not parsed here.
            /// </summary>
            public string openAt;
            public string closeAt;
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
