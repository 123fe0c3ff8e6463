/*
 * Holds the two text labels, name and description, used for a weapon's passive skill.
 */
using UnityEngine;
using Jalsato.Service.Common;
using Jalsato.Service;
using Jalsato.Service.Noraneco;
using Jalsato.Service.Noraneco.Master;
using UnityEngine.UI;

namespace Jalsato.Service.Noraneco
{
	public class CommonWeaponPassiveSkillWidget : Widget 
	{
		//UnityからテキストのUI渡す予定
		public UIText skillName;
		public UIText skillDescription;

		public void SetPassiveSkill(string name, string description)
		{
			skillName.text = "ここにパッシブスキル名が入る";
			skillDescription.text = "ここにスキルの説明が入る";
		}
	}
}
