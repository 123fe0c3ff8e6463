/*
 * Holds an icon and the possesionNum and requireNum texts for one material list node;
 * UICharaUpgradeMaterialIconList fills only icon.
 */
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	using UnityEngine;

	public class UICharaUpgradeMaterialIconListNode : MonoBehaviour
	{
		public CommonIconWidget icon;
		public UIText possesionNum;
		public UIText requireNum;
	}
}
