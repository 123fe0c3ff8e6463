/*
 * Holds every reference for a city attack confirmation dialog: held and cost AP values with their
 * titles, an attention text and a shortage text, the target city's property, level and HP, a
 * nation name, before and after texts, an info image, and yes and no buttons that each have a
 * separate caption text.
 */
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	public class CityAttackConfirmAttackConfirmWidget : Widget
	{
		public UIText cityAttackConfirmHaveApValue;

		public UIText cityAttackConfirmHaveApTitle;

		public UIText cityAttackConfirmCostApValue;

		public UIText cityAttackConfirmCostApTitle;

		public UIText cityAttackConfirmAttention;

		public UIText cityAttackConfirmShortage;

		public UIText cityAttackConfirmCityPropertyValue;

		public UIText cityAttackConfirmCityPropertyTitle;

		public UIText cityAttackConfirmCityLvValue;

		public UIText cityAttackConfirmCityLvTitle;

		public UIText cityAttackConfirmCityHpValue;

		public UIText cityAttackConfirmCityHpTitle;

		public UIText cityAttackConfirmNationName;

		public UIText cityAttackConfirmCityAfter;

		public UIText cityAttackConfirmCityBefore;

		public UIImage cityAttackConfirmInfo;

		public UIText cityAttackConfirmNoButton;

		public UIButton cityAttackConfirmNo;

		public UIText cityAttackConfirmYesButton;

		public UIButton cityAttackConfirmYes;

		public UIText cityAttackConfirmTitle;
	}
}
