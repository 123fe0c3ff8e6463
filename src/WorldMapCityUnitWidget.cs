/*
 * Holds references for a world map city: base and effect images, a nation icon, an HP gauge with
 * its bar and shadow, a name text and an icon button, with no behaviour.
 */
using UnityEngine;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Noraneco.GameData;

namespace Jalsato.Service.Noraneco
{
	public class WorldMapCityUnitWidget : Widget
	{
		public UIImage worldMapCityBase;
		public UIImage worldMapCityEffect;
		public UIImage worldMapNationIcon;
		public UIImage worldMapCityHpGaugeShadow;
		public UIImage worldMapCityHpBar;
		public UIGauge worldMapCityHp;
		public UIText worldMapCityName;
		public UIButton worldMapCityIconButton;
	}
}
