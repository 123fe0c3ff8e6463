/*
 * Builds one UI icon tile for a character, weapon, item or currency entry, taking its data from
 * master tables or runtime objects. Each Initialize*Mode entry first calls InitializeCommon, then
 * sets iconMode, thumbnailOrigin, thumbnailID and elementType on the shared fields. It then runs
 * SetThumbnail, SetWeaponIcon, SetElementColor and ShowRarity, which read those fields, so the
 * fields must be set before these calls. Layout is set apart from content by
 * Initialize/SetIconSize from the iconSize field, which ShowRarity and SetWeaponIcon also read.
 * The status image can also be faded in a fixed 4.75-second cycle through SetAlphaAnimation.
 */
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Noraneco.Map;
using UnityEngine;
using UnityEngine.UI;

namespace Jalsato.Service.Noraneco
{
    public class CommonIconWidget : Widget
    {
        /// <summary>
        /// Size of one rarity star for Medium and Large icons. ShowRarity multiplies the width by
        /// the rarity and keeps the height, so the tiled star sprite repeats once per rarity point.
        /// </summary>
        public static readonly Vector2 starSizeM = new Vector2(17f, 19f);
        public static readonly Vector2 starSizeL = new Vector2(25f, 27f);

        public static Vector3 smallIconScale = new Vector3(0.715f, 0.715f, 0.715f);
        public static Vector3 extraSmallIconScale = new Vector3(0.5f, 0.5f, 0.5f);

        /// <summary>
        /// Chooses the thumbnail bundle path in SetThumbnail, the color rule in SetElementColor and
        /// whether ShowNumberLabel writes text. Each Initialize*Mode entry sets it, except
        /// InitializeItemMode when the item type is rejected.
        /// </summary>
        public CommonIconWidget.IconMode iconMode;

        /// <summary>
        /// Read by SetIconSize for layout, by ShowRarity for star size and by SetWeaponIcon, which
        /// hides the weapon and element badges when this is Small. Set it before Initialize so the
        /// layout matches.
        /// </summary>
        public CommonIconWidget.IconSize iconSize;

        /// <summary>
        /// Set by the character and weapon entries before SetWeaponIcon runs. SetWeaponIcon maps it
        /// to a badge sprite name.
        /// </summary>
        public Master.Weapon.Category weaponCategory;

        public ICharacter character;

        public IWeapon weapon;

        public int cost;

        /// <summary>
        /// Optional. When it is assigned, SetVisible fades the whole tile through its alpha instead
        /// of deactivating the GameObject.
        /// </summary>
        public CanvasGroup canvasGroup;

        /// <summary>
        /// Item, HC, SC and GC all load from the item thumbnail bundle in SetThumbnail. Only
        /// Character and Weapon make ShowNumberLabel write its number.
        /// </summary>
        public enum IconMode
        {
            Character,
            Weapon,
            Item,
            HC,
            SC,
            GC
        }

        public enum IconSize
        {
            Large,
            Medium,
            Small
        }

        /// <summary>
        /// Picked only through SetItemIconFrame, SetCharaIconFrame and SetHelperIconFrame, which
        /// pass it to SetFrameMode.
        /// </summary>
        public enum FrameMode
        {
            Character,
            Item,
            Helper,
            HelperPlus
        }
        
        /// <summary>
        /// Runs its body once per instance. The first call hides dead, loading, status, number
        /// label and new-icon overlays. Later calls return at once, so overlays shown after that
        /// stay until they are hidden explicitly.
        /// </summary>
        public void InitializeCommon()
        {
            if (this.initialized)
            {
                return;
            }
            this.HideExtraInfo();
            this.initialized = true;
        }

        /// <summary>
        /// Needs iconMode and thumbnailOrigin set first. All six IconMode values are covered, so
        /// the exception is reached only by a value cast from outside the enum.
        /// </summary>
        public void SetThumbnail()
        {
            string thumbnailAssetBundlePath;
            switch (this.iconMode)
            {
                case CommonIconWidget.IconMode.Character:
                    thumbnailAssetBundlePath = UIUtility.GetUICharacterIconAssetBundlePath(this.thumbnailOrigin);
                    break;
                case CommonIconWidget.IconMode.Weapon:
                    thumbnailAssetBundlePath = UIUtility.GetUIWeaponAssetBundlePath(this.thumbnailOrigin);
                    break;
                case CommonIconWidget.IconMode.Item:
                case CommonIconWidget.IconMode.HC:
                case CommonIconWidget.IconMode.SC:
                case CommonIconWidget.IconMode.GC:
                    thumbnailAssetBundlePath = UIUtility.GetUIItemAssetBundlePath(this.thumbnailOrigin);
                    break;
                default:
                    throw new NoranecoException("Icon mode not specified", false, 0f);
            }
            // The image name is the mixed-case thumbnailID, while the bundle path and load key use
            // thumbnailOrigin. The loading image is handed over so the loader can show it while
            // the bundle loads.
            this.thumbnail.imageName = this.thumbnailID;
            this.thumbnail.LoadAssetBundleImageWithLoading(this.thumbnailOrigin, thumbnailAssetBundlePath, (this.loading != null) ? this.loading : null);
        }
        
        /// <summary>
        /// The weapon badge and the element badge share one anchored position in the Medium and
        /// Large layouts, so they are shown or hidden together. Both are hidden for Small icons,
        /// whatever the category.
        /// </summary>
        public void SetWeaponIcon()
        {
            this.weaponIcon.gameObject.SetActive(this.iconSize != CommonIconWidget.IconSize.Small);
            this.elementColor.gameObject.SetActive(this.iconSize != CommonIconWidget.IconSize.Small);
            switch (this.weaponCategory)
            {
                case Master.Weapon.Category.DoubleSword:
                    this.weaponIcon.imageName = "doubleSwordIcon";
                    break;
                case Master.Weapon.Category.LargeSword:
                    this.weaponIcon.imageName = "largeSwordIcon";
                    break;
                case Master.Weapon.Category.Knuckle:
                    this.weaponIcon.imageName = "knuckleIcon";
                    break;
                case Master.Weapon.Category.Hammer:
                    this.weaponIcon.imageName = "hammerIcon";
                    break;
                // Categories with no mapped sprite hide both badges.
                default:
                    this.weaponIcon.gameObject.SetActive(false);
                    this.elementColor.gameObject.SetActive(false);
                    break;
            }
            this.weaponIcon.LoadImageFromAssetBundle("common", this.weaponIcon.imageName);
        }
        
        /// <summary>
        /// Writes one color to both the element badge and the frame. When elementColor is
        /// unassigned it returns early, so the frame is not recolored either.
        /// </summary>
        public void SetElementColor()
        {
            if (this.elementColor == null)
            {
                return;
            }
            Color color = UIUtility.GetElementColor((Master.Object.ElementType)this.elementType);
            // Weapons ignore elementType. A weapon whose part is Part gets the item frame color,
            // and any other weapon gets the None element color. Only non-weapon modes use the
            // element color from elementType.
            if (this.iconMode == CommonIconWidget.IconMode.Weapon && this.weaponPart == Master.Weapon.Part.Part)
            {
                color = UIUtility.GetItemFrameColor();
            }
            else if (this.iconMode == CommonIconWidget.IconMode.Weapon)
            {
                color = UIUtility.GetElementColor(Master.Object.ElementType.None);
            }
            this.elementColor.color = color;
            this.frame.color = color;
        }

        public void SetItemFrameColor()
        {
            this.frame.color = UIUtility.GetItemFrameColor();
        }


        public void EnableTap()
        {
            this.button.enabled = true;
        }
        public void DisableTap()
        {
            this.button.enabled = false;
        }

        /// <summary>
        /// GC, HC and SC set up the same way except for the fixed thumbnail asset names. None of
        /// the three reads the quantity argument. Element badges, rarity, information background
        /// and number label are hidden, and the frame takes the item frame color.
        /// </summary>
        public void InitializeGCMode(int quantity)
        {
            this.InitializeCommon();
            this.iconMode = CommonIconWidget.IconMode.GC;
            // The origin is the all-lowercase bundle name and the ID is the same name with mixed
            // case, the same split InitializeItemMaterialMode makes with ToLower.
            this.thumbnailOrigin = "itemicon_itm_036_001";
            this.thumbnailID = "itemIcon_itm_036_001";
            this.elementType = 0;
            this.HideElementInfo();
            this.HideRarity();
            this.HideInfomationBg();
            this.HideNumberLabel();
            this.SetItemFrameColor();
            this.SetThumbnail();
            this.Enable();
        }

        public void InitializeHCMode(int quantity)
        {
            this.InitializeCommon();
            this.iconMode = CommonIconWidget.IconMode.HC;
            this.thumbnailOrigin = "itemicon_itm_002_001";
            this.thumbnailID = "itemIcon_itm_002_001";
            this.elementType = 0;
            this.HideElementInfo();
            this.HideRarity();
            this.HideInfomationBg();
            this.HideNumberLabel();
            this.SetItemFrameColor();
            this.SetThumbnail();
            this.Enable();
        }

        public void InitializeSCMode(int quantity)
        {
            this.InitializeCommon();
            this.iconMode = CommonIconWidget.IconMode.SC;
            this.thumbnailOrigin = "itemicon_itm_001_001";
            this.thumbnailID = "itemIcon_itm_001_001";
            this.elementType = 0;
            this.HideElementInfo();
            this.HideRarity();
            this.HideInfomationBg();
            this.HideNumberLabel();
            this.SetItemFrameColor();
            this.SetThumbnail();
            this.Enable();
        }

        /// <summary>
        /// Hides the label and sets the item frame color before the lookup, so these two changes
        /// stay even when the id is not found and the method returns early.
        /// </summary>
        public void InitializeItemMode(int masterItemId)
        {
            this.InitializeCommon();
            this.HideNumberLabel();
            this.SetItemFrameColor();
            Master.Item.Element element = Master.Item.Get(masterItemId);
            if (element == null)
            {
                Debug.LogError("not found masterItem :" + masterItemId);
                return;
            }
            int rarity = element.rarity;
            // Only Material, Consumable and Event items go on to build a thumbnail. Any other type
            // logs a warning and leaves iconMode and the thumbnail unchanged.
            switch (element.type)
            {
                case Master.Item.Type.Material:
                case Master.Item.Type.Consumable:
                case Master.Item.Type.Event:
                    this.iconMode = CommonIconWidget.IconMode.Item;
                    this.InitializeItemMaterialMode(element.icon, rarity);
                    return;
            }
            Debug.LogWarning("Invalid item as item: masterItemId={0}", new object[]
            {
                masterItemId
            });
        }

        /// <summary>
        /// Lowercases the icon name for the bundle origin and keeps its original case as the image
        /// name. The thumbnail is loaded before rarity is shown, and the element badges are hidden
        /// last.
        /// </summary>
        private void InitializeItemMaterialMode(string itemIconName, int rarity)
        {
            this.InitializeCommon();
            this.thumbnailOrigin = itemIconName.ToLower();
            this.thumbnailID = itemIconName;
            this.elementType = 0;
            this.SetThumbnail();
            this.SetItemFrameColor();
            this.ShowRarity(rarity);
            this.HideInfomationBg();
            this.HideNumberLabel();
            this.HideElementInfo();
            this.Enable();
        }
        
        /// <summary>
        /// Reads everything from the runtime character: asset name and element from its master
        /// object, and the badge category from the category of its equipped weapon. characterData,
        /// its master object and its weapon must all be non-null.
        /// </summary>
        public void InitializeCharacterMode(ICharacter characterData)
        {
            this.InitializeCommon();
            this.iconMode = CommonIconWidget.IconMode.Character;
            this.thumbnailOrigin = MasterObject.GetAssetName(characterData.masterObject.id);
            // Because thumbnailOrigin is a string, the D3 specifier has no effect. For an asset
            // name "x" the ID becomes "charaIcon_x".
            this.thumbnailID = string.Format("charaIcon_{0:D3}", this.thumbnailOrigin);
            this.elementType = characterData.masterObject.element;
            this.weaponCategory = (Master.Weapon.Category)characterData.weapon.masterWeapon.category;
            this.SetThumbnail();
            this.SetWeaponIcon();
            this.SetElementColor();
            this.ShowRarity(characterData.masterObject.rarity);
            this.Enable();
        }

        /// <summary>
        /// Delegates by id with showRarity left at its default of true. The extra InitializeCommon
        /// call does nothing after the first one.
        /// </summary>
        public void InitializeCharacterMode(Master.Object.Element masterObject)
        {
            this.InitializeCommon();
            this.InitializeCharacterMode(masterObject.id);
        }

        /// <summary>
        /// Resolves the asset name through the master asset table. When the asset row is missing,
        /// only an error is logged and thumbnailOrigin and thumbnailID keep their previous values.
        /// </summary>
        public void InitializeCharacterMode(int masterObjectId, bool showRarity = true)
        {
            this.InitializeCommon();
            this.iconMode = CommonIconWidget.IconMode.Character;
            Master.Object.Element element = Master.Object.Get(masterObjectId);
            // When the master object is missing, rarity is hidden, and elementType, the thumbnail
            // fields and weaponCategory keep whatever the widget already held. SetThumbnail and
            // the badge steps below still run with those values.
            if (element != null)
            {
                Master.Asset.Element element2 = Master.Asset.Get(element.masterAssetId);
                if (element2 != null)
                {
                    this.thumbnailOrigin = element2.assetName;
                    this.thumbnailID = string.Format("charaIcon_{0:D3}", this.thumbnailOrigin);
                }
                else
                {
                    Debug.LogError(string.Format("MasterAsset not found : id = {0}", element.masterAssetId));
                }
                if (showRarity)
                {
                    this.ShowRarity(element.rarity);
                }
                this.elementType = element.element;
            }
            else
            {
                this.HideRarity();
            }
            if (element != null)
            {
                this.weaponCategory = (Master.Weapon.Category)element.weaponCategory;
            }
            this.SetThumbnail();
            this.SetWeaponIcon();
            this.SetElementColor();
            this.Enable();
        }

        /// <summary>
        /// The boss id is passed straight to the master asset table as an asset id, unlike the
        /// character entries, which go through the object table. Rarity and weapon badge are
        /// hidden, and the element color comes from the caller.
        /// </summary>
        public void InitializeHugeBossMode(int masterHugeBossId, int elementType)
        {
            this.InitializeCommon();
            this.iconMode = CommonIconWidget.IconMode.Character;
            this.thumbnailOrigin = Master.Asset.Get(masterHugeBossId).assetName;
            this.thumbnailID = string.Format("charaIcon_{0:D3}", this.thumbnailOrigin);
            this.elementType = elementType;
            this.HideRarity();
            this.HideWeaponIcon();
            this.SetThumbnail();
            this.SetElementColor();
            this.Enable();
        }

        /// <summary>
        /// Same as the boss entry, but the asset name is resolved through MasterObject from the
        /// soldier id.
        /// </summary>
        public void InitializeSoldierMode(int masterSoldierId, int elementType)
        {
            this.InitializeCommon();
            this.iconMode = CommonIconWidget.IconMode.Character;
            this.thumbnailOrigin = MasterObject.GetAssetName(masterSoldierId);
            this.thumbnailID = string.Format("charaIcon_{0:D3}", this.thumbnailOrigin);
            this.elementType = elementType;
            this.HideRarity();
            this.HideWeaponIcon();
            this.SetThumbnail();
            this.SetElementColor();
            this.Enable();
            // Runs after SetElementColor, so the frame keeps the element color while the element
            // badge is hidden.
            this.elementColor.gameObject.SetActive(false);
        }

        /// <summary>
        /// weaponPart and weaponCategory must be set before SetElementColor and SetWeaponIcon,
        /// which read them. Unlike the id-based overload, this one also writes the current level
        /// into the number label.
        /// </summary>
        public void InitializeWeaponMode(IWeapon weaponData)
        {
            this.InitializeCommon();
            this.iconMode = CommonIconWidget.IconMode.Weapon;
            this.weaponPart = weaponData.masterWeapon.part;
            this.weaponCategory = (Master.Weapon.Category)weaponData.masterWeapon.category;
            this.thumbnailOrigin = WeaponModel.GetWeaponAssetNameByWeaponId(weaponData.masterWeapon.id);
            this.thumbnailID = string.Format("weaponIcon_{0:D3}", this.thumbnailOrigin);
            this.elementType = 0;
            this.SetThumbnail();
            this.SetWeaponIcon();
            this.SetElementColor();
            this.ShowWeaponLevel(weaponData);
            this.ShowRarity(weaponData.masterWeapon.rarity);
            this.Enable();
        }
        /// <summary>
        /// On an unknown id this logs an error, hides rarity and shows the grayout overlay through
        /// Disable. iconMode and the thumbnail fields are left as they were.
        /// </summary>
        public void InitializeWeaponMode(int masterWeaponId)
        {
            this.InitializeCommon();
            global::Jalsato.Service.Noraneco.Master.Weapon.Element element = Master.Weapon.Get(masterWeaponId);
            if (element != null)
            {
                this.weaponPart = element.part;
                this.iconMode = CommonIconWidget.IconMode.Weapon;
                this.weaponCategory = (Master.Weapon.Category)element.category;
                this.thumbnailOrigin = WeaponModel.GetWeaponAssetNameByWeaponId(element.id);
                this.thumbnailID = string.Format("weaponIcon_{0:D3}", this.thumbnailOrigin);
                this.elementType = 0;
                this.SetThumbnail();
                this.SetWeaponIcon();
                this.SetElementColor();
                this.ShowRarity(element.rarity);
                this.Enable();
                return;
            }
            Debug.LogError("not found : masterWeaponId = " + masterWeaponId);
            this.HideRarity();
            this.Disable();
        }

        public void ShowCharacterLevel(ICharacter chara)
        {
            this.ShowLevel(chara.level, chara.GetLevelMax());
        }
        
        public void ShowWeaponLevel(IWeapon weapon)
        {
            this.ShowLevel(weapon.level, weapon.masterWeapon.maxLevel);
        }

        /// <summary>
        /// Rarity is shown and hidden by color alone, white or clear, so the star rect keeps its
        /// size and the GameObject stays active.
        /// </summary>
        public void ShowRarity()
        {
            if (this.stars1 != null)
            {
                this.stars1.color = Color.white;
            }
        }

        /// <summary>
        /// Does nothing when stars1 is unassigned. For example, a Large icon with rarity 3 gets a
        /// 75 by 27 star rect, which is three tiles of 25 by 27. Rarity 0 gives zero width and
        /// hides the stars.
        /// </summary>
        public void ShowRarity(int rarity)
        {
            if (this.stars1 != null)
            {
                float num = (this.iconSize == CommonIconWidget.IconSize.Large) ? CommonIconWidget.starSizeL.x : CommonIconWidget.starSizeM.x;
                float y = (this.iconSize == CommonIconWidget.IconSize.Large) ? CommonIconWidget.starSizeL.y : CommonIconWidget.starSizeM.y;
                this.stars1.rectTransform.sizeDelta = new Vector2(num * (float)rarity, y);
                if (rarity > 0)
                {
                    this.ShowRarity();
                    return;
                }
                this.HideRarity();
            }
        }

        /// <summary>
        /// Only clears the color and leaves the star rect width as set by the last ShowRarity call.
        /// </summary>
        public void HideRarity()
        {
            if (this.stars1 != null)
            {
                this.stars1.color = Color.clear;
            }
        }

        /// <summary>
        /// Toggling by alpha keeps the GameObject and layout active. The fallback activates or
        /// deactivates the whole tile.
        /// </summary>
        public void SetVisible(bool b)
        {
            if (this.canvasGroup != null)
            {
                this.canvasGroup.alpha = (b ? 1f : 0f);
                return;
            }
            base.gameObject.SetActive(b);
        }

        /// <summary>
        /// Guards InitializeCommon so the one-time overlay hiding runs on the first call only.
        /// </summary>
        private bool initialized;

        /// <summary>
        /// Copied from the master weapon by both weapon entries. SetElementColor reads it only in
        /// Weapon mode.
        /// </summary>
        private Master.Weapon.Part weaponPart;

        public UIImage bg;

        public UIImage frame;

        public UIImage thumbnail;

        public UIImage elementColor;

        public UIImage weaponIcon;

        public UIImage grayout;

        public UIImage dead;

        public RectTransform stars;
        
        public UIImage status;

        public UIText numLabel;

        public CanvasGroup newIcon;

        public RectTransform information;

        public UIImage informationBg;

        public UIImage newEffect;

        public UIImage loading;

        public UIButton button;

        public UIImage elementFrame;

        /// <summary>
        /// The tiled star image whose width and color carry rarity. SetIconSizeM and SetIconSizeL
        /// switch it to Tiled with a size-specific sprite.
        /// </summary>
        public UIImage stars1;

        public UIImage white;

        public RectTransform newIconRt;

        public RectTransform starsRt;

        /// <summary>
        /// Stored as int and cast to Master.Object.ElementType in SetElementColor. Currency, item
        /// and weapon entries set it to 0.
        /// </summary>
        public int elementType;

        /// <summary>
        /// Bundle-side asset name used for the path lookup and loading in SetThumbnail. Currency
        /// and item entries store it in lowercase.
        /// </summary>
        public string thumbnailOrigin;

        public string thumbnailID;
        private const string CHARACTER_THUMB_PATH = "UIImage/CharacterThumbnails";

        private const string WEAPON_THUMB_PATH = "UIImage/WeaponThumbnails";

        private const string ITEM_THUMB_PATH = "UIImage/ItemThumbnails";
        private string[] MASTER_CHAR_IDS;
        private int[] MASTER_WEAPON_IDS;
        /// <summary>
        /// Applies only layout. Content comes from the Initialize*Mode entries, and
        /// InitializeCommon is not called here.
        /// </summary>
        public void Initialize()
        {
            this.SetIconSize();
        }

        public void SetIconSize()
        {
            // Scale is reset first so a scale left on the transform does not combine with the new
            // layout.
            base.transform.localScale = Vector3.one;
            if (this.iconSize == CommonIconWidget.IconSize.Small)
            {
                this.SetIconSizeS();
                return;
            }
            if (this.iconSize == CommonIconWidget.IconSize.Medium)
            {
                this.SetIconSizeM();
                return;
            }
            this.SetIconSizeL();
        }
        
        /// <summary>
        /// Small changes only sizes and the frame sprite name. It hides the information panel,
        /// badges and loading image, and keeps star and dead positions from any earlier layout.
        /// </summary>
        private void SetIconSizeS()
        {
            this.SetupIconSize(77, 73);
            this.information.gameObject.SetActive(false);
            this.weaponIcon.gameObject.SetActive(false);
            this.elementColor.gameObject.SetActive(false);
            this.loading.gameObject.SetActive(false);
            this.frame.SetImageName("UIImage/Common", "iconFrameS");
        }

        /// <summary>
        /// Sets each sprite twice: SetImageName stores the bundle folder and name, and
        /// Resources.Load assigns the same sprite synchronously from the matching Resources path.
        /// </summary>
        private void SetIconSizeM()
        {
            this.SetupIconSize(108, 104);
            this.informationBg.rectTransform.sizeDelta = new Vector2(104f, 26f);
            this.informationBg.rectTransform.anchoredPosition = new Vector2(0f, -39f);
            this.stars1.rectTransform.sizeDelta = CommonIconWidget.starSizeM;
            this.stars1.rectTransform.anchoredPosition = new Vector2(0f, -38f);
            this.elementColor.rectTransform.anchoredPosition = new Vector2(-31f, 30f);
            this.weaponIcon.rectTransform.anchoredPosition = new Vector2(-31f, 30f);
            this.loading.rectTransform.sizeDelta = new Vector3(90f, 90f);
            this.information.gameObject.SetActive(true);
            this.weaponIcon.gameObject.SetActive(true);
            this.elementColor.gameObject.SetActive(true);
            this.dead.gameObject.SetActive(true);
            // Medium hides the status, number label and new-icon overlays, which the Large layout
            // shows.
            this.status.gameObject.SetActive(false);
            this.numLabel.gameObject.SetActive(false);
            this.newIcon.gameObject.SetActive(false);
            this.loading.gameObject.SetActive(true);
            this.frame.SetImageName("UIImage/Common", "iconFrameM");
            this.frame.sprite = Resources.Load<Sprite>("UIImage/Common/iconFrameM");
            this.stars1.SetImageName("UIImage/Common", "starS_70");
            this.stars1.sprite = Resources.Load<Sprite>("UIImage/Common/starS_70");
            this.dead.SetImageName("UIImage/Common", "deadM");
			this.dead.sprite = Resources.Load<Sprite>("UIImage/Common/deadM");
            this.stars1.type = Image.Type.Tiled;
        }

        /// <summary>
        /// Large puts stars, information background and badges further from the center than Medium
        /// to match the larger frame.
        /// </summary>
        private void SetIconSizeL()
        {
            this.SetupIconSize(154, 150);
            this.informationBg.rectTransform.sizeDelta = new Vector2(150f, 26f);
            this.informationBg.rectTransform.anchoredPosition = new Vector2(0f, -62f);
            this.stars1.rectTransform.sizeDelta = CommonIconWidget.starSizeL;
            this.stars1.rectTransform.anchoredPosition = new Vector2(0f, -62f);
            this.elementColor.rectTransform.anchoredPosition = new Vector2(-52f, 51f);
            this.weaponIcon.rectTransform.anchoredPosition = new Vector2(-52f, 51f);
            this.loading.rectTransform.sizeDelta = new Vector3(120f, 120f);
            this.information.gameObject.SetActive(true);
            this.weaponIcon.gameObject.SetActive(true);
            this.elementColor.gameObject.SetActive(true);
            this.dead.gameObject.SetActive(true);
            this.status.gameObject.SetActive(true);
            this.numLabel.gameObject.SetActive(true);
            this.newIcon.gameObject.SetActive(true);
            this.loading.gameObject.SetActive(true);
            this.newIconRt.gameObject.SetActive(true);
            this.frame.SetImageName("UIImage/Common", "iconFrame");
            this.frame.sprite = Resources.Load<Sprite>("UIImage/Common/iconFrame");
            this.stars1.SetImageName("UIImage/Common", "starS");
            this.stars1.sprite = Resources.Load<Sprite>("UIImage/Common/starS");
            this.dead.SetImageName("UIImage/Common", "dead");
			this.dead.sprite = Resources.Load<Sprite>("UIImage/Common/dead");
            this.stars1.type = Image.Type.Tiled;
        }

        /// <summary>
        /// Outer parts take the frame size and inner parts the thumbnail size. For example,
        /// SetIconSizeL passes 154 and 150, so the thumbnail, dead and new-effect images are 4
        /// units smaller than the root, frame, background, stars, grayout and white images.
        /// </summary>
        private void SetupIconSize(int frameSize, int thumbnailSize)
        {
            Vector2 sizeDelta = new Vector2((float)frameSize, (float)frameSize);
            Vector2 sizeDelta2 = new Vector2((float)thumbnailSize, (float)thumbnailSize);
            var transform = (this.transform as RectTransform);
            transform.sizeDelta = sizeDelta;
            this.frame.rectTransform.sizeDelta = sizeDelta;
            this.bg.rectTransform.sizeDelta = sizeDelta;
            this.thumbnail.rectTransform.sizeDelta = sizeDelta2;
            this.starsRt.sizeDelta = sizeDelta;
            this.grayout.rectTransform.sizeDelta = sizeDelta;
            this.white.rectTransform.sizeDelta = sizeDelta;
            this.dead.rectTransform.sizeDelta = sizeDelta2;
            this.newEffect.rectTransform.sizeDelta = sizeDelta2;
        }

        public void SetItemIconFrame()
        {
            this.SetFrameMode(CommonIconWidget.FrameMode.Item);
            this.weaponIcon.gameObject.SetActive(false);
        }

        public void SetCharaIconFrame()
        {
            this.SetFrameMode(CommonIconWidget.FrameMode.Character);
        }

        /// <summary>
        /// true selects the HelperPlus frame sprite. Both helper modes use the same element frame
        /// sprite.
        /// </summary>
        public void SetHelperIconFrame(bool showHelperTag)
        {
            this.SetFrameMode(showHelperTag ? CommonIconWidget.FrameMode.HelperPlus : CommonIconWidget.FrameMode.Helper);
        }

        /// <summary>
        /// elementFrame is optional and is changed only in the character and helper modes. Item
        /// mode uses a frame from a different bundle folder and leaves elementFrame as it was.
        /// </summary>
        private void SetFrameMode(CommonIconWidget.FrameMode mode)
        {
            switch (mode)
            {
                case CommonIconWidget.FrameMode.Character:
                    this.frame.SetImageName("UIImage/Common", "charaIconFrame");
                    if (this.elementFrame != null)
                    {
                        this.elementFrame.SetImageName("UIImage/Common", "elementFrame");
                    }
                    break;
                case CommonIconWidget.FrameMode.Item:
                    this.frame.SetImageName("UIImage/charaUpgradeSkillTree", "materialIconBg");
                    break;
                case CommonIconWidget.FrameMode.Helper:
                    this.frame.SetImageName("UIImage/Common", "charaIconFrameHelper");
                    if (this.elementFrame != null)
                    {
                        this.elementFrame.SetImageName("UIImage/Common", "elementFrameHelper");
                    }
                    break;
                case CommonIconWidget.FrameMode.HelperPlus:
                    this.frame.SetImageName("UIImage/Common", "charaIconFrameHelperPlus");
                    if (this.elementFrame != null)
                    {
                        this.elementFrame.SetImageName("UIImage/Common", "elementFrameHelper");
                    }
                    break;
            }
            // Both images are reinitialized after the names change, with no completion callback.
            this.frame.Initialize((System.Action)null);
            if (this.elementFrame != null)
            {
                this.elementFrame.Initialize((System.Action)null);
            }
        }

        public void HideElementInfo()
        {
            if (this.elementColor != null)
            {
                this.elementColor.gameObject.SetActive(false);
            }
            if (this.weaponIcon != null)
            {
                this.weaponIcon.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Called once by InitializeCommon. The dead overlay is deactivated, while the other
        /// overlays are hidden by their own methods.
        /// </summary>
        public void HideExtraInfo()
        {
            if (this.dead != null)
            {
                this.dead.gameObject.SetActive(false);
            }
            this.HideLoading();
            this.HideEquipping();
            this.HideStatus();
            this.HideNumberLabel();
            this.HideNewIcon();
        }

        public void HideInfomationBg()
        {
            if (this.informationBg != null)
            {
                this.informationBg.enabled = false;
            }
        }
        public void HideLoading()
        {
            if (this.loading != null)
            {
                this.loading.enabled = false;
            }
        }
        public void HideWeaponIcon()
        {
            if (this.weaponIcon != null)
            {
                this.weaponIcon.gameObject.SetActive(false);
            }
        }
        /// <summary>
        /// The equipped, cost-over and organized markers share the single status image, so showing
        /// one replaces whichever was shown before. Each writes the name and path fields, then
        /// reinitializes with an empty callback.
        /// </summary>
        public void ShowEquipping()
        {
            if (this.status == null)
            {
                return;
            }
            this.status.imageName = "equipped";
            this.status.imagePath = "UIImage/Common";
            this.status.enabled = true;
            this.status.Initialize("UIImage/Common", "equipped", delegate
            {
            });
        }

        /// <summary>
        /// Hides the shared status image, whichever marker it currently shows.
        /// </summary>
        public void HideEquipping()
        {
            this.HideStatus();
        }

        public void ShowCostOver()
        {
            if (this.status == null)
            {
                return;
            }
            this.status.imageName = "costOver";
            this.status.imagePath = "UIImage/Common";
            this.status.enabled = true;
            this.status.Initialize("UIImage/Common", "costOver", delegate
            {
            });
        }

        public void ShowOrganized()
        {
            if (this.status == null)
            {
                return;
            }
            this.status.imageName = "organized";
            this.status.imagePath = "UIImage/Common";
            this.status.enabled = true;
            this.status.Initialize("UIImage/Common", "organized", delegate
            {
            });
        }

        public void HideStatus()
        {
            if (this.status == null)
            {
                return;
            }
            this.status.enabled = false;
        }

        /// <summary>
        /// The cost, the level and ShowNumberLabel all share numLabel, and the last call wins. This
        /// one leaves the label color unchanged.
        /// </summary>
        public void ShowCost(int cost)
        {
            this.numLabel.enabled = true;
            this.numLabel.text = cost.ToString();
        }

        public void ShowNewIcon()
        {
            if (this.newIcon != null)
            {
                this.newIcon.alpha = 1f;
            }
            if (this.newEffect != null)
            {
                this.newEffect.enabled = true;
            }
        }

        public void HideNewIcon()
        {
            if (this.newIcon != null)
            {
                this.newIcon.alpha = 0f;
            }
            if (this.newEffect != null)
            {
                this.newEffect.enabled = false;
            }
        }

        /// <summary>
        /// Enables the label in every mode, but text is written only for Character and Weapon.
        /// Other modes keep whatever text the label already had.
        /// </summary>
        public void ShowNumberLabel(int number)
        {
            this.numLabel.enabled = true;
            
            switch (this.iconMode)
            {
                case CommonIconWidget.IconMode.Character:
                case CommonIconWidget.IconMode.Weapon:
                    this.numLabel.text = number.ToString();
                    return;
                case CommonIconWidget.IconMode.Item:
                case CommonIconWidget.IconMode.HC:
                    return;
            }
        }

        public void HideNumberLabel()
        {
            this.numLabel.enabled = false;
        }

        /// <summary>
        /// The label turns UIUtility.UIColor_cf3a3a once level reaches potentialLevel, otherwise
        /// white. For example, level 80 with maximum 80 is colored and level 79 is white, both
        /// shown as "Lv.&lt;level&gt;".
        /// </summary>
        public void ShowLevel(int level, int potentialLevel)
        {
            bool isMaxLevel = level >= potentialLevel;
            this.numLabel.enabled = true;
            this.numLabel.color = (isMaxLevel ? UIUtility.UIColor_cf3a3a : Color.white);
            this.numLabel.text = string.Format("Lv.{0}", level);
        }

        /// <summary>
        /// Enable hides the grayout overlay and Disable shows it. Neither changes whether the
        /// button reacts to taps, which EnableTap and DisableTap control.
        /// </summary>
        public void Enable()
        {
            this.grayout.gameObject.SetActive(false);
        }
        public void Disable()
        {
            this.grayout.gameObject.SetActive(true);
        }

        /// <summary>
        /// One full cycle of the status animation. The phases add up to it: 1.5 hidden, 1 fade-in,
        /// 1.25 shown and 1 fade-out, total 4.75.
        /// </summary>
        private const float EFFECT_TIME = 4.75f;

        private const float FADE_TIME = 1f;

        private const float SHOW_TIME = 1.25f;

        private const float HIDE_TIME = 1.5f;

        /// <summary>
        /// Writes only the alpha channel of the status image and keeps its RGB. It returns the
        /// alpha so callers can follow the animation.
        /// </summary>
        public float SetAlphaAnimation(float time)
        {
            float alphaAnimation = this.GetAlphaAnimation(time);
            Color color = this.status.color;
            color.a = alphaAnimation;
            this.status.color = color;
            return alphaAnimation;
        }

        /// <summary>
        /// Takes any elapsed time and repeats every 4.75 seconds. For example, time 6.0 maps to
        /// phase 1.25 and gives alpha 0.
        /// </summary>
        public float GetAlphaAnimation(float time)
        {
            // C# remainder keeps the sign of the dividend, so any negative time gives a negative
            // phase and alpha 0.
            float phase = time % 4.75f;
            float result = 0f;
            if (phase < 1.5f)
            {
                result = 0f;
            }
            else
            {
                float stageTime = phase - 1.5f;
                if (stageTime < 1f)
                {
                    // Quadratic ease-in. For example, time 2.0 gives stageTime = 0.5 and alpha 0.25,
                    // and time 2.5 reaches 1.
                    float fadeIn = stageTime / 1f;
                    result = fadeIn * fadeIn;
                }
                else
                {
                    stageTime -= 1f;
                    // The fully visible hold spans phases 2.5 to 3.75. For example, time 3.0 gives
                    // stageTime 0.5 after the subtraction, and alpha 1.
                    if (stageTime < 1.25f)
                    {
                        result = 1f;
                    }
                    else
                    {
                        // Quadratic ease-out that mirrors the fade-in. For example, time 4.25
                        // gives fadeOut = 0.5 and alpha 0.75, and alpha reaches 0 exactly at 4.75,
                        // where the next cycle starts hidden.
                        float fadeOut = (stageTime - 1.25f) / 1f;
                        result = 1f - fadeOut * fadeOut;
                    }
                }
            }
            return result;
        }
    }
}
