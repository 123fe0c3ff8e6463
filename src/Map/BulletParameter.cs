using System;
using UnityEngine;

namespace Jalsato.Service.Noraneco.Map
{
    /// <summary>
    /// Per-bullet settings asset, loaded under the prefab name plus the "_param" suffix.
    /// </summary>
    public class BulletParameter : ScriptableObject
    {
        public string description;

        /// <summary>
        /// 発射位置
        /// </summary>
        public EffectParameter.PlayPartsId PartsId;

        /// <summary>
        /// 着弾位置
        /// </summary>
        public EffectParameter.PlayPartsId TargetPartsId;

        /// <summary>
        /// 着弾時に使用するエフェクトのファイル名
        /// </summary>
        public string HitEffectName = string.Empty;

        /// <summary>
        /// 影
        /// </summary>
        public string ShadowName = string.Empty;

        /// <summary>
        /// 正面でビルボード
        /// </summary>
        public bool Billboard;

        /// <summary>
        /// 着弾時の揺れ
        /// </summary>
        public ShakeParam HitShakeParameter;

        /// <summary>
        /// SEファイル名
        /// </summary>
        public string SoundName = string.Empty;

        /// <summary>
        /// SE発音のディレイ
        /// </summary>
        public float SoundDelay;

        [Serializable]
        public class ShakeParam
        {
            public OverallEffect.ShakeType Type;

            public AnimationCurve Value;

            public float Duration;
        }
    }
}
