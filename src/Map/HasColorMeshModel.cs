/*
 * Swaps the meshes of a building's eligible renderers between copies whose vertex colors carry a
 * fixed red level, so the shader can show that level without changing materials. Copies are built
 * once per prefix and mesh-object name and kept in a static cache shared by all instances until
 * DestoryMeshes destroys and clears them. CreateDamageColorMeshes fills the cache and puts each
 * target on the zero-red copy. SetAdditionalGradation then maps the flash gradation onto a cached
 * level and swaps meshes only when the level changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Jalsato.Service.Noraneco.Map
{
	/// <summary>
	/// ObjectModelに色情報を持つメッシュを生成する機能を追加するContext
	/// </summary>
	public class HasColorMeshModel : BuildingModel
	{
		private float prevRedValue = 0f;
		private List<MeshFilter> changeColorTargets = new List<MeshFilter>();
		/// <summary>
		/// Keyed first by prefix plus MeshFilter name, then by red level; instances with the same
		/// key share the same mesh objects.
		/// </summary>
		static private Dictionary<string, Dictionary<float, Mesh>> damegeColorMeshes = new Dictionary<string, Dictionary<float, Mesh>>();
		private string meshKeyPrefix = string.Empty;

		/// <summary>
		/// Destroys every cached mesh and empties the cache, so the next CreateDamageColorMeshes
		/// call rebuilds them.
		/// </summary>
		static public void DestoryMeshes()
		{
			foreach (var item in damegeColorMeshes)
			{
				foreach (var mesh in item.Value)
				{
					UnityEngine.Object.Destroy(mesh.Value);
				}
			}
			damegeColorMeshes.Clear();
		}

		/// <summary>
		/// 建物が持つShaderで光の値を変更できるようにする。
		/// CloneでModelをGameObject化した後にコールすること。
		/// </summary>
		public void CreateDamageColorMeshes(string prefix)
		{
			meshKeyPrefix = prefix;
			if(bodyRenderers == null)
			{
				return;
			}

			for(int i=0; i<bodyRenderers.Count; i++)
			{
				// Only renderers whose shader name passes IsBuildingModelShaderName get color
				// meshes.
				if(bodyRenderers[i].sharedMaterial != null &&
					bodyRenderers[i].sharedMaterial.shader != null &&
					bodyRenderers[i].gameObject != null &&
					IsBuildingModelShaderName(bodyRenderers[i].sharedMaterial.shader.name))
				{
					CreateDamageColorMesh(bodyRenderers[i].gameObject.GetComponent<MeshFilter>());
				}
			}
		}

		private void CreateDamageColorMesh(MeshFilter meshFilter)
		{
			if(meshFilter == null)
			{
				return;
			}

			changeColorTargets.Add(meshFilter);

			Dictionary<float, Mesh> meshes = null;
			// An unnamed filter falls back to the bare prefix.
			var key = meshKeyPrefix;
			//　key値を生成
			if(!string.IsNullOrEmpty(meshFilter.name))
			{
				key = meshKeyPrefix + meshFilter.name;
			}

			if(!damegeColorMeshes.TryGetValue(key, out meshes))
			{
				meshes = new Dictionary<float, Mesh>();
				// Shader上で Color-Red は 0.0 がデフォルトで死亡で 1.0
				// 5段階の値に対応するMeshを生成
				for (int i=8; i >= 0; i -= 2)
				{
					// i = 8, 6, 4, 2, 0 gives levels 0.8, 0.6, 0.4, 0.2 and 0.0; the first filter
					// seen for a key supplies the geometry.
					float red = (float)i/10f;
					Mesh mesh = CreateColorMesh(new Color(red, 0.0f, 0.0f, 0.0f), meshFilter.mesh);
					meshes.Add(red, mesh);
				}
				damegeColorMeshes[key] = meshes;
			}

			// デフォルトの0.0f のMesh を meshFilter に再設定する
			Mesh deafutMesh;
			if(meshes.TryGetValue(0.0f, out deafutMesh))
			{
				meshFilter.mesh = deafutMesh;
				// Recording level 0 lets SetAdditionalGradation skip a swap when the level is
				// unchanged.
				prevRedValue = 0f;
			}
		}

		private Mesh CreateColorMesh(Color col, Mesh refMesh)
		{
			Mesh llMesh = new Mesh();
			int vertexNum = refMesh.vertices.Length;
			
			Color[] llColors = new Color[vertexNum];
			for (int i = vertexNum - 1; i >= 0; i--)
			{
				llColors[i] = col;
			}
			
			// Only positions, triangles and UVs are copied from the reference mesh.
			llMesh.vertices = refMesh.vertices;
			llMesh.triangles = refMesh.triangles;
			llMesh.uv = refMesh.uv;
			llMesh.colors = llColors;

			return llMesh;
		}

		/// <summary>
		/// Does nothing, so only the gradation affects this model.
		/// </summary>
		protected override void SetAdditionalColor(Color color)
		{
			
		}

		protected override void SetAdditionalGradation(float gradation)
		{
			// Gradation 1 scales to 0.8 and maps to level 0.8, while gradation 0.2 scales to 0.16
			// and maps to 0.2. A value of 0 or less maps to 0.
			gradation *= 0.8f;
			float toRed = 0f;
			if(gradation > 0.6f)
			{
				toRed = 0.8f;
			}
			else if(gradation > DAMAGE_COLOR_DURATION)
			{
				toRed = 0.6f;
			}
			else if(gradation > 0.2f)
			{
				toRed = DAMAGE_COLOR_DURATION;
			}
			else if(gradation > 0.0f)
			{
				toRed = 0.2f;
			}

			// 変更なしの場合は何もしない
			if(prevRedValue == toRed)
			{
				return;
			}

			for (int i=changeColorTargets.Count-1; i >= 0; --i)
			{
				var key = changeColorTargets[i].name;

				Dictionary<float, Mesh> meshes = null;

				if (damegeColorMeshes.TryGetValue(meshKeyPrefix + key, out meshes))
				{
					Mesh mesh;
					if(meshes.TryGetValue(toRed, out mesh))
					{
						changeColorTargets[i].mesh = mesh;
					}
				}
			}
			prevRedValue = toRed;
		}

		public override void OnDestroy()
		{
			base.OnDestroy();
			if(GameMain.IsQuit)
			{
				return;
			}

			if(changeColorTargets != null)
			{
				for (int i=changeColorTargets.Count-1; i >= 0; --i)
				{
					if(changeColorTargets[i] != null)
					{
						// Detaches each filter's cached mesh; the meshes themselves stay cached
						// until DestoryMeshes.
						changeColorTargets[i].mesh = null;
					}
				}
			}
		}
	}//HasColorMeshModel
}//Jalsato.Service.Noraneco.Map
