using System;
using System.Collections.Generic;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
    /// <summary>
    /// Debug controller.
    /// </summary>
    public class DebugController : NoranecoViewController
    {
        /// <summary>
        /// The prefab.
        /// </summary>
        public GameObject prefab;

        /// <summary>
        /// The debug menu list widget.
        /// </summary>
        public DebugMenuListWidget debugMenuListWidget;

        /// <summary>
        /// The game object list.
        /// </summary>
        private List<GameObject> gameObjectList = new List<GameObject>();

        /// <summary>
        /// Init the specified itemList.
        /// </summary>
        /// <param name="itemList">Item list.</param>
        public void Init(List<Item> itemList)
        {
            // Buttons from an earlier call are destroyed, so calling Init again replaces the list
            // instead of adding to it.
            foreach (var go in gameObjectList)
            {
                UnityEngine.Object.Destroy(go);
            }

            gameObjectList.Clear();
            // The prefab is a hidden template inside the list; it is switched on while it is
            // copied so the copies start active.
            prefab.SetActive(true);
            Transform parent = prefab.transform.parent;

            foreach (var item in itemList)
            {
                GameObject instance = GameObject.Instantiate(prefab) as GameObject;
                instance.name = item.name;
                instance.GetComponentInChildren<UIText>().text = item.title;
                // Each button runs its item's action on release. A null action leaves that button
                // doing nothing.
                instance.GetComponentInChildren<UIButton>().onUpAction = item.action;

                // Passing false keeps the local layout of the prefab when the copy is placed under
                // the template's parent.
                instance.transform.SetParent(parent, false);

                gameObjectList.Add(instance);
            }

            // The template is hidden again so only the copies show.
            prefab.SetActive(false);

            debugMenuListWidget.debugOutBg.onUpAction = () =>
            {
                // Tapping the background closes the whole menu.
                UIManager.instance.RemoveView(this);
            };
        }

        /// <summary>
        /// Item.
        /// </summary>
        public class Item
        {
            /// <summary>
            /// The name.
            /// </summary>
            public string name;

            /// <summary>
            /// The title.
            /// </summary>
            public string title;

            /// <summary>
            /// The action.
            /// </summary>
            public Action action;

            /// <summary>
            /// Initializes a new instance of the <see cref="DebugController+Item"/> class.
            /// </summary>
            /// <param name="_name">Name.</param>
            /// <param name="_title">Title.</param>
            /// <param name="_action">Action.</param>
            public Item(string _name, string _title, Action _action)
            {
                name = _name;
                title = _title;
                action = _action;
            }
        }
    }
}
