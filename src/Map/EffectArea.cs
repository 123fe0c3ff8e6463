/*
 * Shows attack-range markers on the map as pooled copies of one prefab loaded from Resources. Init
 * builds a container object under the given parent and loads the prefab, and it must run before
 * Update, which reads both. Each Update call first hides every marker shown by the previous call
 * and files it into a cache keyed by its shape size. Then, for each shape in the list, it reuses a
 * cached marker of equal size or instantiates a new one, and places, rotates and shows it. Destroy
 * removes shown and cached markers and the container.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Jalsato.Service.Noraneco.Map
{
    /// <summary>
    /// マップ上に攻撃範囲を示すオブジェクトを管理する。
    /// スキル、スペシャルアタック「予告」で使用する。
    /// </summary>
    public class EffectArea
    {
        /// <summary>
        /// Cache key for rectangle markers. As a struct it is compared field by field in the
        /// dictionary, so two rectangles share cached markers only when both float values are
        /// exactly equal.
        /// </summary>
        public struct CacheRectKey
        {
            public float halfLength;
            public float halfWidth;

            public CacheRectKey(float l, float w)
            {
                this.halfLength = l;
                this.halfWidth = w;
            }
        }

        /// <summary>
        /// Cache key for round markers. Full circles use angle 360 and pies use their converted
        /// angle, so both kinds share circleCache and are told apart only by this field.
        /// </summary>
        public struct CacheCircleKey
        {
            public float angle;
            public float radius;

            public CacheCircleKey(float a, float r)
            {
                this.angle = a;
                this.radius = r;
            }
        }

        /// <summary>
        /// Container that parents every marker; marker positions and rotations are set in its local
        /// space.
        /// </summary>
        private GameObject poolBuffer;
        private GameObject assetOrigin;

        /// <summary>
        /// PushAll moves everything in these two lists into the caches at the start of the next
        /// Update.
        /// </summary>
        private List<EffectAreaObject> rectArea = new List<EffectAreaObject>();     // 表示中オブジェクト
        private List<EffectAreaObject> circleArea = new List<EffectAreaObject>();
        /// <summary>
        /// One FIFO list per size: PushRect and PushCircle append at the end and Pop takes from the
        /// front.
        /// </summary>
        private Dictionary<CacheRectKey, LinkedList<EffectAreaObject>> rectCache = new Dictionary<CacheRectKey, LinkedList<EffectAreaObject>>(); // 非表示中（再利用）オブジェクト
        private Dictionary<CacheCircleKey, LinkedList<EffectAreaObject>> circleCache = new Dictionary<CacheCircleKey, LinkedList<EffectAreaObject>>();

        /// <summary>
        /// Must be called once before Update. If the prefab is missing, assetOrigin stays null and
        /// every Update returns without showing anything.
        /// </summary>
        public void Init(Transform parent)
        {
            this.poolBuffer = new GameObject("EffectArea");
            this.poolBuffer.transform.SetParent(parent);
            this.poolBuffer.transform.localPosition = Vector3.zero;
            this.poolBuffer.transform.localScale = Vector3.one;
            this.poolBuffer.transform.localRotation = Quaternion.identity;

            this.assetOrigin = Resources.Load<GameObject>("Assets3D/Others/AttackRange");
            if (this.assetOrigin == null)
            {
                Debug.LogError("Error!! Not found asset of effect area. Assets3D/Others/AttackRange");
            }
        }

        /// <summary>
        /// Replaces the whole set of shown markers with one marker per shape in the list, so an
        /// empty list hides all markers. Reused markers keep the size they were set up with, which
        /// is why only rotation and position are set again below.
        /// </summary>
        public void Update(List<NoranecoPlugin.Shape> shapes)
        {
            if (this.assetOrigin == null)
            {
                return;
            }

            // Hiding and caching the previous markers first lets this same call reuse them for
            // shapes of equal size.
            this.PushAll();
            foreach (NoranecoPlugin.Shape shape  in  shapes)
            {
                EffectAreaObject effObj;
                if (!this.Pop(shape, out effObj))
                {
                    var obj = GameObject.Instantiate(this.assetOrigin) as GameObject;
                    // Instantiate adds a "(Clone)" suffix; removing it keeps the object name equal
                    // to the prefab's.
                    obj.name = obj.name.Replace("(Clone)", string.Empty);
                    effObj = obj.AddComponent<EffectAreaObject>();
                    obj.transform.SetParent(this.poolBuffer.transform);
                    obj.transform.localScale = Vector3.one;

                    switch (shape.Type)
                    {
                        case NoranecoPlugin.ShapeType.Rectangle:
                            NoranecoPlugin.Rectangle rect = shape as NoranecoPlugin.Rectangle;
                            // Passed as (HalfWidth, HalfHeight), the same order Pop uses for
                            // CacheRectKey. PushRect later builds the key from halfLength and
                            // halfWidth, so reuse works only if SettingRect keeps that mapping.
                            effObj.SettingRect(rect.HalfWidth, rect.HalfHeight);
                            break;
                        case NoranecoPlugin.ShapeType.Circle:
                            NoranecoPlugin.Circle circle = shape as NoranecoPlugin.Circle;
                            effObj.SettingCircle(360f, circle.Radius);
                            break;
                        case NoranecoPlugin.ShapeType.Pie:
                            NoranecoPlugin.Pie sector = shape as NoranecoPlugin.Pie;
                            // The angle is multiplied by the same factor as in Pop. Changing it in
                            // one place only would make the cache keys never match, and every pie
                            // marker would then be instantiated anew.
                            effObj.SettingCircle(sector.Angle * 57.29578f, sector.Radius);
                            break;
                    }
                }

                // Reset first because a reused marker still carries the rotation of its previous
                // use; a shape with zero direction keeps this identity rotation.
                effObj.transform.localRotation = Quaternion.identity;
                switch (shape.Type)
                {
                    case NoranecoPlugin.ShapeType.Rectangle:
                        NoranecoPlugin.Rectangle r = shape as NoranecoPlugin.Rectangle;
                        this.rectArea.Add(effObj);
                        // LookRotation needs a non-zero vector, so a direction of (0, 0) skips
                        // rotation. Direction X maps to local x and Y to local z. For example, (0,
                        // 1) faces +z and (1, 0) turns the marker 90 degrees toward +x.
                        if (r.DirectionX != 0 || r.DirectionY != 0)
                        {
                            effObj.transform.localRotation = Quaternion.LookRotation(new Vector3(r.DirectionX, 0f, r.DirectionY));
                        }
                        break;
                    case NoranecoPlugin.ShapeType.Circle:
                        this.circleArea.Add(effObj);
                        break;
                    case NoranecoPlugin.ShapeType.Pie:
                        NoranecoPlugin.Pie p = shape as NoranecoPlugin.Pie;
                        this.circleArea.Add(effObj);
                        if (p.DirectionX != 0 || p.DirectionY != 0)
                        {
                            effObj.transform.localRotation = Quaternion.LookRotation(new Vector3(p.DirectionX, 0f, p.DirectionY));
                        }
                        break;
                }

                // Shape coordinates map onto the container's x-z plane at height 0.
                effObj.transform.localPosition = new Vector3(shape.CenterX, 0f, shape.CenterY);
                effObj.Appear();
            }
        }

        /// <summary>
        /// Takes the oldest cached marker whose size key matches the shape and removes it from its
        /// list. It returns false with obj null when no such marker exists, and also for shape
        /// types other than the three handled.
        /// </summary>
        private bool Pop(NoranecoPlugin.Shape shape, out EffectAreaObject obj)
        {
            obj = null;
            switch (shape.Type)
            {
                case NoranecoPlugin.ShapeType.Rectangle:
                    NoranecoPlugin.Rectangle r = shape as NoranecoPlugin.Rectangle;
                    CacheRectKey rectKey = new CacheRectKey(r.HalfWidth, r.HalfHeight);
                    if (rectCache.ContainsKey(rectKey) && rectCache[rectKey] != null &&  0 < rectCache[rectKey].Count)
                    {
                        obj = rectCache[rectKey].First.Value;
                        rectCache[rectKey].RemoveFirst();
                        return true;
                    }
                    break;
                case NoranecoPlugin.ShapeType.Circle:
                    NoranecoPlugin.Circle c = shape as NoranecoPlugin.Circle;
                    CacheCircleKey circleKey = new CacheCircleKey(360f, c.Radius);
                    if (circleCache.ContainsKey(circleKey) && circleCache[circleKey] != null && 0 < circleCache[circleKey].Count)
                    {
                        obj = circleCache[circleKey].First.Value;
                        circleCache[circleKey].RemoveFirst();
                        return true;
                    }
                    break;
                case NoranecoPlugin.ShapeType.Pie:
                    NoranecoPlugin.Pie p = shape as NoranecoPlugin.Pie;
                    // Built with the same angle conversion as in Update, so it equals the key
                    // PushCircle makes from a marker set up for this pie, provided SettingCircle
                    // stores the angle it was given.
                    CacheCircleKey sectorKey = new CacheCircleKey(p.Angle * 57.29578f, p.Radius);
                    if (circleCache.ContainsKey(sectorKey) && circleCache[sectorKey] != null && 0 < circleCache[sectorKey].Count)
                    {
                        obj = circleCache[sectorKey].First.Value;
                        circleCache[sectorKey].RemoveFirst();
                        return true;
                    }
                    break;
            }

            return false;
        }

        /// <summary>
        /// Files a hidden rectangle marker under the key built from its own halfLength and
        /// halfWidth, creating the list the first time that size appears.
        /// </summary>
        private void PushRect(EffectAreaObject obj)
        {
            CacheRectKey key = new CacheRectKey(obj.halfLength, obj.halfWidth);
            LinkedList<EffectAreaObject> cache;

            if (!rectCache.ContainsKey(key) || rectCache[key] == null)
            {
                cache = new LinkedList<EffectAreaObject>();
                rectCache[key] = cache;
            }
            else
            {
                cache = rectCache[key];
            }

            cache.AddLast(obj);
        }

        private void PushCircle(EffectAreaObject obj)
        {
            CacheCircleKey key = new CacheCircleKey(obj.angle, obj.radius);
            LinkedList<EffectAreaObject> cache;

            if (!circleCache.ContainsKey(key) || circleCache[key] == null)
            {
                cache = new LinkedList<EffectAreaObject>();
                circleCache[key] = cache;
            }
            else
            {
                cache = circleCache[key];
            }

            cache.AddLast(obj);
        }

        /// <summary>
        /// Returns every shown marker to the caches and hides it. The shown lists are then replaced
        /// with new empty ones, so all markers belong to the caches until Pop hands them out again.
        /// </summary>
        private void PushAll()
        {
            foreach (EffectAreaObject effObj in rectArea)
            {
                this.PushRect(effObj);
                effObj.Disappear();
            }

            foreach (EffectAreaObject effObj in circleArea)
            {
                this.PushCircle(effObj);
                effObj.Disappear();
            }

            this.rectArea = new List<EffectAreaObject>();
            this.circleArea = new List<EffectAreaObject>();
        }

        /// <summary>
        /// Destroys the markers in the shown lists and in every cache list, then the container.
        /// assetOrigin is set to null so a later Update returns early instead of building markers
        /// under a destroyed container.
        /// </summary>
        public void Destroy()
        {
            foreach (EffectAreaObject effObj in this.rectArea)
            {
                GameObject.Destroy(effObj.gameObject);
            }

            foreach (EffectAreaObject effObj in this.circleArea)
            {
                GameObject.Destroy(effObj.gameObject);
            }

            foreach (var kv in this.rectCache)
            {
                foreach (EffectAreaObject effObj in kv.Value)
                {
                    GameObject.Destroy(effObj.gameObject);
                }
            }

            foreach (var kv in this.circleCache)
            {
                foreach (EffectAreaObject effObj in kv.Value)
                {
                    GameObject.Destroy(effObj.gameObject);
                }
            }

            GameObject.Destroy(this.poolBuffer);
            this.assetOrigin = null;
        }
    }
}
