using System;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
    /// <summary>
    /// ExpeditionBattleDeckSelectController
    /// </summary>
    public class ExpeditionBattleDeckSelectController : NoranecoViewController
    {
        /// <summary>
        /// The team unit widget.
        /// </summary>
        public ExpeditionBattleDeckSelectTeamUnitWidget teamUnitWidget;

        /// <summary>
        /// Init the specified onCharaDetail and onWeaponDetail.
        /// </summary>
        /// <param name="onCharaDetail">On chara detail.</param>
        /// <param name="onWeaponDetail">On weapon detail.</param>
        public void Init(Action<Character> onCharaDetail, Action<Weapon> onWeaponDetail)
        {
            teamUnitWidget.Init(onCharaDetail, onWeaponDetail);
        }

        /// <summary>
        /// Refresh this instance.
        /// </summary>
        public void Refresh()
        {
            teamUnitWidget.Refresh();
        }

        /// <summary>
        /// Sets the on chara change.
        /// </summary>
        /// <param name="action">Action.</param>
        public void SetOnCharaChange(Action<int, Character> action)
        {
            teamUnitWidget.SetOnCharaChange(action);
        }
    }
}
