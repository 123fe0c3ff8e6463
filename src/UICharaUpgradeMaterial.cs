/*
 * Holds three parallel slots, each made of an icon, a required-count text and a background image,
 * matched by the suffixes 1 to 3; there is no logic.
 */
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	using UnityEngine;

	public class UICharaUpgradeMaterial : MonoBehaviour
	{
		public CommonIconWidget icon1;
		public CommonIconWidget icon2;
		public CommonIconWidget icon3;

		public UIText requireNum1;
		public UIText requireNum2;
		public UIText requireNum3;

		public UIImage bgImage1;
		public UIImage bgImage2;
		public UIImage bgImage3;
	}
}
