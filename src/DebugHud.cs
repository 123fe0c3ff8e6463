/*
 * Shows a frame-rate gauge and a row of frame-rate readings with their running average, as one
 * named GameObject that the static calls create or destroy. Update counts frames over windows of
 * at least 0.1 s and stores a reading from each window. OnGUI draws the gauge from the latest rate
 * and the text from the stored list. Start builds the 1x1 white texture the gauge draws with.
 */
using UnityEngine;
using System.Collections.Generic;

public class DebugHud : MonoBehaviour
{
	// 
	//  Constants
	// 
	private const float INTERVAL_FPS = 0.1f;
	private const float INTERVAL_MEMORY = 1.0f;

	//FPSを計測するために履歴を保存しておく数
	public const int FPS_COUNT = 5;

	public const float START_X = 5;

	private const int GAUGE_LENGTH = 400;
	private const int GAUGE_WIDTH = 10;
	private const int GAUGE_BASE_MARGINE = 2;

	private const float GAUGE_TARGET_FPS = 30;
	private const float GAUGE_GREEN_RATE = 0.5f;
	private const float GAUGE_YELLOW_RATE = 0.25f;

	private const int REQUEST_BOX_SIZE = 10;

	private const long GAUGE_TARGET_MEMORY = (100*1024*1024);	// 100MB

	private const string GAMEOBJECT_NAME = "Debug Hud";

	// 
	//  Members
	// 
	private Texture2D texture;

	private int frameCount;
	private float deltaTimeFps;
	/// <summary>
	/// Last measured frame rate as a fraction of Application.targetFrameRate, clamped to at most 1;
	/// it sets the gauge length and colour.
	/// </summary>
	private float targetFpsRate;
	private float targetFps;
	private int requestCount;

	/// <summary>
	/// Running mean of readings; averageFpsCount starts at 1, so the seed value of 30 counts as one
	/// sample.
	/// </summary>
	private float averageFps = GAUGE_TARGET_FPS;
	private int averageFpsCount = 1;

	public List<float> fpsCounter = new List<float> ();

	//infoテキストの表示切り替え機能
	private string showText = "Hide";
	private bool fpsTextVisible = true;

	//
	//  Interfaces
	//
	public static void CreateUnlessExists()
	{
		// GameObject.Find returns only active objects, so repeated calls reuse the one named
		// object while it is active.
		GameObject gameObject = GameObject.Find( GAMEOBJECT_NAME );
		if ( gameObject == null )
		{
			gameObject = new GameObject();
			gameObject.name = GAMEOBJECT_NAME;
			gameObject.AddComponent<DebugHud>();
		}
		gameObject.SetActive( true );
	}

	public static void Close()
	{
		GameObject gameObject = GameObject.Find( GAMEOBJECT_NAME );
		if ( gameObject != null )
		{
			Destroy( gameObject );
		}
	}

	//
	//  Mono
	// 
	public void Start () {

		texture = new Texture2D( 1, 1 );
		texture.SetPixel( 0, 0, Color.white );
		texture.Apply();

		fpsCounter = new List<float> ();
		for (int i = 0; i < FPS_COUNT; i++) {
			fpsCounter.Add (GAUGE_TARGET_FPS);
		}

		averageFps = GAUGE_TARGET_FPS;
		averageFpsCount = 1;
	}

	public void Update () {
		updateFps();
		updateRequestCount();
	}

	// 
	//  Functions
	// 
	private void updateFps()
	{
		deltaTimeFps += Time.deltaTime;
		frameCount++;

		if ( deltaTimeFps >= INTERVAL_FPS )
		{
			// Example: 4 frames in 0.12 s is 33.3 fps; with a target of 60 the rate is 0.556,
			// targetFps is capped to 30, and the reading is 16.7.
			targetFpsRate = (frameCount / deltaTimeFps) / Application.targetFrameRate;
			targetFps = Application.targetFrameRate;
			
			if ( targetFpsRate > 1.0f )
			{
				targetFpsRate = 1.0f;
			}
			
			if ( targetFps > GAUGE_TARGET_FPS )
			{
				targetFps = GAUGE_TARGET_FPS;
			}
			var targetFpsNum = targetFps * targetFpsRate;

			// Incremental mean: an average of 30 over 1 sample plus a reading of 20 gives
			// (30*1+20)/2 = 25, and the count becomes 2.
			averageFps = ( (averageFps * averageFpsCount) + targetFpsNum ) / ( averageFpsCount + 1 );
			averageFpsCount ++;

			//値の並べ替え.
			if ( fpsCounter.Count > 0 && fpsCounter[fpsCounter.Count-1] > targetFpsNum ) {
				// Inserts into an ascending list: each slot larger than the carried value swaps
				// with it, so the smallest readings stay sorted and the largest drops off. For
				// example, [10,20,30,30,30] with 15 becomes [10,15,20,30,30].
				for (int i = 0; i < fpsCounter.Count; i++) {
					if (fpsCounter [i] > targetFpsNum) {
						var tmp = targetFpsNum;
						targetFpsNum = fpsCounter [i];
						fpsCounter [i] = tmp;
					}
				}
			}

			deltaTimeFps = 0;
			frameCount = 0;
		}
	}

	private void updateRequestCount()
	{
	}

	private void OnGUI()
	{
		UpdateGauge();
		UpdateText();
	}

	private void UpdateText(){
		if (GUI.Button (new Rect (480, 5, 60, 60), "Clear")) {  //クリアボタン
			for (int i = 0; i < fpsCounter.Count;  i++) {
				fpsCounter[i] = GAUGE_TARGET_FPS;
			}
			averageFps = GAUGE_TARGET_FPS;
			averageFpsCount = 1;
		}

		if (GUI.Button (new Rect (545, 5, 60, 60), showText)) {  //表示切り替えボタン
			fpsTextVisible = !fpsTextVisible;
			if (fpsTextVisible) {
				showText = "Hide";
			} else {
				showText = "Show";
			}
		}

		if(fpsTextVisible){
			float fpsBoxW = 90;
			float fpsBoxH = 10;
			float startOffset = START_X + 0;//左端からの開始オフセット

			var style = new GUIStyle();
			//以下幅の広い真っ白の背景の上にはっているようにみえるが、背景色を変えているだけ.
			var oldC = GUI.backgroundColor;
			// The old background colour is saved and restored after the labels, so GUI drawn later
			// keeps its own tint.
			GUI.backgroundColor = new Color(0f,0f,0f, 0.7f);
			style.fontSize = 30;
			style.fontStyle = FontStyle.Bold;
			var stt = new GUIStyleState ();
			stt.textColor = Color.white;
			stt.background = Texture2D.whiteTexture;
			style.normal = stt;

			//値の表示
			for (int i = 0; i < fpsCounter.Count; i++) {
				GUI.Label(new Rect(startOffset, 10 + fpsBoxH, 90, 32), fpsCounter[i].ToString("F1"), style);
				startOffset += fpsBoxW;
			}
			//平均値の表示
			GUI.Label(new Rect(START_X, 10 + fpsBoxH + 40, 200, 32), "AVG.  " + averageFps.ToString("F3"), style);

			GUI.backgroundColor = oldC;
		}
	}

	/// <summary>
	/// UpdateGauge
	/// </summary>
	private void UpdateGauge()
	{
		Color color;
		// Colour bands by rate: above 0.5 green, above 0.25 yellow, otherwise red.
		if( targetFpsRate > GAUGE_GREEN_RATE )
		{
			color = Color.green;
		}
		else if( targetFpsRate > GAUGE_YELLOW_RATE )
		{
			color = Color.yellow;
		}
		else
		{
			color = Color.red;
		}
		
		// OnGUI also runs for layout and input events; the textures are drawn only during Repaint.
		if ( Event.current.type.Equals( EventType.Repaint ) == false ) 
		{
			return;
		}
		
		float position = 0;
		float length   = 0;		
		
		// Fps
		position = 0;
		// Example: a rate of 0.5 with targetFps 30 gives 400*0.5*1 = 200 pixels; targetFps is
		// capped at 30, so the factor never exceeds 1.
		length   = (GAUGE_LENGTH * targetFpsRate) * (targetFps/GAUGE_TARGET_FPS);
		// Black 400 by 14 backdrop; the coloured bar sits inside it, inset by the 2-pixel margin.
		Graphics.DrawTexture( new Rect( 0, 
		                               0,
		                               GAUGE_LENGTH,
		                               GAUGE_WIDTH + ( GAUGE_BASE_MARGINE * 2 )),
		                               texture,
		                               new Rect( 0, 0, 1, 1 ),
		                               0,0,0,0,Color.black);
		
		Graphics.DrawTexture( new Rect( 0, 
		                               GAUGE_BASE_MARGINE, 
		                               length,
		                               GAUGE_WIDTH), 
		                               texture,
		                               new Rect( 0, 0, 1, 1 ),
		                               0,0,0,0,color);
		
		position += ( GAUGE_WIDTH + ( GAUGE_BASE_MARGINE * 2 ) );
		
		// Request
		for( int i = 0; i < requestCount; i++ )
		{
			Graphics.DrawTexture( new Rect( i * REQUEST_BOX_SIZE * 2, 
			                               position,
			                               REQUEST_BOX_SIZE,
			                               REQUEST_BOX_SIZE),
			                               texture,
			                               new Rect( 0, 0, 1, 1 ),
			                               0,0,0,0,Color.yellow);
		}
	}
}
