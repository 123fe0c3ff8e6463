/*
 * Holds the authored settings of one effect as a ScriptableObject asset. These cover where it
 * attaches, its offset, range, billboarding, duration, looping and fade-out. They also include
 * timed lists of camera shake, screen flash, slow-down and camera offset tracks, a background
 * fade, a sound cue and alpha-tagged meshes.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Jalsato.Service.Noraneco.Map
{
	public class EffectParameter : ScriptableObject {

		/// <summary>
		/// Members count up from Root = 0, so Hips is 1 and Horizontal is 16. Reordering them
		/// changes the integers stored in existing assets.
		/// </summary>
		public enum PlayPartsId {
			Root = 0,
			Hips,
			Spine,
			Head,
			RightHand,
			LeftHand,
			RightFoot,
			LeftFoot,
			RightWeaponTip,
			LeftWeaponTip,
			Muzzle,
			Top,
			Bottom,
			Center,
			Trigger,
			Ground,
			Horizontal,
		}
		
		public string description;
		public Vector3 OffsetGridPosition = Vector3.zero;
		public PlayPartsId PartsId;
		public bool HasOffsetGridPos;
		public float DefaultRange = 1f;
		public bool CanChangeRange = false;

		public bool Billboard = false;
		public List<string> BillboardChildren;
		public List<string> BillboardTarget;


		public bool Constrain = false;
		public bool IsCanceled = false;
		public float Duration = 1f;

		public bool HasHit = false;
		public bool IsRamdom = false;
		public bool ShowFront = false;
		
		public bool Looping = false;

		public bool HasFadeOut = false;
		public float FadeOutDuration = 0f;

		public int AfterimageNumber = 1;
		
		public List<string> HasSillhouetteModelList;


		/// <summary>
		/// Serializable so Unity can store and edit lists of it inside the asset. Each timed track
		/// class here pairs a delay and a duration with one or more curves.
		/// </summary>
		[System.Serializable]
		public class ShakeParam
		{
			public OverallEffect.ShakeType Type;
			public AnimationCurve Value;
			public float Duration;
			public float Delay;
		}
		public List<ShakeParam> ShakeLists;

		[System.Serializable]
		public class FlashParam
		{
			public float Delay;
			public Color FlashColor = Color.white;
			public AnimationCurve Values;
			public float Duration;
		}
		public List<FlashParam> FlashLists;
		[System.Serializable]
		public class SlowParam
		{
			public float Duration;
			public AnimationCurve Value;
			public float Delay;
		}
		public List<SlowParam> SlowLists;

		[System.Serializable]
		public class CameraOffsetParam
		{
			public float Delay;
			public AnimationCurve right;
			public AnimationCurve up;
			public AnimationCurve front;
			public AnimationCurve zoom;
			public float Duration;
		}
		public List<CameraOffsetParam> CameraOffsetLists;

		public bool BGFadeOut = false;
		public Color BGFadeColor = Color.black;
		public float BGFadeRetio = 0.7f;

		public string SoundName = string.Empty;
		public float SoundDelay = 0f;

		/// <summary>
		/// Groups a named list of meshes, each tagged with an alpha value.
		/// </summary>
		[System.Serializable]
		public class MeshParam
		{
			public string name;
			public List<MeshInfo> info;
		}
		[System.Serializable]
		public class MeshInfo
		{
			public float alpha;
			public Mesh mesh;
		}
		public List<MeshParam> AlphaMeshes;
		public int AlphaMeshGradation = 5;
	}
}
