/*
 * Plays a movie from a URL full screen on a handheld device, then fades its widget out and
 * destroys itself. Init resets the flags and starts the StartMovie coroutine, which always ends in
 * the inherited FadeOut. Tapping the black modal background also calls FadeOut. Destroying the
 * object marks the movie finished.
 */
using UnityEngine;
using System.Collections;
using Jalsato.Ville;

namespace Jalsato.Service.Noraneco {
	public class MovieController : NoranecoViewController {

		public MovieWidget movieWidget;

		public bool isStarted {
			get;
			private set;
		}

		public bool isFinished {
			get;
			private set;
		}

		protected override void Awake ()
		{
			base.Awake ();
			this.GetComponent<Canvas> ().sortingOrder = 19999;
		}

		void Start()
		{
			AddModalBackground(Color.black, () => 
			{
				OnClickOutsideModal();
			});
		}

		/// <summary>
		/// Sets isFinished however the object goes away, whether through the FadeOut tween or some
		/// other destroy, so code polling the flag sees the end.
		/// </summary>
		void OnDestroy()
		{
			// MEMO: 強制終了
			this.isFinished = true;
		}

		public void Init(string url) 
		{
			this.isStarted = this.isFinished = false;
			this.StartCoroutine(this.StartMovie(url));
		}

		private void OnClickOutsideModal()
		{
			FadeOut(movieWidget);
		}

		/// <summary>
		/// ムービー再生
		/// </summary>
		/// <param name="url">URL</param>
		private IEnumerator StartMovie(string url)
		{
			// When the file is missing, or playback does not start, control falls straight through
			// to the fade-out.
			if (FileUtility.WebFileExists(url))
			{
				if (Handheld.PlayFullScreenMovie(url, Color.black, FullScreenMovieControlMode.CancelOnInput))
				{
					yield return new WaitForEndOfFrame();
					yield return new WaitForEndOfFrame();
				}
			}

			FadeOut(movieWidget);
		}

	}
}
