/*
 * An empty component that runs in edit mode and does nothing on Start.
 */
using UnityEngine;
using UnityEngine.UI;
using Izanagi;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	[ExecuteInEditMode]
	public class UILoader : MonoBehaviour 
	{
		// Use this for initialization
		void Start () 
		{
		}
	}
}
