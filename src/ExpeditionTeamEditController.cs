/*
 * Shows the expedition team editor: a list of team members, a count-over-maximum label, and a pair
 * of toggles that switch the list between status and skill views. Both Init and Refresh reset the
 * view to status.
 */
using System;
using System.Collections.Generic;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{
    public class ExpeditionTeamEditController : NoranecoViewController
    {
        public ExpeditionTeamEditFrameWidget frameWidget;
        public ExpeditionTeamEditBottomWidget bottomWidget;
        public ExpeditionTeamEditListWidget listWidget;

        public ExpeditionTeamEditController()
        {
        }

        public void Init(List<ExpeditionTeamListListWidget.TeamCharacter> teamList, Action<int, ICharacter> onCharaCange, Action<int, IWeapon> onWeaponCange, Action<ICharacter> onCharaDetail, Action<IWeapon> onWeaponDetail)
        {
            // The change and detail callbacks go straight to the list widget; this controller
            // never calls them itself.
            listWidget.Init(teamList, onCharaCange, onWeaponCange, onCharaDetail, onWeaponDetail);

            // Shows current members over the allowed maximum, e.g. 3 members with a maximum of 5
            // gives 3/5.
            frameWidget.selectLordValue.text = string.Format("{0}/{1}", teamList.Count, GameData.Expedition.GetTeamMemberMax());
            frameWidget.switchSkill.onUpAction = SwitchSkill;
            frameWidget.switchStatus.onUpAction = SwitchStatus;

            // 初期状態はステータス
            SwitchStatus();
        }

        public void Refresh(List<ExpeditionTeamListListWidget.TeamCharacter> teamList)
        {
            listWidget.Refresh(teamList);

            frameWidget.selectLordValue.text = string.Format("{0}/{1}", teamList.Count, GameData.Expedition.GetTeamMemberMax());

            // 枠のステータス更新
            SwitchStatus();
        }

        // ----------
        // private
        // ----------
        private void SwitchStatus()
        {
            // Only the toggle for the view not on screen is visible, so switchSkill shows here and
            // switchStatus hides; SwitchSkill mirrors every flag.
            frameWidget.onSkill.gameObject.SetActive(false);
            frameWidget.onStatus.gameObject.SetActive(true);
            frameWidget.switchSkill.gameObject.SetActive(true);
            frameWidget.switchStatus.gameObject.SetActive(false);
            this.listWidget.ShowStatus();
        }

        private void SwitchSkill()
        {
            frameWidget.onSkill.gameObject.SetActive(true);
            frameWidget.onStatus.gameObject.SetActive(false);
            frameWidget.switchSkill.gameObject.SetActive(false);
            frameWidget.switchStatus.gameObject.SetActive(true);
            this.listWidget.ShowSkill();
        }
    }
}
