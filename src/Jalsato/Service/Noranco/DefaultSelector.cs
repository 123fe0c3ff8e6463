/*
 * On Start, scrolls the attached ScrollRect vertically to position, where 0 is the bottom and 1
 * the top.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalsato.Service.Noranco
{
	public class DefaultSelector : MonoBehaviour
	{
		public float position;
		ScrollRect sr;
		
		void Start()
		{
			sr = GetComponent<ScrollRect>();
			sr.verticalNormalizedPosition = position;
		}
	}
}
