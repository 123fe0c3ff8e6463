namespace Jalsato.Service.Noraneco.Map
{
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// キャラクタのパラメータ設定クラス.
    /// </summary>
    public class CharacterModelParameter : ScriptableObject
    {
        /// <summary>
        /// DynamicBone のインスペクタパラメータ.
        /// </summary>
        [System.Serializable]
        public class DynamicBoneParam
        {
            /// <summary>
            /// ルートパス.
            /// </summary>
            public string rootPath = string.Empty;

            /// <summary>
            /// 更新レート.
            /// </summary>
            public float updateRate = 60;

            /// <summary>
            /// 慣性.
            /// </summary>
            [Range(0, 1)]
            public float damping = 0.1f;

            /// <summary>
            /// 復元力.
            /// </summary>
            [Range(0, 1)]
            public float elasticity = 0.1f;

            /// <summary>
            /// 追従力.
            /// </summary>
            [Range(0, 1)]
            public float stiffness = 0.1f;

            /// <summary>
            /// 慣性.
            /// </summary>
            [Range(0, 1)]
            public float inert;

            /// <summary>
            /// 挙動のために接続するコライダーIDリスト.
            /// </summary>
            public List<int> colliderIndexes = new List<int>();

            /// <summary>
            /// 末端ジョイントの半径.
            /// </summary>
            public float radius;

            /// <summary>
            /// 末端ジョイントの半径の影響.
            /// </summary>
            public AnimationCurve radiusDistrib;

            /// <summary>
            /// Dynamic Bone がない末端ジョイントの挙動を安定させるための仮想オブジェクト.
            /// </summary>
            public float endLength;

            /// <summary>
            /// 挙動オブジェクトの末尾に配置する補正用のオフセットオブジェクト.
            /// </summary>
            public Vector3 endOffset = Vector3.zero;

            /// <summary>
            /// スカートや水の流れる動き, 風の影響.
            /// </summary>
            public Vector3 gravity = Vector3.zero;

            /// <summary>
            /// 局所的な風の影響など.
            /// </summary>
            public Vector3 force = Vector3.zero;

            /// <summary>
            /// 動的に制御するためにコールバックで使用できるカーブ情報.
            /// </summary>
            public AnimationCurve dampingDistrib;

            /// <summary>
            /// 動的に制御するためにコールバックで使用できるカーブ情報.
            /// </summary>
            public AnimationCurve elasticityDistrib;

            /// <summary>
            /// 動的に制御するためにコールバックで使用できるカーブ情報.
            /// </summary>
            public AnimationCurve stiffnessDistrib;

            /// <summary>
            /// 動的に制御するためにコールバックで使用できるカーブ情報.
            /// </summary>
            public AnimationCurve inertDistrib;

            /// <summary>
            /// バインドの除外オブジェクト.
            /// </summary>
            public List<string> exclusionPaths = new List<string>();
        }

        /// <summary>
        /// DynamicBone Collider のインスペクタパラメータ.
        /// </summary>
        [System.Serializable]
        public class DynamicBoneColliderParam
        {
            /// <summary>
            /// 紐付けるボーンのパス.
            /// </summary>
            public string setBonePath = string.Empty;

            /// <summary>
            /// ローカルの中央位置.
            /// </summary>
            public Vector3 center = Vector3.zero;

            /// <summary>
            /// コライダーの半径.
            /// </summary>
            public float radius = 0.5f;

            /// <summary>
            /// コライダーの高さ.
            /// </summary>
            public float height;

            /// <summary>
            /// コライダーの軸の方向.
            /// </summary>
            public DynamicBoneCollider.Direction direction;

            /// <summary>
            /// 内外側の方向.
            /// </summary>
            public DynamicBoneCollider.Bound bound;
        }

        /// <summary>
        /// ダイナミックボーンのパラメータ.
        /// </summary>
        public List<CharacterModelParameter.DynamicBoneParam> dynamicBone =
            new List<CharacterModelParameter.DynamicBoneParam>();

        /// <summary>
        /// ダイナミックボーンのコライダーパラメータ.
        /// </summary>
        public List<CharacterModelParameter.DynamicBoneColliderParam> dynamicBoneCollider =
            new List<CharacterModelParameter.DynamicBoneColliderParam>();

        /// <summary>
        /// 家で使用するキャラクターのみ使用するダイナミックボーンのパラメータ.
        /// </summary>
        public List<CharacterModelParameter.DynamicBoneParam> dynamicBoneForHome =
            new List<CharacterModelParameter.DynamicBoneParam>();

        /// <summary>
        /// 家で使用するキャラクターのみ使用するダイナミックボーンコライダーのパラメータ.
        /// </summary>
        public List<CharacterModelParameter.DynamicBoneColliderParam> dynamicBoneColliderForHome =
            new List<CharacterModelParameter.DynamicBoneColliderParam>();
    }
}
