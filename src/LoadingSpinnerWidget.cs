/*
 * Drives a loading spinner: OnEntryAnimation and OnExitAnimation play Animator states and switch
 * stepped rotation of the loading image on or off.
 */
using Jalsato.Service.Common;
using UnityEngine;
using UnityEngine.UI;

namespace Jalsato.Service.Noraneco
{
	public class LoadingSpinnerWidget : Widget
	{
		[SerializeField] private Vector3 rotate = new Vector3(0, 0, 60);  //回転させる値
		[SerializeField] private int fps = 12;    //フレームレート
		public RawImage noise; //NOISE
		public RawImage loading; //スピナーLoading

		private float frameTime;   //1/fps
		private float currentTime = 0.0f;  //経過時間
		private bool enableRotation = false;

		void Awake()
		{
			loading.gameObject.SetActive(false);
		}

		public void OnEntryAnimation()
		{
			// With fps 12, each step lasts about 0.083 s; at 60° per step the image turns once
			// every six steps, which is half a second.
			frameTime = 1.0f / fps; //１コマにかかる時間を計算する
			enableRotation = true;

			Animator animator = GetComponent<Animator>();
			animator.Play("LoadStart");
		}

		public void OnExitAnimation()
		{
			Animator animator = GetComponent<Animator>();
			animator.Play("LoadEnd");

			loading.gameObject.SetActive(false);
			enableRotation = false;
		}

		void Update()
		{
			if (enableRotation)
			{
				currentTime += Time.deltaTime;
				if (currentTime >= frameTime)
				{ //frameTimeが経過したら
					loading.gameObject.transform.Rotate(rotate);
					// Resetting to 0 drops any overshoot, so steps can come slightly slower than
					// fps.
					currentTime = 0.0f;  //currentTimeに0.0fを注入
				}
			}

			// While rotation is off, the loading image is forced hidden every frame.
			if (!enableRotation && loading.gameObject.activeSelf == true)
			{
				loading.gameObject.SetActive(false);
			}
		}
	}
}
