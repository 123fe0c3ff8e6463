/*
 * Creates one name plate per member from a hidden prefab and updates each plate with the guild
 * home 3D camera. Init removes the previous plates before it builds new ones, and Update passes
 * the camera to every plate.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
    public class GuildMemberPlatesWidget : Jalsato.Service.Common.Widget
    {
        //名前のプレハブ
        public GameObject prefabPlate;
        //生成した名前プレートのリスト
        public List<GuildMemberNamePlate> namePlates;

        /// <summary>
        /// Pairs a display name with the transform that its plate is given.
        /// </summary>
        public class Info
        {
            public string memberName;
            public Transform targetTransform;

            public Info(string memberName, Transform target)
            {
                this.memberName = memberName;
                targetTransform = target;
            }
        }
        /// <summary>
        /// 全ての名前プレートを撤去する
        /// </summary>
        public void Clear()
        {
            foreach (GuildMemberNamePlate plate in namePlates)
            {
                Destroy(plate.gameObject);
            }
            namePlates.Clear();
        }
        /// <summary>
        /// 情報リストから、名前プレートを作成
        /// </summary>
        /// <param name="infoList"></param>
        public void Init(List<Info> infoList)
        {
            // namePlates must exist before Clear, which iterates over it and then empties it.
            if (namePlates == null) namePlates = new List<GuildMemberNamePlate>();
            Clear();
            Transform parent = prefabPlate.transform.parent;
            // The prefab stays hidden as a template, and only the clones are shown.
            prefabPlate.gameObject.SetActive(false);
            foreach (Info info in infoList)
            {
                GameObject nowPlateObj = Instantiate(prefabPlate);
                GuildMemberNamePlate nowPlate = nowPlateObj.GetComponent<GuildMemberNamePlate>();
                // Each clone goes under the prefab's own parent, and its scale and position are
                // reset before the plate's own Init runs.
                nowPlate.transform.SetParent(parent);
                nowPlate.transform.localScale = Vector3.one;
                nowPlate.transform.position = Vector3.zero;
                nowPlate.Init(info.targetTransform, info.memberName);


                namePlates.Add(nowPlate);
                nowPlate.gameObject.SetActive(true);
            }
            // Runs one update at once, so the new plates are updated before the next frame.
            Update();
        }

        /// <summary>
        /// フレーム更新
        /// </summary>
        public void Update()
        {
            Camera nowCamera = Singleton<GuildHome3DManager>.Instance.GetCamera();

            // If the 3D manager has no camera, no plate is updated.
            if (nowCamera != null)
            {
                foreach (GuildMemberNamePlate nowPlate in namePlates)
                {
                    nowPlate.OnUpdate(nowCamera);//プレートを更新
                }
            }
        }
    }
}
