/*
 * Lets the player pick a birthday from year, month and day dropdowns, then passes the three
 * numbers to the OK callback. Init fills the year list and wires the buttons, and Decide reads the
 * selections.
 */
using System;
using System.Collections.Generic;
using Jalsato.Service.Common;
using Jalsato.Service.Noranco;
using UnityEngine;
using UnityEngine.UI;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{
	public class ModalWindowSBirthdayInputWidget : Widget
	{
		public CommonButtonWidget ok;
		public CommonButtonWidget cancel;
		public UIImage footerLine;
		public UIButton changeDay;
		public UIText dayLabel;
		public UIText dayValue;
		public UIButton changeMonth;
		public UIText monthLabel;
		public UIText monthValue;
		public UIButton changeYear;
		public UIText yearLabel;
		public UIText yearValue;
		public RectTransform inputButtons;
		public UIText description;
		public Dropdown birthYear;
		public Dropdown birthMonth;
		public Dropdown birthDay;
		Vector2 yearPos;

		public void OnEntryAnimation()
		{
			GetComponent<Animator>().Play("ShowStart");
		}

		public void OnExitAnimation()
		{
			GetComponent<Animator>().Play("HideStart");
		}
		
		public void Init(Action<int, int, int> onOk, Action onNo)
		{
			this.description.text = MasterText.Localize("gem_purchase_description_0011");
			DateTime utcNow = ServerTime.ToUtcDateTime();
			int startYear = 1900;
			int endYear = utcNow.Year;
			// Years 1900 through the current server UTC year are appended to whatever options the
			// dropdown already holds, and the index of 1990 becomes the default.
			List<Dropdown.OptionData> yearList = this.birthYear.options;
			Dropdown.OptionData option = null;
			int defaultIndex = 0;
			int i = 0;
			for (int j = startYear; j <= endYear; j++)
			{
				option = new Dropdown.OptionData();
				option.text = j.ToString();
				yearList.Add(option);
				if (j == 1990)
				{
					defaultIndex = i;
				}
				i++;
			}
			this.birthYear.value = defaultIndex;
			this.birthYear.Select();
			this.birthYear.RefreshShownValue();
			// The template's DefaultSelector gets 1 for the first year and falls toward 0 for the
			// last. With a 100-year span, index 90 gives 1 - 90/100 = 0.1. The listener below
			// recomputes it whenever the selection changes.
			this.birthYear.template.GetComponent<DefaultSelector>().position = 1.0f - (float)defaultIndex / ((float)endYear - (float)startYear);
			this.ok.button.onUpAction = () =>
				{
					this.Decide(onOk);
				};
			this.birthYear.onValueChanged.AddListener((index)=>
				{
					this.birthYear.template.GetComponent<DefaultSelector>().position = 1.0f - (float)index / ((float)endYear - (float)startYear);
				});
			this.cancel.button.onUpAction = onNo;
		}

		void Decide(Action<int, int, int> onOk)
		{
			// Each value is parsed from the selected option's text, so every option in the three
			// dropdowns must be an integer string or int.Parse throws.
			int birthYear = int.Parse(this.birthYear.options[this.birthYear.value].text);
			int birthMonth = int.Parse(this.birthMonth.options[this.birthMonth.value].text);
			int birthDay = int.Parse(this.birthDay.options[this.birthDay.value].text);
			if( onOk != null )
			{
				onOk(birthYear, birthMonth, birthDay);
			}
		}
	}
}
