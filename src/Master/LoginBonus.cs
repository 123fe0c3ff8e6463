#pragma warning disable 162
#pragma warning disable 219
#pragma warning disable 414
namespace Jalsato.Service.Noraneco.Master
{
    public class LoginBonus : Jalsato.Master.MasterBase<LoginBonus, LoginBonus.Element, int>
    {
        [System.Serializable]
        public class Element : Jalsato.Master.IMasterElement<int>
        {
            public int id;
            public LoginBonus.Type type;
            public int requirement;
            public LoginBonus.Category category;
            public int quantity;
            public int rewardId;
            public string mainRewardMasterTextId;
            public int masterObjectId;
            public string backgroundAssetName;
            public string masterTextId;
            public string openAt;
            public string closeAt;
            public int GetKey()
            {
                return this.id;
            }
        }

        /// <summary>
        /// Category and Type both start at 1 and have no zero member, so a default value matches no
        /// listed name.
        /// </summary>
        public enum Category
        {
            Sc = 1,
            Hc = 2,
            Item = 3,
            Weapon = 4,
            Character = 5,
            Material = 6,
        }

        public enum Type
        {
            Beginner = 1,
            Week = 2,
            Total = 3,
            Special1 = 4,
            Special2 = 5,
            Special3 = 6,
        }
    }
}
#pragma warning restore 162
#pragma warning restore 219
#pragma warning restore 414
