#pragma warning disable 162
#pragma warning disable 219
#pragma warning disable 414
namespace Jalsato.Service.Noraneco.Master
{
    public class HomeBanner : Jalsato.Master.MasterBase<HomeBanner, HomeBanner.Element, int>
    {
        [System.Serializable]
        public class Element : Jalsato.Master.IMasterElement<int>
        {
            public int id;
            /// <summary>
            /// openAt and closeAt are kept as raw strings, and nothing in this class parses or
            /// compares them.
            /// </summary>
            public string openAt;
            public string closeAt;
            public int priority;
            public HomeBanner.Type type;
            public int masterId;
            public string assetName;
            public HomeBanner.RedirectTo redirectTo;
            public int GetKey()
            {
                return this.id;
            }
        }

        public enum RedirectTo
        {
            /// <summary>
            /// None is 0, so a redirectTo field left at its default value reads as None.
            /// </summary>
            None = 0,
            Gacha,
            Event,
            Story,
            Guild,
            UpgradeWeapon,
            UpgradeChara,
            Expedition,
        }

        public enum Type
        {
            /// <summary>
            /// Type also has None at 0, so an unset type field reads as None rather than as a
            /// banner category.
            /// </summary>
            None = 0,
            Gacha = 1,
            Event = 2,
            Other = 3,
        }
    }
}
#pragma warning restore 162
#pragma warning restore 219
#pragma warning restore 414
