/*
 * Holds references for one guild list row: the backgrounds, visit button, member count, style,
 * leader, points, name, rank icon, rank digit texts and rank images. It declares no methods, so it
 * only exposes these references to whatever fills them.
 */
using UnityEngine;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	public class GuildListItemWidget : Widget
	{
		public UIImage rankUnitBgSelf;
		public UIImage rankUnitBgOther;
		public UIImage rankUnitBg3;
		public UIImage rankUnitBg2;
		public UIImage rankUnitBg1;
		public RectTransform rankUnitBg;
		public CommonButtonWidget visit;
		public UIText guildMemberNumValue;
		public UIText guildMemberNumLabel;
		public RectTransform guildMemberNum;

		public UIText guildStyleValue;
		public UIText guildStyleLabel;
		public RectTransform guildStyle;
		public UIText guildMasterValue;
		public UIText guildMasterLabel;
		public RectTransform guildMaster;
		public UIImage rankUnitLine;
		public UIText pt;
		public UIText guildPointValue;
		public RectTransform guildPoint;
		public UIText guildName;

		public GuildRankIconWidget rankIcon;
		public UIText rankNumDigit10000;
		public UIText rankNumDigit1000;
		public UIText rankNumDigit100;
		public UIText rankNumDigit10;
		public UIText rankNumDigit1;
		public UIImage rankNum3;
		public UIImage rankNum2;
		public UIImage rankNum1;
		public RectTransform rankNum;


	}
}
