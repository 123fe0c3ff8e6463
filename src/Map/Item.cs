/*
 * Shows a 3D item at a map object's position, spinning and bobbing each frame until the map object
 * reports the Dead animation, after which the item is hidden and Update stops. InitCommon caches
 * the ids, creates the root item3D, and takes a model from ItemModelPool by asset name or loads a
 * new one. It then places the root and makes the item visible. Push hands the model back to the
 * pool and destroys the root. The HP, weapon and UI getters return zero or null.
 */
using System;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Noraneco.Sound;
using static Jalsato.Service.Noraneco.NoranecoPlugin;
using UnityEngine;

namespace Jalsato.Service.Noraneco.Map
{
    /// <summary>
    /// アイテムの基底クラス
    /// 処理の詳細はMapObjectManagerの<c>OnFieldObjectSpawned()</c>を参照
    /// </summary>
    public class Item : FieldObject, IPoolObject
    {
        /// <summary>
        /// フィールドオブジェクトのアセットID
        /// </summary>
        protected int assetId { get; private set; }

        /// <summary>
        /// フィールドオブジェクトの名前
        /// </summary>
        protected string assetName { get; private set; }

        /// <summary>
        /// フィールドオブジェクトタイプ
        /// </summary>
        protected Asset.Type fieldObjectType { get; private set; }

        /// <summary>
        /// 前回の位置
        /// </summary>
        private Vector3 prevPosition;

        /// <summary>
        /// GameObject　※3d
        /// </summary>
        protected GameObject item3D { get; private set; }

        /// <summary>
        /// GameObject　※3d
        /// </summary>
        private GameObject object3D;

        /// <summary>
        /// アイテムのモデル
        /// </summary>
        private ItemModel itemModel;

        /// <summary>
        /// 表示角度(サインカーブ用)
        /// </summary>
        private float angle;

        /// <summary>
        /// 死亡しているかのフラグ
        /// </summary>
        protected bool isDead;



        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="obj"></param>
        public override void Init(ref NoranecoPlugin.MapObject obj)
        {
            // ItemBaseのみでも初期化できるように
            // NoraneDebugでアイテム追加した場合、ItemBaseのCreateInstanceが呼ばれる
            InitCommon(ref obj);

            //影の表示
            itemModel.SetShadow(item3D.transform);
        }

        /// <summary>
        /// item共通の初期化
        /// </summary>
        protected void InitCommon(ref NoranecoPlugin.MapObject obj)
        {
            // The order matters. InitAsset creates item3D and itemModel, which InitPosition3D and
            // Appear rely on.
            CacheInfo(ref obj);
            InitAsset(ref obj);
            InitPosition3D(ref obj);

            // Visibility is forced false first, so the Appear call below always runs
            // itemModel.Appear.
            isVisible = false;
            Appear();

            // Clearing isDead lets Update run until a Dead animation arrives.
            isDead = false;
        }

        /// <summary>
        /// 情報のキャッシュ
        /// </summary>
        private void CacheInfo(ref NoranecoPlugin.MapObject obj)
        {
            assetId = obj.assetId;
            fieldObjectType = MasterAsset.GetObjectTypeById(obj.assetId);
            SetHitAndBuffEffectScale(MasterAsset.GetEffectScale(obj.assetId));
        }

        private void InitAsset(ref NoranecoPlugin.MapObject obj)
        {
            item3D = new GameObject();
            item3D.transform.SetParent(MapRootObject3D.Instance.transform);

            assetName = BaseModel.GetAssetName(obj.assetId);

            // A model is loaded from the asset bundle when there is no pool or the pool has none
            // under this name. If TryGetValue fails, itemModel is set to null by the out
            // parameter, and AddComponent then fills it.
            if (ItemModelPool.GetInstance() == null || !ItemModelPool.GetInstance ().TryGetValue (assetName, out itemModel)) {
                GameObject asset = AssetLoader.GetLoadedAsset<GameObject>(ItemModel.GetAssetBundlePath (), assetName);
                object3D = BaseModel.InitAsset(asset, item3D.transform, string.Empty);
                // A failed load leaves an empty GameObject, so AddComponent still has a target and
                // itemModel is not null.
                if (object3D == null) {
                    object3D = new GameObject();
                }
                itemModel = object3D.AddComponent<ItemModel>();
            } else {
                object3D = itemModel.gameObject;
                // A pooled model is reparented and its local transform is reset.
                // UpdateModelTransform rotates it and moves its local height, so it could
                // otherwise carry the spin and bob from its previous use.
                object3D.transform.SetParent(item3D.transform);
                object3D.transform.localPosition = Vector3.zero;
                object3D.transform.localScale = Vector3.one;
                object3D.transform.localRotation = Quaternion.identity;
            }

            // The root takes the model object's name, and GetAssetName returns this rather than
            // the cached assetName.
            item3D.name = object3D.name;
            itemModel.Init(item3D);
        }

        /// <summary>
        /// ポジションの初期化
        /// </summary>
        /// <param name="obj"></param>
        protected void InitPosition3D(ref NoranecoPlugin.MapObject obj)
        {
            //座標（センター位置）
            prevPosition = obj.positionCenter;
            // The root is placed on the map, while the model's spin and bob stay local under it.
            MapRootObject3D.Instance.PlaceObject(this.item3D, prevPosition);
            item3D.transform.localScale = Vector3.one;
            item3D.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
        }


        /// <summary>
        /// 毎フレームのアップデート
        /// </summary>
        /// <param name="obj"></param>
        public override void Update(ref NoranecoPlugin.MapObject obj)
        {
            // After Dead, every update stops, including the pause and resume handling below.
            if (isDead)
            {
                return;
            }

            UpdateTriggerAction();
            UpdatePosition(ref obj);
            UpdateModelTransform();

            // On the Dead frame the position and model motion have already been applied. Dead is
            // virtual, and here it only hides the item.
            if( obj.animation == NoranecoPlugin.Animation.Dead )
            {
                Dead();
                isDead = true;
            }

            // モデルに対するフィルター効果の制御（アニメーションを停止）
            if (pausingAnimation == false) {
                // Only the global pause is handled here, and it pauses the animation and all
                // effects together.
                if (OverallEffect.SharedInstance().IsPause()) {
                    itemModel.PauseAnimation();
                    itemModel.PauseAllEffect();
                    pausingAnimation = true;
                }
            } else {
                if (OverallEffect.SharedInstance().IsPause() == false) {
                    itemModel.ResumeAnimation();
                    itemModel.ResumeAllEffect();
                    pausingAnimation = false;
                }
            }
        }

        /// <summary>
        /// Dead
        /// </summary>
        protected virtual void Dead()
        {
            Disappear();
        }

        /// <summary>
        /// トリガーアクションの更新
        /// </summary>
        private void UpdateTriggerAction()
        {
            itemModel.UpdateTriggerAction();
        }

        /// <summary>
        /// posの更新
        /// </summary>
        /// <param name="obj"></param>
        protected void UpdatePosition(ref NoranecoPlugin.MapObject obj)
        {
            if (obj.positionCenter != prevPosition)
            {
                prevPosition = obj.positionCenter;
                MapRootObject3D.Instance.PlaceObject(item3D, prevPosition);
            }
        }

        /// <summary>
        /// モデルのポジションの更新
        /// </summary>
        private void UpdateModelTransform()
        {
            // The model turns 2 degrees on each Update call, so the spin speed follows the frame
            // rate.
            object3D.transform.Rotate( item3D.transform.up, 2f);

            //浮遊サインカーブ
            float amplitude = Mathf.Sin(angle * Mathf.Deg2Rad) * 0.1f;
            // The model's height is sin(angle) × 0.1, so it bobs between -0.1 and 0.1. For
            // example, an angle of 90 gives 0.1 and an angle of 270 gives -0.1.
            object3D.transform.localPosition = new Vector3(0, amplitude, 0);
            // The shadow is scaled from the same height, so it follows the bob.
            itemModel.SetShadowScale(amplitude);
            // The angle advances 5 degrees per call and wraps below 360, so one full bob takes 72
            // calls.
            angle = (angle + 5f) % 360f;
        }

        /// <summary>
        /// ゲームオブジェクトを取得
        /// </summary>
        /// <returns></returns>
        public override GameObject GetGameObject()
        {
            return item3D;
        }

        /// <summary>
        /// Colliderが一致するか
        /// </summary>
        /// <param name="col">Collider</param>
        /// <returns>trueなら一致</returns>
        public override bool HasThisCollider(Collider col)
        {
            if (itemModel == null) {
                return false;
            }

            return itemModel.HasThisCollider(col);
        }

        /// <summary>
        /// オブジェクトのアセットID
        /// </summary>
        /// <returns></returns>
        public override int GetAssetId()
        {
            return assetId;
        }


        /// <summary>
        /// アセットの名前を取得
        /// </summary>
        /// <returns></returns>
        public override string GetAssetName()
        {
            // This returns the root's name, copied from the model object in InitAsset.
            return item3D.name;
        }

        /// <summary>
        /// フィールドオブジェクトのタイプを取得
        /// </summary>
        /// <returns></returns>
        public override Asset.Type GetFieldObjectType()
        {
            return fieldObjectType;
        }

        /// <summary>
        /// 【エフェクト再生】　※3D
        /// </summary>
        /// <returns></returns>
        public override EffectPlayer GetEffectPlayer()
        {
            return itemModel.GetEffectPlayer();
        }

        /// <summary>
        /// 【ボイス再生】　※3D
        /// </summary>
        /// <returns></returns>
        public override VoicePlayer GetVoicePlayer()
        {
            return null;
        }

        /// <summary>
        /// 【モデル取得】
        /// </summary>
        /// <returns></returns>
        public override IHasEffectModel GetModel()
        {
            return itemModel;
        }

        /// <summary>
        /// HPを取得
        /// </summary>
        /// <returns></returns>
        public override int GetHp()
        {
            return 0;
        }

        /// <summary>
        /// 最大HPを取得
        /// </summary>
        /// <returns></returns>
        public override int GetMaxHp()
        {
            return 0;
        }

        /// <summary>
        /// HP %の取得
        /// </summary>
        /// <returns></returns>
        public override int GetHpPercent()
        {
            return 0;
        }

        /// <summary>
        /// SP %の取得
        /// </summary>
        /// <returns></returns>
        public override int GetSpPercent()
        {
            return 0;
        }

        /// <summary>
        /// マスター武器IDを取得
        /// （武器を持っていない場合は0）
        /// </summary>
        /// <returns></returns>
        public override int GetMasterWeaponId()
        {
            return 0;
        }

        /// <summary>
        /// 属性を取得する
        /// </summary>
        /// <returns></returns>
        public override int GetElement()
        {
            return 0;
        }

        /// <summary>
        /// フィールドオブジェクトUIを取得
        /// </summary>
        /// <returns></returns>
        public override FieldObjectUI GetFieldObjectUI()
        {
            return null;
        }

        /// <summary>
        /// 表示する
        /// </summary>
        public override void Appear()
        {
            // The null check matters after Push, which clears itemModel. The isVisible flag still
            // changes even without a model.
            if (isVisible == false)
            {
                // 表示
                if (itemModel != null) {
                    itemModel.Appear();
                }

                isVisible = true;
            }
        }

        /// <summary>
        /// 非表示にする
        /// </summary>
        public override void Disappear()
        {
            // The same null guard applies. Repeated calls do nothing once the item is hidden.
            if (isVisible)
            {
                // 非表示
                if (itemModel != null) {
                    itemModel.Disappear();
                }

                isVisible = false;
            }
        }

        /// <summary>
        /// 物体の表示状態を取得する
        /// </summary>
        /// <returns></returns>
        public override bool IsAppearance()
        {
            return isVisible;
        }

        /// <summary>
        /// リフレッシュ
        /// </summary>
        public override void Refresh()
        {
            // Only the model is refreshed, and the call is skipped once Push has released it.
            if (itemModel != null) {
                itemModel.Refresh();
            }
        }

        /// <summary>
        /// 強制で破棄
        /// </summary>
        public override void Destroy()
        {
            // Destroying the root also destroys any model object still parented under it.
            GameObject.Destroy(item3D);

            base.Destroy();

            return;
        }
        /// <summary>
        /// モデルプールへ移行するきにリソースを解放する
        /// </summary>
        public void RefreshPool()
        {
            // RefreshPool and DestroyPool simply forward to Refresh and Destroy.
            this.Refresh ();
        }
        public void DestroyPool()
        {
            this.Destroy ();
        }
        public void Push()
        {   
            // The model is refreshed, then handed to the pool under the cached assetName. Its
            // reference is cleared so later calls skip it, and the root is destroyed. When no pool
            // exists, the model stays under item3D and is destroyed with it.
            this.Refresh ();
            if (ItemModelPool.GetInstance () != null) {
                ItemModelPool.GetInstance ().Retain (assetName, itemModel);
            }
            itemModel = null;
            this.Destroy ();
        }
    }
}
