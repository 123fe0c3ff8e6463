/*
 * Shows a confirmation for selling weapons: each chosen weapon gets an icon cloned from the hidden
 * item template, and the labels show the total selling price and the SC balance after the sale.
 * Init destroys and rebuilds a pool of 20 clones on every call. InitRareConfirm only re-fills that
 * existing pool, so Init must run first or no icons appear.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Jalsato.Service.Common;
using Noraneco = Jalsato.Service.Noraneco;

namespace Jalsato.Service.Noraneco
{
public partial class ModalWindowLWeaponSaleConfirmWidget : Widget
{
    public UIText possessionScValue;
    public UIText possessionScLabel;
    public RectTransform possessionSc;
    public UIText requireScValue;
    public UIText requireScLabel;
    public RectTransform requireSc;
    public UIText description;
    public CommonButtonWidget no;
    public CommonButtonWidget yes;
    public RectTransform buttons;
    public UIImage footerLine;
    public UIImage materialBg;
    public UIText materialNum1;
    public CommonIconWidget materialIcon1;
    public RectTransform materials;
    public CommonIconWidget item;

    /// <summary>
    /// Clones made by Init, owned here and destroyed at the start of the next Init call.
    /// </summary>
    private List<CommonIconWidget> icons = new List<CommonIconWidget>();

    public void OnEntryAnimation()
    {
        GetComponent<Animator>().Play("ShowStart");
    }

    public void OnExitAnimation()
    {
        GetComponent<Animator>().Play("HideStart");
    }

    public void Init(Noraneco.GameData.IWeapon[] sellWeapons)
    {
        // The template itself stays hidden, and only its clones are displayed.
        item.gameObject.SetActive(false);

        foreach (var icon in icons)
        {
            Object.Destroy(icon.gameObject);
        }

        icons.Clear();

        // The pool size is fixed at 20, so weapons past the twentieth get no icon, though they
        // still count toward the price total.
        for (var i = 0; i < 20; ++i)
        {
            var obj = Object.Instantiate(item.gameObject);
            obj.transform.SetParent(materials.transform, false);
            var icon = obj.GetComponent<CommonIconWidget>();
            icons.Add(icon);
        }

        for (var i = 0; i < icons.Count; ++i)
        {
            if(i < sellWeapons.Length)
            {
                icons[i].gameObject.SetActive(true);
                icons[i].InitializeWeaponMode(sellWeapons[i]);
                icons[i].ShowWeaponLevel(sellWeapons[i]);
                icons[i].DisableTap();
            }
            else
            {
                icons[i].gameObject.SetActive(false);
            }
        }

        int sum = 0;
        for(int i = 0; i < sellWeapons.Length; ++i)
        {
            sum += sellWeapons[i].my.GetSellingPrice();
        }
        requireScValue.text = sum.ToString("N0");
        // Shows the balance after the sale. For weapons priced 100 and 250 and a balance of 1000,
        // the required label reads "350" and this one "1,350", since N0 adds group separators
        // according to the culture.
        possessionScValue.text = (sum + GameDataManager.Instance.player.sc.amount).ToString("N0");
    }

    public void InitRareConfirm(Noraneco.GameData.IWeapon[] sellWeapons)
    {
        for(var i = 0; i < icons.Count; ++i)
        {
            // Filters to weapons of rarity 3 or higher but keeps slot i for weapon i, so a
            // filtered-out weapon leaves its slot hidden instead of shifting later weapons
            // forward.
            if (i < sellWeapons.Length && sellWeapons[i].masterWeapon.rarity >= 3)
            {
                icons[i].gameObject.SetActive(true);
                icons[i].InitializeWeaponMode(sellWeapons[i]);
                icons[i].ShowWeaponLevel(sellWeapons[i]);
                icons[i].DisableTap();
            }
            else
            {
                icons[i].gameObject.SetActive(false);
            }
        }

        // The total still covers every weapon in the array, not only the rare ones shown.
        int sum = 0;
        for(int i = 0; i < sellWeapons.Length; ++i)
        {
            sum += sellWeapons[i].my.GetSellingPrice();
        }
        requireScValue.text = sum.ToString("N0");
        possessionScValue.text = (sum + GameDataManager.Instance.player.sc.amount).ToString("N0");
    }
}
}
