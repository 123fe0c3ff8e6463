/*
 * Makes a noise image flicker for three seconds each time it is enabled: alpha rises and falls
 * back while a coroutine shuffles the visible UV region every 0.0625 s. isEnd becomes true when
 * the time runs out or OnStop is called, and NoiseEffectCanvas polls it.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class RandomNoise : MonoBehaviour
{
public bool isEnd;
private RawImage noise;
private Color imageColor = new Color();
private float duration = 3.0f;

public void Awake()
{
    noise = GetComponent<RawImage>();

    imageColor = noise.color;
}

public void OnEnable()
{
    isEnd = false;
    StartCoroutine("OnNoise");

    // Alpha starts at zero, and the tween brings it up to the alpha the image had in Awake.
    noise.color = new Color(imageColor.r, imageColor.g, imageColor.b, 0.0f);

    // Half the duration rises to the original alpha and the single ping-pong loop takes the other
    // half back down, matching the 3 s Invoke of onEnd.
    LeanTween.value(noise.gameObject, 0.0f, imageColor.a, duration / 2.0f).setLoopPingPong(1).setEase(LeanTweenType.easeOutElastic)
             .setOnUpdate((float val) =>
             {
                 noise.color = new Color(imageColor.r, imageColor.g, imageColor.b, val);
             });

    this.Invoke("onEnd", duration);
}

public void OnStop()
{
    LeanTween.cancel(noise.gameObject);

    this.CancelInvoke("onEnd");

    onEnd();
}

private void onEnd()
{
    isEnd = true;

    this.StopCoroutine("OnNoise");
}

private IEnumerator OnNoise()
{
    while (gameObject.activeSelf)
    {
        Rect uv = noise.uvRect;

        // Integer Random.Range excludes its maximum, so width is always 0.25 and height, x and y
        // are each 0.25, 0.5 or 0.75.
        uv.width = Random.Range(1, 2) * 0.25f;
        uv.height = Random.Range(1, 4) * 0.25f;
        uv.x = Random.Range(1, 4) * 0.25f;
        uv.y = Random.Range(1, 4) * 0.25f;

        noise.uvRect = uv;

        yield return new WaitForSeconds(0.0625f);
    }
}
}
