/*
 * Plays, tracks and recycles visual effects for one owner model, both pooled Effect objects and
 * pooled mesh-field objects. PlayEffect and PlayFTMeshEffect take an instance from a pool or build
 * one, then place it through PlayEffectCommon, which also issues the next id and sorts it into the
 * motion and speed id sets. Each instance is then stored in a dictionary under that id and started
 * with a callback that queues the id in removeEffectIds, and Update later returns queued instances
 * to their pools and drops the id everywhere. The public Stop, Pause, Resume, Show, Hide and speed
 * methods look an effect up by id in both dictionaries. The Call methods expand name placeholders
 * before playing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Jalsato.Service.Noraneco.Map
{
    /// <summary> 演出を再生するクラス
    /// アニメーションで再生する
    /// </summary>
    public class EffectPlayer : MonoBehaviour
    {
        /// <summary> 演出を末端に登録しているオブジェクトの親オブジェクト </summary>
        GameObject ownerParent;
        /// <summary> 演出に渡す情報 </summary>
        ///  (発射者など)
        EffectInfo effectInfo;

        /// <summary> モデルを所有するモノ </summary>
        public IHasEffectModel ownerModel { get; private set; }
        /// <summary> 再生演出のID </summary>
        string skillEffectId;
        /// <summary>
        /// Holds the special-attack id as text. SetSpecialAttackEffectId and SetSkillEffectId each
        /// clear the other field, so at most one is set, and TryReplaceMetaSymbol fails for names
        /// whose marker needs the cleared one.
        /// </summary>
        string spAttackEffectId;
        // エフェクト差し替え用
        string elementId = "0";
        // 現在再生中のエフェクトの情報
        Dictionary<int, Effect> playEffects = new Dictionary<int, Effect>();
        /// <summary>
        /// Mesh-field effects get their own dictionary, but their ids come from the same
        /// playEffectId counter as playEffects, which is why the lookup methods try playEffects
        /// first and fall back to this map.
        /// </summary>
        Dictionary<int, MeshFieldObject> playFTMeshEffects = new Dictionary<int, MeshFieldObject>();
        // 再生完了した演出
        HashSet<int> removeEffectIds = new HashSet<int>();
        // 移動する演出のID
        HashSet<int> motionEffectIds = new HashSet<int>();
        /// <summary>
        /// Ids of cancelable effects that are attached to a model part (param.Constrain);
        /// StayMotionEffect detaches them and moves their ids to motionEffectIds.
        /// </summary>
        HashSet<int> constraintMotionEffectIds = new HashSet<int>();
        /// <summary>
        /// Ids of effects whose parameter has HasHit; only these are touched by
        /// ChangeAdjustEffectsSpeed and ResetAdjustEffectsSpeed.
        /// </summary>
        HashSet<int> adjustSpeedEffectIds = new HashSet<int>();

        /// <summary>
        /// Last id handed out by PlayEffectCommon. It is not reset, not even by Refresh, and ids
        /// start at 1, so a return value of 0 from the Play methods means nothing was played.
        /// </summary>
        int playEffectId;
        /// <summary>
        /// Set by DisableTriggerPlay; while true, CallEffect, CallTargetEffect and CallBullet
        /// return without playing, while the Play methods keep working.
        /// </summary>
        bool disableTriggerPlay;

        /// <summary>
        /// Must run before any play, since PlayEffectCommon asks ownerModel for the root, parts,
        /// grid conversion and scale; parent is used only by GetParentObjectQuaternion.
        /// </summary>
        public void Init(GameObject parent, IHasEffectModel model)
        {
            ownerParent = parent;
            ownerModel = model;
        }
        /// <summary>
        /// Stores the id as text for the % placeholder in names containing _special_ and clears the
        /// skill id, so a later _skill_ name cannot be expanded until SetSkillEffectId is called.
        /// </summary>
        public void SetSpecialAttackEffectId(int id)
        {
            spAttackEffectId = id.ToString();
            skillEffectId = null;
        }
        /// <summary>
        /// Mirror of SetSpecialAttackEffectId: the skill id replaces % in _skill_ names and the
        /// special-attack id is cleared.
        /// </summary>
        public void SetSkillEffectId(int id)
        {
            skillEffectId = id.ToString();
            spAttackEffectId = null;
        }

        /// <summary>
        /// The element id replaces # in effect names and is passed to EffectUtility when building
        /// effects and asset paths; it starts as "0".
        /// </summary>
        public void SetElementId(int id)
        {
            elementId = id.ToString();
        }

        /// <summary>
        /// Releases effects whose callback queued their id: each instance is refreshed, handed back
        /// to its pool if one exists, and removed from its dictionary and from every id set, then
        /// the queue is emptied. Until this runs, IsPlaying still reports the id as playing.
        /// </summary>
        protected virtual void Update()
        {
            if (removeEffectIds.Count > 0)
            {
                Effect ef;
                MeshFieldObject ftMeshEf;
                foreach (var id in removeEffectIds)
                {
                    ef = null;
                    ftMeshEf = null;
                    if (playEffects.TryGetValue(id, out ef))
                    {
                        ef.Refresh();
                        if (EffectPool.GetInstance() != null)
                        {
                            // Effects are pooled under their GameObject name together with their
                            // parameter.
                            EffectPool.GetInstance().Retain(ef.gameObject.name, ef, ef.Param);
                        }
                        playEffects.Remove(id);
                    }
                    else if (playFTMeshEffects.TryGetValue(id, out ftMeshEf))
                    {
                        ftMeshEf.Refresh();
                        if (FTMeshPool.GetInstance() != null)
                        {
                            FTMeshPool.GetInstance().Retain(ftMeshEf);
                        }
                        playFTMeshEffects.Remove(id);
                    }

                    // An id may sit in any mix of the three sets, so each set is checked on its
                    // own rather than with else-if.
                    if (motionEffectIds.Contains(id))
                    {
                        motionEffectIds.Remove(id);
                    }
                    if (constraintMotionEffectIds.Contains(id))
                    {
                        constraintMotionEffectIds.Remove(id);
                    }
                    if (adjustSpeedEffectIds.Contains(id))
                    {
                        adjustSpeedEffectIds.Remove(id);
                    }
                }
                removeEffectIds.Clear();
            }
        }

        /// <summary> 発射者に向けて爆発 </summary>
        public void CallEffect(string prefabName)
        {
            if (disableTriggerPlay)
            {
                return;
            }
            string tempResult;
            // Expands % and # in the name first; if a needed special or skill id is missing,
            // nothing plays. Example: with elementId "2", "fire_#" plays as "fire_2" on this
            // player at the owner's part.
            if (TryReplaceMetaSymbol(prefabName, out tempResult))
            {
                PlayEffect(tempResult);
            }
        }

        /// <summary> ターゲットに向けて爆発 </summary>
        public void CallTargetEffect(string prefabName)
        {
            if (disableTriggerPlay)
            {
                return;
            }
            // エフェクト差し替え
            string tempResult;
            // Needs effectInfo from SetEffectInfo. The effect plays on the target's own
            // EffectPlayer with the stored radius, or, with no target model, on the global player
            // at the stored grid position.
            if (effectInfo != null && TryReplaceMetaSymbol(prefabName, out tempResult))
            {
                var targetObj = effectInfo.target;
                if (targetObj != null)
                {
                    targetObj.GetEffectPlayer().PlayEffect(tempResult, effectInfo.radius);
                }
                else
                {
                    GlobalEffectPlayer.SharedInstance().PlayEffect(tempResult, effectInfo.targetGridPosition, effectInfo.radius);
                }
            }
        }

        public void CallBullet(string prefabName)
        {
            if (disableTriggerPlay)
            {
                return;
            }
            string tempResult;
            if (effectInfo != null && TryReplaceMetaSymbol(prefabName, out tempResult))
            {
                // The bullet goes to the global player with the whole effectInfo and this player's
                // element id, so it is not tracked in this player's dictionaries.
                GlobalEffectPlayer.SharedInstance().PlayBullet(tempResult, effectInfo, elementId);
            }
        }

        /// <summary>
        /// Overload that plays at the owner's part (setPosition false) with default radius and
        /// speed.
        /// </summary>
        public int PlayEffect(string prefabName, bool isHitEffectForSuperBoss, float scale = 1f)
        {
            return PlayEffect(prefabName, Vector3.zero, -1.0f, false, 1f, isHitEffectForSuperBoss, scale);
        }

        public int PlayEffect(string prefabName, float radius = -1.0f, float speed = 1f, bool isHitEffectForSuperBoss = false, float scale = 1f)
        {
            return PlayEffect(prefabName, Vector3.zero, radius, false, speed, isHitEffectForSuperBoss, scale);
        }

        /// <summary>
        /// Returns the new id, or 0 when the name is null or no instance and parameter could be
        /// obtained.
        /// </summary>
        public int PlayEffect(string prefabName, Vector3 gridPosition, float radius = -1.0f, bool setPosition = true, float speed = 1f, bool isHitEffectForSuperBoss = false, float scale = 1f)
        {
            if (prefabName == null)
            {
                Debug.LogError("play effect name is null.");
                return 0;
            }

            Effect ef;
            EffectParameter param = null;
            // A pooled instance is reused when one exists for this name; otherwise EffectUtility
            // builds one using the element id, and a missing effect or parameter aborts with 0.
            if (EffectPool.GetInstance() == null || !EffectPool.GetInstance().TryGetValue(prefabName, out ef, out param))
            {
                EffectUtility.CreateEffect(prefabName, elementId, out ef, ref param);
                if (ef == null || param == null)
                {
                    return 0;
                }
            }

            // PlayEffectCommon has to run before the instance is stored because it advances
            // playEffectId; the dictionary entry, Play and the return value all use that new id.
            PlayEffectCommon(ef.transform, param, ref gridPosition, setPosition, scale);
            playEffects[playEffectId] = ef;
            ef.Init(prefabName, param);
            // The callback queues the id only while it is still tracked, so an effect already
            // cleared by Refresh is not released a second time by Update.
            ef.Play(playEffectId, radius, isHitEffectForSuperBoss, (id) =>
            {
                if (playEffects != null && playEffects.ContainsKey(id))
                {
                    removeEffectIds.Add(id);
                }
            },
            speed, ownerModel);
            return playEffectId;
        }

        /// <summary>
        /// Mesh-field counterpart of the short PlayEffect overload: placed at the owner's part with
        /// default radius and speed.
        /// </summary>
        public int PlayFTMeshEffect(string meshName, float scale, bool isHitEffectForSuperBoss)
        {
            return PlayFTMeshEffect(meshName, Vector3.zero, -1.0f, false, 1f, isHitEffectForSuperBoss, scale);
        }

        public int PlayFTMeshEffect(string meshName, bool isHitEffectForSuperBoss = false, float radius = -1.0f, float speed = 1f, float scale = 1f)
        {
            return PlayFTMeshEffect(meshName, Vector3.zero, radius, false, speed, isHitEffectForSuperBoss, scale);
        }

        public int PlayFTMeshEffect(string meshName, Vector3 gridPosition, float radius = -1.0f, bool setPosition = true, float speed = 1f, bool isHitEffectForSuperBoss = false, float scale = 1f)
        {
            if (meshName == null)
            {
                Debug.LogError("play effect name is null.");
                return 0;
            }

            // The mesh pool is created here if missing, before TryGet uses it.
            if (FTMeshPool.GetInstance() == null)
            {
                FTMeshPool.CreateInstance();
            }
            MeshFieldObject mfo;
            // With an empty pool a new MeshFieldObject is built under the map root and set up with
            // the battle's mesh info before use.
            if (!FTMeshPool.GetInstance().TryGet(out mfo))
            {
                var meshInfo = BattleAssetManager.SharedInstance().GetFTMeshInfo();
                mfo = Factory<MeshFieldObject>.Create("MeshObject", MapRootObject.Instance.gameObject);
                mfo.InitCommon();
                mfo.SetUseMeshes(meshInfo);
                mfo.ImmediatelyUse();
            }

            EffectParameter param;
            // Parameters come from the cache, else from the asset bundle for this mesh and element
            // as an asset named with a _param suffix, for example hit01 gives hit01_param. A
            // missing asset returns the mesh object to the pool and yields 0; a loaded one is
            // cached for the next call.
            if (MeshEffectParameterCache.GetInstance() == null || !MeshEffectParameterCache.GetInstance().TryGetValue(meshName, out param))
            {
                var paramName = meshName + "_param";
                param = AssetLoader.GetLoadedAsset<EffectParameter>(EffectUtility.GetAssetBundlePath(meshName, elementId), paramName);
                if (param == null)
                {
                    FTMeshPool.GetInstance().Retain(mfo);
                    return 0;
                }
                if (MeshEffectParameterCache.GetInstance() != null)
                {
                    MeshEffectParameterCache.GetInstance().Cache(meshName, param);
                }
            }

            // As in PlayEffect, placement runs first so the stored id and the returned id are the
            // freshly issued one.
            PlayEffectCommon(mfo.transform, param, ref gridPosition, setPosition, scale);
            playFTMeshEffects[playEffectId] = mfo;
            mfo.Play(playEffectId, meshName, param, ownerModel, isHitEffectForSuperBoss, (id)=>
            {
                if (playFTMeshEffects != null && playFTMeshEffects.ContainsKey(id))
                {
                    removeEffectIds.Add(id);
                }
            });
            return playEffectId;
        }

        /// <summary>
        /// Shared placement step for both effect kinds. It applies an optional random jitter and
        /// background fade, parents and positions the object either at a grid position under the
        /// owner's root or relative to a model part, pulls it toward the camera if asked, scales
        /// it, then issues the next id and records it in the motion or speed sets according to the
        /// parameter.
        /// </summary>
        void PlayEffectCommon(Transform ownTransform, EffectParameter param, ref Vector3 gridPosition, bool setPosition, float scale)
        {
            // ランダム判定
            var offset = Vector3.zero;
            // Jitter is drawn from -0.3 to 0.3 in x and -0.5 to 0.5 in y; in the unconstrained
            // branches it is treated as a grid offset before conversion to world space.
            if (param.IsRamdom)
            {
                float rndX = UnityEngine.Random.Range(-0.3f, 0.3f);
                float rndY = UnityEngine.Random.Range(-0.5f, 0.5f);
                offset = new Vector3(rndX, rndY, 0f);
            }
            // 背景暗転
            if (param.BGFadeOut)
            {
                // The background fade uses the parameter's colour, ratio and duration and starts
                // wherever the effect is placed.
                OverallEffect.SharedInstance().PlayBGFade(param.BGFadeColor, param.BGFadeRetio, param.Duration);
            }

            // With setPosition the effect sits under the owner's root at a grid cell: the
            // parameter's grid offset is added to gridPosition, then the jitter. Example: cell
            // (2,3,0), offset (1,0,0) and jitter (0.1,-0.2,0) give grid position (3.1,2.8,0),
            // which is converted to world space.
            if (setPosition)
            {
                var mapRoot = ownerModel.GetRootObject().transform;
                ownTransform.SetParent(mapRoot);

                if (param.HasOffsetGridPos)
                {
                    gridPosition = gridPosition + param.OffsetGridPosition;
                }
                ownTransform.position = ownerModel.GridToWorldPosition(gridPosition + offset);
                ownTransform.rotation = mapRoot.rotation;
            }
            else
            {
                // Without setPosition the effect follows the model part chosen by param.PartsId
                // and the gridPosition argument is ignored.
                var parts = ownerModel.GetPartsObject(param.PartsId).transform;
                // Constrained effects become children of the part so they move with it, placed by
                // MapRootObject3D with jitter plus grid offset and with no extra local rotation.
                if (param.Constrain)
                {
                    ownTransform.SetParent(parts);
                    if (param.HasOffsetGridPos)
                    {
                        offset = offset + param.OffsetGridPosition;
                    }
                    MapRootObject3D.Instance.PlaceObject(ownTransform.gameObject, offset);
                    ownTransform.localRotation = Quaternion.identity;
                }
                else
                {
                    // Unconstrained effects go under the root and copy the part's pose once; the
                    // offset is converted from grid to world space and then rotated by the part,
                    // so it stays relative to the part's facing.
                    ownTransform.SetParent(ownerModel.GetRootObject().transform);

                    if (param.HasOffsetGridPos || param.IsRamdom)
                    {
                        if (param.HasOffsetGridPos)
                        {
                            offset = offset + param.OffsetGridPosition;
                        }
                        ownTransform.position = parts.transform.position + parts.rotation * ownerModel.GridToWorldPosition(offset);
                    }
                    else
                    {
                        ownTransform.position = parts.transform.position;
                    }
                    ownTransform.rotation = parts.rotation;
                }
            }
            // When ShowFront is set and the owner has no collider, the effect is moved 0.05 units
            // toward the camera along its view axis.
            if (param.ShowFront && !ownerModel.HasCollider())
            {
                ownTransform.position -= MapCamera.Instance.transform.forward.normalized * 0.05f;
            }
            // Final scale is the owner's effect scale times the caller's scale, for example an
            // owner scale of 2 with scale 0.5 gives 1.
            ownTransform.localScale = ownerModel.GetEffectScale() * scale;

            // Ids start at 1; if the counter overflows to a negative value it restarts at 1,
            // keeping 0 free as the failure result.
            playEffectId++;
            if (playEffectId < 1) { playEffectId = 1; }
            // Cancelable effects are grouped for StopMotionEffect, PauseMotionEffects and
            // ResumeMotionEffects: attached ones go to the constraint set, the rest to the motion
            // set.
            if (param.IsCanceled)
            {
                if (param.Constrain)
                {
                    if (!constraintMotionEffectIds.Contains(playEffectId))
                    {
                        constraintMotionEffectIds.Add(playEffectId);
                    }
                }
                else
                {
                    if (!motionEffectIds.Contains(playEffectId))
                    {
                        motionEffectIds.Add(playEffectId);
                    }
                }
            }
            // HasHit effects are collected for the bulk speed change; mesh-field ids can land here
            // too, but the speed methods act only on playEffects.
            if (param.HasHit)
            {
                if (!adjustSpeedEffectIds.Contains(playEffectId))
                {
                    adjustSpeedEffectIds.Add(playEffectId);
                }
            }

        }

        /// <summary> 身につけたエフェクトが切れないようにする設定 </summary>
        public void StayMotionEffect()
        {
            // Reparents each attached cancelable effect from the model part to the global effect
            // player, so with Unity's default SetParent it keeps its world pose when the part
            // moves, and moves its id to motionEffectIds so the motion Stop, Pause and Resume
            // calls still reach it.
            if (constraintMotionEffectIds != null && constraintMotionEffectIds.Count > 0)
            {
                foreach (var ef in constraintMotionEffectIds)
                {
                    if (playEffects != null && playEffects.ContainsKey(ef) && playEffects[ef] != null)
                    {
                        playEffects[ef].gameObject.transform.SetParent(GlobalEffectPlayer.SharedInstance().transform);
                    }
                    else if (playFTMeshEffects != null && playFTMeshEffects.ContainsKey(ef) && playFTMeshEffects[ef] != null)
                    {
                        playFTMeshEffects[ef].gameObject.transform.SetParent(GlobalEffectPlayer.SharedInstance().transform);
                    }
                    if (!motionEffectIds.Contains(ef))
                    {
                        motionEffectIds.Add(ef);
                    }
                }
                // Cleared after the loop because a HashSet cannot change while being enumerated.
                constraintMotionEffectIds.Clear();
            }
        }

        /// <summary> エフェクトが動かないようにキャンセル </summary>
        public void StopMotionEffect()
        {
            // Ids are not removed here; they leave the sets only when Update releases them after
            // their callback has queued them.
            if (motionEffectIds != null)
            {
                foreach (var ef in motionEffectIds)
                {
                    StopEffect(ef);
                }
            }
            if (constraintMotionEffectIds != null)
            {
                foreach (var ef in constraintMotionEffectIds)
                {
                    StopEffect(ef);
                }
            }
        }
        /// <summary> キャラが移動できない瞬間以外で専用エフェクトを停止する </summary>
        public void PauseMotionEffects()
        {
            // Pauses every cancelable effect, attached or not; ResumeMotionEffects acts on the
            // same two sets.
            if (motionEffectIds != null)
            {
                foreach (var ef in motionEffectIds)
                {
                    PauseEffect(ef);
                }
            }
            if (constraintMotionEffectIds != null)
            {
                foreach (var ef in constraintMotionEffectIds)
                {
                    PauseEffect(ef);
                }
            }
        }
        /// <summary> キャラが移動できるタイミングで専用エフェクトを再生する </summary>
        public void ResumeMotionEffects()
        {
            if (motionEffectIds != null)
            {
                foreach (var ef in motionEffectIds)
                {
                    ResumeEffect(ef);
                }
            }
            if (constraintMotionEffectIds != null)
            {
                foreach (var ef in constraintMotionEffectIds)
                {
                    ResumeEffect(ef);
                }
            }
        }

        /// <summary> 出ているエフェクトのスピードをかけた状態のスピードにする </summary>
        public void ChangeAdjustEffectsSpeed(float ratio)
        {
            // Applies the ratio to every HasHit effect still tracked; ids whose instance is a
            // mesh-field object are skipped by ChangeEffectSpeed.
            if (adjustSpeedEffectIds != null)
            {
                foreach (var ef in adjustSpeedEffectIds)
                {
                    ChangeEffectSpeed(ef, ratio);
                }
            }
        }
        /// <summary> 出ているエフェクトのスピードを通常通りに戻す </summary>
        public void ResetAdjustEffectsSpeed()
        {
            if (adjustSpeedEffectIds != null)
            {
                foreach (var ef in adjustSpeedEffectIds)
                {
                    ResetEffectSpeed(ef);
                }
            }
        }

        /// <summary> エフェクトを停止する </summary>
        public void StopEffect(int id)
        {
            // Looks in playEffects first, then in the mesh-field map; an unknown or already
            // released id does nothing.
            if (playEffects != null && playEffects.ContainsKey(id) && playEffects[id] != null)
            {
                playEffects[id].Stop();
            }
            else if (playFTMeshEffects != null && playFTMeshEffects.ContainsKey(id) && playFTMeshEffects[id] != null)
            {
                playFTMeshEffects[id].Stop();
            }
        }
        /// <summary> エフェクトを動かなくする </summary>
        public void PauseEffect(int id)
        {
            // Same two-map lookup as StopEffect, with each kind's own Pause.
            if (playEffects != null && playEffects.ContainsKey(id) && playEffects[id] != null)
            {
                playEffects[id].Pause();
            }
            else if (playFTMeshEffects != null && playFTMeshEffects.ContainsKey(id) && playFTMeshEffects[id] != null)
            {
                playFTMeshEffects[id].Pause();
            }
        }
        /// <summary> 動かなくしたエフェに動きを再生させる </summary>
        public void ResumeEffect(int id)
        {
            if (playEffects != null && playEffects.ContainsKey(id) && playEffects[id] != null)
            {
                playEffects[id].Resume();
            }
            else if (playFTMeshEffects != null && playFTMeshEffects.ContainsKey(id) && playFTMeshEffects[id] != null)
            {
                playFTMeshEffects[id].Resume();
            }
        }
        /// <summary>
        /// エフェクトゲームオブジェクトを表示
        /// </summary>
        /// <param name="id">エフェクトのIdを指定</param>
        public void ShowEffect(int id)
        {
            // Mesh-field objects use Appear and Disappear in place of Show and Hide.
            if (playEffects != null && playEffects.ContainsKey(id) && playEffects[id] != null)
            {
                playEffects[id].Show();
            }
            else if (playFTMeshEffects != null && playFTMeshEffects.ContainsKey(id) && playFTMeshEffects[id] != null)
            {
                playFTMeshEffects[id].Appear();
            }
        }
        /// <summary>
        /// エフェクトゲームオブジェクトを非表示
        /// </summary>
        /// <param name="id">エフェクトのIdを指定</param>
        public void HideEffect(int id)
        {
            if (playEffects != null && playEffects.ContainsKey(id) && playEffects[id] != null)
            {
                playEffects[id].Hide();
            }
            else if (playFTMeshEffects != null && playFTMeshEffects.ContainsKey(id) && playFTMeshEffects[id] != null)
            {
                playFTMeshEffects[id].Disappear();
            }
        }

        /// <summary> エフェクトの通常の長さから比率で指定した場合の速度 </summary>
        public void ChangeEffectSpeed(int id, float ratio)
        {
            // Only Effect instances support speed changes; a mesh-field id is ignored.
            if (playEffects != null && playEffects.ContainsKey(id) && playEffects[id] != null)
            {
                playEffects[id].ChangeSpeed(ratio);
            }
        }

        /// <summary> 変更した再生速度を元の速度に戻す </summary>
        public void ResetEffectSpeed(int id)
        {
            if (playEffects != null && playEffects.ContainsKey(id) && playEffects[id] != null)
            {
                playEffects[id].ResetSpeed();
            }
        }

        /// <summary> すべてのエフェクトを停止する </summary>
        public void StopAllEffects()
        {
            // Stops every tracked instance of both kinds without removing it; entries go only when
            // Update releases their queued ids, or through Refresh.
            if (playEffects != null)
            {
                foreach (var ef in playEffects)
                {
                    if (ef.Value != null)
                    {
                        ef.Value.Stop();
                    }
                }
            }
            if (playFTMeshEffects != null)
            {
                foreach (var ef in playFTMeshEffects)
                {
                    if (ef.Value != null)
                    {
                        ef.Value.Stop();
                    }
                }
            }
        }
        /// <summary> すべてのエフェクトを動かなくする </summary>
        public void PauseAllEffects()
        {
            if (playEffects != null)
            {
                foreach (var ef in playEffects)
                {
                    if (ef.Value != null)
                    {
                        ef.Value.Pause();
                    }
                }
            }
            if (playFTMeshEffects != null)
            {
                foreach (var ef in playFTMeshEffects)
                {
                    if (ef.Value != null)
                    {
                        ef.Value.Pause();
                    }
                }
            }
        }
        /// <summary> すべてのエフェに動きを再生させる </summary>
        public void ResumeAllEffects()
        {
            if (playEffects != null)
            {
                foreach (var ef in playEffects)
                {
                    if (ef.Value != null)
                    {
                        ef.Value.Resume();
                    }
                }
            }
            if (playFTMeshEffects != null)
            {
                foreach (var ef in playFTMeshEffects)
                {
                    if (ef.Value != null)
                    {
                        ef.Value.Resume();
                    }
                }
            }
        }

        /// <summary> エフェクトが再生中か </summary>
        /// <param name="id"> Play関数の戻り値で渡す </param>
        public bool IsPlaying(int id)
        {
            // An id counts as playing from its Play call until Update releases it, which can be
            // later than the frame its callback ran; 0 and unknown ids give false.
            if (playEffects != null && playEffects.ContainsKey(id))
            {
                return true;
            }
            if (playFTMeshEffects != null && playFTMeshEffects.ContainsKey(id))
            {
                return true;
            }
            return false;
        }

        /// <summary> ループエフェクトか </summary>
        /// <param name="id"> Play関数の戻り値で渡す </param>
        public bool IsLoopingEffect(int id)
        {
            // Unknown ids give false.
            if (playEffects != null && playEffects.ContainsKey(id))
            {
                return playEffects[id].IsLooping();
            }
            if (playFTMeshEffects != null && playFTMeshEffects.ContainsKey(id))
            {
                return playFTMeshEffects[id].IsLoopingEffect();
            }
            return false;
        }

        /// <summary>
        /// Builds a fresh EffectInfo on each call, passing false as its last argument; until this
        /// runs once, CallTargetEffect and CallBullet do nothing.
        /// </summary>
        public void SetEffectInfo(IHasEffectModel owner, IHasEffectModel targetModel,
            Vector3 targetPosition, float radius, float speed = 0f,
            int orbit = 0, bool homing = false)
        {
            this.effectInfo = new EffectInfo(
                owner, targetModel, targetPosition, radius, speed, orbit, homing, false);
        }

        /// <summary>
        /// Gives the live instance for an id so callers can adjust it directly; ef is null when the
        /// id is not in playEffects.
        /// </summary>
        public bool TryGetPlayingEffect(int id, out Effect ef)
        {
            ef = null;
            return playEffects.TryGetValue(id, out ef);
        }

        public bool TryGetPlayingFTMeshEffect(int id, out MeshFieldObject ef)
        {
            ef = null;
            return playFTMeshEffects.TryGetValue(id, out ef);
        }

        /// <summary>
        /// Rotation of the parent given to Init, or identity when none was given.
        /// </summary>
        public Quaternion GetParentObjectQuaternion()
        {
            if (ownerParent != null)
            {
                return ownerParent.transform.rotation;
            }
            return Quaternion.identity;
        }

        /// <summary>
        /// Returns every tracked instance to its pool at once and empties both maps, all sets and
        /// the release queue; playEffectId keeps counting, so new ids continue from the last one.
        /// </summary>
        public void Refresh()
        {
            if (playEffects != null)
            {
                foreach (var ef in playEffects)
                {
                    if (ef.Value != null)
                    {
                        ef.Value.Refresh();
                        if (EffectPool.GetInstance() != null)
                        {
                            EffectPool.GetInstance().Retain(ef.Value.gameObject.name, ef.Value, ef.Value.Param);
                        }
                    }
                }
                playEffects.Clear();
            }
            if (playFTMeshEffects != null)
            {
                foreach (var ef in playFTMeshEffects)
                {
                    if (ef.Value != null)
                    {
                        ef.Value.Refresh();
                        if (FTMeshPool.GetInstance() != null)
                        {
                            FTMeshPool.GetInstance().Retain(ef.Value);
                        }
                    }
                }
                playFTMeshEffects.Clear();
            }

            if (removeEffectIds != null)
            {
                removeEffectIds.Clear();
            }
            if (motionEffectIds != null)
            {
                motionEffectIds.Clear();
            }
            if (constraintMotionEffectIds != null)
            {
                constraintMotionEffectIds.Clear();
            }
            if (adjustSpeedEffectIds != null)
            {
                adjustSpeedEffectIds.Clear();
            }
        }

        /// <summary>
        /// Re-enables the Call methods after DisableTriggerPlay.
        /// </summary>
        public void EnableTriggerPlay()
        {
            disableTriggerPlay = false;
        }
        public void DisableTriggerPlay()
        {
            disableTriggerPlay = true;
        }
        /// <summary>
        /// Expands placeholders in an effect name: % becomes the special-attack id in names
        /// containing _special_, else the skill id in names containing _skill_, and # becomes the
        /// element id anywhere. It fails for null or empty names and when % needs an id that is not
        /// set. Example: special id "12" and element "3" turn "fx_special_%_#" into
        /// "fx_special_12_3"; a % in a name with neither marker stays as is.
        /// </summary>
        public bool TryReplaceMetaSymbol(string name, out string result)
        {
            result = name;
            if (string.IsNullOrEmpty(result))
            {
                return false;
            }
            // エフェクト差し替え

            if (result.Contains("%"))
            {
                // _special_ is checked first, so a name containing both markers uses the
                // special-attack id.
                if (result.Contains("_special_"))
                {
                    if (string.IsNullOrEmpty(spAttackEffectId))
                    {
                        return false;
                    }
                    result = result.Replace("%", spAttackEffectId);
                }
                else if (result.Contains("_skill_"))
                {
                    if (string.IsNullOrEmpty(skillEffectId))
                    {
                        return false;
                    }
                    result = result.Replace("%", skillEffectId);
                }
            }

            if (result.Contains("#"))
            {
                result = result.Replace("#", elementId);
            }
            return true;
        }

        /// <summary>
        /// During application quit nothing is pooled. Otherwise live instances are refreshed and
        /// handed back to their pools; the Effect branch checks and names by gObj instead of
        /// gameObject.
        /// </summary>
        public virtual void OnDestroy()
        {
            if (GameMain.IsQuit)
            {
                return;
            }

            if (playEffects != null)
            {
                foreach (var ef in playEffects)
                {
                    if (ef.Value != null && ef.Value.gObj != null)
                    {
                        ef.Value.Refresh();
                        if (EffectPool.GetInstance() != null)
                        {
                            EffectPool.GetInstance().Retain(ef.Value.gObj.name, ef.Value, ef.Value.Param);
                        }
                    }
                }
            }
            if (playFTMeshEffects != null)
            {
                foreach (var ef in playFTMeshEffects)
                {
                    if (ef.Value != null && ef.Value.gameObject != null)
                    {
                        ef.Value.Refresh();
                        if (FTMeshPool.GetInstance() != null)
                        {
                            FTMeshPool.GetInstance().Retain(ef.Value);
                        }
                    }
                }
            }
        }

    }
}
