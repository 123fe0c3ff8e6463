/*
 * Asks the player to confirm an entered birthday and, on OK, reports whether they are under 20
 * along with the date as text.
 */
using System;
using Jalsato.Service.Common;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
	public class ModalWindowSBirthdayConfirmWidget : Widget
	{
		public CommonButtonWidget ok;
		public CommonButtonWidget cancel;
		public UIImage footerLine;
		public UIImage frame;
		public UIText birthdayValue;
		public UIText attention;
		public UIText description;

		public void OnEntryAnimation()
		{
			GetComponent<Animator>().Play("ShowStart");
		}

		public void OnExitAnimation()
		{
			GetComponent<Animator>().Play("HideStart");
		}

		public void Init(int year, int month, int day, Action<bool,string> onOk, Action onNo)
		{
			this.birthdayValue.text = string.Format( "{0}年{1}月{2}日", year, month, day );

			this.ok.button.onUpAction = () =>
				{
					this.Decide(year, month, day, onOk);
				};
			this.cancel.button.onUpAction = onNo;
		}

		void Decide(int year, int month, int day, Action<bool,string> action)
		{
			// An impossible date, such as day 31 in a 30-day month, makes this constructor throw.
			// Age is measured against server UTC time. The sent string is zero-padded, so 1990, 3,
			// 7 becomes 1990-03-07.
			DateTime birthday = new DateTime (year, month, day);
			DateTime utcNow = ServerTime.ToUtcDateTime();
			int age = UIUtility.GetAge (birthday, utcNow);
			bool isUnder20 =  age < 20;
			string send = string.Format("{0:0000}-{1:00}-{2:00}", year, month, day);

			if( action != null )
			{
				action( isUnder20, send );
			}
		}
	}
}
