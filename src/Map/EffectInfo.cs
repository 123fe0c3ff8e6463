using UnityEngine;

namespace Jalsato.Service.Noraneco.Map
{
    /// <summary>
    /// エフェクトの情報
    /// </summary>
    public class EffectInfo
    {
        /// <summary>
        /// 発動者
        /// </summary>
        public IHasEffectModel owner { get; private set; }

        /// <summary>
        /// 対象者
        /// </summary>
        public IHasEffectModel target { get; private set; }

        /// <summary>
        /// 対象位置
        /// <remarks>グリッド座標</remarks>
        /// </summary>
        public Vector3 targetGridPosition { get; private set; }

        /// <summary>
        /// 半径
        /// </summary>
        public float radius { get; private set; }

        /// <summary>
        /// 再生速度
        /// </summary>
        public float speed { get; private set; }

        /// <summary>
        /// 飛距離に比例した、飛行される弾の軌道移動処理用
        /// </summary>
        public int orbit { get; private set; }

        /// <summary>
        /// 追尾するかどうか
        /// </summary>
        public bool isHoming { get; private set; }

        /// <summary>
        /// 操作可能かどうか
        /// </summary>
        public bool isControllable { get; private set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public EffectInfo(IHasEffectModel owner, IHasEffectModel target, Vector3 targetPosition, float radius, float speed, int orbit, bool homing, bool controllable)
        {
            // Values are fixed at construction; all properties have private setters.
            this.owner = owner;
            this.target = target;
            this.targetGridPosition = targetPosition;
            this.radius = radius;
            this.speed = speed;
            this.orbit = orbit;
            this.isHoming = homing;
            this.isControllable = controllable;
        }
    }
}
