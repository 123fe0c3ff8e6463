/*
 * Plays the character awakening sequence. The Init coroutine plays a sound, picks the item's
 * sprite from a sprite sheet, builds a 3D model of the character with its equipped weapon and
 * waits for it to load, then hands everything to the mock and enables input. Update watches for a
 * new touch: if the animator's base layer is in its end state, onFinish runs and input is turned
 * off; otherwise the tap skips ahead. Taps have no effect until Init has run to completion.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Jalsato.Master;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{
    public class CharaAwakeningController : NoranecoViewController
    {
        public CharaAwakeningMock mock;
        public Camera mainCamera;

        private GameObject root3D;
        private UICharacter chara3D;

        private System.Action onFinish;
        private bool isExecute;

        public IEnumerator Init(ICharacter character, int masterItemId, System.Action onFinish)
        {
            this.onFinish = onFinish;

            NoranecoSoundEngine.GetInstance().Play("se_home_chara_kakusei", false, 0.5f);

            var masterItem = MasterWrapperBase<Master.Item, Master.Item.Element, int>.Get(masterItemId);
            if (masterItem != null)
            {
                // The sprite name is the icon name with "itemIcon_" removed and "_" prefixed, for
                // example "itemIcon_abc" becomes "_abc".
                var spriteName = "_" + masterItem.icon.Replace("itemIcon_", string.Empty);
                string path = "UIReservedImage/Effects/itm_tex";
                var sprites = Resources.LoadAll<Sprite>(path);
                if (sprites != null)
                {
                    // Array.Find returns null if no sprite in the sheet has that name, leaving the
                    // mock without an item sprite.
                    mock.itemSprite = Array.Find(sprites, sprite => { return sprite.name.Equals(spriteName); });
                }
                else
                {
                    Debug.LogError("not found asset:" + path + ":" + spriteName);
                }
            }

            var assetName = MasterObject.GetAssetName(character.masterObject.id);
            mock.characterAssetName = assetName;

            root3D = new GameObject("root3D");
            root3D.transform.SetParent(mock.transform, false);
            root3D.transform.localScale = Vector3.one;

            bool finished = false;
            var asset = MasterWrapperBase<Master.Asset, Master.Asset.Element, int>.Get(character.masterObject.masterAssetId);
            chara3D = UICharacter.Create(asset.assetName, asset.referenceName, character.weapon.masterWeapon.id, () =>
            {
                finished = true;
            });
            // Waits frame by frame for UICharacter.Create's load callback.
            while (finished == false)
            {
                yield return null;
            }

            // The model and all its children are moved to the UIOverlayObject layer.
            UIUtility.SetLayerRecursively(chara3D.gameObject, LayerMask.NameToLayer("UIOverlayObject"));

            mock.chara3D = chara3D;
            mock.Init(character);
    
            chara3D.transform.SetParent(root3D.transform, false);
            chara3D.transform.localPosition = new Vector3(0.0f, -3.2f, -0.9f);
            chara3D.transform.localScale = Vector3.one * 3.0f;
            chara3D.transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 180.0f, 0.0f));


            // Touch handling in Update starts only after this flag is set.
            this.isExecute = true;
        }

        void Update()
        {
            if (isExecute == false)
            {
                return;
            }

            var isTouched = false;
            // Only the first touch counts, and only on the frame it begins.
            if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began)
            {
                isTouched = true;
            }

            if (isTouched == true)
            {
                // When the animation has reached its end state, the tap finishes the sequence;
                // isExecute then turns false, so onFinish runs once.
                if (mock.mainAnimator.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.end") == true)
                {
                    if (this.onFinish != null)
                    {
                        this.onFinish();
                    }
                    isExecute = false;
                }
                else
                {
                    this.Skip();
                }
            }
        }

        private void Skip()
        {
            // Skipping stops the awakening sound and advances the mock's animation.
            NoranecoSoundEngine.GetInstance().Stop("se_home_chara_kakusei", true, -1f);
            mock.Skip();
        }
    }
}
