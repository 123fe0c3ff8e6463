/*
 * Holds references for the character skill list window: name text and icon, a scroll view with its
 * content container and scrollbar, and one active and one passive skill row.
 */
using UnityEngine;

using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	/// <summary>
	/// キャラの武器スキル一覧ウィンドウ
	/// </summary>
    public class CharaSkillListWidget : Widget
    {
		public UIText				charaName;
		public UIScrollView			scrollView;
		public RectTransform		scrollContainer;
		public GameObject			scrollbar;
		public CommonIconWidget		charaIcon;
		public CharaSkillListActiveSkillWidget		activeSkill;
		public CharaSkillListPassiveSkillWidget		passiveSkill;
    }
}
