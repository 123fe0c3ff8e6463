/*
 * Base view controller that adds CanvasGroup show, hide and fade helpers on top of ViewController.
 * The group is cached in Awake and fetched again on demand if the cache is null; Hide, Show and
 * FadeSelf do nothing when no CanvasGroup exists. Events are dropped while CameraFade is fading.
 * FadeOut fades another widget but destroys this controller's own object when it finishes. The
 * tween started by FadeSelf is stored so OnDestroy can cancel it. The fade and remove overrides
 * are sealed.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco {
	public class NoranecoViewController : ViewController {

		protected CanvasGroup _group;

		private LTDescr fadeDescr;

		public CanvasGroup group {
			get {
				// A null cache falls back to GetComponent, so reads that run before Awake still
				// find the component.
				if (this._group == null) {
					this._group = this.GetComponent<CanvasGroup>();
				}

				return this._group;
			}
			private set {
				this._group = value;
			}
		}

		protected override void Awake()
		{
			base.Awake();

			this.group = this.GetComponent<CanvasGroup>();
		}

		/// <summary>
		/// Returns the name of the selected GameObject, or an empty string when there is no event
		/// system or nothing is selected. PopupController compares this name against button names.
		/// </summary>
		protected string GetCurrentEventName()
		{
			string eventName = string.Empty;

			if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject != null)
			{
				eventName = EventSystem.current.currentSelectedGameObject.name;
			}

			return eventName;
		}

        public void OnUpCallback()
        {
        }

		sealed protected override void OnEvent (string eventId)
		{
			// Blocks input during a camera transition so taps made mid-fade never reach the
			// handlers.
			if (CameraFade.IsFading())
			{
				return;
			}

			base.OnEvent (eventId);
		}

		public sealed override void OnFadeOut ()
		{
			this.gameObject.SetActive(true);

			base.OnFadeOut ();
		}

		public sealed override void OnFadeIn ()
		{
			base.OnFadeIn ();
		}

		public sealed override void OnRemove ()
		{
			base.OnRemove ();
		}

		/// <summary>
		/// Does nothing when the target has no CanvasGroup, and in that case this object is not
		/// destroyed.
		/// </summary>
		public void FadeOut(Widget targetWidget)
		{
			var canvasGroup = targetWidget.GetComponent<CanvasGroup>();

			if (canvasGroup == null) 
			{
				return;
			}

			LeanTween.value(this.gameObject, 1.0f, 0.0f, 0.5f)
				.setOnUpdate((value) => {
				canvasGroup.alpha = value;
				})
				.setOnComplete(() => {
				// Destroys the whole controller object, not just the faded widget.
				GameObject.Destroy(this.gameObject);
				});
		}

		public virtual void Hide()
		{
			if (this.group == null) return;

			this.group.alpha = 0;
			this.group.interactable = false;
			this.group.blocksRaycasts = false;
		}

		public virtual void Show()
		{
			if (this.group == null) return;

			this.group.alpha = 1;
			this.group.interactable = true;
			this.group.blocksRaycasts = true;
		}

		public void FadeSelf(float to, float time, System.Action onComplete = null)
		{
			if (this.group == null) return;

			this.fadeDescr = LeanTween.alphaCanvas(this.group, to, time).setOnComplete( () => {
				if (onComplete != null) onComplete();
			});
		}

		private void OnDestroy ()
		{
			// Cancels the tween from the latest FadeSelf call so that its callback does not touch
			// a destroyed group.
			if (this.fadeDescr != null) LeanTween.cancel(this.fadeDescr.uniqueId);
		}
	}
}
