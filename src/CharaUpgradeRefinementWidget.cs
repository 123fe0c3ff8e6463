/*
 * Holds serialized references for a refinement filter panel: a group of element buttons (tree,
 * thunder, water, fire) and a group of weapon-type buttons (knuckle, hummer, doubleSword,
 * largeSword), each button paired with its own icon image and each group placed under a title and
 * a container, plus showOrganized and showAll buttons and a dividing line image.
 */
namespace Jalsato.Service.Noraneco
{
    using UnityEngine;
    using UnityEngine.UI;
    using Common;
    using GameData;
    using Master;

    /// <summary>
    /// Defines no methods, so nothing here wires these buttons or reads their state; that is left
    /// to whatever code holds this widget.
    /// </summary>
    public class CharaUpgradeRefinementWidget : Widget
    {
        [SerializeField]
        public UIImage refinementBg;
        [SerializeField]
        public UIButton tree;
        [SerializeField]
        public UIButton thunder;
        [SerializeField]
        public UIButton water;
        [SerializeField]
        public UIButton fire;
        [SerializeField]
        public UIImage treeIcon;
        [SerializeField]
        public UIImage thunderIcon;
        [SerializeField]
        public UIImage waterIcon;
        [SerializeField]
        public UIImage fireIcon;
        [SerializeField]
        public UIText elementTypeTitle;
        [SerializeField]
        public RectTransform elementType;
        [SerializeField]
        public UIButton knuckle;
        [SerializeField]
        public UIButton hummer;
        [SerializeField]
        public UIButton doubleSword;
        [SerializeField]
        public UIButton largeSword;
        [SerializeField]
        public UIImage knuckleIcon;
        [SerializeField]
        public UIImage hummerIcon;
        [SerializeField]
        public UIImage doubleSwordIcon;
        [SerializeField]
        public UIImage largeSwordIcon;
        [SerializeField]
        public UIText weaponTypeTitle;
        [SerializeField]
        public RectTransform weaponType;
        [SerializeField]
        public UIImage refinementLine;
        [SerializeField]
        public CommonButtonWidget showOrganized;
        [SerializeField]
        public CommonButtonWidget showAll;
        [SerializeField]
        public UIText refinementTitle;
    }
}
