/*
 * Declares a widget type that adds no members to Widget.
 */
using UnityEngine;
using Jalsato.Service.Common;
using Jalsato.Service;

namespace Jalsato.Service.Noraneco
{
	public class ExpeditionTeamListWidget : Widget 
	{
	}
}
