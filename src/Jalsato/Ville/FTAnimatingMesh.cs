/*
 * Plays frame animations by swapping the shared mesh and material of each mesh filter and renderer
 * slot, one slot per FTMesh.Data entry of the chosen mesh name, with meshes loaded through the
 * shared FTMeshResourceCache. When the static caching flag is off, each loaded MeshInfo is counted
 * so it can be unloaded once per load on Refresh or Destroy. Tint requests from SetAddColor and
 * SetMultipleColor are only stored as pending flags and are applied on the next Update, before the
 * base update runs. OnDisable and OnEnable together shift lastAnimationUpdatedTime forward by the
 * time spent disabled.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Jalsato.Ville
{
	public class FTAnimatingMesh : FTMesh {

		/// <summary>
		/// Shared by every instance. While true, PlaySequence neither counts MeshInfos nor destroys
		/// the previous shared mesh, and Refresh keeps loaded meshes.
		/// </summary>
		public static bool IsCachedAllMesh = true;
		public static void SetCachingMeshMode(bool flag)
		{
			FTAnimatingMesh.IsCachedAllMesh = flag;
		}
		
		/// <summary> 
		/// アニメーションの実際のフレームレート.
		/// setter はフレーム補間で特殊な事しているクラスだけ使って下さい
		/// </summary>
		public float interval;
		
		protected bool initialized = false;
		
		/// <summary>
		/// Holds one entry per FTMesh.Data slot, in the same order as meshFilters, and entries may
		/// be null. Entry 0 alone supplies events, the frame number and program objects.
		/// </summary>
		protected List<FrameInfo> current = new List<FrameInfo>();
		
		protected bool isInvoker = false;
		
		protected float lastAnimationUpdatedTime;
		/// <summary>
		/// Created in SetupStart, so it is null until Start or Restart has run.
		/// </summary>
		protected Dictionary<MeshInfo, int> loadedMeshInfos;
		
		protected float frameRateRatio = 1f;
		
		protected bool firstUpdate;
		
		protected HashSet<string> retainEvents;
		
		protected bool isChangeSequence = false;
		
		protected bool isFreeze = false;
		
		protected List<Mesh> changedColorMeshes = new List<Mesh>();

		private float LastActivateTime = 0f;
		
		private bool isDisable;

		protected bool isPlayingSequence { get; private set; }
	
		protected void SetFreeze(bool flag) {
			isFreeze = flag;
		}
	
		protected void Retain(MeshInfo meshInfo) {
			int num;
			// Retaining the same MeshInfo twice stores a count of 2, so ReleaseLoadedMeshes later
			// calls UnloadMesh twice for it.
			if(!loadedMeshInfos.TryGetValue(meshInfo, out num)) {
				num = 0;
			}
			loadedMeshInfos[meshInfo] = num + 1;
		}
	
		protected bool IsRetain(MeshInfo meshInfo) {
			return loadedMeshInfos.ContainsKey(meshInfo);
		}
		
		/// <summary>
		/// Drops the entry whatever its count, without calling UnloadMesh.
		/// </summary>
		protected void Release(MeshInfo meshInfo) {
			if(loadedMeshInfos.ContainsKey(meshInfo)) {
				loadedMeshInfos.Remove(meshInfo);
			}
		}
	
		void ReleaseAll() {
			ReleaseLoadedMeshes();
			ReleaseUsingAsset();
		}

		void ReleaseLoadedMeshes() {
			if(loadedMeshInfos != null) {
					foreach(var info in loadedMeshInfos) {
							var meshInfo = info.Key;
							var count = info.Value;
							for(int i = 0; i < count; ++i) {
								FTMeshResourceCache.SharedInstance().UnloadMesh(meshInfo);
							}
					}
				// A new dictionary is assigned after the loop rather than clearing inside it,
				// because changing a dictionary during foreach throws.
				loadedMeshInfos = new Dictionary<MeshInfo, int>();
			}
		}

		void ReleaseUsingAsset() {
			if(meshRenderers != null) {
				foreach(var renderer_ in meshRenderers) {
					// Materials and meshes that the cache still retains are left to the cache.
					// Only the others are destroyed here.
					if(renderer_ != null && !FTMeshResourceCache.SharedInstance().IsRetained(renderer_.sharedMaterial)) {
						Destroy(renderer_.sharedMaterial);
					}
				}
			}
			if(meshFilters != null) {
				foreach(var filter in meshFilters) {
					if(filter != null && !FTMeshResourceCache.SharedInstance().IsRetained(filter.sharedMesh)) {
						Destroy(filter.sharedMesh);
					}
				}
			}
			if(changedColorMeshes.Count > 0)
			{
				// Destroys the per-renderer mesh copies that the colour updates created.
				for(int i = changedColorMeshes.Count - 1 ; i >= 0 ; --i)
				{
					Destroy(changedColorMeshes[i]);
				}
				changedColorMeshes = new List<Mesh>();
			}
		}
		
		protected void SetInvokerFlag(bool flag) {
			isInvoker = flag;
		}

		public override void Start() {
			// Collections are rebuilt before the base start logic, so a restart begins with empty
			// counts and events.
			SetupStart();
			base.Start();
		}

		public override void Restart() {
			SetupStart();
			base.Restart();
		}

		void SetupStart() {
			current = new List<FrameInfo>();
			loadedMeshInfos = new Dictionary<MeshInfo, int>();
			retainEvents = new HashSet<string>();
		}
		
		public virtual void Refresh() {
			if(IsCachedAllMesh == false){
				ReleaseLoadedMeshes();
			}
			ReleaseUsingAsset();
		}
		public override void Destroy() {
			// Cleared before releasing, so Initialized() reports false from this point on.
			initialized = false;
			ReleaseAll();
			base.Destroy();
		}

		protected override void OnLoad() {
			base.OnLoad();
			initialized = true;
			firstUpdate = true;
		}

		public override void Update() {
			UpdateAddColor();
			UpdateMultipleColor();
			base.Update();
		}
		
		protected override void Awake()
		{
			LastActivateTime = 0f;
			isDisable = false;
			firstUpdate = false;
		}
		
		protected override void OnEnable()
		{
			if(isDisable)
			{
				// For example, being disabled at 10.0s and re-enabled at 12.5s adds 2.5 to
				// lastAnimationUpdatedTime.
				float fadeInTime = Time.realtimeSinceStartup - LastActivateTime;
				lastAnimationUpdatedTime += fadeInTime;
				isDisable = false;
			}
		}

		protected override void OnDisable()
		{
			isDisable = true;
			LastActivateTime = Time.realtimeSinceStartup;
		}
		
		protected override void OnApplicationPause(bool pauseStatus)
		{
			if(pauseStatus) {
				// Only pausing clears retained events. Resuming leaves the set untouched.
				retainEvents.Clear();
			}
			base.OnApplicationPause(pauseStatus);
		}
		
		public void SetFrameRateRatio(float ratio) {
			// Zero or negative ratios are ignored and the previous ratio is kept.
			if(ratio > 0f) {
				frameRateRatio = ratio;
			}
		}
		
		protected void ResetFrameRateRatio() {
			frameRateRatio = 1f;
		}
		
		private bool shouldChangeAddColor = false;
		private Color targetAddColor;
		
		private bool shouldChangeMultipleColor = false;
		private Color targetMultipleColor;
		
		public void SetAddColor(Color c)
		{
			shouldChangeAddColor = true;
			targetAddColor = c;
		}
		
		public void SetMultipleColor(Color c)
		{
			shouldChangeMultipleColor = true;
			targetMultipleColor = c;
		}
		
		private void UpdateAddColor()
		{
			if(shouldChangeAddColor && meshFilters != null)
			{
				// Reading .mesh rather than sharedMesh makes Unity give each filter its own copy,
				// which is why every touched mesh is recorded in changedColorMeshes for later
				// destruction.
				for(int i = meshFilters.Length - 1 ; i >= 0 ; --i)
				{
					if(meshFilters[i].mesh == null)
					{
						continue;
					}

					// The additive colour is packed into UV channels: r and g go into uv3.x and
					// uv3.y, b into uv4.x, and alpha is not stored. The arrays are copies, so they
					// must be assigned back.
					Vector2[] uv3 = meshFilters[i].mesh.uv3;
					Vector2[] uv4 = meshFilters[i].mesh.uv4;
					
					for(int j = uv3.Length - 1 ; j >= 0 ; --j)
					{
						uv3[j].x = targetAddColor.r;
						uv3[j].y = targetAddColor.g;
					}
					
					for(int j = uv4.Length - 1 ; j >= 0 ; --j)
					{
						uv4[j].x = targetAddColor.b;
					}
					
					meshFilters[i].mesh.uv3 = uv3;
					meshFilters[i].mesh.uv4 = uv4;
					changedColorMeshes.Add(meshFilters[i].mesh);
				}
				
				// The flag is cleared after one pass, so each request is applied once. If
				// meshFilters is null, the request stays pending.
				shouldChangeAddColor = false;
			}
		}
		
		private void UpdateMultipleColor()
		{
			if(shouldChangeMultipleColor && meshFilters != null)
			{
				for(int i = meshFilters.Length - 1 ; i >= 0 ; --i)
				{
					if(meshFilters[i].mesh == null)
					{
						continue;
					}
					
					// Overwrites the rgb of every vertex colour with the target and keeps each
					// vertex's own alpha.
					Color[] colors = meshFilters[i].mesh.colors;
					for(int j = colors.Length - 1 ; j >= 0 ; --j)
					{
						colors[j].r = targetMultipleColor.r;
						colors[j].g = targetMultipleColor.g;
						colors[j].b = targetMultipleColor.b;
					}
					meshFilters[i].mesh.colors = colors;
					changedColorMeshes.Add(meshFilters[i].mesh);
				}
				
				shouldChangeMultipleColor = false;
			}
		}
		
		/// <summary>
		/// アニメーションを再生する
		/// sequenceName が指定されている場合、指定されたアニメーションを
		/// 指定されていない場合、デフォルトアニメーションを再生開始する
		/// </summary>
		/// <param name="sequenceName">再生したいアニメーション名</param>
		/// <param name="frameNo">再生開始フレーム</param>
		/// <param name="meshName">再生するメッシュ名</param>
		public virtual void PlaySequence(string sequenceName = null, int frameNo = 0, string meshName = null) {
			if(!isAlive) {
				return;
			}
			// A null name falls back to defaultName, and an explicit name becomes the new default
			// for later calls.
			if(meshName == null) {
				meshName = defaultName;
			} else {
				defaultName = meshName;
			}
			
			FTMesh.Data[] datas = null;
			 
			if(!data.TryGetValue(meshName, out datas)) {
				Debug.LogError("[FTAnimatingMesh] can't find mesh name:" + meshName);
				return;
			}
			
			if(datas[0] == null || datas[0].renderedMesh == null) {
				Debug.LogError("[FTAnimatingMesh] can't find mesh name:" + meshName);
				return;
			}
			
			// Only the first entry sets the timing. For example, a frame rate of 30 gives an
			// interval of about 0.0333 seconds.
			interval = 1f / datas[0].renderedMesh.FrameRate;
			
			current.Clear();
			for(int i = 0; i < (int) datas.Length; ++i) {
				isPlayingSequence = true;
				isChangeSequence = true;
				FTMesh.Data d = datas[i];

				FrameInfo info = d.renderedMesh.GetFrame(sequenceName, frameNo);
				
				d.renderedMesh.SetDefaultSequenceName(sequenceName);
				
				// Added even when null, so that current[i] keeps matching slot i.
				current.Add(info);
				
				if(info == null || info.meshInfo == null || d.material == null) {
					Debug.LogError("[FTAnimatingMesh] mesh null : " + meshName);
					continue;
				}
				
				// Without global caching, the old shared mesh is destroyed unless the cache
				// retains it, and the new MeshInfo is counted so it can be unloaded later.
				if(!IsCachedAllMesh){
					if(!FTMeshResourceCache.SharedInstance().IsRetained(meshFilters[i].sharedMesh)) {
						Destroy(meshFilters[i].sharedMesh);
					}
					Retain(info.meshInfo);
				}

				Mesh mesh = FTMeshResourceCache.SharedInstance().LoadMesh(info.meshInfo);
			
				meshFilters[i].sharedMesh = mesh;
				meshRenderers[i].sharedMaterial = d.material;
				meshRenderers[i].enabled = true;

			}
			
			// Slots beyond the entries of this mesh name are hidden but not cleared.
			for(int i = (int) datas.Length; i < meshRenderers.Length; ++i) {
				meshRenderers[i].enabled = false;
			}
			
			if(current.Count > 0 && current[0] != null) {
				RetainEvents(current[0].events);
			}
		}

		public void Translucence() {
			if(meshFilters == null) {
				return;
			}

			// Each slot gets a new mesh that copies the vertices, uv and triangles of the current
			// one. Vertex rgb is kept and alpha is set to 127/255, about 0.5. Each source mesh is
			// read as having one colour per vertex.
			for(int i = 0; i < meshFilters.Length; ++i) {
				if(meshFilters[i].sharedMesh == null) {
					continue;
				}
				Mesh mesh = new Mesh();
				mesh.vertices = meshFilters[i].sharedMesh.vertices;
				mesh.uv = meshFilters[i].sharedMesh.uv;
				
				Color[] colors = new Color[mesh.vertices.Length];
				for(int j = 0; j < mesh.vertices.Length; ++j) {
					colors[j] = new Color(meshFilters[i].sharedMesh.colors[j].r, meshFilters[i].sharedMesh.colors[j].g, meshFilters[i].sharedMesh.colors[j].b, 127f / 255f);
				}
				mesh.colors = colors;
				mesh.triangles = meshFilters[i].sharedMesh.triangles;

				if(!FTMeshResourceCache.SharedInstance().IsRetained(meshFilters[i].sharedMesh)) {
					Destroy(meshFilters[i].sharedMesh);
				}

				meshFilters[i].sharedMesh = mesh;
			}
			// Freezing after the swap keeps the translucent copies in place.
			isChangeSequence = false;
			isFreeze = true;
		}

		/// <summary>
		/// 現在のシーケンスのフレーム数を返します
		/// </summary>
		public virtual int FrameCount(string sequenceName = null, string meshName = null)
		{
			if(meshName == null) {
				meshName = defaultName;
			}
			FTMesh.Data[] datas = null;
			 
			if(!data.TryGetValue(meshName, out datas)) {
				Debug.LogError("[FTAnimatingMesh] can't find mesh name:" + meshName);
				return 0;    
			}
			// The count comes from the first entry only.
			return datas[0].renderedMesh.GetFrameCount(sequenceName);
		}
		
		/// <summary>
		/// 現在のメッシュが指定したイベントを持っているか否かを返します
		/// </summary>
		public bool ContainCurrentMeshEvent(string name) {
			if(current.Count <= 0 || current[0] == null) {
				return false;
			}
			
			int ret =  Array.IndexOf(current[0].events, name);

			if(ret < 0) {
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// 現在のメッシュが持っているイベントを取得します
		/// false の場合はメッシュが割り当てられていません。
		/// </summary>
		public bool GetCurrentMeshEvents(out string[] events) {
			events = null;
			if(current.Count <= 0 || current[0] == null) {
				return false;
			}
			events = current[0].events;
			return true;
		}

		public bool GetMeshProgramObject(out MeshProgramObject result, string label, string sequenceName = null, string meshName = null, int frameNo = 0) {
			if(meshName == null) {
				meshName = defaultName;
			}

			FTMesh.Data[] datas = null;
			result = null;
			
			// This tests defaultName after any fallback, so the call returns false while no
			// default exists, even when meshName was passed explicitly.
			if(defaultName == null){
				return false;
			}
			
			if(!data.TryGetValue(meshName, out datas)) {
				Debug.LogError("[FTAnimatingMesh] can't find mesh name:" + meshName);
				return false;
			}
			
			if(!datas[0].renderedMesh.GetMeshProgramObject(out result, label, sequenceName, frameNo)) {
				return false;
			}
			return true;
		}

		/// <summary>
		/// 現在のメッシュが持っているプログラムオブジェクトを取得します
		/// false の場合はメッシュが割り当てられていません。
		/// </summary>
		public bool TryGetCurrentMeshProgramObject(string label, out MeshProgramObject pObj) {
			// Returns false when there is no current frame or when its program objects are
			// disabled.
			if(current.Count <= 0 || current[0] == null || !current[0].programObjects.enable) {
				pObj = null;
				return false;
			}

			if(!current[0].programObjects.programObjects.TryGetValue(label, out pObj)) {
				return false;
			}
			return true;
		}

		/// <summary>
		/// 現在のメッシュシーケンスが何フレーム目かを返します
		/// </summary>
		public int PlaySequenceFrame {
			get {
				if(current.Count <= 0 || current[0] == null) {
					return 0;
				}
				return current[0].frameNumber;
			}
		}

		protected void RetainEvents(string[] events) {
			// Kept in a HashSet, so events repeated across calls are stored once.
			foreach(var e in events) {
				retainEvents.Add(e);
			}
		}
		
		public bool Initialized()
		{
			return initialized;
		}
	
	}

}
