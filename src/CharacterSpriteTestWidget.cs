/*
 * Test screen for browsing character sprites from the master object list. Start caches every
 * master entry, sets thumb mode, sizes the image and loads the first sprite, then wires the
 * buttons. Left and right step through the cache with wraparound, the category button cycles
 * thumb, talk and pose, the size button cycles the image scale, and the frame button reapplies the
 * rect size. The two mode buttons swap this screen for the icon test screen. currentIndex,
 * currentTestMode and sizeIndex are the shared state that every handler reads.
 */
using UnityEngine;
using System.Collections.Generic;

using Jalsato.Service.Common;
using Element = Jalsato.Service.Noraneco.Master.Object.Element;

namespace Jalsato.Service.Noraneco
{
	public class CharacterSpriteTestWidget: Widget
	{
		public UIButton home;

		public UIButton modeChanger1;
		public UIButton modeChanger2;

		public CommonIconTestWidget	iconTest;

		public UIButton	up;
		public UIButton	down;
		public UIButton	right;
		public UIButton	left;
		public UIButton	categoryChanger;
		public UIButton	sizeChanger;
		public UIButton	frameOnOff;

		public int currentIndex = 0;
		public CharacterSpriteTestMode currentTestMode;

		public UIImage	spriteImage;
		public UIText	itemInfo;

		public int	sizeIndex = 0;
		/// <summary>
		/// ChangeFrame cycles through these scales in order: 1x, 2x, 0.5x.
		/// </summary>
		public List<Vector3> sizeList = new List<Vector3>(){Vector3.one, new Vector3(2,2,2), new Vector3(0.5f,0.5f,0.5f)};

		/// <summary>
		/// Thumb mode uses 272x474, while talk and pose both use otherSize.
		/// </summary>
		public Vector2	thumbSize = new Vector2(272f, 474f);
		public Vector2	otherSize = new Vector2(1024f, 1024f);

		public List<Element>	masterCharacterCache = new List<Element>();
		// talk(1024*1024)
		// pose(1024*1024)
		// thumb(272*474)

		public void Start()
		{
			this.currentTestMode = CharacterSpriteTestMode.thumb;
			// Must run before LoadIcon, which indexes masterCharacterCache at currentIndex and so
			// expects at least one entry.
			GetCharacterData();
			ChangeThumbSize();
			LoadIcon();

			this.up.onUpAction = this.UpSize;
			this.down.onUpAction = this.DownSize;
			this.right.onUpAction = this.NextItem;
			this.left.onUpAction = this.PrevItem;
			this.categoryChanger.onUpAction = this.ChangeMode;
			this.sizeChanger.onUpAction = this.ChangeFrame;
			this.frameOnOff.onUpAction = this.ChangeThumbSize;
			this.modeChanger1.onUpAction = this.modeChanger2.onUpAction = this.ChangeToIconTest;
			this.home.onUpAction = this.iconTest.GoHome;
		}

		public void ChangeToIconTest()
		{
			// Shows the icon test and hides this screen, then points both mode buttons at the icon
			// test's return handler so the same buttons switch back.
			this.iconTest.gameObject.SetActive(true);
			this.gameObject.SetActive(false);
			// 前後入れ替え
			this.modeChanger1.onUpAction = this.modeChanger2.onUpAction = this.iconTest.ChangeToSpriteTest;
		}


		public void ChangeFrame()
		{
			// Applies the current entry before advancing, so the first press sets 1x; with three
			// entries the index runs 0, 1, 2, 0.
			this.spriteImage.rectTransform.localScale = sizeList[this.sizeIndex];
			this.sizeIndex++;
			if (this.sizeIndex >= this.sizeList.Count)
			{
				this.sizeIndex = 0;
			}
		}

		public void ChangeThumbSize()
		{
			if (this.currentTestMode == CharacterSpriteTestMode.thumb)
			{
				this.spriteImage.rectTransform.sizeDelta = this.thumbSize;
			}
			else
			{
				this.spriteImage.rectTransform.sizeDelta = this.otherSize;
			}
		}

		public void PrevItem()
		{
			this.currentIndex--;
			if (this.currentIndex < 0)
			{
				// Stepping back from the first entry wraps to the last.
				this.currentIndex = this.masterCharacterCache.Count - 1;
			}
			LoadIcon ();
		}

		public void NextItem()
		{
			this.currentIndex++;
			// Stepping past the last entry wraps to the first.
			if (this.currentIndex >= this.masterCharacterCache.Count)
			{
				this.currentIndex = 0;
			}
			LoadIcon ();
		}



		public void UpSize()
		{
			
		}

		public void DownSize()
		{
			
		}

		public void ChangeMode()
		{
			// Cycles thumb, talk, pose, then back to thumb; afterwards the rect is resized and the
			// sprite reloaded, because thumb uses a different size and bundle path.
			switch (this.currentTestMode) {
			case CharacterSpriteTestMode.thumb:
				this.currentTestMode = CharacterSpriteTestMode.talk;
				break;
			case CharacterSpriteTestMode.talk:
				this.currentTestMode = CharacterSpriteTestMode.pose;
				break;
			case CharacterSpriteTestMode.pose:
				this.currentTestMode = CharacterSpriteTestMode.thumb;
				break;
			}

			ChangeThumbSize();
			LoadIcon();
		}

		public void LoadIcon()
		{
			Element element = this.masterCharacterCache[this.currentIndex];
			string assetName = Jalsato.Service.Noraneco.Master.MasterAsset.GetAssetNameById(element.masterAssetId);

			try
			{
				// Thumb mode loads "charaThumb_" plus the asset name from the thumb bundle path;
				// talk and pose both load "charaPose_" from the pose bundle path.
				if (this.currentTestMode == CharacterSpriteTestMode.thumb)
				{
					AssetLoader.GetSprite(UIUtility.GetUICharacterThumbAssetBundlePath(assetName), 
						"charaThumb_" + assetName, delegate(Sprite sp) {
						this.spriteImage.sprite = sp;
					});
				}
				else
				{
					AssetLoader.GetSprite(UIUtility.GetUICharacterPoseAssetBundlePath(assetName),
						"charaPose_" + assetName, delegate(Sprite sp) {
						this.spriteImage.sprite = sp;
					});
				}
			}
			catch (System.Exception)
			{
			}

			// Written right away, without waiting for the sprite callback.
			this.itemInfo.text = string.Format("Mode:{0},\nItemID:{1}\nItemName:{2}\n", 
				this.currentTestMode, 
				element.id,
				Jalsato.Service.Noraneco.Master.MasterText.Localize(element.name));

		}

		public void GetCharacterData()
		{
			// Cleared first so that repeated calls do not append duplicates.
			masterCharacterCache.Clear();
			// Copies every entry of the Object master table into the cache in enumeration order.
			foreach(Element e in Jalsato.Master.MasterWrapperBase<Jalsato.Service.Noraneco.Master.Object, Element, int>.instance)
			{
				masterCharacterCache.Add(e);
			}
		}

	}
}
