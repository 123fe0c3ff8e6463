// Stand-in for the platform SDK's constants: product and campaign types as the store reports them.
namespace JalsatoGameLib
{
    public static class Constant
    {
        public static class ProductType
        {
            /// <summary>A pack of the premium currency.</summary>
            public const int TYPE_SM_HC = 0;
            /// <summary>A ticket box (a product that issues a ticket).</summary>
            public const int TYPE_SM_TICKET = 1;
        }

        public static class CampaignType
        {
            public const int NONE = 0;
        }
    }
}
