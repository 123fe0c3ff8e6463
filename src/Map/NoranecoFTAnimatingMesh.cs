/*
 * Steps frame-by-frame mesh animation on a timer scaled by game speed, before the base class's
 * Update runs. UpdateSequence works out the frame interval and hands it to the optimize mode,
 * which steps only the first mesh slot; the drop-frame and keep-frame variants step every slot.
 * Each step destroys the outgoing mesh unless all meshes are cached or the cache retains it, moves
 * to the next frame, retains that frame's events and mesh, and loads the new mesh into the filter.
 */
using UnityEngine;
using Jalsato.Ville;

namespace Jalsato.Service.Noraneco.Map
{
	public class NoranecoFTAnimatingMesh : Jalsato.Ville.FTAnimatingMesh
	{
		public override void Update()
		{
			UpdateSequence();
			base.Update ();
		}
		
		public void UpdateSequence()
		{
			if(!initialized || current.Count == 0)
			{
				return;
			}
			
			float nowTime = Time.realtimeSinceStartup;
			
			// The interval shrinks as the frame-rate ratio or game speed grows; an interval of 0.1
			// with ratio 1 and speed 2 gives 0.05 s. Real time is used, so Time.timeScale has no
			// effect.
			float interval = this.interval / (frameRateRatio * OverallEffect.SharedInstance().GetGameSpeed());
			if (firstUpdate)
			{
				// The first call backdates the clock by exactly one interval; the modes test with
				// strictly greater-than, so the first step happens on a later call.
				lastAnimationUpdatedTime = nowTime - interval;
				firstUpdate = false;
			}

			UpdateSequenceOptimizeMode(nowTime, interval);
			
		}
		
		
		public void UpdateSequenceDropFrameMode(float time, float intervalTime)
		{
			// Counts whole elapsed intervals and moves the clock forward by exactly that many, so
			// the remainder carries over: 0.25 s at 0.1 gives 2 frames with 0.05 s left.
			float distanceTime = time - lastAnimationUpdatedTime;
			int dropframes = 0;
			if (distanceTime >= intervalTime)
			{
				dropframes = (int)(distanceTime / intervalTime);
			}
			lastAnimationUpdatedTime += intervalTime * dropframes;

			// A pending sequence change overrides freeze and pause; otherwise a frozen mesh, or a
			// non-invoker mesh during a pause, skips its steps after the clock has already moved.
			if (! isChangeSequence)
			{
				if (isFreeze || (! isInvoker && OverallEffect.SharedInstance().IsPause()))
				{
					return;
				}
			}

			for(int dropframe = 0; dropframe < dropframes; ++dropframe)
			{
				for(int i = 0; i < current.Count; ++i)
				{
					if(current[i] == null)
					{
						//このアニメーションが撤収された場合もあるので、continueに変更
						continue;
					}
					else if(current[i] == current[i].next)
					{
						// A frame whose next is itself is a hold, so the mesh stays.
						continue;
					}
					
					if(!FTAnimatingMesh.IsCachedAllMesh && !FTMeshResourceCache.SharedInstance().IsRetained(meshFilters[i].sharedMesh))
					{
						GameObject.Destroy(meshFilters[i].sharedMesh);
					}
					current[i] = current[i].next;
					
					RetainEvents(current[i].events);
					
					// Skipped frames only retain their events; a mesh is loaded just for the last
					// frame.
					if (dropframe == dropframes -1)
					{
						if(!FTAnimatingMesh.IsCachedAllMesh)
						{
							Retain(current[i].meshInfo);
						}
						Mesh mesh = FTMeshResourceCache.SharedInstance().LoadMesh(current[i].meshInfo);
						meshFilters[i].sharedMesh = mesh;
						isChangeSequence = false;
					}
					
				}
			}
			

			
		}
		public void UpdateSequenceKeepFrameMode(float time, float intervalTime)
		{
			if(time - lastAnimationUpdatedTime > intervalTime)
			{
				// The clock resets to now, so any lateness is dropped and each call advances at
				// most one frame.
				lastAnimationUpdatedTime = time;

				if (! isChangeSequence)
				{
					if (isFreeze || (! isInvoker && OverallEffect.SharedInstance().IsPause()))
					{
						return;
					}
				}

				for(int i = 0; i < current.Count; ++i)
				{
					if(current[i] == null)
					{
						//このアニメーションが撤収された場合もあるので、continueに変更
						continue;
					}
					else if(current[i] == current[i].next)
					{
						continue;
					}
					
					if(!FTAnimatingMesh.IsCachedAllMesh && !FTMeshResourceCache.SharedInstance().IsRetained(meshFilters[i].sharedMesh))
					{
						GameObject.Destroy(meshFilters[i].sharedMesh);
					}
					current[i] = current[i].next;
					
					RetainEvents(current[i].events);
					
					
					if(!FTAnimatingMesh.IsCachedAllMesh)
					{
						Retain(current[i].meshInfo);
					}
					Mesh mesh = FTMeshResourceCache.SharedInstance().LoadMesh(current[i].meshInfo);
					meshFilters[i].sharedMesh = mesh;

					isChangeSequence = false;
				}
			}
		}
		
		public void UpdateSequenceOptimizeMode(float time, float intervalTime)
		{
			if(time - lastAnimationUpdatedTime > intervalTime)
			{
				lastAnimationUpdatedTime = time;
				
				if (! isChangeSequence)
				{
					if (isFreeze || (!isInvoker && OverallEffect.SharedInstance().IsPause()))
					{
						return;
					}
				}
				// Only slot 0 is checked and stepped in this mode.
				if (current[0] == null || current[0] == current[0].next)
				{
					return;
				}
				
				if(!FTAnimatingMesh.IsCachedAllMesh && !FTMeshResourceCache.SharedInstance().IsRetained(meshFilters[0].sharedMesh))
				{
					GameObject.Destroy(meshFilters[0].sharedMesh);
				}
				current[0] = current[0].next;
				
				RetainEvents(current[0].events);
				
				if(!FTAnimatingMesh.IsCachedAllMesh)
				{
					Retain(current[0].meshInfo);
				}
				Mesh mesh = FTMeshResourceCache.SharedInstance().LoadMesh(current[0].meshInfo);
				meshFilters[0].sharedMesh = mesh;
				isChangeSequence = false;
			}
		}
		
		/// <summary>
		/// Play requests are ignored once the instance is dead.
		/// </summary>
		public override void PlaySequence(
			string sequenceName = null, int frameNo = 0, string meshName = null)
		{
			//死んでいるときは何もしない
			if(!isAlive)
			{
				return;
			}
			
			base.PlaySequence(sequenceName, frameNo, meshName);
		}
	}
	
	
}
