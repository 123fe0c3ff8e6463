/*
 * Keeps one static instance that maps string keys to effect parameters. CreateInstance makes it
 * only if none exists, and DestroyInstance clears it, so GetInstance returns null before creation
 * and after destruction.
 */
using UnityEngine;

using System.Collections.Generic;

namespace Jalsato.Service.Noraneco.Map {
	public class MeshEffectParameterCache {
		private static MeshEffectParameterCache	instance = null;

		private Dictionary<string, EffectParameter> cache = new Dictionary<string, EffectParameter>();

		public MeshEffectParameterCache() {
		}

		public static void CreateInstance() {
			if( instance == null ) {
				instance = new MeshEffectParameterCache();
			}
		}

		public static MeshEffectParameterCache GetInstance() {
			return instance;
		}

		public static void DestroyInstance() {
			if( instance != null ) {
				instance.Destroy();
				instance = null;
			}
		}

		public bool TryGetValue( string key, out EffectParameter param ) {
			param = null;
			return cache.TryGetValue( key, out param );
		}

		public void Cache( string key, EffectParameter param ) {
			// Null or empty keys and null parameters are ignored. A repeated key overwrites the
			// earlier parameter.
			if( key != null && key != string.Empty && param != null ) {
				cache[ key ] = param;
			}
		}

		private void Destroy() {
		}
	}
}
