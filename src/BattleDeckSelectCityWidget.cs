namespace Jalsato.Service.Noraneco
{
    public class BattleDeckSelectCityWidget : Common.Widget
    {
        public Common.UIImage cityBg;
        public Common.UIImage cityIcon;
        public Common.UIText cityName;

        /// <summary>
        /// Only the icon is set; the background and name are left untouched.
        /// </summary>
        public void Init(int masterWorldMapCityId)
        {
            string[] sprites = { "cityMapIconEnable_city", "cityMapIconEnable_country", "cityMapIconEnable_harbor" };
            // The id modulo 3 picks the sprite cyclically; for example, id 7 gives 7 % 3 = 1, the
            // country sprite.
            cityIcon.Initialize("single", sprites[masterWorldMapCityId % 3]);
        }
    }
}
