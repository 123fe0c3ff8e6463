#pragma warning disable 162
#pragma warning disable 219
#pragma warning disable 414
namespace Jalsato.Service.Noraneco.Master
{
    public class Item : Jalsato.Master.MasterBase<Item, Item.Element, int>
    {
        [System.Serializable]
        public class Element : Jalsato.Master.IMasterElement<int>
        {
            public int id;
            public string name;
            public string description;
            public string icon;
            public Item.Type type;
            public Item.Category category;
            public int rarity;
            public int masterObjectId;
            public int maxLevel;
            public int GetKey()
            {
                return this.id;
            }
        }

        /// <summary>
        /// Neither enum has a member at 0, so a default or missing value matches none of the listed
        /// names.
        /// </summary>
        public enum Category
        {
            CharacterEnhanceMaterial = 10,
            CharacterEvolveMaterial = 11,
            WeaponEvolveMaterial = 20,
            BoostItem = 30,
            CharacterGachaTicket = 40,
            WeaponGachaTicket = 50,
        }

        public enum Type
        {
            Material = 5,
            Consumable = 6,
            Event = 7,
        }
    }
}
#pragma warning restore 162
#pragma warning restore 219
#pragma warning restore 414
