/*
 * Holds inspector references for a guild chat panel: a comment form, message templates for the
 * player, other members and an operator, the scrolling list, a badge with a count, and an
 * open/close button. It has no behaviour of its own.
 */
using Jalsato.Service.Common;
using UnityEngine;
using UnityEngine.UI;

namespace Jalsato.Service.Noraneco
{
	public class GuildChatWidget : Widget
	{
		public UIImage bg;

		public UIText commentValue;

		public RectTransform form;

		public UIImage otherBg;

		public UIText otherComment;

		public UIText otherTime;

		public UIText otherName;

		public CommonIconWidget otherCharaIcon;

		public UIButton chatOther;

		public UIImage operatorBg;

		public UIText operatorComment;

		public UIText operatorTime;

		public UIButton chatOperator;

		public UIImage selfBg;

		public UIText selfComment;

		public UIText selfTime;

		public UIText selfName;

		public CommonIconWidget selfCharaIcon;

		public UIButton chatSelf;

		public RectTransform listContainer;

		public UIScrollView list;

		public UIText badgeNum;

		public UIImage badge;

		public UIButton openClose;
	}
}
