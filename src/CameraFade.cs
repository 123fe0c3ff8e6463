/*
 * Shows a full-screen overlay for fades. A single instance, found or created on first use, holds a
 * screen-space canvas with one stretched Image, and the CanvasGroup alpha is the fade amount.
 * FadeToBlack and FadeFromBlack tween that alpha with LeanTween, cancelling a running fade first
 * and disabling the escape key until their own tween completes; Fade starts only when nothing is
 * running and leaves the escape key alone.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Jalsato.Service.Noraneco;

 [RequireComponent(typeof(Canvas))]
 [RequireComponent(typeof(CanvasScaler))]
 [RequireComponent(typeof(CanvasGroup))]
 public class CameraFade : MonoBehaviour {
    private static CameraFade mInstance = null;
    private Canvas fadeCanvas = null;
    private Image fadeColor = null;
    private LTDescr fader = null;
    private CanvasGroup canvasGroup = null;

     /// <summary>
     /// With no instance, looks for an object named "CameraFade" and creates one only if none is
     /// found. AddComponent also adds the Canvas, CanvasScaler and CanvasGroup required by the
     /// class attributes, and runs Awake at once, which stores the instance and calls init.
     /// </summary>
     static CameraFade instance {
         get {
             if (mInstance == null) {
                 GameObject instance = GameObject.Find("CameraFade");
                 if (instance == null && mInstance == null) {
                     mInstance = new GameObject("CameraFade").AddComponent<CameraFade>();
                 }
             }
             return mInstance;
         }
     }

     /// <summary>
     /// The first instance to wake becomes the singleton and builds the overlay; later ones skip
     /// init.
     /// </summary>
     void Awake() {
         if (mInstance == null) {
             mInstance = this;
             instance.init();
         }
     }

     public void init() {
         // Checking fadeCanvas makes the setup run once, even if init is called again.
         if (fadeCanvas == null) {
             gameObject.AddComponent<GraphicRaycaster>();
             fadeCanvas = GetComponent<Canvas>();
             fadeCanvas.renderMode = RenderMode.ScreenSpaceOverlay;
             // Sorting order 10000 draws the overlay above any canvas with a lower order.
             fadeCanvas.sortingOrder = 10000;
             canvasGroup = GetComponent<CanvasGroup>();
             GameObject image = new GameObject("FadeImage");
             image.AddComponent<CanvasRenderer>();
             fadeColor = image.AddComponent<Image>();
             fadeColor.color = Color.black;
             image.transform.SetParent(mInstance.transform, false);
             var fadeRect = image.transform as RectTransform;
             fadeRect.localPosition = Vector3.zero;
             // Anchors spanning 0 to 1 with a zero size delta make the image cover the whole
             // canvas.
             fadeRect.sizeDelta = Vector2.zero;
             fadeRect.anchorMax = Vector2.one;
             fadeRect.anchorMin = Vector2.zero;
             UpdateFade(0);
         }
     }

     public static void SetColor(Color newColor) {
         instance.fadeColor.color = newColor;
     }

     public static void ResetColor() {
         instance.fadeColor.color = Color.black;
     }

     public static void SetImage(Sprite loadImage) {
         instance.fadeColor.sprite = loadImage;
     }

     public static void ResetImage() {
         instance.fadeColor.sprite = null;
     }

     public static bool IsFading() {
         // fader is never set back to null, so the LeanTween check decides whether a fade is still
         // running.
         return instance.fader != null && LeanTween.isTweening(instance.gameObject);
     }

     public static bool IsFadeOut() {
         // Tests only the image color, not the alpha: plain black gives true, and after SetColor
         // with white it gives false at any opacity.
         if (instance.fadeColor.color.r > 0.01f) {
             return false;
         }
         if (instance.fadeColor.color.g > 0.01f) {
             return false;
         }
         if (instance.fadeColor.color.b > 0.01f) {
             return false;
         }
         return true;
     }

     private static void UpdateFade(float value) {
         instance.canvasGroup.alpha = value;
         // Any positive value activates the object and 0 deactivates it, so a fully clear overlay
         // has no active raycaster catching input.
         instance.gameObject.SetActive(value > 0);
     }

     public static void Fade(float from, float to, float duration, float delay, Action onFadeFinish = null) {
         if (!IsFading()) {
             instance.fader = LeanTween.value(instance.gameObject, from, to, duration).setOnUpdate(UpdateFade).setOnComplete(onFadeFinish).setDelay(delay).setEase(LeanTweenType.easeInCubic);
         }
     }

     public static void FadeFromBlack(float duration, float delay, Action onFadeFinish = null) {
         if (IsFading()) {
             Debug.LogWarning("FadeFromBlack is called when fade is tweening");
             // LeanTween.cancel drops the old tween without its completion, so the old callback
             // never runs and only the new fade re-enables the escape key.
             LeanTween.cancel(instance.gameObject);
         }
         SingletonMonoBehaviour<GameSceneManager>.Instance.SetEnableEscapeKey(false);

         // Alpha jumps to 1 before the delay so the screen stays covered while waiting; the
         // completion sets exactly 0 again.
         UpdateFade(1);

         instance.fader = LeanTween.value(instance.gameObject, 1, 0, duration)
             .setOnUpdate(UpdateFade)
             .setDelay(delay)
             .setEase(LeanTweenType.easeInCubic)
             .setOnComplete(() =>
             {
                 UpdateFade(0);
                 SingletonMonoBehaviour<GameSceneManager>.Instance.SetEnableEscapeKey(true);
                 if (onFadeFinish != null)
                 {
                     onFadeFinish();
                 }
             });
     }

     public static void FadeToBlack(float duration, float delay, Action onFadeFinish = null) {
         if (IsFading()) {
             Debug.LogWarning("FadeToBlack is called when fade is tweening");
             LeanTween.cancel(instance.gameObject);
         }
         SingletonMonoBehaviour<GameSceneManager>.Instance.SetEnableEscapeKey(false);
         UpdateFade(0);
         instance.fader = LeanTween.value(instance.gameObject, 0, 1, duration)
             .setOnUpdate(UpdateFade)
             .setDelay(delay)
             .setEase(LeanTweenType.easeInCubic)
             .setOnComplete(() =>
             {
                 SingletonMonoBehaviour<GameSceneManager>.Instance.SetEnableEscapeKey(true);
                 UpdateFade(1);
                 if (onFadeFinish != null)
                 {
                     onFadeFinish();
                 }
             });
     }

     void OnApplicationQuit() {
         // Clears the static reference so it does not keep pointing at this component after
         // quitting.
         mInstance = null;
     }
 }
