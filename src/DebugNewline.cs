/*
 * Empty component with no fields or methods of its own.
 */
using UnityEngine;

namespace Jalsato.Service.Noraneco {
	public class DebugNewline : MonoBehaviour {
	}
}
