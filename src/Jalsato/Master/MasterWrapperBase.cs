/*
 * Indexes rows from a ScriptableObject by each row's GetKey and offers static lookups on them.
 * SetData makes its wrapper the static instance for that generic combination, fills the dictionary
 * and then calls OnLoad. Get and GetAll warn and return null before SetData or after Destroy.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using System;

namespace Jalsato.Master {

public class MasterBase<T> : ScriptableObject, IEnumerable<T> {
	public List<T> list = new List<T>();
	IEnumerator<T> IEnumerable<T>.GetEnumerator() {
		return (IEnumerator<T>)list.GetEnumerator();
	}
	IEnumerator IEnumerable.GetEnumerator() {
		return (IEnumerator)list.GetEnumerator();
	}
}

/// <summary>
/// A table whose callers look rows up on the table type itself (Master.Object.Get(id)): the static
/// members reach the wrapper that SetData registered for this table.
/// </summary>
public class MasterBase<S, T, K> : MasterBase<T> where S : MasterBase<T> where T : class, IMasterElement<K> {
	public static MasterWrapperBase<S, T, K> instance { get { return MasterWrapperBase<S, T, K>.instance; } }

	public static Dictionary<K, T> GetAll() {
		return MasterWrapperBase<S, T, K>.GetAll();
	}

	public static T Get(K key) {
		return MasterWrapperBase<S, T, K>.Get(key);
	}
}

public abstract class MasterWrapperBase<T, E, K> : IEnumerable<E>, IMasterWrapper where T : MasterBase<E>, IEnumerable<E> where E : class, IMasterElement<K>{
	public T master;
	private Dictionary<K, E> dictionary = new Dictionary<K, E>();

	public Type GetMasterType() {
		return typeof(T);
	}

	public void SetData(ScriptableObject data) {
		// Set before the rows are read, so static lookups made from OnLoad already reach this
		// wrapper; a later SetData of the same type replaces it.
		instance = this;
		master = data as T;
		dictionary.Clear();
		foreach(var element in master) {
			var key = element.GetKey();
			// Duplicate keys only log a warning, and the later row wins: two rows with key 1 leave
			// the second.
			if(dictionary.ContainsKey(key)) {
				Debug.LogWarning("dupulicated key: " + key);
			}
			dictionary[key] = element;
		}

		OnLoad();
	}

	public static MasterWrapperBase<T, E, K> instance { get; protected set; }

	public void Destroy() {
		instance = null;
	}

	protected virtual void OnLoad() {
	}

	public virtual void OnFinishMasterLoad() {}

	public static Dictionary<K, E> GetAll() {
		if(instance == null) {
			Debug.LogWarning(typeof(T).Name + " may not be loaded");
			return null;
		}
		// Hands out the live dictionary, so caller edits change later Get results.
		return instance.dictionary;
	}

	public static E Get(K key) {
		if(instance == null) {
			Debug.LogWarning(typeof(T).Name + " may not be loaded");
			return null;
		}

		E element;
		if(instance.dictionary.TryGetValue(key, out element)) {
			return element;
		} else {
			// An absent key gives null with no warning.
			return null;
		}
	}

	public IEnumerator<E> GetEnumerator() {
		// Walks the asset's list in order, so duplicate rows dropped from the dictionary still
		// appear here.
		return master.GetEnumerator();
	}

	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
		return master.GetEnumerator();
	}
}

}
