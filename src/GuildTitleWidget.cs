/*
 * Title bar widget whose Set method writes the given text into its title label.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
    public class GuildTitleWidget : Widget
    {
		public UIImage titleBg;
		public UIText titleVaule;
		public UIImage titleIcon;

		public GuildTitleWidget()
		{}
		public void Set(string text)
		{
			this.titleVaule.text = text;
		}
    }
}
