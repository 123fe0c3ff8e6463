/*
 * Drives GameDataManager.Update once per frame from a scene component. It binds lazily to the
 * current Instance, then lets go of it when Load replaces that instance, and binds to the new one
 * on the next frame.
 */
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
    /// <summary>
    /// ゲームデータ更新用コンポーネント.
    /// </summary>
    public class GameDataUpdater : MonoBehaviour
    {
        /// <summary>
        /// データ.
        /// </summary>
        [SerializeField]
        public GameDataManager data;

        /// <summary>
        /// 更新処理.
        /// </summary>
        public void Update()
        {
            if (GameDataManager.Instance == null)
            {
                return;
            }

            if (this.data == null)
            {
                this.data = GameDataManager.Instance;
                // Subscribing here lets Load's onDestroy call clear this binding. Unity also calls
                // OnDestroy when this component is destroyed.
                this.data.onDestroy += this.OnDestroy;
            }

            GameDataManager.Instance.Update();
        }

        private void OnDestroy()
        {
            if (this.data != null)
            {
                this.data.onDestroy -= this.OnDestroy;
                this.data = null;
            }
        }
    }
}
