/*
 * Drives the scene's main camera for the map: its projection mode, its position behind a target at
 * a zoom distance, timed linear moves, and a screen-capture texture shared with shaders. The first
 * instance to wake registers itself as Instance. Move stores a CameraLinearMove that Update polls
 * each frame, writing the interpolated position plus shake and effect offsets until the end time
 * passes and the callback runs. Zoom, the battle presets and the user panel all adjust the static
 * DistanceOffset, which SetCameraPosition and Move turn into a pull-back along the camera's
 * forward vector.
 */
using UnityEngine;
using System;
using Jalsato.Service.Noraneco.Map;

public class MapCamera : MonoBehaviour {

    #region Constrains

    public const string GRAB_TEX_NAME_EVERYTHING = "_GrabTexPrePostEffect";

	public GameObject defaultRoot;
	public Camera worldMapCamera;

    public const float ORTHOGRAPHIC_SIZE_MIN = 1.4f;
    public const float ORTHOGRAPHIC_SIZE_MAX = 5f;
    public const float ORTHOGRAPHIC_SIZE_DEFAULT = 3.2f;

    private const float CAMERA_TRANSLATE_MODIFIER = 200f;

/// 対象の位置を画面の視認しやすい場所に移動させるときマスの数
private const int LOOK_OUT_OF_SELECT_TOP_GRID = 30;
	private const int LOOK_OUT_OF_SELECT_BOTTOM_GRID = 80;
	private const int LOOK_OUT_OF_SELECT_LEFT_GRID = 30;
	private const int LOOK_OUT_OF_SELECT_RIGHT_GRID = 80;

private const float GRID_TOP_MARGIN = 5.25f;
	private const float GRID_BOTTOM_MARGIN = 5.25f;
	private const float GRID_HORIZONTAL_MARGIN = 2.0f;

	#endregion Constraints
	
	#region Fields

	private bool	 mInitializedCameraModel;

    /// <summary>
    /// Set by the first MapCamera to run Awake and cleared by Restart; Instance returns null until
    /// then.
    /// </summary>
    private static MapCamera sInst;

    #endregion Fields
    
    #region Mono

    // 画像キャプチャーのためのグローバルテクスチャ
    private RenderTexture renderTex;
    /// <summary>
    /// Fallback texture bound to the global grab name by Awake and by NotUseCapturedTexture, so
    /// shaders sampling that name get a texture while capture is off.
    /// </summary>
    private Texture2D dummyCaputureTexture;

	public void CapturedSprite(Action<Sprite> callback, int downScale, int blurCount = 0)
	{
		Jalsato.Service.Noraneco.Map.OverallEffect.SharedInstance().CapturedSprite(callback, downScale, blurCount);
	}

    public static MapCamera Instance
    {
        get
        {
            return sInst;
        }
    }

    public bool CameraModelInitialized
    {
        get
        {
            return mInitializedCameraModel;
        }
    }
    
    /// <summary>
    /// Ends the camera model and drops the registration so that the next MapCamera to wake takes
    /// over.
    /// </summary>
    public static void Restart()
    {
        if (sInst != null)
        {
            sInst.TerminateCameraModel();
            sInst = null;
        }
    }
    
    private void Awake()
    {
        // Only the first instance initializes and registers; while one is registered, later
        // instances wake without touching shared state.
        if(sInst == null)
        {
            //誰も管理していなければ自分で初期化
            
            SetDefaultValues();
            
            if (OverallEffect.SharedInstance() != null)
            {
                OverallEffect.SharedInstance().Refresh();
            }

            if(dummyCaputureTexture == null)
            {
                dummyCaputureTexture = new Texture2D(4, 4, TextureFormat.ARGB32, false);
                // Only the first four of the sixteen colors, one row, are set to translucent
                // black; the rest keep the default all-zero color.
                var cs = new Color[16]; for (int i = 0; i < 4; i++) {cs[i] = new Color(0.0f,0.0f,0.0f,0.4f);}
                dummyCaputureTexture.SetPixels(cs);
                dummyCaputureTexture.Apply();
                Shader.SetGlobalTexture(MapCamera.GRAB_TEX_NAME_EVERYTHING, dummyCaputureTexture);
            }

			sInst = this;
        }
    }

    /// <summary>
    /// Redirects the main camera into a screen-sized render target with a 24-bit depth buffer,
    /// created on first use and reused afterwards, and publishes it under the global grab name.
    /// </summary>
    public void UseCapturedTexture()
    {
        // rendertexを作って、カメラに設定して、
        if (renderTex == null)
        {
            renderTex = new RenderTexture(Screen.width, Screen.height, 24);
        }
        renderTex.DiscardContents();

		if (Camera.main != null) Camera.main.targetTexture = renderTex;

        // shaderにセットして
        Shader.SetGlobalTexture(MapCamera.GRAB_TEX_NAME_EVERYTHING, renderTex);


        if (OverallEffect.ExistsInstance()) OverallEffect.SharedInstance().ShownCapturedTexture();

    }

    /// <summary>
    /// Undoes UseCapturedTexture: shaders get the dummy texture again and the main camera renders
    /// to the screen.
    /// </summary>
    public void NotUseCapturedTexture()
    {
		Shader.SetGlobalTexture(MapCamera.GRAB_TEX_NAME_EVERYTHING, dummyCaputureTexture);

		if (Camera.main != null) Camera.main.targetTexture = null;

		OverallEffect.SharedInstance().HiddenCapturedTexture();
    }

    /// <summary>
    /// Activates the GameObject of the requested camera and deactivates every other one. Because
    /// the loop visits each CameraType value, the initial own-Camera value is replaced by the
    /// matched camera.
    /// </summary>
    public Camera SwitchCamera(CameraType type)
    {
        Camera ret = this.GetComponent<Camera>();

        foreach (CameraType camType in Enum.GetValues(typeof(CameraType)))
        {
            if(type == camType)
            {
                ret = GetCamera(camType);
                ret.gameObject.SetActive(true);
            }
            else
            {
                GetCamera(camType).gameObject.SetActive(false);
            }
        }

        return ret;
    }
    
    public void InitCameraModel()
    {
        mInitializedCameraModel = true;

		var cam = this.GetComponent<Camera>();
		// The size is set on this object's Camera, which is not necessarily the Camera.main used
		// by the other methods.
		cam.GetComponent<Camera>().orthographicSize = ORTHOGRAPHIC_SIZE_DEFAULT;
	}
    
    public void TerminateCameraModel()
    {
        mInitializedCameraModel = false;
	}
    /*
	 * カメラの制御データの初期化
	 */
    public void InitCameraEffect()
    {
        shakeOffsetPosition = Vector3.zero;
        shakeOffsetDistance = 0f;

        effectOffsetPosition = Vector3.zero;
        effectOffsetDistance = 0f;
    }
    
    #region カメラの親をどの層(GameObject)に置くか
    
    public void SetParent(Transform newParent)
    {
       this.transform.SetParent(newParent);
    }

    /// <summary>
    /// The parent is chosen in order: defaultRoot first, then an object named "Main Root", then the
    /// scene root.
    /// </summary>
    public void InitParent()
    {
        if(defaultRoot != null)
        {
            SetParent(defaultRoot.transform);
        }
        else
        {
            GameObject gameObj = GameObject.Find("Main Root");
            if(gameObj != null)
            {
                SetParent(gameObj.transform);
            }
            else
            {
                SetParent(null);
            }
        }
    }

    #endregion
    
    #region 移動関連

    /// <summary>
    /// Static state shared with CameraLinearMove. isPerspective decides whether distance offsets
    /// apply, and DistanceOffset is the signed distance along the camera's forward vector, negative
    /// to stand back from the target.
    /// </summary>
    public static bool isPerspective = true;
	public static float DistanceOffset = -27;

    private ICameraControl cameraControl;

    void Update()
    {
        if ( cameraControl != null )
        {
            // Once the end time passes, the callback runs and the control is dropped; until then
            // each frame writes the interpolated position plus the shake and effect position
            // offsets.
            if ( cameraControl.EndTime <= Time.realtimeSinceStartup )
            {
                cameraControl.OnFinish();
                cameraControl = null;
            }
            else
            {
                this.SetCameraLocalPosition( cameraControl.Position + shakeOffsetPosition + effectOffsetPosition );
				// When no target size is set, the control returns the current size, so this
				// assignment leaves it unchanged.
				Camera.main.orthographicSize = cameraControl.OrthographicSize;
            }
        }
    }

    #region カメラの演出用補正の管理

    /// カメラのエフェクト用オフセット

    private Vector3	effectOffsetPosition;
    private float	effectOffsetDistance;

    public void SetEffectOffsetPosition(Vector3 pos)
    {
        effectOffsetPosition = pos;
    }

    public void SetEffectOffsetDistance(float distance)
    {
        effectOffsetDistance = distance;
    }

    /// カメラのシェイク用オフセット

    private Vector3	shakeOffsetPosition;
    private float	shakeOffsetDistance;

    public void SetShakeOffsetPosition(Vector3 pos)
    {
        shakeOffsetPosition = pos;
    }

    public void SetShakeOffsetDistance(float distance)
    {
        //符号が逆順になるのでマイナスにする
        shakeOffsetDistance = -distance;
    }

    #endregion

    #region カメラのデフォルト値

    public void SetDefaultValues()
    {
        if ( Camera.main == null ) { return; }

        this.SetPerspectiveMode();
        Camera.main.transform.localPosition = Vector3.zero;
        Camera.main.transform.localScale = Vector3.one;

        this.SetDefaultRotation();
    }

    public void SetDefaultRotation()
    {
        if ( Camera.main == null ) { return; }

        // A pitch of 28 degrees down and a yaw of 45 degrees give the default view angle.
        Camera.main.transform.localRotation = Quaternion.Euler(28f, 45f, 0f);
    }

    #endregion

    #region カメラの視野変更- 射影方式

    public const float NEAR_CLIP = 1f;
	public const float FAR_CLIP = 1280f;
	public const float FIELD_OF_VIEW = 20.0f;

	public void SetPerspectiveMode()
    {
        if ( Camera.main == null ) { return; }

        Camera.main.orthographic = false;

		Camera.main.fieldOfView = FIELD_OF_VIEW;
        Camera.main.nearClipPlane = NEAR_CLIP;
        Camera.main.farClipPlane = FAR_CLIP;

        isPerspective = true;
        // Shaders use these keywords to pick the branch for the current projection; this method
        // and SetOrthgraphicMode each enable one of the pair and disable the other.
        Shader.EnableKeyword("PERSPECTIVE_CAMERA");
        Shader.DisableKeyword("ORTHOGRAPHIC_CAMERA");
    }

    public void SetOrthgraphicMode()
    {
        Camera.main.orthographic = true;

        SetCameraOrthographicSize(global::Jalsato.Ville.ClientCapability.MAP_MIN_ORTHOGRAPHIC_SIZE);

        // The negative near plane keeps objects behind the camera position visible in orthographic
        // mode.
        Camera.main.nearClipPlane = -2000f;
        Camera.main.farClipPlane = 2000f;

        isPerspective = false;
        Shader.DisableKeyword("PERSPECTIVE_CAMERA");
        Shader.EnableKeyword("ORTHOGRAPHIC_CAMERA");
	}

    #endregion

	#region カメラの操作 - 座標

	public const float NORAMAL_BATTLE_DISTANCE = -27.0f;
	public const float HUGE_BOSS_BATTLE_DISTANCE1 = -32.0f;
	public const float HUGE_BOSS_BATTLE_DISTANCE2 = -36.0f;

	/// <summary>
	/// In perspective mode the camera sits back along its forward vector by the sum of the zoom,
	/// shake and effect distances: with DistanceOffset at -27 and no offsets it ends 27 units
	/// behind position. Unlike Update, this adds only the shake position offset.
	/// </summary>
	public void SetCameraPosition(Vector3 position)
	{
		Vector3 forward = Vector3.zero;
		if ( isPerspective )
			forward = Camera.main.transform.forward * ( DistanceOffset + shakeOffsetDistance + effectOffsetDistance );

		this.SetCameraLocalPosition( position + shakeOffsetPosition + forward );
	}

	public Vector3 GetCameraLocalPosition() { return Camera.main.transform.localPosition; }
	public Quaternion GetCameraLocalRotation() { return Camera.main.transform.localRotation; }
	public Vector3 GetCameraLocalScale() { return Camera.main.transform.localScale; }

	public void SetCameraLocalPosition(Vector3 position) { Camera.main.transform.localPosition = position; }
	public void SetCameraLocalRotation(Quaternion q) { Camera.main.transform.localRotation = q; }
	public void SetCameraLocalScale(Vector3 s) { Camera.main.transform.localScale = s; }

	public void SetCameraOrthographicSize(float size) { Camera.main.orthographicSize = size; }

	#endregion

	#region カメラの操作 - 視野

	/// <summary>
	/// The closest zoom is fixed; the farthest limit lives in maxZoomDistance so that the battle
	/// presets can widen it.
	/// </summary>
	private const float MIN_ZOOM_DISTANCE = -24f; //最も近い地点
	private const float MAX_ZOOM_DISTANCE =
		NORAMAL_BATTLE_DISTANCE; //最も遠い地点(すべてのオブジェクトが見れる)
	private float maxZoomDistance = MAX_ZOOM_DISTANCE;

	/// <summary>
	/// Each preset sets both the current distance and the far limit that GetMaxZoomValue reports.
	/// </summary>
	public void SetZoomForNoramalBattle()
	{
		DistanceOffset = MAX_ZOOM_DISTANCE;
		maxZoomDistance = MAX_ZOOM_DISTANCE;
	}

	public void SetZoomForHugeBossBattle1()
	{
		DistanceOffset = HUGE_BOSS_BATTLE_DISTANCE1;
		maxZoomDistance = HUGE_BOSS_BATTLE_DISTANCE1;
	}

	public void SetZoomForHugeBossBattle2()
	{
		DistanceOffset = HUGE_BOSS_BATTLE_DISTANCE2;
		maxZoomDistance = HUGE_BOSS_BATTLE_DISTANCE2;
	}

	//地図操作のユーザーパネルでセットされるパラメータからズームを変更する
	public void SetZoomByUserPanel(float offset)
	{
		// The panel works in positive distances, so 25 becomes DistanceOffset -25; in orthographic
		// mode the panel value is ignored.
		if ( isPerspective )
		{
			DistanceOffset = -offset;
		}
	}

	/// <summary>
	/// Limits are reported as magnitudes, 24 and 27 by default, to match the panel's positive
	/// scale.
	/// </summary>
	public float GetMinZoomValue() { return Mathf.Abs(MIN_ZOOM_DISTANCE); }
	public float GetMaxZoomValue() { return Mathf.Abs(maxZoomDistance); }

	public void Zoom( float diff )
	{
		if ( isPerspective )
		{
			// Distance changes ten times faster than orthographic size, and neither is clamped
			// here: a diff of 0.1 takes -27 to -26, one unit closer.
			DistanceOffset += diff * 10;
		}
		else
		{
			Camera.main.orthographicSize += diff;
		}
	}

	public float GetZoom()
	{
		if ( isPerspective )
		{
			return Mathf.Abs(DistanceOffset);
		}
		else
		{
			return Camera.main.orthographicSize;
		}
	}

	public void AddFieldOfView(float diff) { Camera.main.fieldOfView += diff; }

	public void AdjustAngleOfView( float diff )
	{
		// Changing the x Euler angle tilts the pitch by diff degrees.
		Vector3 angle = Camera.main.transform.eulerAngles;
		angle.x += diff;
		Camera.main.transform.eulerAngles = angle;
	}

	#endregion

	#region カメラを移動させる

	public void Move(Vector3 position, float size, float duration, Action onFinish)
	{
		// All moves share one CameraLinearMove. A new move restarts it from the current position
		// and replaces any pending callback without invoking it.
		if ( cameraControl == null )
		{
			cameraControl = new CameraLinearMove();
		}

		cameraControl.ChangeParam(
			position, duration, (DistanceOffset + shakeOffsetDistance + effectOffsetDistance), size, onFinish );
	}

	public void Move(Vector3 position, float duration, Action onFinish)
	{
		if ( cameraControl == null )
		{
			cameraControl = new CameraLinearMove();
		}

		// A size of 0 tells the control to leave the orthographic size alone.
		cameraControl.ChangeParam(
			position, duration, (DistanceOffset + shakeOffsetDistance + effectOffsetDistance), 0f, onFinish );
	}

	private const float NORMAL_CAMERA_DURATION = 0.2f;
	private const float EARLY_CAMERA_DURATION = 0.04f;
	public bool isEarlyMove;
	public int earlyMoveCount;

	public void EarlyMove()
	{
		earlyMoveCount = 0;
		isEarlyMove = true;
	}

	public void Move(Vector3 position, Action onFinish)
	{
		if ( cameraControl == null )
		{
			cameraControl = new CameraLinearMove();
		}

		// After EarlyMove, the next three calls use the short duration: the count reaches 1, then
		// 2, then 3, which exceeds 2 and ends the mode.
		if(isEarlyMove)
		{
			cameraControl.ChangeParam(position, EARLY_CAMERA_DURATION, (DistanceOffset + shakeOffsetDistance + effectOffsetDistance), 0f, onFinish );
			earlyMoveCount++;
			if(earlyMoveCount > 2)
			{
				isEarlyMove = false;
			}
		}
		else
		{
			cameraControl.ChangeParam(position, NORMAL_CAMERA_DURATION, (DistanceOffset + shakeOffsetDistance + effectOffsetDistance), 0f, onFinish );
		}
	}

	/// <summary>
	/// Freezes the move at its current position with an end time already past, so the next Update
	/// drops it without running a callback.
	/// </summary>
	public void CancelMove()
	{
		if ( cameraControl != null )
		{
			cameraControl.Cancel();
		}
		isEarlyMove = false;
	}

	#endregion

	#endregion 移動関連

	#endregion Mono

	#region CameraControl

	/// <summary>
	/// Update polls this contract: position and size are sampled each frame until EndTime, and then
	/// OnFinish runs once.
	/// </summary>
	public interface ICameraControl
	{
        float EndTime { get; }
        Vector3 Position { get; }
        float OrthographicSize { get; }

        void OnFinish();
        void ChangeParam(Vector3 to, float duration, float distance, float size, Action callback = null);
        void Cancel();
	}

	public class CameraLinearMove : ICameraControl
	{
		float startTime;
		float endTime;
		Vector3 startPosition, targetPosition;
		float startSize, targetSize;

		Action onFinish = null;

		public float EndTime { get { return endTime; } }
		/// <summary>
		/// t is elapsed time divided by duration, and Lerp clamps it: 0.1 s into a 0.2 s move gives
		/// the midpoint. Equal start and end times mean a zero-length or cancelled move, which
		/// returns startPosition without dividing by zero.
		/// </summary>
		public Vector3 Position { get {
				if ( startTime == endTime ) {
					return startPosition;
				} else {
					return Vector3.Lerp(
						startPosition,
						targetPosition,
                        (Time.realtimeSinceStartup - startTime) / (endTime - startTime) );
				}
			} }

		public float OrthographicSize { get {
				// A target of 0 means no size change, so the current camera size is returned.
				if ( targetSize != 0.0f ) {
					return Mathf.Lerp(
						startSize, targetSize,
						(Time.realtimeSinceStartup - startTime) / (endTime - startTime) );
				} else {
					return Camera.main.orthographicSize;
				}
			} }

		public CameraLinearMove ()
		{

		}

		/// <summary>
		/// Takes the main camera's current position and size as the start and, in perspective mode,
		/// moves the target back along the forward vector by distance.
		/// </summary>
		public void ChangeParam(Vector3 to, float duration, float distance, float size, Action callback = null)
		{
			Vector3 distanceOffsetVector = Vector3.zero;
			if(MapCamera.isPerspective)
				distanceOffsetVector = Camera.main.transform.forward * distance;

			startPosition = Camera.main.transform.localPosition;
			targetPosition = to + distanceOffsetVector;
			startSize = Camera.main.orthographicSize;

			startTime = Time.realtimeSinceStartup;
			endTime = startTime + duration;
			targetSize = size;

			onFinish = callback;
		}

        public void Cancel()
        {
			var v = Position;
            startPosition = v;
            targetPosition = v;
            endTime = startTime;
        	onFinish = null;
		}

		public void OnFinish()
		{
			if ( onFinish != null ) { onFinish(); }
		}
	}

	#endregion CameraControl

	public enum CameraType
	{
	    Main,
	    WorldMap,
	}

	/// <summary>
	/// Main and any value not listed resolve to this object's Camera; WorldMap uses the assigned
	/// field.
	/// </summary>
	public Camera GetCamera(CameraType type)
	{
	    switch(type)
	    {
	    case CameraType.Main:
	    default:
	        return GetComponent<Camera>();
	        
	    case CameraType.WorldMap:
	        return worldMapCamera;
		}
	}
}
