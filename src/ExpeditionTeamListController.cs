/*
 * Shows the player's expedition teams with a status panel for one character. The list opens with
 * the saved sort, picking an entry redisplays the panel, and the sort menu re-sorts the list in
 * place.
 */
using System;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{
    public class ExpeditionTeamListController : NoranecoViewController
    {
        public ExpeditionTeamListListWidget listWidget;
        public ExpeditionTeamListCharaStatusWidget charaStatusWidget;

        public ExpeditionTeamListController()
        {
        }

        public void Init(Action<ICharacter> onCharaDetail)
        {
            // Missing preferences fall back to sort type and order 0.
            var sortType = (CharaSortType)UIPlayerPrefs.GetInt(UIPlayerPrefs.PREFS_SORT_TYPE_EXPEDITION_TEAM_LIST, 0);
            var sortOrder = (SortOrder)UIPlayerPrefs.GetInt(UIPlayerPrefs.PREFS_SORT_ORDER_EXPEDITION_TEAM_LIST, 0);

            listWidget.listDescription.text = MasterText.Localize("ui_list_description_expedition_team");

            listWidget.Init((CharaSortType)sortType, (SortOrder)sortOrder,
                (chara) => {
                    charaStatusWidget.Init(chara);
                },
                onCharaDetail
            );

            // 最初の1人目のステータスを表示する
            var teamList = listWidget.teamList.GetDataList();
            // Takes only the first entry; with an empty list the status panel is not initialized
            // here.
            foreach (var data in teamList)
            {
                charaStatusWidget.Init(data.chara);
                break;
            }

            charaStatusWidget.SetOnCharaDetail(onCharaDetail);

            // ソート表示
            listWidget.sort.button.onUpAction = () => {
                var modalWindow = UIManager.instance.AddView ("modalWindowS", null) as ModalWindowSController;
                modalWindow.SetExpeditionTeamListSortMode((newSortKey, newSortOrder) => {
                    // ソートパターンの変更
                    this.listWidget.Sort((CharaSortType)newSortKey, (SortOrder)newSortOrder);
                });
            };
        }

        public void Refresh()
        {
            charaStatusWidget.Refresh();
            listWidget.Refresh();
        }
    }
}
