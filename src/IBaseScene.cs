/*
 * The contract every scene implements. It has IEnumerator hooks around entering and leaving the
 * scene, an update hook, a stack of back-button actions, hooks for opening and closing detail, and
 * the current and previous SceneType.
 */
using System;
using System.Collections;

namespace Jalsato.Service.Noraneco
{
    public interface IBaseScene
    {
        SceneType sceneType { get; set;}
        SceneType prevSceneType { get; set;}
        IEnumerator OnBeforeEnter();
        IEnumerator OnEnter();
        void OnUpdate();
        IEnumerator OnExit();
        IEnumerator OnAfterExit();
        void Destroy();

        // Back stack management.
        void RegisterOnBack(Action backAction, bool clearStack = false);
        Action PopBackAction();
        void ClearOnBack();
        void OnBack();

        // Open/close detail.
        void OnOpenDetail();
        void OnCloseDetail();

        // Exec order management.
        void ExecuteInAdvance();
    }
}
