/*
 * Provides one shared effect player that is not tied to a character. SharedInstance creates it on
 * the first call under MapRootObject3D and passes it to Init as its own effect model, and it
 * answers the IHasEffectModel queries with fixed values. Besides the inherited effect playback it
 * runs bullets: PlayBullet takes a BulletModel from BulletPool or builds one from a loaded bundle,
 * registers it under a new ID and starts it with a completion callback. The callback only queues
 * the ID, and Update hands queued bullets back to the pool after the base update. Destroy releases
 * the shared instance, and OnDestroy returns the remaining bullets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Jalsato.Service.Noraneco.Map
{
    /// <summary>
    /// 将来的には特殊演出などはこのクラスを使用する予定です。
    /// プレイヤー、敵に限らない、障害物や空間エフェクト再生用クラス。
    /// 画面上昇演出など使用。
    /// このクラスはピッカーのユーティリティについて実装していない。
    /// </summary>
    public class GlobalEffectPlayer : EffectPlayer, IHasEffectModel
    {
        /// <summary>
        /// Static reference used by SharedInstance; Destroy clears it so the next call builds a new
        /// player.
        /// </summary>
        private static GlobalEffectPlayer instance = null;

        /// <summary>
        /// Last ID handed out by PlayBullet. IDs start at 1, so a return value of 0 can signal
        /// failure.
        /// </summary>
        private int playBulletId = 0;
        private Dictionary<int, BulletModel> playBullets = new Dictionary<int, BulletModel>();
        /// <summary>
        /// IDs whose bullets have finished, collected by the play callback and drained in Update.
        /// Being a set, repeated callbacks for one ID count once.
        /// </summary>
        private HashSet<int> removeBulletIds = new HashSet<int>();

        /// <summary>
        /// Requires MapRootObject3D.Instance to exist on the first call, since the new object is
        /// parented to it.
        /// </summary>
        public static GlobalEffectPlayer SharedInstance()
        {
            if (instance == null)
            {
                var go = new GameObject("GlobalEffectPlayer");
                instance = go.AddComponent<GlobalEffectPlayer>();
                go.transform.SetParent(MapRootObject3D.Instance.transform);
                go.transform.localPosition = Vector3.zero;
                go.transform.localRotation = Quaternion.identity;
                go.transform.localScale = Vector3.one;
                instance.Init(instance.gameObject, instance);
            }
            return instance;
        }

        public void Destroy()
        {
            instance = null;

            GameObject.Destroy(this.gameObject);
        }

        protected override void Update()
        {
            base.Update();

            // Finished bullets are refreshed and returned to BulletPool here rather than in the
            // callback. If no pool exists they are only dropped from playBullets, and IDs no
            // longer registered are skipped.
            if (0 < this.removeBulletIds.Count)
            {
                foreach (int id in this.removeBulletIds)
                {
                    BulletModel bm = null;
                    if (this.playBullets.TryGetValue(id, out bm))
                    {
                        bm.Refresh();
                        if (BulletPool.GetInstance() != null) BulletPool.GetInstance().Retain(bm.gameObject.name, bm, bm.Param);
                        this.playBullets.Remove(id);
                    }
                }

                this.removeBulletIds.Clear();
            }
        }

        /// <summary>
        /// グローバルは必ずOwner持ちしかありえない
        /// </summary>
        public bool TryGetBullet(int id, out BulletModel bullet)
        {
            // Returns false once Update has drained a finished bullet's ID.
            bullet = null;
            return this.playBullets.TryGetValue(id, out bullet);
        }

        public int PlayBullet(string prefabName, EffectInfo info, string bulletElement = "")
        {
            // Returns the new bullet ID, or 0 when the name is null or the prefab is not loaded.
            // bulletElement affects only eff_attack_ names when the bundle path is built.
            if (prefabName == null)
            {
                Debug.LogError("play bullet name is null.");
                return 0;
            }

            BulletModel bm;
            BulletParameter param = null;
            // A pooled bullet comes with its own parameter; only a newly instantiated one loads
            // prefabName plus _param from the same bundle.
            if (BulletPool.GetInstance() == null || !BulletPool.GetInstance().TryGetValue(prefabName, out bm, out param))
            {
                var asset = AssetLoader.GetLoadedAsset<GameObject>(EffectUtility.GetAssetBundlePath(prefabName, bulletElement), prefabName);
                if (asset == null)
                {
                    Debug.LogError("Not found prefab. " + prefabName);
                    return 0;
                }

                var obj = GameObject.Instantiate(asset) as GameObject;
                obj.name = obj.name.Replace("(Clone)", string.Empty);

                // パラメータは上のレイヤーから注入する場合がある。
                if (param == null)
                {
                    var paramName = prefabName + EffectUtility.PARAMETER_PREFIX;
                    param = AssetLoader.GetLoadedAsset<BulletParameter>(EffectUtility.GetAssetBundlePath(prefabName, bulletElement), paramName);
                }

                bm = obj.AddComponent<BulletModel>();
            }

            bm.transform.SetParent(this.ownerModel.GetRootObject().transform);
            // Placed at the world position of the part of info.owner named by the parameter's
            // PartsId, with no rotation and the scale given by ownerModel.
            bm.transform.position = info.owner.GetPartsObject(param.PartsId).transform.position;
            bm.transform.rotation = Quaternion.identity;
            bm.transform.localScale = this.ownerModel.GetEffectScale();
            bm.Init(prefabName, param);

            this.playBulletId += 1;
            // オーバーフローしたら戻す
            if (this.playBulletId < 1)
            {
                this.playBulletId = 1;
            }
            this.playBullets[this.playBulletId] = bm;
            bm.Play(this.playBulletId, info, (int id) =>
            {
                // 予期せぬ呼び出し、親（sceneが切り替わった）などで削除されているものが稀に返ってくるので考慮する
                if (this.playBullets != null && this.playBullets.ContainsKey(id))
                {
                    this.removeBulletIds.Add(id);
                }
            });

            return this.playBulletId;
        }

        /// <summary>
        /// Skips entries that compare equal to null, as a destroyed Unity object does.
        /// </summary>
        public void PauseAllBullet()
        {
            if (this.playBullets != null)
            {
                using (var enumerator = this.playBullets.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        if (enumerator.Current.Value != null)
                        {
                            enumerator.Current.Value.Pause();
                        }
                    }
                }
            }
        }

        public void ResumeAllBullet()
        {
            if (this.playBullets != null)
            {
                using (var enumerator = this.playBullets.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        if (enumerator.Current.Value != null)
                        {
                            enumerator.Current.Value.Resume();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stays true for finished bullets until the next Update removes them.
        /// </summary>
        public bool HasPlayingBullet()
        {
            if (this.playBullets == null)
            {
                return false;
            }

            return 0 < this.playBullets.Count;
        }

        /// <summary>
        /// Refreshes every still-registered bullet and returns it to BulletPool when this object is
        /// destroyed.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();

            if (this.playBullets != null)
            {
                using (var enumerator = this.playBullets.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        enumerator.Current.Value.Refresh();
                        if (BulletPool.GetInstance() != null) BulletPool.GetInstance().Retain(enumerator.Current.Value.gameObject.name, enumerator.Current.Value, enumerator.Current.Value.Param);
                    }
                }
            }

        }

        /// <summary>
        /// This player has no collider, so both collider queries answer false.
        /// </summary>
        public bool HasCollider()
        {
            return false;
        }

        public bool HasThisCollider(Collider col)
        {
            return false;
        }

        public GameObject GetRootObject()
        {
            return gameObject;
        }

        /// <summary>
        /// Every part ID resolves to this same object.
        /// </summary>
        public GameObject GetPartsObject(EffectParameter.PlayPartsId partsId)
        {
            return gameObject;
        }

        public Vector3 GridToWorldPosition(Vector3 gridPosition)
        {
            // Delegates to MapRootObject3D's static grid conversion, passing x, y and z unchanged.
            return MapRootObject3D.GridToWorldPosition(gridPosition.x, gridPosition.y, gridPosition.z);
        }

        public Vector3 GetEffectScale()
        {
            return Vector3.one;
        }

        public EffectPlayer GetEffectPlayer()
        {
            return this;
        }

        public bool IsPlayersModel()
        {
            return false;
        }

        public bool TryGetCollidePosition(out Vector3 position)
        {
            position = Vector3.zero;
            return false;
        }

        /// <summary>
        /// IHasEffectModelのメソッドの実装
        /// </summary>
        public void PauseAllEffect()
        {
            this.PauseAllEffects();
        }

        /// <summary>
        /// IHasEffectModelのメソッドの実装
        /// </summary>
        public void ResumeAllEffect()
        {
            this.ResumeAllEffects();
        }

        /// <summary>
        /// IHasEffectModelのメソッドの実装
        /// </summary>
        public void PauseMotionEffect()
        {
            this.PauseMotionEffects();
        }

        /// <summary>
        /// IHasEffectModelのメソッドの実装
        /// </summary>
        public void ResumeMotionEffect()
        {
            this.ResumeMotionEffects();
        }
    }
}
