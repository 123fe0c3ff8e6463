/*
 * Plays a collectible effect once and otherwise stays inert. It has no 3D object, collider, model
 * or UI of its own. Init caches the asset id and name, then hands the name, the center position
 * and the IsAutoCollectItem1 result to the shared auto-collect item player on MapEngine. Every
 * later Update, Appear and Disappear call does nothing. The getters return null, zero or fixed
 * values, so callers see an object that is always visible and has no HP.
 */
using static Jalsato.Service.Noraneco.NoranecoPlugin;
using UnityEngine;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Noraneco.Sound;

namespace Jalsato.Service.Noraneco.Map
{
    /// <summary>
    /// 自動回収アイテム
    /// 処理の詳細はMapObjectManagerの<c>OnFieldObjectSpawned()</c>を参照
    /// </summary>
    public class AutoCollectItem : FieldObject
    {
        /// <summary>
        /// フィールドオブジェクトのアセットID
        /// </summary>
        private int assetId;

        /// <summary>
        /// フィールドオブジェクトの名前
        /// </summary>
        private string assetName;

        public override void Init(ref NoranecoPlugin.MapObject obj)
        {
            assetId = obj.assetId;
            // The name is resolved once here and kept, so GetAssetName returns it without another
            // lookup.
            assetName = BaseModel.GetAssetName(obj.assetId);

            // 生成時に生成処理を呼ぶ
            MapEngine.SharedInstance().autoCollectItemPlayer.Play(assetName, obj.positionCenter, MasterAsset.IsAutoCollectItem1(obj.assetId));
        }

        /// <summary>
        /// Nothing follows the map object after Init, because playback was started there. Later
        /// position or animation changes have no effect.
        /// </summary>
        public override void Update(ref NoranecoPlugin.MapObject obj) { }

        public override GameObject GetGameObject()
        {
            return null;
        }

        public override bool HasThisCollider(Collider col)
        {
            return false;
        }

        public override int GetAssetId()
        {
            return assetId;
        }

        public override string GetAssetName()
        {
            return assetName;
        }

        public override Asset.Type GetFieldObjectType()
        {
            // This is the same check that Init passes to the player. A true result gives
            // AUTO_COLLECT_ITEM, and any asset id for which it is false gives AUTO_COLLECT_ITEM2.
            if (MasterAsset.IsAutoCollectItem1(assetId)) {
                // AutoCollectItem（マスター_Asset.allow_assetsの64の物）
                return Asset.Type.AUTO_COLLECT_ITEM;

            } else {
                // HugeBossMP
                return Asset.Type.AUTO_COLLECT_ITEM2;
            }        
        }

        public override EffectPlayer GetEffectPlayer()
        {
            return null;
        }

        public override VoicePlayer GetVoicePlayer()
        {
            return null;
        }
        
        public override IHasEffectModel GetModel()
        {
            return null;
        }

        public override int GetHp()
        {
            return 0;
        }

        /// <summary>
        /// GetMaxHp gives 100 while GetHp and GetHpPercent give 0, so a caller dividing HP by max
        /// HP gets 0 rather than a division by zero.
        /// </summary>
        public override int GetMaxHp()
        {
            return 100;
        }

        public override int GetHpPercent()
        {
            return 0;
        }

        public override int GetSpPercent()
        {
            return 0;
        }

        public override int GetMasterWeaponId()
        {
            return 0;
        }

        public override int GetElement()
        {
            return 0;
        }

        public override FieldObjectUI GetFieldObjectUI()
        {
            return null;
        }

        public override void Appear() { }

        public override void Disappear() { }

        public override bool IsAppearance()
        {
            // No visibility state is kept and Appear and Disappear are empty, so this is always
            // true.
            return true;
        }
    }
}
