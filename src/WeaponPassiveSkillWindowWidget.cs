/*
 * Holds one CommonWindowLWidget reference for the passive skill window; the class has no logic.
 */
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	public class WeaponPassiveSkillWindowWidget : Widget
	{
		public CommonWindowLWidget window;
	}
}
