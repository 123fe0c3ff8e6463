/*
 * Holds a reference to the large common window shown when the skill window opens.
 */
using UnityEngine;

using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	/// <summary>
	/// スキルウィンドを開くと出るウィンドウ
	/// </summary>
    public class CharaSkillWindowWidget : Widget
    {
		public CommonWindowLWidget window;
    }
}
