/*
 * An empty widget type that adds nothing to its base Widget class.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	public class MovieWidget : Jalsato.Service.Common.Widget
	{

	}
}
