/*
 * Creates a named GameObject under the given parent with component T added. It sets local position
 * to zero and local scale to one, and returns the component.
 */
using UnityEngine;

namespace Jalsato.Service.Noraneco.Map
{
	public class Factory<T> where T : MonoBehaviour
	{
		public static T Create(string name, GameObject parent)
		{
			T model;
			GameObject gameObject = new GameObject(name);
			model = gameObject.AddComponent<T>();
			gameObject.transform.SetParent(parent.transform, false);
			gameObject.transform.localPosition = Vector3.zero;
			gameObject.transform.localScale = Vector3.one;
			return model;
		}
	}
}
