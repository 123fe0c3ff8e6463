/*
 * Empty Widget subclass that adds no fields or behaviour.
 */
using UnityEngine;

using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	public class GuildLineWidget : Widget
	{
		
	}
}
