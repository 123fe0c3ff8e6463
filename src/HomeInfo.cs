/*
 * Stores the layout of a home scene as a Unity asset: twenty slot-indexed marker poses, camera
 * poses and stand positions, one extra camera pose and a set of post-effect values. Init rebuilds
 * the three slot arrays and the extra camera with neutral poses, then writes default bloom,
 * vignette and related values into fxproSettings. The three arrays share one index, so slot i in
 * markerList, cameraList and standInfoList describes the same member.
 */
using System;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
    [Serializable]
    public class HomeInfo : ScriptableObject
    {
        /// <summary>
        /// Length of every slot array Init creates, so valid slot indexes run from 0 to 19.
        /// </summary>
        private const int MAX_MEMBER = 20;
        
        [Serializable]
        public class MarkerLocation
        {
            public Vector3 position;
            public Quaternion rotation;
            public Vector3 scale;
        }

        /// <summary>
        /// Camera pose plus field of view; Init gives each one a field of view of 50.
        /// </summary>
        [Serializable]
        public class CameraLocation
        {
            public Vector3 position;
            public Quaternion rotation;
            public Vector3 scale;

            public float fieldOfView;
        }

        /// <summary>
        /// Post-effect values kept as plain fields. Init sets only some of them, so the others keep
        /// whatever the asset already held.
        /// </summary>
        [Serializable]
        public class FxProSettings
        {
            public bool BloomEnabled;
            public FxProNS.BloomHelperParams BloomParams;

            public float LensDirtIntensity;

            public bool  ChromaticAberration;
            public bool  ChromaticAberrationPrecise;
            public float ChromaticAberrationOffset;

            public float SCurveIntensity;

            public bool LensCurvatureEnabled;

            public float FilmGrainIntensity;
            public float FilmGrainTiling;

            public float VignettingIntensity;

            public bool DOFEnabled;
            public bool BlurCOCTexture;
            public FxProNS.DOFHelperParams DOFParams;

            // color/FoW settings
            public bool ColorEffectsEnabled;
            public Color CloseTint;
            public Color FarTint;
            public float CloseTintStrength;
            public float FarTintStrength;
            public float DesaturateDarksStrength;
            public float DesaturateFarObjsStrength;
            public Color FogTint;
            public float FogStrength;

            // performance settings
            public bool HalfResolution;
        }

        /// <summary>cameraList slots by use; Home3DManager reads the gacha camera from slot 3.</summary>
        public enum Index
        {
            /// <summary>
            /// Must stay below MAX_MEMBER so that it can index the arrays Init builds.
            /// </summary>
            Gacha = 3,
        }

        /// <summary>
        /// Init sets every slot to Center, which is the first member and so also the enum's default
        /// value 0.
        /// </summary>
        public enum StandLocation
        {
            Center,
            Right,
            Left,
        }

        public  MarkerLocation[]    markerList;

        public  CameraLocation[]    cameraList;

        /// <summary>
        /// Separate from cameraList and not indexed by slot.
        /// </summary>
        public  CameraLocation      camera;
	public StandLocation[] standInfoList;

    public FxProSettings fxproSettings;

        /// <summary>
        /// Replaces the arrays outright, so any earlier entries are dropped. It writes into
        /// fxproSettings without creating it, so that object must already exist.
        /// </summary>
        public void Init()
        {
            markerList = new MarkerLocation[ MAX_MEMBER ];
            cameraList = new CameraLocation[ MAX_MEMBER ];
	    standInfoList = new StandLocation[ MAX_MEMBER ];

            for( int i = 0; i < MAX_MEMBER; ++i )
            {
                // A new object per slot keeps slots from sharing one instance, so editing one slot
                // does not change another.
                MarkerLocation marker = new MarkerLocation();
                marker.position = Vector3.zero;
                marker.rotation = Quaternion.identity;
                marker.scale    = Vector3.one;
                markerList[ i ] = marker;
		
		standInfoList[ i ] = StandLocation.Center;

                CameraLocation cam = new CameraLocation();
                cam.position    = Vector3.zero;
                cam.rotation    = Quaternion.identity;
                cam.scale       = Vector3.one;
                cam.fieldOfView = 50.0f;
                cameraList[ i ] = cam;

            }

            camera = new CameraLocation();
            camera.position = Vector3.zero;
            camera.rotation = Quaternion.identity;
            camera.scale    = Vector3.one;

            camera.fieldOfView = 50.0f;

            fxproSettings.BloomEnabled = true;
            // A fresh params object is made before the three bloom values are set, so its other
            // fields start at the values its constructor gives.
            fxproSettings.BloomParams = new FxProNS.BloomHelperParams();
            fxproSettings.BloomParams.BloomThreshold = 0.46f;
            fxproSettings.BloomParams.BloomIntensity = 1.2f;
            fxproSettings.BloomParams.BloomSoftness = 0.54f;

            fxproSettings.FilmGrainIntensity = 0f;

            fxproSettings.VignettingIntensity = 0.8f;

            fxproSettings.LensDirtIntensity = 0f;
            fxproSettings.ChromaticAberrationOffset = 0f;
            fxproSettings.LensCurvatureEnabled = false;

            fxproSettings.DOFEnabled = false;
            fxproSettings.DOFParams = new FxProNS.DOFHelperParams();

            fxproSettings.ColorEffectsEnabled = false;


        }
    }
}
