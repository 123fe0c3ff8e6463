/*
 * Runs a developer screen where four battle slots each get a character model, weapon model, weapon
 * element, skill effect, special-attack effect and motion level, each previewed as a 3D model.
 * Init creates the Prepare iterator, and Update advances it one step per frame. Prepare loads
 * asset bundles, builds name lists from the Resources lists and sets up each EditCharacter from
 * the values last saved in DebugSettingData. Button handlers act on the selected EditCharacter,
 * which rotates its own copies of the lists and writes each choice back at once. OnApply passes
 * the four slots to DebugSelectCharacterData, saves, unloads the preview assets and sets isFinish.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.Map;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{
    /// <summary>
    /// Singleton screen component that owns the four slots, the shared name lists and the animator
    /// controllers, and routes pointer and button input to whichever slot is selected.
    /// </summary>
    public class DebugSelectCharacter : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        /// <summary>
        /// The _PATH constants are Resources.Load paths, relative to a Resources folder and without
        /// extension, and LoadDebugNameList uses them; the _FULL_PATH constants name the same two
        /// assets by their project path.
        /// </summary>
        public const string DEBUG_MODEL_LIST_PATH = "Develop/DebugSelectCharacter/DebugSelectCharacterModelList";
        public const string DEBUG_MODEL_LIST_FULL_PATH = "Assets/Resources/Develop/DebugSelectCharacter/DebugSelectCharacterModelList.asset";
        public const string DEBUG_EFFECT_LIST_PATH = "Develop/DebugSelectCharacter/DebugSelectCharacterEffectList";
        public const string DEBUG_EFFECT_LIST_FULL_PATH = "Assets/Resources/Develop/DebugSelectCharacter/DebugSelectCharacterEffectList.asset";

        /// <summary>
        /// Backing field for SharedInstance, cleared by DestroyInstance; EditCharacter reaches
        /// descriptions and animator controllers through it rather than holding a reference to the
        /// screen.
        /// </summary>
        private static DebugSelectCharacter instance;

        /// <summary>
        /// MALE and FEMALE are both the keys of the per-sex character name dictionaries and the
        /// values EditCharacter.sex takes, so the two must stay in step.
        /// </summary>
        public const int MALE = 1;
        public const int FEMALE = 2;

        /// <summary>
        /// One preview slot: its UI texts, its spawned character and weapon models, and its own
        /// rotating copies of the name lists, where the head node of each list is the slot's
        /// current choice. Every change is written straight into this slot's fields of
        /// DebugSettingData, chosen by deckIndex.
        /// </summary>
        [Serializable]
        public class EditCharacter
        {
            /// <summary>
            /// Tells each Change method whether to keep the current list head, rotate the list
            /// forward, or rotate it backward before applying the choice.
            /// </summary>
            public enum UpdateType : int
            {
                Current = 0,
                Next    = 1,
                Prev    = 2,
            };
            /// <summary>
            /// Current sex; it picks which character list GetCurrent/Next/PrevCharacterName use
            /// and, through IsMale, which animator controller set ChangeMotionType applies.
            /// </summary>
            private int sex = MALE;
            /// <summary>
            /// charaInfo is the root Init searches for its "Info" and "Collision" children; putZone
            /// is the parent under which ChangeCharacterModel spawns the preview model.
            /// </summary>
            public GameObject charaInfo;
            public GameObject putZone;
            /// <summary>
            /// Fields marked HideInInspector here are not set in the Inspector; Init fills them by
            /// child name on every Setup.
            /// </summary>
            [HideInInspector]
            public UnityEngine.UI.Text characterName;
            [HideInInspector]
            public UnityEngine.UI.Text weaponName;
            /// <summary>
            /// skillIdName and spIdName show only the part of the effect name after its prefix, and
            /// the GetSkill/GetSpecialAttack id methods parse that text back into numbers.
            /// </summary>
            private UnityEngine.UI.Text skillIdName;
            [HideInInspector]
            public UnityEngine.UI.Text skillDescription;
            private UnityEngine.UI.Text spIdName;
            [HideInInspector]
            public UnityEngine.UI.Text spDescription;
            [HideInInspector]
            public GameObject collision;
            [HideInInspector]
            public GameObject activateImage;
            /// <summary>
            /// The live preview model and the weapon models attached to its right and left weapon
            /// points; each is destroyed and replaced when a new one is spawned.
            /// </summary>
            private CharacterModel characterModel;
            private WeaponModel rightWeaponModel;
            private WeaponModel leftWeaponModel;
            /// <summary>
            /// Per-slot copies of the screen's name lists, made in Setup, so rotating one slot's
            /// lists leaves the other slots and the screen's own lists in their order.
            /// </summary>
            private Dictionary<int, LinkedList<string>> allCharacterNames;
            private Dictionary<Weapon.Category, LinkedList<string>> allWeaponNames;
            private Dictionary<Weapon.Category, Dictionary<int, LinkedList<string>>> allSkillNames;
            private Dictionary<Weapon.Category, LinkedList<string>> allSpAttackNames;
            /// <summary>
            /// Rotating choice lists cycled by ChangeWeaponCategory, ChangeWeaponElement and
            /// ChangeSkillElement; the head node is the value in use.
            /// </summary>
            private LinkedList<Weapon.Category> canUseWeaponCategories;
            private LinkedList<int> canUseWeaponElements;
            private LinkedList<int> canUseSkillElements;
            /// <summary>
            /// Filled by OnApply from the player's server data, one character per slot.
            /// </summary>
            public int originWeaponId;
            /// <summary>
            /// Slot number passed to Setup; 0, 1 and 2 select the first three sets of
            /// DebugSettingData fields in every switch, and any other value selects the fourth set.
            /// </summary>
            public int deckIndex
            {
                get;
                private set;
            }
            /// <summary>
            /// Set in ReflectValues from the weapon name's prefix and by ChangeWeaponCategory; it
            /// is the key into the weapon, skill and special-attack lists.
            /// </summary>
            public Weapon.Category weaponCategory
            {
                get;
                private set;
            }
            public int weaponElement
            {
                get;
                private set;
            }
            /// <summary>
            /// Element digit of the current skill, taken from the last character of the skill name
            /// in ReflectValues; it is the inner key of allSkillNames.
            /// </summary>
            public int skillElement
            {
                get;
                private set;
            }
            /// <summary>
            /// Kept between 1 and 3 by ChangeMotionRare; SetMotionRare stores it and writes it into
            /// DebugSettingData.
            /// </summary>
            public int motionRare
            {
                get;
                private set;
            }
            public int GetWeaponCategory()
            {
                return (int)weaponCategory;
            }
            public string GetSkillMotionIdName()
            {
                return GetSkillMotionId().ToString();
            }
            /// <summary>
            /// Integer division drops the last digit of the effect id: a skill id text of "1203"
            /// gives effect id 1203 and motion id 120. int.Parse throws FormatException if the text
            /// is not a whole number.
            /// </summary>
            public int GetSkillMotionId()
            {
                return this.GetSkillEffectId() / 10;
            }
            public string GetSkillEffectIdName()
            {
                return skillIdName.text;
            }
            public int GetSkillEffectId()
            {
                return int.Parse(this.GetSkillEffectIdName());
            }
            public string GetSpecialAttackMotionIdName()
            {
                return GetSpecialAttackMotionId().ToString();
            }
            /// <summary>
            /// Drops the last two digits of the effect id: an id text of "12345" gives 12345 / 100
            /// = 123.
            /// </summary>
            public int GetSpecialAttackMotionId()
            {
                return this.GetSpecialAttackEffectId() / 100;
            }
            public string GetSpecialAttackEffectIdName()
            {
                return spIdName.text;
            }
            public int GetSpecialAttackEffectId()
            {
                return int.Parse(this.GetSpecialAttackEffectIdName());
            }
            public bool IsMale()
            {
                return (sex == MALE);
            }
            /// <summary>
            /// Turns on the slot's highlight object; activateImage is found by Init, so Setup must
            /// run before Select or Deselect.
            /// </summary>
            public void Select()
            {
                this.activateImage.SetActive(true);
            }
            public void Deselect()
            {
                this.activateImage.SetActive(false);
            }
            /// <summary>
            /// Restarts the idle motion; ChangeMotionType calls it after swapping controllers, and
            /// OnPointerUp calls it when the slot is released.
            /// </summary>
            public void PlayIdle()
            {
                this.characterModel.Idle(0);
            }
            /// <summary>
            /// Searches only the direct children of charaInfo and, under "Info", only its direct
            /// children; names must match exactly. A child that is absent leaves its field as it
            /// was, null on the first run, so later text writes on that field throw
            /// NullReferenceException.
            /// </summary>
            private void Init()
            {
                foreach (Transform target1 in this.charaInfo.transform)
                {
                    if (target1.name == "Info")
                    {
                        foreach (Transform target2 in target1.transform)
                        {
                            switch (target2.name)
                            {
                                case "CharaName":
                                    this.characterName    = target2.GetComponent<UnityEngine.UI.Text>();
                                    break;
                                case "WeaponName":
                                    this.weaponName       = target2.GetComponent<UnityEngine.UI.Text>();
                                    break;
                                case "SkillId":
                                    this.skillIdName      = target2.GetComponent<UnityEngine.UI.Text>();
                                    break;
                                case "SkillDescription":
                                    this.skillDescription = target2.GetComponent<UnityEngine.UI.Text>();
                                    break;
                                case "SpId":
                                    this.spIdName         = target2.GetComponent<UnityEngine.UI.Text>();
                                    break;
                                case "SpDescription":
                                    this.spDescription    = target2.GetComponent<UnityEngine.UI.Text>();
                                    break;
                                case "Activate":
                                    this.activateImage    = target2.gameObject;
                                    break;
                            }
                        }
                    }
                    else if (target1.name == "Collision")
                    {
                        this.collision = target1.gameObject;
                    }
                }
            }
            /// <summary>
            /// Builds the slot's state and must run after the screen has built its name lists in
            /// Prepare. It copies the lists, builds the choice lists, takes defaults from the list
            /// heads, replaces them with the slot's saved DebugSettingData values where those names
            /// exist in the lists, then lets ReflectValues place them and the Change calls show
            /// them.
            /// </summary>
            public void Setup(Dictionary<int, LinkedList<string>> charaNames, Dictionary<Weapon.Category, LinkedList<string>> weaponNames, Dictionary<Weapon.Category, Dictionary<int, LinkedList<string>>> skillNames, Dictionary<Weapon.Category, LinkedList<string>> spNames, int deckCharaIndex)
            {
                // Init runs first so the Text and highlight references exist before the Change
                // methods at the end write into them.
                this.Init();
                this.deckIndex = deckCharaIndex;
                this.allCharacterNames = new Dictionary<int, LinkedList<string>>();
                foreach (KeyValuePair<int, LinkedList<string>> eachNames in charaNames)
                {
                    // Copying each list gives this slot its own rotation order; the strings
                    // themselves are shared.
                    this.allCharacterNames[eachNames.Key] = new LinkedList<string>(eachNames.Value);
                }
                this.allWeaponNames = new Dictionary<Weapon.Category, LinkedList<string>>();
                this.canUseWeaponCategories = new LinkedList<Weapon.Category>();
                this.canUseWeaponElements = new LinkedList<int>();
                // Weapon elements are the fixed values 0 through 4; RefreshPanel later casts them
                // to NoranecoPlugin.ElementType to pick an icon.
                this.canUseWeaponElements.AddLast(0);
                this.canUseWeaponElements.AddLast(1);
                this.canUseWeaponElements.AddLast(2);
                this.canUseWeaponElements.AddLast(3);
                this.canUseWeaponElements.AddLast(4);
                foreach (KeyValuePair<Weapon.Category, LinkedList<string>> eachNames in weaponNames)
                {
                    var names = new LinkedList<string>(eachNames.Value);
                    this.allWeaponNames[eachNames.Key] = names;
                    // Categories are added in the enumeration order of weaponNames, each once, so
                    // this order is the cycle ChangeWeaponCategory steps through.
                    if (!this.canUseWeaponCategories.Contains(eachNames.Key))
                    {
                        this.canUseWeaponCategories.AddLast(eachNames.Key);
                    }
                }
                this.allSkillNames = new Dictionary<Weapon.Category, Dictionary<int, LinkedList<string>>>();
                this.canUseSkillElements = new LinkedList<int>();
                // Skill elements start as 0 through 4 and then gain any other element key found in
                // the skill lists, appended once each; for example keys 0, 3 and 7 give the cycle
                // 0, 1, 2, 3, 4, 7.
                this.canUseSkillElements.AddLast(0);
                this.canUseSkillElements.AddLast(1);
                this.canUseSkillElements.AddLast(2);
                this.canUseSkillElements.AddLast(3);
                this.canUseSkillElements.AddLast(4);
                foreach (KeyValuePair<Weapon.Category, Dictionary<int, LinkedList<string>>> eachNames in skillNames)
                {
                    var populated = new Dictionary<int, LinkedList<string>>();
                    foreach (KeyValuePair<int, LinkedList<string>> names in eachNames.Value)
                    {
                        populated[names.Key] = new LinkedList<string>(names.Value);
                        if (!this.canUseSkillElements.Contains(names.Key))
                        {
                            this.canUseSkillElements.AddLast(names.Key);
                        }
                    }
                    this.allSkillNames[eachNames.Key] = populated;
                }
                this.allSpAttackNames = new Dictionary<Weapon.Category, LinkedList<string>>();
                foreach (KeyValuePair<Weapon.Category, LinkedList<string>> eachNames in spNames)
                {
                    this.allSpAttackNames[eachNames.Key] = new LinkedList<string>(eachNames.Value);
                }
                // Defaults are the first male character, the first category and its first weapon,
                // element 0 from both element lists, the first element-0 skill of that category
                // and its first special attack. Each lookup throws KeyNotFoundException when a key
                // is missing, so the lists need a male entry and, for the first category,
                // element-0 skills and special attacks.
                string charaModelName = this.allCharacterNames[MALE].First.Value;
                Weapon.Category w_category          = this.canUseWeaponCategories.First.Value;
                int             w_element           = this.canUseWeaponElements.First.Value;
                string          weaponName          = this.allWeaponNames[w_category].First.Value;
                int             s_element           = this.canUseSkillElements.First.Value;
                string          skillEffectName     = this.allSkillNames[w_category][s_element].First.Value;
                string          spAttackEffectName  = this.allSpAttackNames[w_category].First.Value;
                // motionLv and w_deck start at 3, but every branch of the switch below overwrites
                // both with the slot's saved values.
                int             motionLv = 3;
                string chara  = null;
                string weapon = null;
                int w_deck   = 3;
                string skill  = null;
                string sp     = null;
                bool isFind   = false;
                // Reads this slot's saved selections, using the same deckIndex mapping as every
                // write in this class.
                switch(deckIndex)
                {
                    case 0:
                        chara   = DebugSettingData.instance.selectCharaName1;
                        weapon  = DebugSettingData.instance.selectWeaponName1;
                        w_deck  = DebugSettingData.instance.selectWeaponElement1;
                        skill   = DebugSettingData.instance.selectSkillName1;
                        sp      = DebugSettingData.instance.selectSpAttackName1;
                        motionLv= DebugSettingData.instance.selectMotionLv1;
                        break;
                    case 1:
                        chara   = DebugSettingData.instance.selectCharaName2;
                        weapon  = DebugSettingData.instance.selectWeaponName2;
                        w_deck  = DebugSettingData.instance.selectWeaponElement2;
                        skill   = DebugSettingData.instance.selectSkillName2;
                        sp      = DebugSettingData.instance.selectSpAttackName2;
                        motionLv= DebugSettingData.instance.selectMotionLv2;
                        break;
                    case 2:
                        chara   = DebugSettingData.instance.selectCharaName3;
                        weapon  = DebugSettingData.instance.selectWeaponName3;
                        w_deck  = DebugSettingData.instance.selectWeaponElement3;
                        skill   = DebugSettingData.instance.selectSkillName3;
                        sp      = DebugSettingData.instance.selectSpAttackName3;
                        motionLv= DebugSettingData.instance.selectMotionLv3;
                        break;
                    default:
                        chara   = DebugSettingData.instance.selectCharaName4;
                        weapon  = DebugSettingData.instance.selectWeaponName4;
                        w_deck  = DebugSettingData.instance.selectWeaponElement4;
                        skill   = DebugSettingData.instance.selectSkillName4;
                        sp      = DebugSettingData.instance.selectSpAttackName4;
                        motionLv= DebugSettingData.instance.selectMotionLv4;
                        break;
                }
                // A saved name replaces the default only if it appears in some list. The search
                // covers every list, not only the current sex or category, so a saved female
                // character or a weapon of another category is kept, and ReflectValues then
                // derives sex and category from the name itself.
                if(chara!=null)
                {
                    foreach (KeyValuePair<int, LinkedList<string>> eachNames in this.allCharacterNames)
                    {
                        if (eachNames.Value.Contains(chara))
                        {
                            charaModelName = chara;
                            break;
                        }
                    }
                }

                if(weapon!=null)
                {
                    foreach (KeyValuePair<Weapon.Category, LinkedList<string>> eachNames in this.allWeaponNames)
                    {
                        if (eachNames.Value.Contains(weapon))
                        {
                            weaponName = weapon;
                            break;
                        }
                    }
                }

                // A saved weapon element is used only if it is one of the values 0 through 4; a
                // saved 7, for example, leaves the default 0.
                foreach(int eachElement in this.canUseWeaponElements)
                {
                    if (w_deck == eachElement)
                    {
                        w_element = w_deck;
                        break;
                    }
                }
                // isFind carries the inner loop's break out to the outer loop, so the search stops
                // at the first list holding the saved skill.
                if (skill != null)
                {
                    isFind = false;
                    foreach (KeyValuePair<Weapon.Category, Dictionary<int, LinkedList<string>>> eachNames in this.allSkillNames)
                    {
                        foreach (KeyValuePair<int, LinkedList<string>> eachNamesElement in eachNames.Value)
                        {
                            if (eachNamesElement.Value.Contains(skill))
                            {
                                skillEffectName = skill;
                                isFind = true;
                                break;
                            }
                        }
                        if (isFind)
                        {
                            break;
                        }
                    }
                }

                if(sp!=null)
                {
                    foreach (KeyValuePair<Weapon.Category, LinkedList<string>> eachNames in this.allSpAttackNames)
                    {
                        if (eachNames.Value.Contains(sp))
                        {
                            spAttackEffectName = sp;
                            break;
                        }
                    }
                }

                // ReflectValues must run before the Change calls: it sets sex, category and
                // elements and rotates each list so the chosen entries sit at the heads that the
                // Change(UpdateType.Current) calls read.
                this.ReflectValues(charaModelName, weaponName, w_element, skillEffectName, spAttackEffectName, motionLv);
                // Character goes first because ChangeWeapon attaches weapons to the new model's
                // weapon points and ChangeMotionType sets the Animator on that model; skill and
                // special attack only update texts.
                this.ChangeCharacter(UpdateType.Current);
                this.ChangeWeapon(UpdateType.Current);
                this.ChangeSkill(UpdateType.Current);
                this.ChangeSpAttack(UpdateType.Current);
            }
            /// <summary>
            /// Next and Prev rotate the current sex's list; any other value re-applies the current
            /// head, which rebuilds the model.
            /// </summary>
            public void ChangeCharacter(UpdateType updateType)
            {
                switch(updateType)
                {
                    case UpdateType.Next:
                        this.ChangeCharacterModel(this.GetNextCharacterName());
                        break;
                    case UpdateType.Prev:
                        this.ChangeCharacterModel(this.GetPrevCharacterName());
                        break;
                    default:
                        this.ChangeCharacterModel(this.GetCurrentCharacterName());
                        break;
                }
            }
            /// <summary>
            /// Toggles sex and shows the head of the other sex's list; the current weapons are
            /// moved onto the new model by ChangeCharacterModel and ChangeMotionType picks that
            /// sex's controller. The dictionary must hold a list for the new sex or the lookup
            /// throws KeyNotFoundException.
            /// </summary>
            public void ChangeCharacterSex()
            {
                if (sex == MALE)
                {
                    sex = FEMALE;
                }
                else
                {
                    sex = MALE;
                }
                this.ChangeCharacter(UpdateType.Current);
            }
            public void ChangeWeapon(UpdateType updateType)
            {
                switch (updateType)
                {
                    case UpdateType.Next:
                        this.ChangeWeaponModels(this.GetNextWeaponName());
                        break;
                    case UpdateType.Prev:
                        this.ChangeWeaponModels(this.GetPrevWeaponName());
                        break;
                    default:
                        this.ChangeWeaponModels(this.GetCurrentWeaponName());
                        break;
                }
            }
            /// <summary>
            /// Rotates the category list one step: [LargeSword, Hammer, Knuckle] becomes [Hammer,
            /// Knuckle, LargeSword] and Hammer is used. The first assignment only holds the node
            /// being moved; the second reads the new head. Weapon, skill and special attack are
            /// then refreshed for the new category, and the skill lookup keeps the current
            /// skillElement, so the new category needs a list for that element.
            /// </summary>
            public void ChangeWeaponCategory()
            {
                this.weaponCategory = this.canUseWeaponCategories.First.Value;
                this.canUseWeaponCategories.RemoveFirst();
                this.canUseWeaponCategories.AddLast(this.weaponCategory);
                this.weaponCategory = this.canUseWeaponCategories.First.Value;
                this.ChangeWeapon(UpdateType.Current);
                this.ChangeSkill(UpdateType.Current);
                this.ChangeSpAttack(UpdateType.Current);
            }
            /// <summary>
            /// Same rotation over the element list: [0, 1, 2, 3, 4] becomes [1, 2, 3, 4, 0] and
            /// element 1 is used; after 4 it wraps to 0. The new value is saved for this slot at
            /// once.
            /// </summary>
            public void ChangeWeaponElement()
            {
                this.weaponElement = this.canUseWeaponElements.First.Value;
                this.canUseWeaponElements.RemoveFirst();
                this.canUseWeaponElements.AddLast(this.weaponElement);
                this.weaponElement = this.canUseWeaponElements.First.Value;
                switch(deckIndex)
                {
                    case 0:
                        DebugSettingData.instance.selectWeaponElement1 = this.weaponElement;
                        break;
                    case 1:
                        DebugSettingData.instance.selectWeaponElement2 = this.weaponElement;
                        break;
                    case 2:
                        DebugSettingData.instance.selectWeaponElement3 = this.weaponElement;
                        break;
                    default:
                        DebugSettingData.instance.selectWeaponElement4 = this.weaponElement;
                        break;
                }
                // Rebuilds the character and weapon models; the element icon is updated by the
                // caller's RefreshPanel.
                this.ChangeWeapon(UpdateType.Current);
            }
            /// <summary>
            /// Cycles 1, 2, 3, 1. A value of 0 or any value above 3 after the increment also lands
            /// on 1; for example 0 becomes 1 and 3 becomes 1.
            /// </summary>
            public void ChangeMotionRare()
            {
                motionRare++;
                if (motionRare > 3)
                {
                    motionRare = 1;
                }
                this.SetMotionRare(motionRare);
            }
            /// <summary>
            /// Stores the value without a range check, so ReflectValues keeps a saved value as it
            /// was saved; only ChangeMotionRare limits it to 1 to 3.
            /// </summary>
            private void SetMotionRare(int rare)
            {
                motionRare = rare;
                switch (deckIndex)
                {
                    case 0:
                        DebugSettingData.instance.selectMotionLv1 = rare;
                        break;
                    case 1:
                        DebugSettingData.instance.selectMotionLv2 = rare;
                        break;
                    case 2:
                        DebugSettingData.instance.selectMotionLv3 = rare;
                        break;
                    default:
                        DebugSettingData.instance.selectMotionLv4 = rare;
                        break;
                }
            }
            /// <summary>
            /// Next and Prev rotate the skill list of the current category and skill element; any
            /// other value re-applies the head.
            /// </summary>
            public void ChangeSkill(UpdateType updateType)
            {
                switch (updateType)
                {
                    case UpdateType.Next:
                        this.ChangeSkillName(this.GetNextSkillName());
                        break;
                    case UpdateType.Prev:
                        this.ChangeSkillName(this.GetPrevSkillName());
                        break;
                    default:
                        this.ChangeSkillName(this.GetCurrentSkillName());
                        break;
                }
            }
            /// <summary>
            /// Rotates the skill element cycle built in Setup and shows the head skill of the new
            /// element in the current category, which must have a list for that element.
            /// </summary>
            public void ChangeSkillElement()
            {
                this.skillElement = this.canUseSkillElements.First.Value;
                this.canUseSkillElements.RemoveFirst();
                this.canUseSkillElements.AddLast(this.skillElement);
                this.skillElement = this.canUseSkillElements.First.Value;
                this.ChangeSkill(UpdateType.Current);
            }
            /// <summary>
            /// Next and Prev rotate the current category's special-attack list; any other value
            /// re-applies the head.
            /// </summary>
            public void ChangeSpAttack(UpdateType updateType)
            {
                switch (updateType)
                {
                    case UpdateType.Next:
                        this.ChangeSpAttackName(this.GetNextSpAttackName());
                        break;
                    case UpdateType.Prev:
                        this.ChangeSpAttackName(this.GetPrevSpAttackName());
                        break;
                    default:
                        this.ChangeSpAttackName(this.GetCurrentSpAttackName());
                        break;
                }
            }
            /// <summary>
            /// The text and the saved name are updated first, even when the assets are not loaded.
            /// The model is replaced only when both the prefab and its "_param" asset are found in
            /// the character's bundle; otherwise the old model stays.
            /// </summary>
            private void ChangeCharacterModel(string charaModelName)
            {
                this.characterName.text = charaModelName;
                switch (deckIndex)
                {
                    case 0:
                        DebugSettingData.instance.selectCharaName1 = charaModelName;
                        break;
                    case 1:
                        DebugSettingData.instance.selectCharaName2 = charaModelName;
                        break;
                    case 2:
                        DebugSettingData.instance.selectCharaName3 = charaModelName;
                        break;
                    default:
                        DebugSettingData.instance.selectCharaName4 = charaModelName;
                        break;
                }
                GameObject loadedCharacterAsset = null;
                CharacterModelParameter loadedParameterAsset = null;
                loadedCharacterAsset = AssetLoader.GetLoadedAsset<GameObject>(CharacterModel.GetAssetBundlePath(charaModelName), charaModelName, null);
                loadedParameterAsset = AssetLoader.GetLoadedAsset<CharacterModelParameter>(CharacterModel.GetAssetBundlePath(charaModelName), charaModelName + "_param", null);
                if (loadedCharacterAsset != null && loadedParameterAsset != null)
                {
                    if (this.characterModel != null)
                    {
                        // Destroy takes effect only at the end of the frame, and the weapons are
                        // children of the old model's weapon points. Moving them to the new model
                        // below in the same frame keeps them from being destroyed along with the
                        // old model.
                        GameObject.Destroy(this.characterModel.gameObject);
                    }
                    // The prefab is instantiated under putZone, then a CharacterModel is added,
                    // initialised, and given dynamic bones from the parameter asset.
                    GameObject modelInst = BaseModel.InitAsset(loadedCharacterAsset, this.putZone.transform, string.Empty);
                    this.characterModel = modelInst.AddComponent<CharacterModel>();
                    this.characterModel.Init();
                    this.characterModel.CreateDynamicBones(loadedParameterAsset, false);
                    this.characterModel.AddVoicePlayer(string.Empty);
                    // Applies the controller for the current category and sex to the new model and
                    // starts its idle motion.
                    this.ChangeMotionType();
                    if (this.rightWeaponModel != null)
                    {
                        // Resetting the local transform after reparenting puts the weapon exactly
                        // on the attach point with the attach point's scale.
                        this.rightWeaponModel.transform.SetParent(this.characterModel.rightWeaponPoint);
                        this.rightWeaponModel.transform.localPosition = Vector3.zero;
                        this.rightWeaponModel.transform.localRotation = Quaternion.identity;
                        this.rightWeaponModel.transform.localScale = Vector3.one;
                    }
                    if (this.leftWeaponModel != null)
                    {
                        this.leftWeaponModel.transform.SetParent(this.characterModel.leftWeaponPoint);
                        this.leftWeaponModel.transform.localPosition = Vector3.zero;
                        this.leftWeaponModel.transform.localRotation = Quaternion.identity;
                        this.leftWeaponModel.transform.localScale = Vector3.one;
                    }
                }
            }
            /// <summary>
            /// Rebuilds the character model from the current name first, so every weapon change
            /// yields a fresh model, then records the weapon and swaps weapon models. Weapons are
            /// replaced only when the right-hand asset is found; otherwise the previous weapons
            /// stay, already moved onto the new model.
            /// </summary>
            private void ChangeWeaponModels(string weaponModelName)
            {
                this.ChangeCharacterModel(this.characterName.text);
                this.weaponName.text = weaponModelName;
                switch (deckIndex)
                {
                    case 0:
                        DebugSettingData.instance.selectWeaponName1 = weaponModelName;
                        break;
                    case 1:
                        DebugSettingData.instance.selectWeaponName2 = weaponModelName;
                        break;
                    case 2:
                        DebugSettingData.instance.selectWeaponName3 = weaponModelName;
                        break;
                    default:
                        DebugSettingData.instance.selectWeaponName4 = weaponModelName;
                        break;
                }
                // The model names give a right-hand model and an optional left-hand one; an empty
                // or null left name means only the right model is loaded.
                var modelNames = WeaponModel.GetModelNames(weaponModelName);
                GameObject rightWeaponAsset = null;
                GameObject leftWeaponAsset = null;
                rightWeaponAsset = AssetLoader.GetLoadedAsset<GameObject>(WeaponModel.GetAssetBundlePath(weaponModelName), modelNames.right, null);
                if (string.IsNullOrEmpty(modelNames.left) == false)
                {
                    leftWeaponAsset = AssetLoader.GetLoadedAsset<GameObject>(WeaponModel.GetAssetBundlePath(weaponModelName), modelNames.left, null);
                }
                if (rightWeaponAsset != null)
                {
                    // The old right weapon is destroyed before the new one is attached to the
                    // current model's right weapon point.
                    if (this.rightWeaponModel != null)
                    {
                        GameObject.Destroy(this.rightWeaponModel.gameObject);
                        this.rightWeaponModel = null;
                    }
                    this.rightWeaponModel = WeaponModel.Init(rightWeaponAsset, this.characterModel.rightWeaponPoint, true);
                    // The old left weapon is removed whenever a right asset is found, so switching
                    // to a weapon without a left model leaves no left model from the previous
                    // weapon.
                    if (this.leftWeaponModel != null)
                    {
                        GameObject.Destroy(this.leftWeaponModel.gameObject);
                        this.leftWeaponModel = null;
                    }
                    if (leftWeaponAsset != null)
                    {
                        this.leftWeaponModel = WeaponModel.Init(leftWeaponAsset, this.characterModel.leftWeaponPoint, true);
                    }
                    // Re-applies the animator controller after the weapon change, which also
                    // restarts idle.
                    this.ChangeMotionType();
                }
            }
            /// <summary>
            /// The displayed id is the name without the "eff_skill_" prefix, which GetSkillEffectId
            /// later parses; the full name is saved and is the key for the description, which is
            /// empty if the name is not in the effect list.
            /// </summary>
            private void ChangeSkillName(string skillName)
            {
                this.skillIdName.text = skillName.Replace("eff_skill_", string.Empty);
                switch (deckIndex)
                {
                    case 0:
                        DebugSettingData.instance.selectSkillName1 = skillName;
                        break;
                    case 1:
                        DebugSettingData.instance.selectSkillName2 = skillName;
                        break;
                    case 2:
                        DebugSettingData.instance.selectSkillName3 = skillName;
                        break;
                    default:
                        DebugSettingData.instance.selectSkillName4 = skillName;
                        break;
                }
                this.skillDescription.text = DebugSelectCharacter.instance.GetSkillDescription(skillName);
            }
            /// <summary>
            /// Same as ChangeSkillName with the "eff_special_" prefix; the full name is saved and
            /// used to look up the description.
            /// </summary>
            private void ChangeSpAttackName(string spName)
            {
                this.spIdName.text = spName.Replace("eff_special_", string.Empty);
                switch (deckIndex)
                {
                    case 0:
                        DebugSettingData.instance.selectSpAttackName1 = spName;
                        break;
                    case 1:
                        DebugSettingData.instance.selectSpAttackName2 = spName;
                        break;
                    case 2:
                        DebugSettingData.instance.selectSpAttackName3 = spName;
                        break;
                    default:
                        DebugSettingData.instance.selectSpAttackName4 = spName;
                        break;
                }
                this.spDescription.text = DebugSelectCharacter.instance.GetSpAttackDescription(spName);
            }
            /// <summary>
            /// Needs a non-null characterModel with an Animator component; the controller comes
            /// from the singleton by current category and IsMale.
            /// </summary>
            private void ChangeMotionType()
            {
                this.characterModel.GetComponent<Animator>().runtimeAnimatorController = DebugSelectCharacter.SharedInstance().GetAnimatorController(this.weaponCategory, this.IsMale());
                this.PlayIdle();
            }
            /// <summary>
            /// The head of the list is the current choice; reading it does not rotate.
            /// </summary>
            private string GetCurrentCharacterName()
            {
                return this.allCharacterNames[sex].First.Value;
            }
            /// <summary>
            /// Moves the head to the tail and returns the new head: [a, b, c] becomes [b, c, a] and
            /// returns b. A one-entry list stays the same and returns its only entry.
            /// </summary>
            private string GetNextCharacterName()
            {
                string first = this.allCharacterNames[sex].First.Value;
                this.allCharacterNames[sex].RemoveFirst();
                this.allCharacterNames[sex].AddLast(first);
                return this.allCharacterNames[sex].First.Value;
            }
            /// <summary>
            /// Moves the tail to the head and returns it: [a, b, c] becomes [c, a, b] and returns
            /// c, so Next followed by Prev restores the order.
            /// </summary>
            private string GetPrevCharacterName()
            {
                string last = this.allCharacterNames[sex].Last.Value;
                this.allCharacterNames[sex].RemoveLast();
                this.allCharacterNames[sex].AddFirst(last);
                return last;
            }
            /// <summary>
            /// Weapon lists are keyed by the current category, so changing category switches which
            /// list rotates.
            /// </summary>
            private string GetCurrentWeaponName()
            {
                return this.allWeaponNames[this.weaponCategory].First.Value;
            }
            /// <summary>
            /// Same forward rotation as GetNextCharacterName, on the current category's weapon
            /// list.
            /// </summary>
            private string GetNextWeaponName()
            {
                string first = this.allWeaponNames[this.weaponCategory].First.Value;
                this.allWeaponNames[this.weaponCategory].RemoveFirst();
                this.allWeaponNames[this.weaponCategory].AddLast(first);
                return this.allWeaponNames[this.weaponCategory].First.Value;
            }
            /// <summary>
            /// Same backward rotation as GetPrevCharacterName, on the current category's weapon
            /// list.
            /// </summary>
            private string GetPrevWeaponName()
            {
                string last = this.allWeaponNames[this.weaponCategory].Last.Value;
                this.allWeaponNames[this.weaponCategory].RemoveLast();
                this.allWeaponNames[this.weaponCategory].AddFirst(last);
                return last;
            }
            /// <summary>
            /// Skill lists are keyed first by category and then by skill element; both keys must
            /// exist.
            /// </summary>
            private string GetCurrentSkillName()
            {
                return this.allSkillNames[this.weaponCategory][skillElement].First.Value;
            }
            /// <summary>
            /// Forward rotation of the skill list for the current category and element.
            /// </summary>
            private string GetNextSkillName()
            {
                string first = this.allSkillNames[this.weaponCategory][skillElement].First.Value;
                this.allSkillNames[this.weaponCategory][skillElement].RemoveFirst();
                this.allSkillNames[this.weaponCategory][skillElement].AddLast(first);
                return this.allSkillNames[this.weaponCategory][skillElement].First.Value;
            }
            /// <summary>
            /// Backward rotation of the skill list for the current category and element.
            /// </summary>
            private string GetPrevSkillName()
            {
                string last = this.allSkillNames[this.weaponCategory][skillElement].Last.Value;
                this.allSkillNames[this.weaponCategory][skillElement].RemoveLast();
                this.allSkillNames[this.weaponCategory][skillElement].AddFirst(last);
                return last;
            }
            /// <summary>
            /// Special-attack lists are keyed by category only, with no element level.
            /// </summary>
            private string GetCurrentSpAttackName()
            {
                return this.allSpAttackNames[this.weaponCategory].First.Value;
            }
            /// <summary>
            /// Forward rotation of the current category's special-attack list.
            /// </summary>
            private string GetNextSpAttackName()
            {
                string first = this.allSpAttackNames[this.weaponCategory].First.Value;
                this.allSpAttackNames[this.weaponCategory].RemoveFirst();
                this.allSpAttackNames[this.weaponCategory].AddLast(first);
                return this.allSpAttackNames[this.weaponCategory].First.Value;
            }
            /// <summary>
            /// Backward rotation of the current category's special-attack list.
            /// </summary>
            private string GetPrevSpAttackName()
            {
                string last = this.allSpAttackNames[this.weaponCategory].Last.Value;
                this.allSpAttackNames[this.weaponCategory].RemoveLast();
                this.allSpAttackNames[this.weaponCategory].AddFirst(last);
                return last;
            }
            /// <summary>
            /// Derives sex, category and skill element from the chosen names, stores the weapon
            /// element and motion level, then rotates every list so the chosen entry becomes its
            /// head.
            /// </summary>
            private void ReflectValues(string inputChara, string inputWeapon, int inputWeaponElement, string inputSkill, string inputSp, int motionLv)
            {
                // Uses the same prefix rule as CreateAllCharacterNameList, so the derived sex is
                // the key of the list the name was grouped into.
                this.sex                = (inputChara.StartsWith("cha_1") || inputChara.StartsWith("cha_3")) ? MALE : FEMALE;
                // LargeSword covers any prefix other than the three checked, matching
                // CreateAllWeaponNameList.
                this.weaponCategory     = Weapon.Category.LargeSword;
                if(inputWeapon.StartsWith("dsw_"))
                {
                    this.weaponCategory = Weapon.Category.DoubleSword;
                }
                else if(inputWeapon.StartsWith("knc_"))
                {
                    this.weaponCategory = Weapon.Category.Knuckle;
                }
                else if(inputWeapon.StartsWith("ham_"))
                {
                    this.weaponCategory = Weapon.Category.Hammer;
                }
                this.weaponElement      = inputWeaponElement;
                // The last character of the skill name is its element digit, matching how
                // AddAllSkillNameList keys its lists; a name ending in "3" gives skillElement 3,
                // and a non-digit ending throws FormatException.
                this.skillElement       = int.Parse(inputSkill.Substring(inputSkill.Length-1,1));
                SetMotionRare(motionLv);
                // Each loop below rotates its list until the target is the head, taking at most
                // Count steps. With [a, b, c] and target c: a moves to the end giving [b, c, a], b
                // moves giving [c, a, b], and c is found. If the target is absent, all Count
                // rotations run and the list ends in its original order.
                var count            = 0;
                count               = this.allCharacterNames[sex].Count;
                for (; 0 < count; --count)
                {
                    string currents = this.allCharacterNames[sex].First.Value;
                    if (inputChara == currents)
                    {
                        break;
                    }
                    this.allCharacterNames[sex].RemoveFirst();
                    this.allCharacterNames[sex].AddLast(currents);
                }
                count               = this.allWeaponNames[this.weaponCategory].Count;
                for (; 0 < count; --count)
                {
                    string current  = this.allWeaponNames[this.weaponCategory].First.Value;
                    if (inputWeapon == current)
                    {
                        break;
                    }
                    this.allWeaponNames[this.weaponCategory].RemoveFirst();
                    this.allWeaponNames[this.weaponCategory].AddLast(current);
                }
                // The category cycle is rotated too, so ChangeWeaponCategory continues from the
                // active category instead of from the first one built.
                count               = this.canUseWeaponCategories.Count;
                for (; 0 < count; --count)
                {
                    Weapon.Category current = this.canUseWeaponCategories.First.Value;
                    if (this.weaponCategory == current)
                    {
                        break;
                    }
                    this.canUseWeaponCategories.RemoveFirst();
                    this.canUseWeaponCategories.AddLast(current);
                }
                // Puts the chosen weapon element at the head so ChangeWeaponElement steps on from
                // it.
                count = this.canUseWeaponElements.Count;
                for (; 0 < count; --count)
                {
                    var current = this.canUseWeaponElements.First.Value;
                    if (this.weaponElement == current)
                    {
                        break;
                    }
                    this.canUseWeaponElements.RemoveFirst();
                    this.canUseWeaponElements.AddLast(current);
                }
                // The skill list is looked up under the weapon's category, while Setup may have
                // taken the skill name from another category's list. If that category has the
                // element key but not the name, the list makes a full cycle unchanged and its head
                // skill becomes current; if the key is missing, the lookup throws
                // KeyNotFoundException.
                count = this.allSkillNames[this.weaponCategory][skillElement].Count;
                for (; 0 < count; --count)
                {
                    string current = this.allSkillNames[this.weaponCategory][skillElement].First.Value;
                    if (inputSkill == current)
                    {
                        break;
                    }
                    this.allSkillNames[this.weaponCategory][skillElement].RemoveFirst();
                    this.allSkillNames[this.weaponCategory][skillElement].AddLast(current);
                }
                // Puts the skill element at the head of the element cycle so ChangeSkillElement
                // steps on from it.
                count = this.canUseSkillElements.Count;
                for (; 0 < count; --count)
                {
                    var current = this.canUseSkillElements.First.Value;
                    if (this.skillElement == current)
                    {
                        break;
                    }
                    this.canUseSkillElements.RemoveFirst();
                    this.canUseSkillElements.AddLast(current);
                }
                // Puts the chosen special attack at the head of the current category's list; an
                // absent name leaves the head as it was.
                count = this.allSpAttackNames[this.weaponCategory].Count;
                for (; 0 < count; --count)
                {
                    string current = this.allSpAttackNames[this.weaponCategory].First.Value;
                    if (inputSp == current)
                    {
                        break;
                    }
                    this.allSpAttackNames[this.weaponCategory].RemoveFirst();
                    this.allSpAttackNames[this.weaponCategory].AddLast(current);
                }
            }
        }

        /// <summary>
        /// Shows the male or the female icon; exactly one of the two is active after SetSex.
        /// </summary>
        [Serializable]
        public class CharacterPanel
        {
            public GameObject male;
            public GameObject female;
            public void SetSex(bool toMale)
            {
                this.male.SetActive(toMale);
                this.female.SetActive(!toMale);
            }
        }

        /// <summary>
        /// Icons for the four weapon categories and seven elements; RefreshPanel sets them for the
        /// selected slot.
        /// </summary>
        [Serializable]
        public class WeaponPanel
        {
            public GameObject lsw;
            public GameObject dsw;
            public GameObject ham;
            public GameObject knc;
            public GameObject none;
            public GameObject fire;
            public GameObject water;
            public GameObject thunder;
            public GameObject tree;
            public GameObject light;
            public GameObject dark;
            /// <summary>
            /// Hides all four category icons and shows one; any category other than DoubleSword,
            /// Hammer and Knuckle shows the large sword icon.
            /// </summary>
            public void SetCategory(Weapon.Category type)
            {
                this.lsw.SetActive(false);
                this.dsw.SetActive(false);
                this.ham.SetActive(false);
                this.knc.SetActive(false);
                switch(type)
                {
                    case Weapon.Category.DoubleSword:
                        this.dsw.SetActive(true);
                        break;
                    case Weapon.Category.Hammer:
                        this.ham.SetActive(true);
                        break;
                    case Weapon.Category.Knuckle:
                        this.knc.SetActive(true);
                        break;
                    default:
                        this.lsw.SetActive(true);
                        break;
                }
            }
            /// <summary>
            /// Hides all seven element icons and shows one; any value not matched by a case shows
            /// the fire icon, including the fire element itself.
            /// </summary>
            public void SetElement(NoranecoPlugin.ElementType element)
            {
                this.fire.SetActive(false);
                this.water.SetActive(false);
                this.thunder.SetActive(false);
                this.tree.SetActive(false);
                this.none.SetActive(false);
                this.light.SetActive(false);
                this.dark.SetActive(false);
                switch (element)
                {
                    case NoranecoPlugin.ElementType.kElementNone:
                        this.none.SetActive(true);
                        break;
                    case NoranecoPlugin.ElementType.kElementLight:
                        this.light.SetActive(true);
                        break;
                    case NoranecoPlugin.ElementType.kElementDark:
                        this.dark.SetActive(true);
                        break;
                    case NoranecoPlugin.ElementType.kElementWater:
                        this.water.SetActive(true);
                        break;
                    case NoranecoPlugin.ElementType.kElementThunder:
                        this.thunder.SetActive(true);
                        break;
                    case NoranecoPlugin.ElementType.kElementPlant:
                        this.tree.SetActive(true);
                        break;
                    default:
                        this.fire.SetActive(true);
                        break;
                }
            }
        }

        /// <summary>
        /// Five skill element icons only; light, dark and any other value not listed show the fire
        /// icon.
        /// </summary>
        [Serializable]
        public class SkillPanel
        {
            public GameObject none;
            public GameObject fire;
            public GameObject water;
            public GameObject thunder;
            public GameObject tree;
            /// <summary>
            /// Hides all five icons first so exactly one stays active after the switch.
            /// </summary>
            public void SetElement(NoranecoPlugin.ElementType element)
            {
                this.none.SetActive(false);
                this.fire.SetActive(false);
                this.water.SetActive(false);
                this.thunder.SetActive(false);
                this.tree.SetActive(false);
                switch (element)
                {
                    case NoranecoPlugin.ElementType.kElementNone:
                        this.none.SetActive(true);
                        break;
                    case NoranecoPlugin.ElementType.kElementPlant:
                        this.tree.SetActive(true);
                        break;
                    case NoranecoPlugin.ElementType.kElementThunder:
                        this.thunder.SetActive(true);
                        break;
                    case NoranecoPlugin.ElementType.kElementWater:
                        this.water.SetActive(true);
                        break;
                    default:
                        this.fire.SetActive(true);
                        break;
                }
            }
        }

        /// <summary>
        /// Panels set in the Inspector; RefreshPanel updates them for the selected slot after every
        /// selection or sex, category or element change.
        /// </summary>
        public CharacterPanel      charaPanel;
        public WeaponPanel         weaponPanel;
        public SkillPanel          skillPanel;
        /// <summary>
        /// The unnumbered controllers are used for male characters and the ones ending in 2 for
        /// female characters by GetAnimatorController; Prepare overwrites all eight from the loaded
        /// motion bundles.
        /// </summary>
        public RuntimeAnimatorController largeSwordController;
        public RuntimeAnimatorController hammerController;
        public RuntimeAnimatorController dowbleSwordController;
        public RuntimeAnimatorController knuckleController;
        public RuntimeAnimatorController largeSwordController2;
        public RuntimeAnimatorController hammerController2;
        public RuntimeAnimatorController dowbleSwordController2;
        public RuntimeAnimatorController knuckleController2;
        /// <summary>
        /// The four slots get deckIndex 0 to 3 in Prepare; editBoss, with 3, uses the fourth set of
        /// DebugSettingData fields through the default branches.
        /// </summary>
        public EditCharacter editCharacter1;
        public EditCharacter editCharacter2;
        public EditCharacter editCharacter3;
        public EditCharacter editBoss;
        public Button apply;
        public Camera select3dCharaCamera;
        /// <summary>
        /// Slot that pointer and button input act on; it is null until Prepare finishes, and every
        /// handler returns early while it is null.
        /// </summary>
        private EditCharacter editTargetCharacter;
        /// <summary>
        /// Canvas groups hidden while this screen is up and shown again by OnApply; each stays null
        /// when its object or CanvasGroup is not found.
        /// </summary>
        private CanvasGroup disapperTarget1;
        private CanvasGroup disapperTarget2;
        /// <summary>
        /// True from Init until Prepare's last step; it makes Update step the iterator and makes
        /// Init and OnApply return early.
        /// </summary>
        private bool isLoading = false;
        /// <summary>
        /// Holds the Prepare iterator, stepped by hand from Update rather than started as a
        /// coroutine.
        /// </summary>
        private IEnumerator provider;
        /// <summary>
        /// Master name lists built in Prepare; each EditCharacter.Setup copies them, so rotation
        /// never changes these.
        /// </summary>
        private Dictionary<int, LinkedList<string>> allCharacterNames;
        private Dictionary<Weapon.Category, LinkedList<string>> allWeaponNames;
        private Dictionary<Weapon.Category, Dictionary<int, LinkedList<string>>> allSkillNames;
        private Dictionary<Weapon.Category, LinkedList<string>> allSpecialAttackNames;
        /// <summary>
        /// Name list assets loaded from Resources by LoadDebugNameList; they supply the bundle
        /// names to load and the effect descriptions.
        /// </summary>
        private DebugSelectCharacterEffect debugEffectNames;
        private DebugSelectCharacterModelInfo debugModelNames;
        private BattleInfo battleInfo;
        private const int MAX_WEAPON_CATEGORY = 4;

        /// <summary>
        /// Creates the screen from its prefab on first use and returns the same component until
        /// DestroyInstance clears it.
        /// </summary>
        public static DebugSelectCharacter SharedInstance()
        {
            if (instance == null)
            {
                var instantiatedObject = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load<GameObject>("Prefabs/DevUI/DebugSelectCharacter")) as GameObject;
                // Removes the "(Clone)" suffix Instantiate adds, so the object has the prefab's
                // name.
                instantiatedObject.name = instantiatedObject.name.Replace("(Clone)", string.Empty);
                // Passing false keeps the prefab's local position, rotation and scale under the UI
                // container instead of its world values.
                instantiatedObject.transform.SetParent(UIManager.instance.Container, false);
                instance = instantiatedObject.GetComponentInChildren<DebugSelectCharacter>();
                // Sets a high sorting order so this canvas draws above canvases with a lower
                // order.
                instantiatedObject.GetComponentInChildren<Canvas>().sortingOrder = 19000;
            }
            return DebugSelectCharacter.instance;
        }

        /// <summary>
        /// After this, the next SharedInstance call builds a new screen from the prefab.
        /// </summary>
        public static void DestroyInstance()
        {
            if (instance != null)
            {
                UnityEngine.Object.Destroy(instance.gameObject);
                instance = null;
            }
        }

        /// <summary>
        /// Reads the controllers from the singleton rather than from this object; male characters
        /// get the unnumbered set and others the set ending in 2, with LargeSword for any category
        /// not matched.
        /// </summary>
        public RuntimeAnimatorController GetAnimatorController(Weapon.Category cetegory, bool isMale)
        {
            RuntimeAnimatorController target = null;
            if (isMale)
            {
                switch (cetegory)
                {
                    case Weapon.Category.DoubleSword:
                        target = SharedInstance().dowbleSwordController;
                        break;
                    case Weapon.Category.Hammer:
                        target = SharedInstance().hammerController;
                        break;
                    case Weapon.Category.Knuckle:
                        target = SharedInstance().knuckleController;
                        break;
                    default:
                        target = SharedInstance().largeSwordController;
                        break;
                }
            }
            else
            {
                switch (cetegory)
                {
                    case Weapon.Category.DoubleSword:
                        target = SharedInstance().dowbleSwordController2;
                        break;
                    case Weapon.Category.Hammer:
                        target = SharedInstance().hammerController2;
                        break;
                    case Weapon.Category.Knuckle:
                        target = SharedInstance().knuckleController2;
                        break;
                    default:
                        target = SharedInstance().largeSwordController2;
                        break;
                }
            }
            return target;
        }

        /// <summary>
        /// Starts a loading pass; a call made while loading is still running is ignored. It shows
        /// this screen, hides the user panel and creates the Prepare iterator for Update to step.
        /// </summary>
        public void Init(BattleInfo info)
        {
            if (this.isLoading)
            {
                return;
            }
            CameraFade.FadeFromBlack(0.1f, 0f);
            this.battleInfo = info;
            this.select3dCharaCamera.enabled = true;
            // GameObject.Find returns only active objects, so a hidden or absent "userpanel"
            // leaves disapperTarget2 null.
            GameObject boardObject = GameObject.Find("userpanel");
            if (boardObject != null)
            {
                if (boardObject.GetComponent<CanvasGroup>() != null)
                {
                    this.disapperTarget2 = boardObject.GetComponent<CanvasGroup>();
                    this.disapperTarget2.alpha = 0f;
                    this.disapperTarget2.interactable = false;
                    this.disapperTarget2.blocksRaycasts = false;
                }
            }
            this.gameObject.SetActive(true);
            // Creating the iterator runs none of its body; its first step comes on the next
            // Update, by which time LoadDebugNameList has loaded the lists Prepare reads.
            this.provider = this.Prepare();
            this.LoadDebugNameList();
            // isFinish stays false until OnApply sets it.
            DebugSelectCharacterData.SharedInstance().isFinish = false;
            this.isLoading = true;
        }

        /// <summary>
        /// Advances Prepare one step per frame while loading; each yield return null in Prepare
        /// waits one frame.
        /// </summary>
        void Update()
        {
            if (this.isLoading)
            {
                this.provider.MoveNext();
            }
        }

        /// <summary>
        /// Waits for pending assets, loads the preview bundles, waits again, then fills the
        /// controllers, builds the name lists, sets up the four slots, selects the first one and
        /// hides the loader.
        /// </summary>
        private IEnumerator Prepare()
        {
            while (!AssetLoader.allAssetsReady)
            {
                yield return null;
            }
            // Without a manifest the iterator ends here. isLoading stays true, so Update keeps
            // calling MoveNext, which only returns false, and OnApply returns early.
            if (SingletonMonoBehaviour<AssetLoader>.Instance.bundleManager.manifest == null)
            {
                Debug.LogError("Not found asset-bundle manifest file!!");
                yield break;
            }
            // The bundles are only requested here; the second wait lets them finish loading before
            // anything is read from them.
            this.LoadAssetBundles();
            while (!AssetLoader.allAssetsReady)
            {
                yield return null;
            }
            yield return null;
            // Controllers are read once the motion bundles are loaded; the false flag fills the
            // male set and the true flag the set GetAnimatorController uses for female characters.
            this.largeSwordController = WeaponModel.GetMotionController("lsw_001", false);
            this.largeSwordController2 = WeaponModel.GetMotionController("lsw_001", true);
            this.dowbleSwordController = WeaponModel.GetMotionController("dsw_001", false);
            this.dowbleSwordController2 = WeaponModel.GetMotionController("dsw_001", true);
            this.hammerController = WeaponModel.GetMotionController("ham_001", false);
            this.hammerController2 = WeaponModel.GetMotionController("ham_001", true);
            this.knuckleController = WeaponModel.GetMotionController("knc_001", false);
            this.knuckleController2 = WeaponModel.GetMotionController("knc_001", true);
            // Name lists must exist before the Setup calls below, which copy them.
            this.CreateAllCharacterNameList();
            this.CreateAllWeaponNameList();
            this.CreateAllEffectNameList();
            yield return null;
            // Each slot gets its deckIndex, which decides which saved selections it reads and
            // writes.
            this.editCharacter1.Setup(this.allCharacterNames, this.allWeaponNames, this.allSkillNames, this.allSpecialAttackNames, 0);
            this.editCharacter2.Setup(this.allCharacterNames, this.allWeaponNames, this.allSkillNames, this.allSpecialAttackNames, 1);
            this.editCharacter3.Setup(this.allCharacterNames, this.allWeaponNames, this.allSkillNames, this.allSpecialAttackNames, 2);
            this.editBoss.Setup(this.allCharacterNames, this.allWeaponNames, this.allSkillNames, this.allSpecialAttackNames, 3);
            // The first slot starts selected so input has a target, and the panel shows its state.
            this.editTargetCharacter = this.editCharacter1;
            this.editTargetCharacter.Select();
            this.RefreshPanel();

            // The loader is hidden only after the slots are set up; OnApply shows it again.
            GameObject loaderObject = GameObject.Find("loader");
            if (loaderObject != null)
            {
                if (loaderObject.GetComponent<CanvasGroup>() != null)
                {
                    this.disapperTarget1 = loaderObject.GetComponent<CanvasGroup>();
                    this.disapperTarget1.alpha = 0f;
                    this.disapperTarget1.interactable = false;
                    this.disapperTarget1.blocksRaycasts = false;
                }
            }

            this.isLoading = false;
        }

        /// <summary>
        /// Loads both name list assets from Resources; Prepare reads them on later steps.
        /// </summary>
        private void LoadDebugNameList()
        {
            this.debugModelNames = Resources.Load<DebugSelectCharacterModelInfo>(DEBUG_MODEL_LIST_PATH);
            this.debugEffectNames = Resources.Load<DebugSelectCharacterEffect>(DEBUG_EFFECT_LIST_PATH);
        }

        /// <summary>
        /// Requests the eight motion bundles, then the bundle of every listed character and weapon.
        /// All use AssetType.NoBattle, so OnApply's AssetLoader.Clear(NoBattle) releases them
        /// together.
        /// </summary>
        private void LoadAssetBundles()
        {
            AssetLoader.LoadAssets(new string[]{
                "dependencies/characters/motions/dsw_character_motion.unity3d",
                "dependencies/characters/motions/dsw_character_motion2.unity3d",
                "dependencies/characters/motions/lsw_character_motion.unity3d",
                "dependencies/characters/motions/lsw_character_motion2.unity3d",
                "dependencies/characters/motions/knc_character_motion.unity3d",
                "dependencies/characters/motions/knc_character_motion2.unity3d",
                "dependencies/characters/motions/ham_character_motion.unity3d",
                "dependencies/characters/motions/ham_character_motion2.unity3d"
            }, AssetLoader.AssetType.NoBattle, false, 0);
            var assetPaths = new List<string>();
            foreach (string debugModelName in debugModelNames.CharaModelLists)
            {
                assetPaths.Add(CharacterModel.GetAssetBundlePath(debugModelName));
            }
            AssetLoader.LoadAssets(assetPaths.ToArray(), AssetLoader.AssetType.NoBattle, false, 0);
            // The path list is reused for the weapon bundles after the character bundle request
            // has copied it with ToArray.
            assetPaths.Clear();
            foreach (var debugModelName in debugModelNames.WeaponModelLists)
            {
                assetPaths.Add(WeaponModel.GetAssetBundlePath(debugModelName));
            }
            AssetLoader.LoadAssets(assetPaths.ToArray(), AssetLoader.AssetType.NoBattle, false, 0);
        }

        /// <summary>
        /// Groups the listed character names under MALE when they start with "cha_1" or "cha_3" and
        /// under FEMALE otherwise, keeping list order; for example "cha_1a", "cha_2b", "cha_3c"
        /// give MALE [cha_1a, cha_3c] and FEMALE [cha_2b].
        /// </summary>
        private void CreateAllCharacterNameList()
        {
            this.allCharacterNames = new Dictionary<int, LinkedList<string>>();
            foreach (string debugModelName in this.debugModelNames.CharaModelLists)
            {
                var id = 0;
                if (debugModelName.StartsWith("cha_1") || debugModelName.StartsWith("cha_3"))
                {
                    id = MALE;
                }
                else
                {
                    id = FEMALE;
                }
                LinkedList<string> names = null;
                // TryGetValue returns the existing list or a new one is made; the assignment below
                // stores a new list and rewrites an existing one with itself.
                if (!this.allCharacterNames.TryGetValue(id, out names))
                {
                    names = new LinkedList<string>();
                }
                names.AddLast(debugModelName);
                this.allCharacterNames[id] = names;
            }
        }

        /// <summary>
        /// Groups weapon names by prefix: "dsw_", "ham_" and "knc_" pick their categories and any
        /// other name goes under LargeSword; list order is kept within each category.
        /// </summary>
        private void CreateAllWeaponNameList()
        {
            this.allWeaponNames = new Dictionary<Weapon.Category, LinkedList<string>>();
            foreach (string debugModelName in this.debugModelNames.WeaponModelLists)
            {
                Weapon.Category category = Weapon.Category.LargeSword;
                if (debugModelName.StartsWith("dsw_"))
                {
                    category = Weapon.Category.DoubleSword;
                }
                else if(debugModelName.StartsWith("ham_"))
                {
                    category = Weapon.Category.Hammer;
                }
                else if (debugModelName.StartsWith("knc_"))
                {
                    category = Weapon.Category.Knuckle;
                }
                LinkedList<string> names = null;
                if (!this.allWeaponNames.TryGetValue(category, out names))
                {
                    names = new LinkedList<string>();
                }
                names.AddLast(debugModelName);
                this.allWeaponNames[category] = names;
            }
        }

        /// <summary>
        /// Rebuilds both effect name dictionaries from the effect list asset, one name at a time.
        /// </summary>
        private void CreateAllEffectNameList()
        {
            this.allSkillNames = new Dictionary<Weapon.Category, Dictionary<int, LinkedList<string>>>();
            foreach (var debugEffectInfo in this.debugEffectNames.SkillEffectLists)
            {
                this.AddAllSkillNameList(debugEffectInfo.Name);
            }
            this.allSpecialAttackNames = new Dictionary<Weapon.Category, LinkedList<string>>();
            foreach (var debugEffectInfo in this.debugEffectNames.SpecialAttackEffectLists)
            {
                this.AddAllSpNameList(debugEffectInfo.Name);
            }
        }

        /// <summary>
        /// Files a skill name by category and element. A name beginning "eff_skill_2" goes under
        /// the category cast from 2, and a name ending in "3" goes into that category's element-3
        /// list, in list order.
        /// </summary>
        private void AddAllSkillNameList(string assetName)
        {
            Weapon.Category category = Weapon.Category.LargeSword;
            // The first digit from 1 to 4 that matches after the prefix is cast to
            // Weapon.Category; a name matching none of them goes under LargeSword.
            for (var i = 1; i <= 4; ++i)
            {
                if (assetName.StartsWith("eff_skill_" + i))
                {
                    category = (Weapon.Category)i;
                    break;
                }
            }
            Dictionary<int, LinkedList<string>> dictionary = null;
            if (!this.allSkillNames.TryGetValue(category, out dictionary))
            {
                dictionary = new Dictionary<int, LinkedList<string>>();
            }
            // The last character must be a digit, or int.Parse throws FormatException;
            // ReflectValues reads the element the same way.
            var skillType = int.Parse(assetName.Substring(assetName.Length - 1, 1));
            LinkedList<string> names = null;
            if (!dictionary.TryGetValue(skillType, out names))
            {
                names = new LinkedList<string>();
            }
            names.AddLast(assetName);
            dictionary[skillType] = names;
            this.allSkillNames[category] = dictionary;
        }

        /// <summary>
        /// Same category rule as AddAllSkillNameList with the "eff_special_" prefix, but special
        /// attacks are grouped by category only.
        /// </summary>
        private void AddAllSpNameList(string assetName)
        {
            Weapon.Category category = Weapon.Category.LargeSword;
            for (var i = 1; i <= 4; ++i)
            {
                if (assetName.StartsWith("eff_special_" + i))
                {
                    category = (Weapon.Category)i;
                    break;
                }
            }
            LinkedList<string> names = null;
            if (!this.allSpecialAttackNames.TryGetValue(category, out names))
            {
                names = new LinkedList<string>();
            }
            names.AddLast(assetName);
            this.allSpecialAttackNames[category] = names;
        }

        /// <summary>
        /// Returns the description of the first list entry whose name equals effectName, or an
        /// empty string when none does.
        /// </summary>
        public string GetSkillDescription(string effectName)
        {
            foreach (var debugEffectInfo in this.debugEffectNames.SkillEffectLists)
            {
                if (effectName == debugEffectInfo.Name)
                {
                    return debugEffectInfo.Description;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Same search over the special-attack entries; empty string when nothing matches.
        /// </summary>
        public string GetSpAttackDescription(string effectName)
        {
            foreach (var debugEffectInfo in this.debugEffectNames.SpecialAttackEffectLists)
            {
                if (effectName == debugEffectInfo.Name)
                {
                    return debugEffectInfo.Description;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Sets the icons from the selected slot; both element integers are cast to
        /// NoranecoPlugin.ElementType, so their values must match that enum.
        /// </summary>
        private void RefreshPanel()
        {
            charaPanel.SetSex(this.editTargetCharacter.IsMale());
            weaponPanel.SetCategory(this.editTargetCharacter.weaponCategory);
            weaponPanel.SetElement((NoranecoPlugin.ElementType)this.editTargetCharacter.weaponElement);
            skillPanel.SetElement((NoranecoPlugin.ElementType)this.editTargetCharacter.skillElement);
        }

        /// <summary>
        /// Only a press whose raycast hit one of the four collision objects changes the selection;
        /// any other press is ignored. Pressing the slot already selected deselects and reselects
        /// it.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
            if (this.editTargetCharacter == null)
            {
                return;
            }
            if (eventData.pointerCurrentRaycast.gameObject == this.editCharacter1.collision
                || eventData.pointerCurrentRaycast.gameObject == this.editCharacter2.collision
                || eventData.pointerCurrentRaycast.gameObject == this.editCharacter3.collision
                || eventData.pointerCurrentRaycast.gameObject == this.editBoss.collision
                )
            {
                this.editTargetCharacter.Deselect();
                if (eventData.pointerCurrentRaycast.gameObject == this.editCharacter1.collision)
                {
                    this.editTargetCharacter = this.editCharacter1;
                }
                else if (eventData.pointerCurrentRaycast.gameObject == this.editCharacter2.collision)
                {
                    this.editTargetCharacter = this.editCharacter2;
                }
                else if (eventData.pointerCurrentRaycast.gameObject == this.editCharacter3.collision)
                {
                    this.editTargetCharacter = this.editCharacter3;
                }
                else
                {
                    this.editTargetCharacter = this.editBoss;
                }
                this.editTargetCharacter.Select();
                this.RefreshPanel();
            }
        }

        /// <summary>
        /// Replays idle only when the pointer is released over the collision of the slot that is
        /// selected.
        /// </summary>
        public void OnPointerUp(PointerEventData eventData)
        {
            if (this.editTargetCharacter == null)
            {
                return;
            }
            if (eventData.pointerCurrentRaycast.gameObject == this.editTargetCharacter.collision)
            {
                this.editTargetCharacter.PlayIdle();
            }
        }

        /// <summary>
        /// Does nothing while loading or before a slot is selected. Otherwise it fills
        /// usingCharacters, restores the hidden UI, saves the settings, releases the preview assets
        /// and sets isFinish last.
        /// </summary>
        public void OnApply()
        {
            if (this.isLoading)
            {
                return;
            }
            if (this.editTargetCharacter == null)
            {
                return;
            }
            // The list is refilled in the fixed order 1, 2, 3, boss, so each entry's index equals
            // its deckIndex.
            DebugSelectCharacterData.SharedInstance().usingCharacters.Clear();
            // characters[0] must exist; slots beyond the server's count reuse the first
            // character's weapon id. With two characters, slot 3 and the boss both get
            // characters[0]'s id.
            this.editCharacter1.originWeaponId = this.battleInfo.serverData.player.characters[0].weapon.masterWeaponId;
            DebugSelectCharacterData.SharedInstance().usingCharacters.Add(this.editCharacter1);
            if (this.battleInfo.serverData.player.characters.Length > 1)
            {
                this.editCharacter2.originWeaponId = this.battleInfo.serverData.player.characters[1].weapon.masterWeaponId;
            }
            else
            {
                this.editCharacter2.originWeaponId = this.editCharacter1.originWeaponId;
            }
            DebugSelectCharacterData.SharedInstance().usingCharacters.Add(this.editCharacter2);
            if (this.battleInfo.serverData.player.characters.Length > 2)
            {
                this.editCharacter3.originWeaponId = this.battleInfo.serverData.player.characters[2].weapon.masterWeaponId;
            }
            else
            {
                this.editCharacter3.originWeaponId = this.editCharacter1.originWeaponId;
            }
            DebugSelectCharacterData.SharedInstance().usingCharacters.Add(this.editCharacter3);
            if (this.battleInfo.serverData.player.characters.Length > 3)
            {
                this.editBoss.originWeaponId = this.battleInfo.serverData.player.characters[3].weapon.masterWeaponId;
            }
            else
            {
                this.editBoss.originWeaponId = this.editCharacter1.originWeaponId;
            }
            DebugSelectCharacterData.SharedInstance().usingCharacters.Add(this.editBoss);
            this.editCharacter1.Deselect();
            this.editCharacter2.Deselect();
            this.editCharacter3.Deselect();
            this.editBoss.Deselect();
            this.gameObject.SetActive(true);
            // Shows the loader and user panel again with input enabled; each is skipped if it was
            // not found.
            if (this.disapperTarget1 != null)
            {
                this.disapperTarget1.alpha = 1f;
                this.disapperTarget1.interactable = true;
                this.disapperTarget1.blocksRaycasts = true;
            }
            if (this.disapperTarget2 != null)
            {
                this.disapperTarget2.alpha = 1f;
                this.disapperTarget2.interactable = true;
                this.disapperTarget2.blocksRaycasts = true;
            }
            this.select3dCharaCamera.enabled = false;
            // Saves the selections that the slots wrote into DebugSettingData while editing, so
            // the next Setup starts from them.
            DebugSettingData.instance.Save();
            // Releases the NoBattle bundles loaded for the preview, then collects garbage and
            // unloads unreferenced assets.
            AssetLoader.Clear(AssetLoader.AssetType.NoBattle);
            GC.Collect();
            Resources.UnloadUnusedAssets();
            // Set last, so code watching isFinish sees the full slot list and the saved settings.
            DebugSelectCharacterData.SharedInstance().isFinish = true;
        }
        /// <summary>
        /// Each button handler below returns early while no slot is selected, that is before
        /// Prepare finishes, and forwards to the selected slot.
        /// </summary>
        public void OnIncrementCharacterId()
        {
            if (this.editTargetCharacter == null)
            {
                return;
            }
            this.editTargetCharacter.ChangeCharacter(EditCharacter.UpdateType.Next);
        }
        public void OnDecrementCharacterId()
        {
            if (this.editTargetCharacter == null)
            {
                return;
            }
            this.editTargetCharacter.ChangeCharacter(EditCharacter.UpdateType.Prev);
        }
        /// <summary>
        /// Sex changes the character icon, so the panel is refreshed after the change.
        /// </summary>
        public void OnChangeCharacterSex()
        {
            if (this.editTargetCharacter == null)
            {
                return;
            }
            this.editTargetCharacter.ChangeCharacterSex();
            this.RefreshPanel();
        }
        public void OnIncrementWeaponId()
        {
            if (this.editTargetCharacter == null)
            {
                return;
            }
            this.editTargetCharacter.ChangeWeapon(EditCharacter.UpdateType.Next);
        }
        public void OnDecrementWeaponId()
        {
            if (this.editTargetCharacter == null)
            {
                return;
            }
            this.editTargetCharacter.ChangeWeapon(EditCharacter.UpdateType.Prev);
        }
        /// <summary>
        /// Category changes the weapon icon, so the panel is refreshed after the change.
        /// </summary>
        public void OnChangeWeaponCategory()
        {
            if (this.editTargetCharacter == null)
            {
                return;
            }
            this.editTargetCharacter.ChangeWeaponCategory();
            this.RefreshPanel();
        }
        /// <summary>
        /// Element changes the element icon, so the panel is refreshed after the change.
        /// </summary>
        public void OnChangeWeaponElement()
        {
            if (this.editTargetCharacter == null)
            {
                return;
            }
            this.editTargetCharacter.ChangeWeaponElement();
            this.RefreshPanel();
        }
        public void OnChangeMotionRare()
        {
            if (this.editTargetCharacter == null)
            {
                return;
            }
            this.editTargetCharacter.ChangeMotionRare();
            this.RefreshPanel();
        }
        public void OnIncrementSkillId()
        {
            if (this.editTargetCharacter == null)
            {
                return;
            }
            this.editTargetCharacter.ChangeSkill(EditCharacter.UpdateType.Next);
        }
        public void OnDecrementSkillId()
        {
            if (this.editTargetCharacter == null)
            {
                return;
            }
            this.editTargetCharacter.ChangeSkill(EditCharacter.UpdateType.Prev);
        }
        /// <summary>
        /// Skill element changes the skill icon, so the panel is refreshed after the change.
        /// </summary>
        public void OnChangeSkillElement()
        {
            if (this.editTargetCharacter == null)
            {
                return;
            }
            this.editTargetCharacter.ChangeSkillElement();
            this.RefreshPanel();
        }
        public void OnIncrementSpAttackId()
        {
            if (this.editTargetCharacter == null)
            {
                return;
            }
            this.editTargetCharacter.ChangeSpAttack(EditCharacter.UpdateType.Next);
        }
        public void OnDecrementSpAttackId()
        {
            if (this.editTargetCharacter == null)
            {
                return;
            }
            this.editTargetCharacter.ChangeSpAttack(EditCharacter.UpdateType.Prev);
        }
    }
}
