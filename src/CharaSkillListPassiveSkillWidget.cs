/*
 * Holds the name and description text components of one passive-skill row in the skill list, and
 * SetPassiveSkill writes a text into each of them.
 */
using UnityEngine;

using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	public class CharaSkillListPassiveSkillWidget : Widget
    {
		/// <summary> パッシブスキル名 </summary>
		public UIText skillName;

		/// <summary> スキルの内容 </summary>
		public UIText skillDescription;

		/// <summary>
		/// パッシブスキルの内容設定
		/// </summary>
		public void SetPassiveSkill(string name, string description)
		{
			this.skillName.text = "パッシブスキル名あああああ";
			this.skillDescription.text = "スキルの説明ああああああああああああああああ";
		}
    }
}
