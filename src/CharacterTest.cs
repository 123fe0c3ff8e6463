/*
 * Displays one character at a time for inspection. Start builds the list of character ids once and
 * wires the left and right buttons to step through it with wraparound and then rebuild the
 * display. Initialize looks up the master asset for characterId, picks a default weapon from its
 * weapon category, loads pose and thumbnail images and three icons, spins the model rendered into
 * a RenderTexture and fills the info texts. When the asset or its object is missing, Initialize
 * returns early and the previous display stays.
 */
using System.Collections.Generic;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Noraneco;
using Object = Jalsato.Service.Noraneco.Master.Object;
using Asset = Jalsato.Service.Noraneco.Master.Asset;
using Category = Jalsato.Service.Noraneco.Master.Weapon.Category;
using UnityEngine.UI;
using UnityEngine;

// test_scene for character
namespace Jalsato.Service.Noraneco {
    public class CharacterTest : MonoBehaviour {
        public string characterName = "cha_101_001";
        /// <summary>
        /// Initialize reads this id; the arrow buttons overwrite it from characterIds.
        /// </summary>
        public int characterId = 1000001; //param for scene character_ : cha_101_001 | cha_202_001 |

        public CommonIconWidget iconL, iconM, iconS;
        public UIImage poseImage, thumbImage;
        public GameObject characterModel;
        public UIText characterInfo;
        public Camera modelCamera;

        public UIButton left, right, home, toggleButton;
        private int toggleIndex;

        public UIText tipsDesc;
        public RenderTexture characterRT;

        private readonly int defaultLswId = 10000017;
        private readonly int defaultDswId = 10000021;
        private readonly int defaultHamId = 10000025;
        private readonly int defaultKncId = 10000029;

        /// <summary>
        /// Index into characterIds, starting at 0 regardless of the inspector's characterId, so the
        /// first right press shows the entry at index 1 whatever id was set.
        /// </summary>
        public int charIndex = 0;
        private List<int> characterIds = null;

        public void Awake()
        {
            // Images start fully transparent and become visible only when Initialize sets them to
            // white.
            poseImage.color = new Color(1f, 1f, 1f, 0f);
            thumbImage.color = new Color(1f, 1f, 1f, 0f);

            home.onClickAction = () => {
                SceneChangeUtility.ChangeHomeScene(false, HomeScene.InitState.Initialize);
            };
        }

        /// <summary>
        /// Looks up the object with the asset's id; a missing object gives 0, which Initialize
        /// treats as failure, and any category not listed falls back to the large sword id.
        /// </summary>
        public int GetDefaultMasterWeaponId(Asset.Element masterAsset)
        {
            Object.Element obj = Object.Get(masterAsset.id);
            if(obj == null)
            {
                return 0;
            }

            Category category = (Category)obj.weaponCategory;
            switch (category)
            {
                case Category.DoubleSword:
                    return defaultDswId;
                case Category.Hammer:
                    return defaultHamId;
                case Category.Knuckle:
                    return defaultKncId;
                case Category.LargeSword:
                    return defaultLswId;
                default:
                    return defaultLswId;
            }
        }

        /// <summary>
        /// Creates the 512 by 512 texture with a 24-bit depth buffer once and reuses it on later
        /// calls.
        /// </summary>
        public void SetupCamera()
        {
            if (this.characterRT != null)
            {
                return;
            }

            this.characterRT = new RenderTexture(512, 512, 24);
            modelCamera.targetTexture = this.characterRT;

            characterModel.GetComponent<RawImage>().texture = this.characterRT;
        }

        public void Initialize()
        {
            // Runs before the lookups, so the camera target is set even when the asset turns out
            // to be missing.
            SetupCamera();

            Asset.Element masterAsset = Asset.Get(characterId);
            if(masterAsset == null)
            {
                return;
            }

            int defaultWeaponId = GetDefaultMasterWeaponId(masterAsset);
            if(defaultWeaponId == 0)
            {
                return;
            }

            // 左メニュー
            poseImage.SetImageName("charaPose_" + masterAsset.assetName);
            thumbImage.SetImageName("charaThumb_" + masterAsset.assetName);

            // character icon
            iconL.InitializeCharacterMode(masterAsset.id, true);
            iconM.InitializeCharacterMode(masterAsset.id, true);
            iconS.InitializeCharacterMode(masterAsset.id, true);

            poseImage.LoadAssetBundleImageWithLoading(
                "charaPose_" + masterAsset.assetName,
                UIUtility.GetUICharacterPoseAssetBundlePath(masterAsset.assetName),
                null
            );

            poseImage.color = Color.white;

            thumbImage.LoadAssetBundleImageWithLoading(
                "charaThumb_" + masterAsset.assetName,
                UIUtility.GetUICharacterThumbAssetBundlePath(masterAsset.assetName),
                null
            );

            thumbImage.color = Color.white;

            // character model for display on the right side
            var uiCharacter = UICharacter.CreateForHome(masterAsset, defaultWeaponId);
            characterModel.transform.Clear();
            uiCharacter.transform.SetParent(characterModel.transform);

            // One full turn every 5 s, repeating forever. Earlier tweens on the same object are
            // cancelled first.
            LeanTween.cancel(characterModel);
            LeanTween.rotateLocal(characterModel, new Vector3(0, 360, 0), 5.0f).setRepeat(-1);

            // 右メニュー
            tipsDesc.text = string.Format("Name:{0}\nID:{1}\nCV:{2}",
                    MasterText.Localize(masterAsset.name), masterAsset.assetName, MasterText.Localize(masterAsset.voiceActorName));

            toggleIndex = 0;

            // Assigned with =, so each Initialize replaces the previous handler and its captured
            // masterAsset. Index 0 shows the description and 1 the loading description, then the
            // index advances and wraps after two entries: 0, 1, 0.
            toggleButton.onUpAction = () => {
                switch (toggleIndex) {
                    case 0:
                      characterInfo.text = string.Format("{0}",
                          MasterText.Localize(masterAsset.description));
                      break;
                    case 1:
                      characterInfo.text = string.Format("{0}",
                          MasterText.Localize(masterAsset.loadingDescription));
                      break;
                }

                this.toggleIndex++;
                var toggleSize = 2;
                if (this.toggleIndex > toggleSize - 1) {
                    this.toggleIndex = 0;
                }
            };

            // The immediate call shows the description and leaves the index at 1, so the first
            // press shows the loading description.
            toggleButton.onUpAction();
        }

        /// <summary>
        /// Wraps forward: with 3 ids, index 2 moves to 0. An empty list still makes characterIds[0]
        /// throw, and GetCharacterIdList must have run so the list is not null.
        /// </summary>
        public void IncrementCharIndex()
        {
            charIndex += 1;
            if (charIndex >= characterIds.Count)
            {
                charIndex = 0;
            }
            characterId = characterIds[charIndex];
        }

        public void DecrementCharIndex()
        {
            // Stepping back from 0 moves to the last index, Count - 1.
            charIndex -= 1;
            if (charIndex < 0)
            {
                charIndex = characterIds.Count - 1;
            }
            characterId = characterIds[charIndex];
        }

        /// <summary>
        /// Builds the list once; later calls return immediately. Ids are kept when the asset name
        /// starts with "cha_1" or "cha_2", in the order GetAll yields them, and Contains stops an
        /// id being added twice.
        /// </summary>
        public void GetCharacterIdList()
        {
            if (this.characterIds != null)
            {
                return;
            }

            characterIds = new List<int>();
            var masterAssetDict = Asset.GetAll();
            foreach (var kv in masterAssetDict)
            {
                if (kv.Value.assetName.StartsWith("cha_1") ||
                    kv.Value.assetName.StartsWith("cha_2"))
                {
                    if (!characterIds.Contains(kv.Key))
                    {
                        characterIds.Add(kv.Key);
                    }
                }
            }
        }

        public void Start()
        {
            // The list is built before the buttons are wired, and each handler changes the index
            // before Initialize so the new id is the one shown.
            GetCharacterIdList();

            left.onClickAction = () => {
                DecrementCharIndex();
                Initialize();
            };
            right.onClickAction = () => {
                IncrementCharIndex();
                Initialize();
            };
        }
    }
}
