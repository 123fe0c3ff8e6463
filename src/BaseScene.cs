/*
 * Provides the lifecycle and back-button handling shared by scenes, with STATE as each subclass's
 * own state type. Entry unloads unused assets before the overridable PreloadAssets step; the other
 * lifecycle hooks default to doing nothing, and Destroy empties the view registry. Views created
 * through the helper methods are recorded by name in sceneViews. Back handling is a stack of
 * actions: OnBack pops and runs the most recent one, and with an empty stack sends the player home
 * unless already on the Home scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Jalsato.Service.Noraneco;
using UnityEngine;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{
    /// <summary>
    /// シーンの機能をもつクラス
    /// </summary>
    /// <typeparam name="STATE">シーンの中で使用する状態</typeparam>
    public class BaseScene<STATE> : IBaseScene
    {
        /// <summary>
        /// Set by SetCommonFrame; holds the most recently added common frame view.
        /// </summary>
        protected CommonFrameController commonFrameController;

        protected STATE state;

        /// <summary>
        /// Views keyed by the name they were loaded with; AddViewController uses Dictionary.Add, so
        /// a name may be registered only once there.
        /// </summary>
        protected Dictionary<string, NoranecoViewController> sceneViews = new Dictionary<string, NoranecoViewController>();

        /// <summary>
        /// Last-in, first-out: the action registered latest runs on the next back press.
        /// </summary>
        private Stack<Action> backActions = new Stack<Action>();

        #region IBaseScene, IBackButton

        /// <summary>
        /// 現在のシーン
        /// </summary>
        public SceneType sceneType { get; set; }

        /// <summary>
        /// 遷移前のシーン
        /// </summary>
        public SceneType prevSceneType { get; set; }

        public virtual IEnumerator OnBeforeEnter()
        {
            // Unloading finishes before PreloadAssets runs, so assets a subclass loads there are
            // not released by this call.
            yield return Resources.UnloadUnusedAssets();

            yield return PreloadAssets();
        }

        protected virtual IEnumerator PreloadAssets()
        {
            yield break;
        }

        public virtual IEnumerator OnEnter()
        {
            yield break;
        }

        public virtual void OnUpdate()
        {

        }

        public virtual IEnumerator OnExit()
        {
            yield break;
        }

        public virtual IEnumerator OnAfterExit()
        {
            yield break;
        }

        public virtual void Destroy()
        {
            if (sceneViews != null)
            {
                sceneViews.Clear();
            }
        }
        #endregion

        // BackBottonと遷移の特殊処理をうまく設計できなかったので一旦フリーハンドで実装
        #region BackBotton
        protected BaseScene(SceneType sceneType)
        {
            this.sceneType = sceneType;
        }

        protected BaseScene()
        {

        }

        /// <summary>
        /// With clearStack true, earlier actions are dropped first, so this action becomes the only
        /// one.
        /// </summary>
        public void RegisterOnBack(Action backAction, bool clearStack = false)
        {
            if (clearStack)
            {
                this.backActions.Clear();
            }

            this.backActions.Push(backAction);
        }

        public void ClearOnBack()
        {
            this.backActions.Clear();
        }

        /// <summary>
        /// Returns null instead of throwing when the stack is empty.
        /// </summary>
        public Action PopBackAction()
        {
            if (this.backActions.Count > 0)
            {
                return this.backActions.Pop();
            }
            return null;
        }

        public void OnBack()
        {
            // Empty stack: on any scene other than Home, change to Home with Initialize; on Home
            // nothing happens.
            if (this.backActions.Count == 0)
            {
                if (this.sceneType != SceneType.Home)
                {
                    SceneChangeUtility.ChangeHomeScene(true, HomeScene.InitState.Initialize);
                }
            }
            else
            {
                var back = this.PopBackAction();
                // The null-conditional call covers an action that was registered as null.
                back?.Invoke();
            }
        }

        protected void SetCommonFrame(Action onBack = null)
        {

            this.commonFrameController = (UIManager.instance.AddView("commonFrame") as CommonFrameController);

            // AddView runs on every call, but only the first frame is stored under commonFrame;
            // later ones replace only the field.
            if (!this.sceneViews.ContainsKey("commonFrame"))
            {
                this.sceneViews.Add("commonFrame", this.commonFrameController);
            }

            Action onBackAction;
            if (onBack != null)
            {
                onBackAction = onBack;
            }
            else
            {
                onBackAction = () => this.OnBack();
            }

            // The default path calls OnBack at press time, so it pops whatever the stack holds at
            // that moment.
            this.commonFrameController.RegisterOnBackAction(() => onBackAction());
        }

        #region ViewController
        /// <summary>
        /// ビューを生成、登録
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="name"></param>
        /// <returns></returns>
        protected T AddViewController<T>(string name, bool active = false) where T : NoranecoViewController
        {
            T controller = UIManager.instance.AddView(name) as T;
            this.sceneViews.Add(name, controller);
            // Views start inactive unless active is true.
            controller.gameObject.SetActive(active);

            return controller;
        }

        /// <summary>
        /// Creates the view only when the referenced field is still null, so repeated calls reuse
        /// it.
        /// </summary>
        protected void InitViewController<T>(ref T controller, string name, bool active = false) where T : NoranecoViewController
        {
            if (controller == null)
            {
                controller = this.AddViewController<T>(name, active);
            }
        }

        protected void InitViewController<T>(ref T controller, string name, UICanvasSortOrder sortingOrder, bool active = false) where T : NoranecoViewController
        {
            if (controller == null)
            {
                controller = this.AddViewController<T>(name, active);
                var canvas = controller.GetComponent<Canvas>();
                if (canvas != null)
                {
                    // The enum value is cast directly to the canvas sorting order; views without a
                    // Canvas keep their own order.
                    canvas.sortingOrder = (int)sortingOrder;
                }
            }
        }

        /// <summary>
        /// ビュー詳細フロー(シーン)起動時に呼ばれる
        /// </summary>
        public virtual void OnOpenDetail()
        {
            ;
        }

        /// <summary>
        /// ビュー詳細フロー(シーン)終了時に呼ばれる
        /// </summary>
        public virtual void OnCloseDetail()
        {
            ;
        }

        /// <summary>
        /// 事前実行ビューで呼ばれる
        /// </summary>
        public virtual void ExecuteInAdvance()
        {
            ;
        }

        protected void InitViewControllerAsync<T>(NoranecoViewController controller, string name, Action<T> callback, UICanvasSortOrder sortingOrder, bool active = false) where T : NoranecoViewController
        {
            // A non-null controller means the view exists, and callback is not invoked at all in
            // that case.
            if (controller != null)
            {
                return;
            }
            AddViewControllerAsync<T>(name,
                (view) =>
                {
                    var canvas = view.GetComponent<Canvas>();
                    if (canvas != null)
                    {
                        canvas.sortingOrder = (int)sortingOrder;
                    }
                    callback(view);
                },
                active
            );
        }

        /// <summary>
        /// ビューを生成、登録
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="name"></param>
        /// <returns></returns>
        protected void AddViewControllerAsync<T>(string name, Action<T> callback, bool active = false) where T : NoranecoViewController
        {
            UIManager.instance.AddViewAsync(name, (controller) =>
               {
                   T tController = controller as T;
                   // Unlike AddViewController this checks the key first, so a repeated name keeps
                   // the first registered view while the callback still receives the new one.
                   if (!this.sceneViews.ContainsKey(name))
                   {
                       this.sceneViews.Add(name, tController);
                   }
                   controller.gameObject.SetActive(active);
                   callback(tController);
               }
            );
        }
        #endregion
        #endregion
    }
}
