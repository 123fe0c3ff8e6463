/*
 * Extension methods on Transform that destroy all child objects or reset local position, rotation
 * and scale; both return the same transform so calls can be chained.
 */
namespace Jalsato.Service.Noraneco
{
	using System.Collections.Generic;
	using UnityEngine;

	public static class TransformEx
	{
		public static Transform Clear(this Transform transform)
		{
			// transform.DetachChildren() をしてしまうと
			// TweenScale などのアニメーションを再生しているときに、
			// _elapsedTime がリセットされないので、
			// Destroy で破棄する

			List<Transform> toClear = new List<Transform>();
			// Children are gathered into a list before any Destroy call; Destroy is deferred to
			// the end of the frame, so the children stay under this transform until then.
			foreach (Transform childTransform in transform)
			{
				toClear.Add(childTransform);
			}
			foreach (Transform target in toClear)
			{
				Object.Destroy(target.gameObject);
			}

			return transform;
		}

		public static Transform ResetLocalTransform(this Transform transform)
		{
			transform.localPosition = Vector3.zero;
			transform.localRotation = Quaternion.identity;
			transform.localScale = Vector3.one;

			return transform;
		}
	}
}
