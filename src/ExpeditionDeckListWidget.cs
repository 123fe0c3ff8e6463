using UnityEngine;
using Jalsato.Service.Common;
using Jalsato.Service;
using unitychan.Jalsato.Service.Noraneco;

namespace Jalsato.Service.Noraneco
{
	/// <summary>
	/// Marker widget with no members.
	/// </summary>
	public class ExpeditionDeckListWidget : Widget 
	{
	}
}
