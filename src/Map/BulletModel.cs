/*
 * Flies one bullet effect prefab from its owner toward a target and triggers the impact when it
 * arrives. Init binds the parameters and, only on first use, finds the "Bullet" child and the
 * optional shadow, animator and particle children. Play resets the transforms, uses
 * CalculateBulletParam to derive speed, arc and flight time, and starts the child effects. Unity's
 * Update then advances the bullet each frame until the flight time elapses and Hitting calls Hit.
 * When isControllable is set, this per-frame movement is skipped and the caller drives Move,
 * Rotate, MoveShadow and Hit itself. Refresh clears the flags and the callback so the object can
 * be reused.
 */
using System;
using UnityEngine;

namespace Jalsato.Service.Noraneco.Map
{
    /// <summary>
    /// 弾モデルクラス
    /// </summary>
    public class BulletModel : MonoBehaviour
    {
        /// <summary>
        /// Only used in Init's error message, appended to the prefab name.
        /// </summary>
        public const string PARAMETER_PREFIX = "_param";

        /// <summary>
        /// Gravity per orbit level, so an orbit of 2 gives a gravity of 2.6.
        /// </summary>
        public const float COEF_ORBIT = 1.3f;

        /// <summary>
        /// Assigned by Init; most members read it without a null check, so Init must have succeeded
        /// first.
        /// </summary>
        public BulletParameter Param { get; private set; }

        private GameObject gObj;

        private GameObject shadow;

        private GameObject bullet;

        private int id;

        private EffectAnimator effectAnimator;

        private EffectParticle effectParticle;

        /// <summary>
        /// Receives the bullet id and is cleared right after each call, so each Play fires it at
        /// most once.
        /// </summary>
        private System.Action<int> hitCallBack;

        /// <summary>
        /// Passed as the radius of the hit effect.
        /// </summary>
        private float hitRadius;

        /// <summary>
        /// Seconds left before the sound plays; Update counts it down.
        /// </summary>
        private float waitSoundDelay;

        private bool isPause;

        private bool initialized;

        /// <summary>
        /// True from Play until Hit; Update moves the bullet only while it is set.
        /// </summary>
        private bool isPlay;

        private bool isControllable;

        // Homingの場合
        // 対象
        private IHasEffectModel target;

        // 対象のパーツ位置
        private Vector3 targetPosition;

        // (参考用) 対象のGrid位置
        private Vector3 targetGridPosition;

        // 着弾までの時間
        private float hitDuration;

        // 経過時間
        private float elapsedTime;

        // 放物線タイプ
        private int orbit;

        // Unit毎
        private float speed;

        // Homing有無
        private bool isHoming;

        // 計算用
        private Vector3 position2D;

        // 弾の回転を求める用
        private Vector3 prevPosition;

        // 放物線計算用
        private float initialVelocityY;

        /// <summary>
        /// Downward acceleration of the arc, set by CalculateBulletParam.
        /// </summary>
        private float gravity;

        /// <summary>
        /// Makes sure the child lookup, shadow creation and component adds happen once, even when
        /// the object is reused through Init.
        /// </summary>
        private bool isInitOneTime;

        private void Awake()
        {
            this.gObj = this.gameObject;
        }

        public void Init(string prefabName, BulletParameter param)
        {
            // Param has to be set before OneTimeInit, because that method reads ShadowName.
            this.Param = param;
            if (this.Param == null)
            {
                Debug.LogError("Not found param file. " + prefabName + PARAMETER_PREFIX);
                return;
            }
            
            // Turns the component on so that Unity calls Update.
            this.enabled = true;

            this.OneTimeInit();

            // The effects stay hidden until Play shows them.
            this.Hide();

            this.isPlay = false;

            this.isControllable = false;
            
            this.initialized = true;
        }

        private void OneTimeInit()
        {
            if (this.isInitOneTime == false)
            {
                // 位置はBulletModelの中心に戻されている
                this.bullet = this.transform.FindChild("Bullet").gameObject;
                this.bullet.transform.localPosition = Vector3.zero;
                this.bullet.transform.rotation = Quaternion.identity;
                this.bullet.transform.localScale = Vector3.one;

                // An empty ShadowName means no shadow; otherwise the prefab is created under this
                // transform and kept inactive until Play.
                if (this.Param.ShadowName != string.Empty)
                {
                    string shadowName = "Assets3D/Others/" + this.Param.ShadowName;
                    this.shadow = BaseModel.InitPrefab(shadowName, this.transform);
                    if (this.shadow != null)
                    {
                        this.shadow.SetActive(false);
                    }
                }

                // Both children are optional; when one is missing its field stays null, and every
                // child-effect helper checks for null.
                Transform tf = this.bullet.transform.FindChild("animator");
                if (tf != null)
                {
                    this.effectAnimator = tf.gameObject.AddComponent<EffectAnimator>();
                }

                Transform tf2 = this.bullet.transform.FindChild("particle");
                if (tf2 != null)
                {
                    this.effectParticle = tf2.gameObject.AddComponent<EffectParticle>();
                }

                this.isInitOneTime = true;
            }
        }

        public void Play(int bulletId, EffectInfo info, Action<int> hitFunc)
        {
            this.id = bulletId;
            // Controllable bullets skip the whole flight calculation below.
            this.isControllable = info.isControllable;
            this.hitRadius = info.radius;
            this.hitCallBack = hitFunc;

            // リセット
            this.bullet.transform.localPosition = Vector3.zero;
            this.bullet.transform.rotation = Quaternion.identity;
            this.bullet.transform.localScale = Vector3.one;

            // 独自制御の弾は計算不要
            if (!this.isControllable)
            {
                this.target = info.target;
                this.isHoming = info.isHoming;
                this.elapsedTime = 0.0f;

                this.speed = info.speed;
                // A non-positive speed is logged and replaced by 1, which keeps the division in
                // CalculateBulletParam finite.
                if (this.speed <= 0.0f)
                {
                    Debug.LogError("Bullet speed is 0 or negative. Speed : " + this.speed + ". Name : " + this.gObj.name);
                    this.speed = 1.0f;
                }

                // A negative orbit is clamped to 0, which means a straight flight with no arc.
                this.orbit = info.orbit < 0 ? 0 : info.orbit;
                this.targetGridPosition = info.targetGridPosition;

                Vector3 from;
                // With no target, the bullet aims at the grid point converted to world space, and
                // homing is turned off because there is nothing to follow.
                if (this.target == null)
                {
                    this.targetPosition = MapRootObject3D.GridToWorldPosition(info.targetGridPosition.x, info.targetGridPosition.y, info.targetGridPosition.z);
                    from = this.targetPosition;

                    this.isHoming = false;
                }
                else
                {
                    // The aim point is the configured target part, while from is the target's
                    // root; rootDistance is measured root to root from the owner, and lookDistance
                    // from the bullet to the aim point.
                    this.targetPosition = this.target.GetPartsObject(this.Param.TargetPartsId).transform.position;
                    from = this.target.GetPartsObject(EffectParameter.PlayPartsId.Root).transform.position;
                }

                float lookDistance = Vector3.Distance(this.targetPosition, this.bullet.transform.position);
                float rootDistance = Vector3.Distance(from, info.owner.GetPartsObject(EffectParameter.PlayPartsId.Root).transform.position);
                float angle;
                // Overwrites speed with the horizontal speed needed to cover lookDistance in the
                // flight time.
                CalculateBulletParam(lookDistance, rootDistance, this.speed, this.orbit, out this.speed, out this.initialVelocityY, out this.gravity, out this.hitDuration, out angle);
                // When the bullet already sits at the aim point, lookDistance is 0 and so is the
                // speed; the callback fires at once and the bullet is never shown.
                if (this.speed <= 0.0f)
                {
                    if (this.hitCallBack != null)
                    {
                        this.hitCallBack(this.id);
                        this.hitCallBack = null;
                    }
                    return;
                }

                // position2D tracks the straight-line position without the arc, and the arc height
                // is added on top of it each frame.
                this.position2D = this.bullet.transform.position;
                this.prevPosition = this.bullet.transform.position;
                if (!this.Param.Billboard)
                {
                    this.Rotate(Quaternion.LookRotation(this.targetPosition - this.bullet.transform.position));
                }
            }

            // 影は回転不要
            if (this.shadow != null)
            {
                // The shadow starts at the root's x and z and at the owner root's height.
                Vector3 grid = info.owner.GetPartsObject(EffectParameter.PlayPartsId.Root).transform.position;
                this.shadow.transform.rotation = Quaternion.identity;
                this.shadow.transform.position = new Vector3(this.transform.position.x, grid.y, this.transform.position.z);
                this.shadow.transform.localScale = Vector3.one;
                this.shadow.SetActive(true);
            }
            
            // With no delay the sound plays now; otherwise Update plays it once the delay runs
            // out.
            if (this.Param.SoundName != null && this.Param.SoundName != string.Empty)
            {
                this.waitSoundDelay = this.Param.SoundDelay;
                if (this.waitSoundDelay <= 0.0f)
                {
                    NoranecoSoundEngine.GetInstance().Play(this.Param.SoundName, false, 0.5f);
                }
            }

            this.Play();
            this.Show();
            this.isPlay = true;
        }

        /// <summary>
        /// 弾の飛距離, 角度を計算する
        /// </summary>
        public static void CalculateBulletParam(float lookDistance, float rootDistance, float originalVx, int orbitType, out float initialVx, out float initialVy, out float g, out float duration, out float angle)
        {
            // Speed is given per grid unit and converted to world units. For example, with speed 5
            // and a ratio of 2 the bullet moves 10 per second, so a rootDistance of 20 takes 2
            // seconds and a lookDistance of 18 gives vx 9.
            originalVx = originalVx * MapRootObject3D.GetGridToWorldRatio();
            duration = rootDistance / originalVx;
            initialVx = lookDistance / duration;
            g = orbitType * COEF_ORBIT;
            // Chosen so the arc height is back to 0 at duration. With orbit 1, g is 1.3 and vy is
            // 1.3, so the height is 1.3·2 − 0.65·4 = 0 at t = 2, with a peak of 0.65 at t = 1.
            initialVy = 0.5f * g * duration;

            // 角度
            angle = Mathf.Atan(initialVy / initialVx) * Mathf.Rad2Deg;
        }

        public void Pause()
        {
            this.ChildEffectPause();
            this.isPause = true;
        }

        public void Resume()
        {
            this.ChildEffectResume();
            this.isPause = false;
        }

        private void Update()
        {
            // Nothing moves before Init, after Hit or Refresh, or while paused.
            if(!this.initialized || !this.isPlay || this.isPause)
            {
                return;
            }

            UpdatePosition();

            // The countdown only runs when the delay started above 0, so the sound already played
            // in Play is not played again.
            if (this.Param.SoundName != null && this.Param.SoundName != string.Empty && this.waitSoundDelay > 0.0f)
            {
                this.waitSoundDelay -= Time.deltaTime;
                if (this.waitSoundDelay <= 0.0f)
                {
                    NoranecoSoundEngine.GetInstance().Play(this.Param.SoundName, false, 0.5f);
                }
            }
        }

        private void UpdatePosition()
        {
            if (this.isControllable)
            {
                return;
            }

            // Frame time is scaled by MapEngine's adjustRatio, and both the movement and
            // elapsedTime use this scaled time.
            float deltaTime = Time.deltaTime * MapEngine.SharedInstance().adjustRatio;
            this.elapsedTime += deltaTime;
            float delta = this.speed * deltaTime;

            // キャラクターが死亡した場合Homingを解除する
            if(this.isHoming && target == null)
            {
                // Once the target is null, the bullet keeps flying to the last aim point it knew.
                this.isHoming = false;
            }

            if(this.isHoming)
            {
                // A homing bullet refreshes its aim point every frame, but the flight time was
                // fixed at launch, so Hitting snaps it onto a moving target.
                this.targetPosition = this.target.GetPartsObject(this.Param.TargetPartsId).transform.position;
            }
            
            // Moves at most delta toward the aim point and never overshoots it.
            Vector3 pos = Vector3.MoveTowards(this.position2D, this.targetPosition, delta);
            this.position2D = pos;

            if (this.orbit > 0)
            {
                // Arc height vy·t − ½·g·t² is added to a copy of the position, so position2D
                // itself stays flat.
                pos.y += this.initialVelocityY * this.elapsedTime - 0.5f * this.gravity * this.elapsedTime * this.elapsedTime;
            }

            this.Move(ref pos);

            if(this.shadow != null)
            {
                // The shadow moves toward the aim point by the same delta as the bullet.
                Vector3 shadowPos = Vector3.MoveTowards(this.shadow.transform.position, this.targetPosition, delta);
                this.MoveShadow(ref shadowPos);

                // t1 is 1 at world height 0 and falls to 0 at |y| ≥ 4.5, and t2 is the time away
                // from mid-flight, capped at 1. For example, y = 2.25 at exactly mid-flight gives
                // 0.6 + 0.25 + 0 = 0.85, and the maximum of 1.25 is clamped to 1.1.
                float t1 = Mathf.Lerp(1.0f, 0.0f, Mathf.Clamp01(Mathf.Abs(pos.y / 4.5f)));
                float t2 = Mathf.Clamp01(Mathf.Abs((this.hitDuration / 2f) - this.elapsedTime));
                float scale = Mathf.Clamp(0.6f + 0.5f * t1 + 0.15f * t2, 0.6f, 1.1f);
                this.shadow.transform.localScale = new Vector3(scale, scale, scale);
            }

            // A non-positive flight time hits on the first frame, and on the frame of the hit the
            // bullet is not rotated.
            if (this.hitDuration <= 0.0f || this.hitDuration < this.elapsedTime)
            {
                this.Hitting();
            }
            else if (!this.Param.Billboard)
            {
                // Faces the direction of travel since the previous frame, so the bullet tilts
                // along the arc.
                this.Rotate(Quaternion.LookRotation(this.bullet.transform.position - this.prevPosition));
            }

            // Stored after every frame, including the frame of the hit.
            this.prevPosition = this.bullet.transform.position;
        }

        private void Hitting()
        {
            this.bullet.transform.position = this.targetPosition;
            // The hit effect plays at the grid position taken in Play, not at the position of a
            // moving target.
            this.Hit(ref this.targetGridPosition);
        }

        public void Move(ref Vector3 pos)
        {
            this.bullet.transform.position = pos;
        }

        public void Rotate(Quaternion rotation)
        {
            this.bullet.transform.rotation = rotation;
        }

        public void MoveShadow(ref Vector3 pos)
        {
            if (this.shadow != null)
            {
                this.shadow.transform.position = pos;
            }
        }

        public void Hit(ref Vector3 targetGridPos)
        {
            // Shakes only when a shake parameter exists and its duration is positive.
            if (this.Param.HitShakeParameter != null && this.Param.HitShakeParameter.Duration > 0.0f)
            {
                OverallEffect.SharedInstance().PlayShake(this.Param.HitShakeParameter.Value, this.Param.HitShakeParameter.Duration, this.Param.HitShakeParameter.Type);
            }

            if (this.shadow != null)
            {
                this.shadow.SetActive(false);
            }

            // An empty name plays no effect; otherwise EffectUtility decides between the FTMesh
            // player and the regular effect player.
            if (this.Param.HitEffectName != string.Empty)
            {
                bool isFTMeshEffect = EffectUtility.IsFTMeshEffect(this.Param.HitEffectName);
                if (isFTMeshEffect)
                {
                    GlobalEffectPlayer.SharedInstance().PlayFTMeshEffect(this.Param.HitEffectName, targetGridPos, this.hitRadius, true);
                }
                else
                {
                    GlobalEffectPlayer.SharedInstance().PlayEffect(this.Param.HitEffectName, targetGridPos, this.hitRadius, true);
                }
            }

            if (this.hitCallBack != null)
            {
                this.hitCallBack(this.id);
                this.hitCallBack = null;
            }

            // Stops Update from moving the bullet; the object stays alive for Refresh or Destroy.
            this.isPlay = false;
        }

        private void Show()
        {
            if (this.effectAnimator != null)
            {
                this.effectAnimator.Show();
            }

            if (this.effectParticle != null)
            {
                this.effectParticle.Show();
            }
        }

        private void Hide()
        {
            if (this.effectAnimator != null)
            {
                this.effectAnimator.Hide();
            }

            if (this.effectParticle != null)
            {
                this.effectParticle.Hide();
            }
        }

        private void Play()
        {
            if (this.effectAnimator != null)
            {
                this.effectAnimator.Play();
            }

            if (this.effectParticle != null)
            {
                this.effectParticle.Play();
            }
        }

        private void Stop()
        {
            if (this.effectAnimator != null)
            {
                this.effectAnimator.Stop();
            }

            if (this.effectParticle != null)
            {
                this.effectParticle.Stop();
            }
        }

        private void ChildEffectPause()
        {
            if (this.effectAnimator != null)
            {
                this.effectAnimator.Pause();
            }

            if (this.effectParticle != null)
            {
                this.effectParticle.Pause();
            }
        }

        private void ChildEffectResume()
        {
            if (this.effectAnimator != null)
            {
                this.effectAnimator.Resume();
            }

            if (this.effectParticle != null)
            {
                this.effectParticle.Resume();
            }
        }

        private void ChildEffectRefresh()
        {
            if (this.effectAnimator != null)
            {
                this.effectAnimator.Refresh();
            }

            if (this.effectParticle != null)
            {
                this.effectParticle.Refresh();
            }
        }

        public void Destroy()
        {
            if (this.gObj != null)
            {
                // Destroying the GameObject triggers OnDestroy, which still fires any pending
                // callback.
                UnityEngine.GameObject.Destroy(this.gObj);
            }
        }

        public void Refresh()
        {
            // Update stays idle until Init runs again and sets initialized.
            this.initialized = false;
            this.isPlay = false;
            this.isPause = false;

            this.Hide();
            this.ChildEffectRefresh();

            // コールバックに参照が残っていると大変なことになるので初期化
            this.hitCallBack = null;
        }

        private void OnDestroy()
        {
            // A callback still pending at destruction is called with this bullet's id before it is
            // dropped.
            if (this.hitCallBack != null)
            {
                this.hitCallBack(this.id);
                this.hitCallBack = null;
            }
        }
    }
}
