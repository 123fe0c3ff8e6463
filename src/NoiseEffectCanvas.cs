/*
 * Pools noise image objects and, while running, turns one on every 0.2 s at a random grid
 * position. Finished ones go back to the pool. noiseList is the pool, holding the template plus 20
 * inactive copies, and playList holds the active ones. Each RandomNoise sets isEnd when its fade
 * ends, and checkPlayList recycles those on the next tick. StopNoise ends the loop and recycles
 * all active objects at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class NoiseEffectCanvas : MonoBehaviour
{
public GameObject noise;
public GameObject wrapper;

private List<GameObject> noiseList;
private List<GameObject> playList;

private RawImage noiseImage;
private Vector3 offset;

public void Awake()
{
    noiseList = new List<GameObject>();
    playList = new List<GameObject>();

    // The template object itself joins the pool and is reused like the copies.
    noiseList.Add(noise);

    noiseImage = noise.GetComponent<RawImage>();
    // The template's starting local position is the origin that random placements are offset from.
    offset = noise.transform.localPosition;

    //余分に作っておく
    for (int i = 0; i < 20; i++)
    {
        GameObject obj = Instantiate(noise, Vector3.zero, new Quaternion()) as GameObject;
        obj.transform.SetParent(wrapper.transform);
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;
        obj.transform.localRotation = new Quaternion();
        obj.SetActive(false);

        noiseList.Add(obj);
    }
}

/// <summary>
/// 走査開始
/// </summary>
public void StartNoise()
{
    StartCoroutine("loopNoise");
}

/// <summary>
/// 走査停止
/// </summary>
public void StopNoise()
{
    StopCoroutine("loopNoise");
    // Every playing object is stopped, hidden and returned to the pool before playList is cleared.
    for (int i = 0; i < playList.Count; i++)
    {
        var obj = playList[i];
        obj.GetComponent<RandomNoise>().OnStop();
        obj.SetActive(false);
        noiseList.Add(obj);
    }
    playList.Clear();
}

/// <summary>
/// ノイズを走査するコルーチン
/// </summary>
private IEnumerator loopNoise()
{
    // The loop ends once this GameObject is deactivated, and StartNoise must be called again to
    // resume.
    while(gameObject.activeSelf)
    {
        //不要な場合はノイズリストに戻す
        checkPlayList();

        // When the pool is empty no noise is added this tick, so at most the pooled objects are on
        // screen at once.
        if (noiseList.Count > 0)
        {
            GameObject obj = noiseList[noiseList.Count - 1];
            if (obj != null)
            {
                // Snaps to a grid of image-sized cells; integer Random.Range excludes its maximum,
                // so columns are -14..13 and rows -10..9, e.g. column 3 with a 64-wide image adds
                // 192 to offset.x.
                obj.transform.localPosition = new Vector3(noiseImage.rectTransform.rect.width * Random.Range(-14, 14) + offset.x
                                                        , noiseImage.rectTransform.rect.height * Random.Range(-10, 10) + offset.y
                                                        , 0);

                obj.SetActive(true);

                //追加
                playList.Add(obj);

                //リストから削除
                noiseList.Remove(obj);
            }
            else
            {
                // A destroyed pooled entry is not reused; a fresh instance is created and placed
                // straight into playList.
                obj = Instantiate(noise, Vector3.zero, new Quaternion()) as GameObject;
                obj.transform.SetParent(wrapper.transform);
                obj.transform.localScale = Vector3.one;
                obj.transform.localRotation = new Quaternion();

                obj.transform.localPosition = new Vector3(64.0f * Random.Range(-14, 14) + 32.0f
                                                        , 64.0f * Random.Range(-10, 10) + 16.0f
                                                        , 0);

                obj.SetActive(true);

                //追加
                playList.Add(obj);
            }
        }

        yield return new WaitForSeconds(0.2f);
    }
}

/// <summary>
/// 動き終わったものはノイズリストに戻す
/// </summary>
private void checkPlayList()
{
    // Finished objects are collected first and removed from playList afterwards, because removing
    // while indexing forward would skip entries.
    List<GameObject> backList = new List<GameObject>();

    for (int i = 0; i < playList.Count; i++)
    {
        RandomNoise noise = playList[i].GetComponent<RandomNoise>();

        if (noise.isEnd)
        {
            noise.gameObject.SetActive(false);

            noiseList.Add(noise.gameObject);

            backList.Add(noise.gameObject);
        }
    }

    for (int i = 0; i < backList.Count; i++)
    {
        playList.Remove(backList[i]);
    }
}
}
