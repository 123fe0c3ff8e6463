/*
 * Runs the weapon upgrade and evolve screen for one target weapon, set up by InitUpgradeMode or
 * InitEvolveMode. In upgrade mode, picks live in composeMaterials, a list owned here and handed to
 * the status and material widgets. Execute passes through an optional rarity warning and a confirm
 * window to the caller's start callback, and the caller then runs StartComposeEffect. Evolve mode
 * shows no materials, builds the evolved model hidden over the current one, swaps them during
 * StartEvolveEffect and then compares a passive skill snapshot to announce new skills. Effects
 * lock input, and the done handlers restore it.
 */
namespace Jalsato.Service.Noraneco
{
    using Master;
    using GameData;
    using Jalsato.Service.Common;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class WeaponUpgradeMaterialSelectController : NoranecoViewController 
    {
        public WeaponUpgradeTitleWidget titleWidget;
        public WeaponUpgradeStatusWidget statusWidget;
        public WeaponUpgradeMaterialWidget materialWidget;
        public WeaponUpgradeOnWeaponWidget onWeaponWidget;
        public GameObject modelRoot;

        /// <summary>
        /// Owned here and never replaced, only cleared and refilled, so the widgets handed this
        /// instance and callers of GetComposeMaterials see the same entries.
        /// </summary>
        private List<IWeapon> composeMaterials = new List<IWeapon>();
        /// <summary>
        /// Passive skills from the weapon's master data, keyed by id and captured by
        /// SavePassiveSkills; GetPassiveSkillDifferenceList reports any skill whose id is missing
        /// here.
        /// </summary>
        private Dictionary<int, PassiveSkill.Element> savedPassiveSkills = new Dictionary<int, PassiveSkill.Element>();

        private UIWeapon uiWeapon;
        /// <summary>
        /// Model of the evolution target. Its roots are reparented under uiWeapon's rotate node and
        /// stay hidden until the evolve effect swaps them in.
        /// </summary>
        private UIWeapon uiWeaponEvolved;
        private IWeapon upgradeWeapon;
        private PassiveSkill.Element newPassiveSkill;

        /// <summary>
        /// Sets up upgrade mode. The status and material widgets receive the same composeMaterials
        /// instance, and the skill snapshot is taken before material selection begins.
        /// </summary>
        public void InitUpgradeMode(IWeapon upgradeWeapon, Action onSelectMaterial, Action onStartCompose)
        {
            this.upgradeWeapon = upgradeWeapon;
            materialWidget.weaponUpgradeOnWeapon = onWeaponWidget;
            onWeaponWidget.Init(upgradeWeapon);

            SetupWeaponModel(ref uiWeapon, upgradeWeapon);
            titleWidget.titleIcon.imageName = "iconWeaponUpgrade";
            titleWidget.titleIcon.Initialize();
            titleWidget.titleVaule.text = MasterText.Localize("ui_list_title_weapon_upgrade");

            statusWidget.Init(upgradeWeapon, composeMaterials);
            statusWidget.passiveSkillInfo.button.onUpAction = delegate { ShowWeaponPassiveSkillInfo(); };
            materialWidget.InitForUpgrade(upgradeWeapon, composeMaterials, onSelectMaterial);

            // Only the roots the model actually has are passed, so a model with a single root
            // gives a one-item list.
            List<GameObject> weaponList = new List<GameObject>();
            if (uiWeapon.GetModelRootLeft() != null)
            {
                weaponList.Add(uiWeapon.GetModelRootLeft());
            }
            if (uiWeapon.GetModelRootRight() != null)
            {
                weaponList.Add(uiWeapon.GetModelRootRight());
            }
            materialWidget.InitializeAnimation(upgradeWeapon.masterWeapon, weaponList, uiWeapon.GetModelRotate());

            materialWidget.execute.buttonLabel.text = MasterText.Localize("ui_execute_weapon_upgrade");
            // If any material reaches the rarity threshold, the rarity warning opens first and its
            // yes button opens the normal confirm window; otherwise the confirm window opens
            // directly.
            materialWidget.execute.button.onUpAction = delegate()
            {
                if (IsSelectedHighRarityMaterial())
                {
                    ShowRareConfirmWindow(() => ShowConfirmWindow(onStartCompose));
                }
                else
                {
                    ShowConfirmWindow(onStartCompose);
                }
            };

            onWeaponWidget.skip.onUpAction = delegate() { SkipeAnimation(); };

            SavePassiveSkills();
        
            SetMaterialSelectMode();
            ShowSkipButton(false);
        }

        /// <summary>
        /// Sets up evolve mode. The shared empty list is passed as the materials, so the widgets
        /// show none and the execute button depends only on CanEvolve.
        /// </summary>
        public void InitEvolveMode(IWeapon evolveWeapon, Action onStartEvolve)
        {
            this.upgradeWeapon = evolveWeapon;

            materialWidget.execute.buttonLabel.text = MasterText.Localize("ui_execute_weapon_evolve");

            titleWidget.titleIcon.imageName = "iconWeaponEvolve";
            titleWidget.titleIcon.Initialize();
            titleWidget.titleVaule.text = MasterText.Localize("ui_list_title_weapon_evolve");

            materialWidget.weaponUpgradeOnWeapon = onWeaponWidget;
            onWeaponWidget.Init(upgradeWeapon);
            SetupWeaponModel(ref uiWeapon, upgradeWeapon);

            statusWidget.Init(upgradeWeapon, emptyList);
            statusWidget.passiveSkillInfo.button.onUpAction = delegate { ShowWeaponPassiveSkillInfo(); };

            materialWidget.InitForEvolve(upgradeWeapon, emptyList, delegate(){});
            materialWidget.execute.button.onUpAction = delegate() { ShowEvolveConfirmWindow(onStartEvolve); };

            List<GameObject> weaponList = new List<GameObject>();
            if (uiWeapon.GetModelRootLeft() != null)
            {
                weaponList.Add(uiWeapon.GetModelRootLeft());
            }
            if (uiWeapon.GetModelRootRight() != null)
            {
                weaponList.Add(uiWeapon.GetModelRootRight());
            }
            materialWidget.InitializeAnimation(upgradeWeapon.masterWeapon, weaponList, uiWeapon.GetModelRotate());

            // Must follow SetupWeaponModel for uiWeapon, because the evolved roots attach under
            // its rotate node and copy its root transforms.
            SetupEvolvedWeaponModel();

            SavePassiveSkills();

            ShowSkipButton(false);
            ShowEvolveButton();
        }

        /// <summary>
        /// Builds a Weapon from the evolve target id only to create its model. The meshes go to the
        /// material widget, and each root is placed with the same local position, rotation and
        /// scale as the matching current root, then hidden.
        /// </summary>
        private void SetupEvolvedWeaponModel()
        {
            GameData.Weapon evolvedWeapon = new GameData.Weapon();
            evolvedWeapon.SetMasterWeaponId(upgradeWeapon.masterWeapon.evolveToMasterWeaponId);
            SetupWeaponModel(ref uiWeaponEvolved, evolvedWeapon);

            List<MeshRenderer> meshList = new List<MeshRenderer>();
            if (uiWeaponEvolved.meshLeft != null)
            {
                meshList.Add(uiWeaponEvolved.meshLeft);
            }
            if (uiWeaponEvolved.meshRight != null)
            {
                meshList.Add(uiWeaponEvolved.meshRight);
            }
            materialWidget.weaponMeshList = meshList;

            GameObject evolveLeft = uiWeaponEvolved.GetModelRootLeft();
            GameObject evolveRight = uiWeaponEvolved.GetModelRootRight();

            if (evolveLeft != null)
            {
                evolveLeft.transform.SetParent(uiWeapon.GetModelRotate().transform, false);
                evolveLeft.transform.localPosition = uiWeapon.GetModelRootLeft().transform.localPosition;
                evolveLeft.transform.localRotation = uiWeapon.GetModelRootLeft().transform.localRotation;
                evolveLeft.transform.localScale = uiWeapon.GetModelRootLeft().transform.localScale;
                evolveLeft.gameObject.SetActive(false);
            }

            if (evolveRight != null)
            {
                evolveRight.transform.SetParent(uiWeapon.GetModelRotate().transform, false);
                evolveRight.transform.localPosition = uiWeapon.GetModelRootRight().transform.localPosition;
                evolveRight.transform.localRotation = uiWeapon.GetModelRootRight().transform.localRotation;
                evolveRight.transform.localScale = uiWeapon.GetModelRootRight().transform.localScale;
                evolveRight.gameObject.SetActive(false);
            }
        }

        private void ShowSkipButton(bool flag)
        {
            onWeaponWidget.skip.enabled = flag;
            // Clearing raycastTarget as well stops the skip image from catching taps while it is
            // hidden.
            onWeaponWidget.skip.image.raycastTarget = flag;
        }

        private void ShowExecuteButton()
        {
            materialWidget.execute.gameObject.SetActive(true);
            materialWidget.done.gameObject.SetActive(false);

            // Execute is enabled only with at least one material and CanCompose accepting them; an
            // empty list leaves it disabled.
            bool isCompoable = ((upgradeWeapon.my.CanCompose(composeMaterials) == ErrorCode.Ok) ? true : false);

            if ((composeMaterials.Count > 0) && isCompoable)
            {
                materialWidget.execute.Enable(false);
            }
            else
            {
                materialWidget.execute.Disable(false);
            }
        }

        /// <summary>
        /// Same layout as ShowExecuteButton, but whether execute is enabled depends only on
        /// CanEvolve, since evolving takes no materials.
        /// </summary>
        private void ShowEvolveButton()
        {
            materialWidget.execute.gameObject.SetActive(true);
            materialWidget.done.gameObject.SetActive(false);

            bool isEvolveable = ((upgradeWeapon.my.CanEvolve() == ErrorCode.Ok) ? true : false);

            if (isEvolveable)
            {
                materialWidget.execute.Enable(false);
            }
            else
            {
                materialWidget.execute.Disable(false);
            }
        }

        private void ShowOKButton(bool flag)
        {
            materialWidget.done.gameObject.SetActive(flag);
        }

        /// <summary>
        /// Cancelling re-runs ShowEvolveButton, so execute comes back enabled or disabled according
        /// to the current CanEvolve result.
        /// </summary>
        private void ShowEvolveConfirmWindow(Action onOkButtonUp)
        {
            ShowOKButton(false);
		
		    ModalWindowMController modalWindowMController = UIManager.instance.AddView("modalWindowM") as ModalWindowMController;
		    modalWindowMController.SetEvolveWeaponConfirmMode(upgradeWeapon, delegate()
            {
                onOkButtonUp();
            }, delegate()
            {
                ShowEvolveButton();
            }
		    );
        }

        /// <summary>
        /// The no button calls ShowExecuteButton, which restores execute based on the current
        /// materials.
        /// </summary>
        private void ShowRareConfirmWindow(Action onOkButtonUp)
        {
            ShowOKButton(false);

            ModalWindowSController modalWindowSController = UIManager.instance.AddView("modalWindowS") as ModalWindowSController;
            modalWindowSController.SetMessageYesNoMode(
                MasterText.Localize("ui_weapon_upgrade_confitm_title"), 
                MasterText.Localize("ui_description_weapon_rare_confirm"), 
                string.Empty, 
                () => onOkButtonUp(), 
                () => ShowExecuteButton()
            );
        }

        private void ShowConfirmWindow(Action onOkButtonUp)
        {
            ShowOKButton(false);

            ModalWindowMController windowModal = UIManager.instance.AddView("modalWindowM") as ModalWindowMController;
            // The window receives an array copy of the materials, so later list edits do not
            // change what it was given.
            windowModal.SetWeaponConfirmMode(upgradeWeapon, GetComposeMaterials().ToArray(), delegate()
            {
                onOkButtonUp();
            }, delegate()
            {
                ShowExecuteButton();
            }
            );
        }

        private void ShowWeaponPassiveSkillInfo()
        {
            ModalWindowMController windowController = UIManager.instance.AddView("modalWindowM") as ModalWindowMController;
            windowController.GetComponent<Canvas>().sortingOrder = 9012;
            windowController.SetWeaponSkillDetailMode(upgradeWeapon.masterWeapon.id, upgradeWeapon.skillLevel);
        }

        /// <summary>
        /// Destroys the model held in the caller's field first, then creates a fresh Root under
        /// modelRoot and writes the new model back through ref; the rotate node gets a fixed
        /// display angle.
        /// </summary>
        public GameObject SetupWeaponModel(ref UIWeapon model, IWeapon weapon)
        {
            if (model != null)
            {
                model.DestroyModel();
            }

            GameObject uiRoot = new GameObject("Root");
            uiRoot.transform.SetParent(modelRoot.transform, false);
            uiRoot.transform.localPosition = Vector3.zero;
            uiRoot.transform.localScale = Vector3.one;
            uiRoot.transform.rotation = Quaternion.identity;

            model = UIWeapon.Create(uiRoot.transform, weapon.masterWeapon.id,0);

            GameObject modelRotate = model.GetModelRotate();
            modelRotate.transform.localRotation = Quaternion.Euler(new Vector3(318f, 218f, 138f));

            return uiRoot;
        }

        /// <summary>
        /// Nulls the field even when no model existed, so a later SetupWeaponModel has nothing to
        /// destroy.
        /// </summary>
        public void DestroyModel()
        {
            if (uiWeapon != null)
            {
                uiWeapon.DestroyModel();
            }
            uiWeapon = null;
        }

        public void SetMaterialSelectMode()
        {
            materialWidget.gameObject.SetActive(true);
            statusWidget.Refresh(composeMaterials);
            materialWidget.Refresh(composeMaterials);
            ShowExecuteButton();
        }

        public void SetMaterialListMode()
        {
            materialWidget.gameObject.SetActive(false);
            ShowOKButton(false);
        }

        /// <summary>
        /// An index at or past Count only triggers a refresh. List.Remove deletes the first equal
        /// entry, which is the one at index unless the same object also appears earlier.
        /// </summary>
        private void RemoveMaterial(int index)
        {
            if (index < composeMaterials.Count && composeMaterials[index] != null)
            {
                composeMaterials.Remove(composeMaterials[index]);
            }
            materialWidget.Refresh(composeMaterials);
            statusWidget.Refresh(composeMaterials);
        }

        public void ClearComposeMaterials()
        {
            composeMaterials.Clear();
        }

        /// <summary>
        /// Copies into the existing list rather than replacing it, so the instance stays shared
        /// with the widgets.
        /// </summary>
        public void SetComposeMaterials(List<IWeapon> materials)
        {
            composeMaterials.Clear();
            foreach(var m in materials)
            {
                composeMaterials.Add(m);
            }
        }

        public List<IWeapon> GetComposeMaterials()
        {
            return composeMaterials;
        }

        /// <summary>
        /// The threshold comes from master parameter weapon_compose_warning_rarity, or 0 when that
        /// parameter is absent. With a threshold of 5 and rarities 3 and 5, the loop returns true
        /// at the second; an empty list returns false.
        /// </summary>
        public bool IsSelectedHighRarityMaterial()
        {
            int value = MasterParameter.GetValue<int>("weapon_compose_warning_rarity", 0);
            foreach(var m in composeMaterials)
            {
                if (m.masterWeapon.rarity >= value)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Header input is restored only if the common frame view exists; the two widgets are
        /// re-enabled in either case.
        /// </summary>
        private void EnableButtons()
        {
            CommonFrameController commonFrameController = UIManager.instance.GetView("commonFrame") as CommonFrameController;
            if(commonFrameController != null)
            {
                commonFrameController.header.GetComponent<CanvasGroup>().interactable = true;
                commonFrameController.header.GetComponent<CanvasGroup>().blocksRaycasts = true;
            }
           
            statusWidget.Enable();
            materialWidget.Enable();
        }

        private void DisableButtons()
        {
            CommonFrameController commonFrameController = UIManager.instance.GetView("commonFrame") as CommonFrameController;
            if(commonFrameController != null)
            {
                commonFrameController.header.GetComponent<CanvasGroup>().interactable = false;
                commonFrameController.header.GetComponent<CanvasGroup>().blocksRaycasts = false;
            }

            ShowOKButton(false);
            statusWidget.Disable();
            materialWidget.Disable();
        }

        /// <summary>
        /// Locks input and starts the weapon and material animations and the exp gauge. The gauge's
        /// first callback plays the level-up animation, and its second leads to
        /// OnFinishExpGaugeAnimation, which skipping also reaches.
        /// </summary>
        public void StartComposeEffect(Player.DegreeOfSuccess success, int expBefore, int levelBefore)
        {
            DisableButtons();
            statusWidget.UpdateWeaponStatus(upgradeWeapon.exp);
            onWeaponWidget.SetDegreeOfSuccess(success);
            onWeaponWidget.InitializeAnimation();
            materialWidget.StartUpgradeEffect();
            ShowSkipButton(true);
            statusWidget.StartExpGuageAnimation(
                delegate() 
            { 
                materialWidget.OnLevelUpAnimation(); 
            }, 
                delegate() 
            {
                OnFinishExpGaugeAnimation(); 
            }
            );
        }

        public void StartEvolveEffect()
        {
            DisableButtons();
            // The first callback runs when the effect ends. The second hides the current model,
            // shows the evolved one and re-inits the status from upgradeWeapon as it is at that
            // moment.
            materialWidget.StartEvolveEffect(
                delegate() 
            {
                OnFinishEvolveEffect(); 
            }, 
                delegate()
            {
                if (uiWeapon.GetModelRootLeft() != null)
                {
                    uiWeapon.GetModelRootLeft().gameObject.SetActive(false);
                }
                if (uiWeapon.GetModelRootRight() != null)
                {
                    uiWeapon.GetModelRootRight().gameObject.SetActive(false);
                }
                if (uiWeaponEvolved.GetModelRootLeft() != null)
                {
                    uiWeaponEvolved.GetModelRootLeft().gameObject.SetActive(true);
                }
                if (uiWeaponEvolved.GetModelRootRight() != null)
                {
                    uiWeaponEvolved.GetModelRootRight().gameObject.SetActive(true);
                }
                statusWidget.Init(upgradeWeapon, emptyList);
            }
            );
        }

        /// <summary>
        /// The done button and the full-screen button both run OnComposeDone, so either tap closes
        /// the result.
        /// </summary>
        private void OnFinishExpGaugeAnimation()
        {
            ShowOKButton(true);
            ShowSkipButton(false);
            materialWidget.done.button.onUpAction = OnComposeDone;
            materialWidget.fullScreenButton.onUpAction = OnComposeDone;
            materialWidget.FinishAnimation();
        }

        private void SkipeAnimation()
        {
            // Ignored until the material widget allows skipping; otherwise it stops the gauge, its
            // count-up SE and the gauge sound, then runs the normal finish path.
            if (!materialWidget.canSkip) return;
            statusWidget.SkipGaugeAnimation();
            statusWidget.StopCountupSE();
            materialWidget.FinishAnimation();
            NoranecoSoundEngine.GetInstance().Stop("se_common_gauge_increase");
            OnFinishExpGaugeAnimation();
        }

        public void Refresh()
        {
            statusWidget.Refresh(composeMaterials);
            materialWidget.Refresh(composeMaterials);
        }

        /// <summary>
        /// Resets for another round. Materials are emptied here and in the material list view if
        /// that view is open, so ShowExecuteButton leaves execute disabled with zero materials.
        /// </summary>
        private void OnComposeDone()
        {
            ShowOKButton(false);
            ShowSkipButton(false);
            EnableButtons();
            materialWidget.HideUpgradeSuccucessLabel();
            materialWidget.ResetAnimation();
            statusWidget.StopCountupSE();
            ClearComposeMaterials();
            ShowExecuteButton();
            var materialListView = UIManager.instance.GetView("weaponUpgradeMaterialList") as WeaponUpgradeMaterialListController;
            if (materialListView != null) materialListView.listWidget.Clear();
            Refresh();
        }

        /// <summary>
        /// The done button appears only after any new-skill window has closed.
        /// </summary>
        private void OnFinishEvolveEffect()
        {
            CheckPassiveSkillUnlock(() =>
            {
                materialWidget.done.button.onUpAction = OnEvolveDone;
                materialWidget.fullScreenButton.onUpAction = OnEvolveDone;
                ShowOKButton(true);
            });
        }

        /// <summary>
        /// With saved ids {10, 11} and current ids {10, 11, 12}, a window opens for [12]; when
        /// there are no new ids, onFinish runs at once.
        /// </summary>
        private void CheckPassiveSkillUnlock(Action onFinish)
        {
            var list = GetPassiveSkillDifferenceList();
            if (list.Count > 0)
            {
                int[] passiveSkillIds = new int[list.Count];
                for (int i=0; i < list.Count; i++)
                {
                    passiveSkillIds[i] = list[i].id;
                }
                ShowPassiveSkillAddedWindow(passiveSkillIds, () => onFinish());
            }
            else
            {
                onFinish();
            }
        }

        /// <summary>
        /// Takes a new skill snapshot so the next evolve is compared against the evolved weapon,
        /// and re-checks CanEvolve for the execute button.
        /// </summary>
        private void OnEvolveDone()
        {
            ShowOKButton(false);
            ShowSkipButton(false);
            EnableButtons();
            materialWidget.ResetAnimation();
            Refresh();
            SavePassiveSkills();
            ShowEvolveButton();
        }

        private void ShowPassiveSkillAddedWindow(int[] masterPassiveSkillIds, Action onClose)
        {
            ModalWindowMController windowModal = UIManager.instance.AddView("modalWindowM") as ModalWindowMController;
            windowModal.SetWeaponSkillAddedMode(masterPassiveSkillIds, upgradeWeapon.skillLevel, delegate()
            {
                onClose();
            });
        }

        /// <summary>
        /// If the master data repeats an id, the first entry is kept.
        /// </summary>
        private void SavePassiveSkills()
        {
            savedPassiveSkills.Clear();
            var passiveSkills = upgradeWeapon.masterWeapon.GetMasterPassiveSkills();
            foreach(var passiveSkill in passiveSkills)
            {
                if (!savedPassiveSkills.ContainsKey(passiveSkill.id))
                {
                    savedPassiveSkills.Add(passiveSkill.id, passiveSkill);
                }
            }
        }

        private List<PassiveSkill.Element> GetPassiveSkillDifferenceList()
        {
            List<PassiveSkill.Element> result = new List<PassiveSkill.Element>();
            var passiveSkills = upgradeWeapon.masterWeapon.GetMasterPassiveSkills();
            foreach(var passiveSkill in passiveSkills)
            {
                if (!savedPassiveSkills.ContainsKey(passiveSkill.id))
                {
                    result.Add(passiveSkill);
                }
            }
            return result;
        }

        /// <summary>
        /// Shared by all instances for evolve mode; nothing in this class adds to it.
        /// </summary>
        private static List<IWeapon> emptyList = new List<IWeapon>();
    }
}
