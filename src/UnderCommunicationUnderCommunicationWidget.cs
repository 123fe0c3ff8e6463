/*
 * Plays a looping indicator that lights one image at a time under the child named
 * underCommunicationAnim. Awake collects each UIImage under that child, records the first one's
 * color as the base and hides the child. Play shows it, resets all images to the base color and
 * starts a coroutine that turns the next image white every 0.08 s while restoring the previous
 * one. Stop hides the child and sets a flag the coroutine checks when it next wakes.
 */
using Jalsato.Service.Common;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Jalsato.Service.Noraneco {
public class UnderCommunicationUnderCommunicationWidget : Widget {
	private const float ANIMATION_INTERVAL = 0.08f;
	
	public UIImage underCommunicationOutBg;
	
	private List<UIImage> imageList;
	private bool shouldStop = false;
	private Color initColor;
	private GameObject rootAnim = null;
	
	private void Awake()
	{
		this.Init();
	}
	
	private void Init()
	{
		this.rootAnim = this.transform.FindChild("underCommunicationAnim").gameObject;
		this.imageList = new List<UIImage>();
		var images = this.rootAnim.transform.GetComponentsInChildren<UIImage>();
		foreach(var image in images)
		{
			this.imageList.Add(image);
		}
		
		if (this.imageList.Count > 0)
		{
			this.initColor = this.imageList[0].color;
		}
		
		this.rootAnim.SetActive(false);
	}
	
	public void Play()
	{
		if (this.rootAnim != null)
		{
			this.rootAnim.SetActive(true);
			this.shouldStop = false;
			this.InitColor();
			this.StartCoroutine(this.PlayCoroutine());
		}
	}
	
	private IEnumerator PlayCoroutine()
	{
		int idx = 0;
		var max = this.imageList.Count;
		if (max <= 0)
		{
			yield break;
		}
		
		UIImage currentImage = null;
		while (!this.shouldStop)
		{
			if (currentImage != null)
			{
				currentImage.color = this.initColor;
			}
			currentImage = this.imageList[idx];
			currentImage.color = Color.white;
			// Wraps around, e.g. with 3 images idx goes 0, 1, 2, 0, so a full cycle takes 0.24 s.
			idx = (idx + 1) % max;
			yield return new WaitForSeconds(ANIMATION_INTERVAL);
		}
	}	
	
	public void Stop()
	{
		if (this.rootAnim != null)
		{
			this.rootAnim.SetActive(false);
			this.shouldStop = true;
		}
	}
	
	private void InitColor()
	{
		foreach(var image in this.imageList)
		{
			image.color = this.initColor;
		}
	}
}
}
