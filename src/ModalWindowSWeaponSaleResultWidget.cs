/*
 * Shows the result of a weapon sale. Init writes the price with the "N0" format and sets a
 * localized description. The ok button is not wired here.
 */
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{
	public class ModalWindowSWeaponSaleResultWidget : Jalsato.Service.Common.Widget
	{
		public CommonButtonWidget ok;

		public Jalsato.Service.Common.UIImage footerLine;

		public Jalsato.Service.Common.UIText resultScValue;

		public Jalsato.Service.Common.UIText resultScLabel;

		public UnityEngine.RectTransform resultSc;

		public Jalsato.Service.Common.UIText description;

		public void OnEntryAnimation()
		{
			base.GetComponent<UnityEngine.Animator>().Play("ShowStart");
		}

		public void OnExitAnimation()
		{
			base.GetComponent<UnityEngine.Animator>().Play("HideStart");
		}

		public void Init(int price)
		{
			// "N0" adds culture-dependent group separators and no decimals. For example, 12345
			// becomes "12,345" under an English culture.
			this.resultScValue.text = price.ToString("N0");
			this.description.text = MasterText.Localize("ui_weaoin_sale_result_description");
		}
	}
}
