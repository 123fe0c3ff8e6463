/*
 * Moves one bullet effect using projectile data that is pushed in on each call, instead of letting
 * the model fly itself. Init looks up the attacker among MapEngine's field objects, asks
 * GlobalEffectPlayer to play the bullet, and keeps the BulletModel it returns. Update then copies
 * the position, the yaw and the hit trigger onto that model. If Init fails, initialized stays
 * false and Update does nothing.
 */
using UnityEngine;

namespace Jalsato.Service.Noraneco.Map
{
    /// <summary>
    /// 弾モデル管理クラス
    /// </summary>
    public class Bullet
    {
        /// <summary>
        /// Bit of ProjectileObject.trigger that Update tests; every Update call made while this bit
        /// is set plays the hit again.
        /// </summary>
        private const uint TRIGGER_HIT = 1u;

        private BulletModel bullet;

        private bool initialized;

        public Bullet()
        {
        }

        public void Init(ref NoranecoPlugin.ProjectileObject obj)
        {
            // An out-of-range or empty attacker slot is logged and Init returns, so initialized
            // stays false.
            if (MapEngine.SharedInstance().FieldObjects.Length <= obj.attackerId ||
                MapEngine.SharedInstance().FieldObjects[obj.attackerId] == null)
            {
                Debug.LogError("Not found attacker id : " + obj.attackerId + ". Projectile id : " + obj.id);
                return;
            }

            FieldObject attacker = MapEngine.SharedInstance().FieldObjects[obj.attackerId];
            string assetName = "eff_skill_200024_bullet";
            this.Init(assetName, attacker.GetModel(), MapRootObject3D.GridToWorldPosition(obj.position.x, obj.position.y, obj.position.z));
        }

        public void Init(string assetName, IHasEffectModel owner, Vector3 pos)
        {
            // 配置データのBullet名からプレハブ名を生成して取得 再生して位置と方向を合わせる
            EffectInfo info = new EffectInfo(owner, null, Vector3.zero, 1.0f, 0f, 0, false, true);
            int bulletId = GlobalEffectPlayer.SharedInstance().PlayBullet(assetName, info);
            // If no model can be fetched for the returned id, initialized stays false and Update
            // is a no-op.
            if (GlobalEffectPlayer.SharedInstance().TryGetBullet(bulletId, out this.bullet))
            {
                this.bullet.Move(ref pos);
                this.initialized = true;
            }
        }

        public void Update(ref NoranecoPlugin.ProjectileObject obj)
        {
            if (this.initialized)
            {
                UpdatePosition(MapRootObject3D.GridToWorldPosition(obj.position.x, obj.position.y, obj.position.z));
                UpdateRotation(ref obj);
                // Hit receives the raw grid position, not the converted world position.
                if ((obj.trigger & TRIGGER_HIT) != 0u)
                {
                    this.Hit(obj.position);
                }
            }
        }

        public void UpdatePosition(Vector3 pos)
        {
            if (this.bullet != null)
            {
                this.bullet.Move(ref pos);
                // The shadow keeps the bullet's x and z on the y = 0 plane; for example, (3, 2.5,
                // 7) gives (3, 0, 7).
                Vector3 shadowPos = new Vector3(pos.x, 0, pos.z);
                this.bullet.MoveShadow(ref shadowPos);
            }
        }

        private void UpdateRotation(ref NoranecoPlugin.ProjectileObject obj)
        {
            // The 2D direction's x and y become world x and z, and a zero direction is skipped so
            // the last rotation holds.
            if (!this.bullet.Param.Billboard && obj.direction != Vector3.zero)
            {
                // 本来はYラインの傾きも必要だけど対応しない 傾けた見た目でターゲットに当たる
                this.UpdateRotation(Quaternion.LookRotation(new Vector3(obj.direction.x, 0, obj.direction.y)));
            }
        }

        public void UpdateRotation(Quaternion q)
        {
            if (this.bullet != null)
            {
                if (!this.bullet.Param.Billboard)
                {
                    this.bullet.Rotate(q);
                }
            }
        }

        public void Hit(Vector3 grid)
        {
            if (this.bullet != null)
            {
                this.bullet.Hit(ref grid);
            }
        }
    }
}
