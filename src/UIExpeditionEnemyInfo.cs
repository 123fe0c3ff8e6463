/*
 * Holds Inspector references for a boss information panel and has no behaviour of its own.
 */
using UnityEngine;

using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{
public class UIExpeditionEnemyInfo : MonoBehaviour {
	public UIText bossName;
	public UIText bossLabel;
	public UIGauge hpGauge;
	public CommonIconWidget bossIcon;
	public UIText description;
}
}
