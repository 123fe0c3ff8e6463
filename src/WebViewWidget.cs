/*
 * Declares an empty Widget subclass; all its behaviour comes from Widget.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{	
	public class WebViewWidget : Widget
	{
	}
}
