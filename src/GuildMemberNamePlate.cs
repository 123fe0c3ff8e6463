/*
 * Keeps a member's name plate over a world object on screen. Init stores the target, sets the name
 * and sizes the plate to fit the text. The caller must call OnUpdate with a camera each frame to
 * move the plate.
 */
namespace Jalsato.Service.Noraneco
{
    using UnityEngine;

    /// <summary>
    /// ギルド上のメンバー名表示ネームプレート
    /// </summary>
    public class GuildMemberNamePlate : MonoBehaviour
    {
        public Jalsato.Service.Common.UIImage namePlate;
        public Jalsato.Service.Common.UIText nameValue;

        public Transform targetMemberTransform;

        /// <summary>
        /// 初期化メソッド
        /// </summary>
        public void Init(Transform target, string memberName)
        {
            targetMemberTransform = target;
            nameValue.text = memberName;
            var rect = namePlate.rectTransform;
            // The plate is as wide as the name's preferred width plus 12 units of padding, and its
            // height is kept.
            rect.sizeDelta = new Vector2(nameValue.preferredWidth + 12, rect.sizeDelta.y);
        }

        /// <summary>
        /// 更新メソッド
        /// </summary>
        public void OnUpdate(Camera refCamera)
        {
            if(this != null && targetMemberTransform != null) {
                var vec = targetMemberTransform.position;
                // A target placed exactly at the world origin is not projected; the plate fades to
                // transparent over 0.1 seconds, ignoring time scale.
                if (vec != Vector3.zero)
                {
                    // The height is fixed at 2 world units before projection, whatever the
                    // target's own y is.
                    vec.y = 2f;
                    Vector2 screenPos = RectTransformUtility.WorldToScreenPoint(refCamera, vec);
                    transform.position = screenPos;
                }
                else
                {
                    namePlate.CrossFadeAlpha(0f, 0.1f, true);
                }
            }
        }
    }
}
