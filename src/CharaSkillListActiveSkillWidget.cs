using UnityEngine;

using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	/// <summary>
	/// dummyなのでxmlにはスキルの値がバインドしていないため紐
	/// づかないのでコード上でやってます
	/// </summary>
    public class CharaSkillListActiveSkillWidget: Widget
    {
		/// <summary>
		/// アクティブスキル名
		/// </summary>
		public UIText skillName;

		/// <summary>
		/// スキルの内容
		/// </summary>
		public UIText skillDescription;

		/// <summary>
		/// アクティブスキルの内容設定
		/// </summary>
		public void SetActiveSkill(string name, string description)
		{
			// Text is set here in code because the dummy layout binds no skill values.
			this.skillName.text = "アクティブスキル名あああああ";
			this.skillDescription.text = "スキルの説明ああああああああああああああああ";
		}
    }
}
