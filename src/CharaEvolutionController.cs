/*
 * Runs a character evolution presentation. Init starts a sound, fills in the name and material
 * icons, and builds the 3D model. It waits until the model reports it has loaded, then hands the
 * model to mock and starts mock's entry animation. OnUpdate ignores input until Init has finished.
 * After that, a new touch skips the animation if mock allows it, or calls onFinish once isFinished
 * is set. isFinished is set either by mock's completion callback or by Skip.
 */
namespace Jalsato.Service.Noraneco
{
    using Jalsato.Master;
    using Jalsato.Service.Common;
    using Jalsato.Service.Noraneco.GameData;
    using Jalsato.Service.Noraneco.Master;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class CharaEvolutionController : NoranecoViewController
    {
        /// <summary>
        /// Gets the asset name and rarity from Init, then animates the loaded model; its canSkip
        /// decides whether a touch may skip.
        /// </summary>
        public CharaEvolutionMock mock;

        public UIText receivedName;

        /// <summary>
        /// Slots filled in order by SetMaterialIcons; slots without a material are hidden.
        /// </summary>
        public List<SpriteRenderer> materialIcons;

        public Camera mainCamera;

        public GameObject characters;

        private GameObject root3D;

        private UICharacter chara3D;

        private Action onFinish;

        /// <summary>
        /// Set when the animation completes or is skipped, so the next touch finishes instead of
        /// skipping.
        /// </summary>
        private bool isFinished;
        /// <summary>
        /// True from the end of Init until the touch that calls onFinish; OnUpdate does nothing
        /// otherwise.
        /// </summary>
        private bool isExecute;
        public IEnumerator Init(ICharacter character, Action onFinish)
        {
            NoranecoSoundEngine.GetInstance().Play("se_home_chara_kakusei", false, 0.5f);
            this.onFinish = onFinish;
            // The evolved object supplies only the rarity, while the model asset comes from the
            // current character's masterAssetId.
            var evolved = MasterWrapperBase<Master.Object, Master.Object.Element, int>.Get(character.masterObject.evolveToMasterObjectId);
            var asset = MasterWrapperBase<Master.Asset, Master.Asset.Element, int>.Get(character.masterObject.masterAssetId);

            mock.characterAssetName = asset.assetName;
            mock.rarity = evolved.rarity;
            this.receivedName.text = MasterText.Localize(character.masterObject.name);

            this.SetMaterialIcons(character.masterEnhancement.GetRequiredMaterialsToEvolve());
            // The lambda captures this local, and the loop checks it once per frame until the load
            // callback sets it.
            bool finished = false;
            SetupCharacterModel(character, () => {
                finished = true;
            });

            while (!finished)
            {
                yield return null;
            }

            // mock receives chara3D only after its load callback has fired.
            mock.Init(chara3D, () => {
                isFinished = true;
            });

            mock.OnEntryAnimation();
            // Set last, so touches during loading are ignored.
            isExecute = true;
        }

        private void SetupCharacterModel(ICharacter chara, Action onFinishLoad)
        {
            // chara3D is parented under root3D, so destroying the root also removes the old model.
            if (root3D != null)
            {
                Destroy(root3D);
                root3D = null;
                chara3D = null;
            }

            root3D = new GameObject("root3D");
            root3D.transform.SetParent(characters.transform, false);
            root3D.transform.localPosition = new Vector3(0.0f, -1.3f, -1f);
            root3D.transform.localScale = Vector3.one * 1.3f;

            var masterAsset = MasterWrapperBase<Master.Asset, Master.Asset.Element, int>.Get(chara.masterObject.masterAssetId);
            // onFinishLoad is passed through, so Init's wait ends when UICharacter reports the
            // load.
            this.chara3D = UICharacter.Create(
                masterAsset.assetName,
                masterAsset.referenceName,
                chara.weapon.masterWeapon.id, onFinishLoad);

            this.chara3D.transform.SetParent(this.root3D.transform, false);
            this.chara3D.transform.localPosition = Vector3.zero;
            this.chara3D.transform.localScale = Vector3.one;
            this.chara3D.transform.localRotation = Quaternion.Euler(new Vector3(-10, 180, 0));

            this.chara3D.PlayStandby(false);
        }

        protected override void OnUpdate()
        {
            if (!isExecute) return;

            var touch = false;
            // A touch counts only on the frame it begins, not on every frame it is held.
            touch = Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began;
            if (touch)
            {
                if (this.isFinished)
                {
                    // Cleared just below, so onFinish runs at most once per Init.
                    if(onFinish != null)
                    {
                        onFinish();
                    }
                    isExecute = false;
                }
                else
                {
                    if (mock.canSkip)
                    {
                        this.Skip();
                    }
                }
            }

            base.OnUpdate();
        }

        private void Skip()
        {
            // Stops the sound started in Init.
            NoranecoSoundEngine.GetInstance().Stop("se_home_chara_kakusei", true, -1f);
            mock.Skip();
            this.isFinished = true;
        }

        /// <summary>
        /// Set material icons which is needed to evolve the character.
        /// </summary>
        /// <param name="masterialTable">materialId: necessaryAmount</param>
        public void SetMaterialIcons(Dictionary<int, int> masterialTable)
        {
            // Slots are filled in dictionary enumeration order; with 2 materials and 4 slots,
            // slots 0 and 1 are shown and 2 and 3 are hidden.
            var index = 0;
            foreach (var material in masterialTable)
            {
                var item = MasterWrapperBase<Master.Item, Master.Item.Element, int>.Get(material.Key);
                if (item == null)
                {
                    return;
                }
                var materialObject = MasterWrapperBase<Master.Object, Master.Object.Element, int>.Get(item.masterObjectId);
                var materialAsset = MasterWrapperBase<Master.Asset, Master.Asset.Element, int>.Get(materialObject.masterAssetId);
                // An asset named "abc" matches the sprite "_abc"; Array.Find yields null when
                // nothing matches.
                var imageName = "_" + materialAsset.assetName;
                var sprites = Resources.LoadAll<Sprite>("UIReservedImage/Effects/itm_tex");
                materialIcons[index].sprite = Array.Find(sprites, sprite => sprite.name.Equals(imageName));
                materialIcons[index].gameObject.SetActive(true);
                index++;
            }

            // Starts where filling stopped, hiding slots left over from a longer earlier table.
            for (int i = index; i < materialIcons.Count; ++i)
            {
                materialIcons[i].gameObject.SetActive(false);
            }
        }

        private void LoadSprite(string assetName, string bundleName, string imageName, Action<Sprite> onLoaded)
        {
            // onLoaded runs only for a non-null sprite and while this controller still exists
            // under Unity's null check.
            AssetLoader.GetSprite(bundleName, imageName, sp =>             {
                if (sp != null && this != null)
                {
                    onLoaded(sp);
                }
            });
        }
    }
}
