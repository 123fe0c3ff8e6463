/*
 * Renders a camera into an off-screen texture and saves it as a PNG, named by the local time, in a
 * Screenshots folder beside the Unity project's Assets folder. GetScreenshotDirectory creates that
 * folder on demand. gitExclude adds "Screenshots/" to the repository's .git/info/exclude, looking
 * for .git in the project root and then in its parent.
 */
using UnityEngine;
using System;
using System.IO;
using System.Diagnostics;

namespace TATools
{
	/// <summary>
	/// スクリーンショットを簡単に撮影するためのコンポーネント
	/// </summary>
	[RequireComponent(typeof(Camera))]
	public class CaptureImage : MonoBehaviour 
	{

		#region 定数 - 初期化
		private readonly string ScreenShotDir = "Screenshots";
		#endregion



		#region 機能 - スクリーンショット保存
		public void Capture()
		{
			// 保存するフォルダと保存ファイルの初期化
			string saveDir = GetScreenshotDirectory();
			// The hh-mm-ss-tt part is a 12-hour clock with an AM/PM marker; two captures in the
			// same second share a name, and the later overwrites the earlier.
			string saveFilePath = Path.Combine
				(saveDir, string.Format("{0:yyyy-MM-dd_hh-mm-ss-tt}.png", DateTime.Now));

			Camera camera = GetComponent<Camera>();

			if(camera == null)
			{
				// 自身にコンポーネントがない場合はメインカメラをターゲットにする
				camera = Camera.main;
			}

			int width = camera.pixelWidth;
			int height = camera.pixelHeight;

			// レンダーテクスチャの初期化
			RenderTexture rt = new RenderTexture(width, height, 32);
			rt.antiAliasing = 8;
			// The camera renders into rt instead of the screen until targetTexture is cleared
			// below.
			camera.targetTexture = rt;

			// テクスチャの初期化
			Texture2D tex = new Texture2D(width, height, TextureFormat.ARGB32, false);

			// カメラで再描画してアクティブのレンダーテクスチャに設定
			camera.Render();
			// ReadPixels copies from RenderTexture.active, so rt must be active before the read.
			RenderTexture.active = rt;

			// レンダーテクスチャからテクスチャを作成する
			tex.ReadPixels(new Rect(0.0f, 0.0f, width, height), 0, 0);
			tex.Apply();
			
			// カメラのターゲットをnullにしてアクティブのレンダーテクスチャもnullにする
			camera.targetTexture = null;
			RenderTexture.active = null;
			
			// インスタンスの破棄
			DestroyImmediate(rt);
			
			// PNGで保存
			byte[] png = tex.EncodeToPNG();
			File.WriteAllBytes(saveFilePath, png);

			Debug.Log(saveFilePath); // 親切のつもりが余計なお世話だな...
		}
		#endregion



		#region メソッド - スクリーンショットディレクトリ取得
		/// <summary>
		/// Scrennshotsディレクトリを取得する
		/// </summary>
		/// <returns>Scrennshotディレクトリ</returns>
		public string GetScreenshotDirectory()
		{
			string saveDir = Path.Combine(GetUnityProjectRoot(), ScreenShotDir);

			if(!Directory.Exists(saveDir))
			{
				Directory.CreateDirectory(saveDir);
			}

			return saveDir;
		}
		#endregion



		#region メソッド - ルートディレクトリ取得
		/// <summary>
		/// Unityプロジェクトのルートを取得する
		/// </summary>
		/// <returns>Unityプロジェクトのルードディレクトリ</returns>
		public string GetUnityProjectRoot()
		{
			string lastPath = Application.dataPath;
			// Example: a dataPath of …/MyGame/Assets is cut at the last "/Assets" to …/MyGame; a
			// path without "/Assets" gives -1, and Remove throws.
			int index = lastPath.LastIndexOf("/Assets");

			lastPath = lastPath.Remove(index, lastPath.Length - index);
			return lastPath;
		}
		#endregion

		#region メソッド - gitignore
		/// <summary>
		/// .gitにExcludeの設定を追加する
		/// </summary>
		public void gitExclude ()
		{

			var UnityProjRootPath = GetUnityProjectRoot ();
			//.gitディレクトリがあるディレクトリを特定
			string gitPath = Path.Combine (UnityProjRootPath, ".git");
			if (!Directory.Exists (gitPath)) {  
				gitPath = Path.Combine (Directory.GetParent (UnityProjRootPath).FullName, ".git");
			}

			if (Directory.Exists (gitPath)) {
				///.git/info/excludeに保存先のディレクトリへのパスを追記する
				string gitExcludePath = Path.Combine (gitPath, "info/exclude");
				if (!File.Exists (gitExcludePath)) {
					File.Create (gitExcludePath).Close ();
				}


				string exludedSsDirPath = string.Empty;
				using (StreamReader sr = File.OpenText (gitExcludePath)) {
					exludedSsDirPath = sr.ReadToEnd().ToString();
				}

				//もしこれまでの記述にScreenshotsの設定が書かれていなかったら
				var targetString = ScreenShotDir + "/";
				// A plain substring test: any existing text containing "Screenshots/" counts as
				// present, and the file is rewritten either way.
				if (exludedSsDirPath.IndexOf (targetString) < 0) {
					//ファイルの終端が空行でない場合は改行を追加します
					if (exludedSsDirPath.Length != 0) {
						exludedSsDirPath += Environment.NewLine;
					}
					exludedSsDirPath += targetString;
				}

				//もう一度書く
				File.WriteAllText (gitExcludePath, exludedSsDirPath);
			}

		}
		#endregion
	}
}
