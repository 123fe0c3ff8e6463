/*
 * Shows a read-only member list for a guild passed in by the caller, using the same pooled-row
 * building as the edit widget. Each row is given null transfer and expel handlers, so the only
 * action it is handed is the caller's detail callback. The count label divides the member count by
 * a capacity read from master parameters.
 */
namespace Jalsato.Service.Noraneco
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;
    using Common;
    using GameData;
    using Master;

    public class ModalWindowLGuildMemberWidget : Widget
    {
        public UIText memberNumValue;
        public UIText memberNumLabel;
        public RectTransform memberNum;
        public UIButton listListScrollViewItem;
        public RectTransform listListContainer;
        public UIScrollView list;
        public UIText masterLabel;
        public UIImage masterMark;
        public CommonButtonWidget showProfile;
        public UIText difficultyValue;
        public UIText difficultyLabel;
        public UIText highScorePt;
        public UIText highScoreValue;
        public UIText highScoreLabel;
        public UIText lastLogin;
        public UIText playerComment;
        public UIText playerName;
        public UIText playerRankNum;
        public UIText playerRankLabel;
        public CommonIconWidget charaIcon;
        public RectTransform listItem;
        public UIText guildMemberValue;
        public UIGuildMemberItem item;
        public Transform container;

        /// <summary>
        /// Pool of row objects kept across builds, so a repeated Init reuses the rows already
        /// created.
        /// </summary>
        private List<GameObject> gameObjectList;
        /// <summary>
        /// Guild whose name and members fill the list; it is set by Init before BuildMemberList
        /// reads it.
        /// </summary>
        private Guild guild;
        private Guild.Member currentMember;
        private GameObject currentMemberGameObject;

        private Action<string, Guild.Member, Action> onShowDetail;

        public void OnEntryAnimation()
        {
            GetComponent<Animator>().Play("ShowStart");
        }

        public void OnExitAnimation()
        {
            GetComponent<Animator>().Play("HideStart");
        }

        /// <summary>
        /// The guild must be non-null, since BuildMemberList reads its name and members straight
        /// away.
        /// </summary>
        public void Init(Guild guild, Action onClose, Action<string, Guild.Member, Action> onDetail)
        {
            this.onShowDetail = onDetail;
            this.guild = guild;
            if (gameObjectList == null)
                gameObjectList = new List<GameObject>();

            container.gameObject.SetActive(false);
            BuildMemberList();
        }

        private void HideList()
        {
            foreach (var go in gameObjectList)
            {
                go.SetActive(false);
            }
        }

        /// <summary>
        /// Fills rows by index, reusing pooled rows and cloning the template when the pool is
        /// short. For example, 4 pooled rows and 6 members reuse 4 rows and add 2 clones; rows
        /// beyond the member count stay hidden.
        /// </summary>
        private void BuildMemberList()
        {
            HideList();

            container.gameObject.SetActive(true);
            item.gameObject.SetActive(true);
            int index = 0;
            int goCount = gameObjectList.Count;
            UIGuildMemberItem uiGuildMemberItem = null;

            var guildName = guild.name;
            var members = guild.members;
            // Shows members over the "guild_member_capacity" parameter, with 20 passed as the
            // second argument of the lookup.
            guildMemberValue.text = string.Format("{0}/{1}", members.Count, MasterParameter.GetValue<int>("guild_member_capacity", 20));
            foreach (var member in members)
            {
                if (goCount > index)
                {
                    uiGuildMemberItem = gameObjectList[index].GetComponent<UIGuildMemberItem>();
                }
                else
                {
                    uiGuildMemberItem = Instantiate(item);
                    gameObjectList.Add(uiGuildMemberItem.gameObject);
                }
                uiGuildMemberItem.gameObject.SetActive(true);
                RectTransform rectTransform = uiGuildMemberItem.GetComponent<RectTransform>();
                rectTransform.transform.SetParent(container);
                rectTransform.localScale = Vector3.one;
                // The transfer and expel slots are null here, so rows in this list are given no
                // handler for those actions.
                uiGuildMemberItem.Init(guildName, member, null, null, onShowDetail);
                index++;
            }
            item.gameObject.SetActive(false);
        }
    }
}
