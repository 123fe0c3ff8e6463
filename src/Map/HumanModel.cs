/*
 * Drives how a humanoid character looks and moves on top of DynamicObjectModel. Init finds named
 * skeleton bones, the Animator, the skinned mesh renderer, an effect player and child colliders;
 * Update does nothing until that has run. Each Update then advances the blink and colour states,
 * runs a two-phase fade-out started by FadeOutColor, and keeps a ground shadow under the hips
 * sized by body height. Motion methods set Animator float parameters and then call PlayAnimation
 * with a state name, and many first stop the current motion effects and sounds. Colour and
 * visibility changes go to the skin material and are passed on to weapon and afterimage hooks,
 * which are empty here, while dynamic bone components are built from CharacterModelParameter data
 * and switched on and off by Appear and Disappear.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Jalsato.Service.Noraneco.Map
{
    public class HumanModel : DynamicObjectModel
    {
        /// <summary>
        /// Extra colour that ChangeDamageColor fades in under the Damage priority, using
        /// DAMAGE_COLOR_FADE_DURATION.
        /// </summary>
        private static readonly Color damageColor = new Color(0.8f, 0, 0);
        /// <summary>
        /// Written whole into _BaseColor by SetSilhouetteColor, so the alpha of both colours (1)
        /// makes the silhouette fully visible again.
        /// </summary>
        public static readonly Color ENEMY_SILHOUETTE_COLOR = Color.red;
        public static readonly Color ALLY_SILHOUETTE_COLOR = new Color(0, 1, 1, 1);

        /// <summary>
        /// Filled once by Init through FindHasColliders, and read by HasCollider and
        /// HasThisCollider.
        /// </summary>
        private List<Collider> colliders = new List<Collider>();

        private Transform _hips;
        /// <summary>
        /// Each bone property falls back to the model's own transform while its field is unset or
        /// the bone is destroyed, so GetPartsObject and the shadow code in Update always get a
        /// usable transform. The same pattern holds for every bone below.
        /// </summary>
        public Transform hips { get { return _hips == null ? transform : _hips; } protected set { _hips = value; } }
        private Transform _leftFoot;
        public Transform leftFoot { get { return _leftFoot == null ? transform : _leftFoot; } protected set { _leftFoot = value; } }
        private Transform _rightFoot;
        public Transform rightFoot { get { return _rightFoot == null ? transform : _rightFoot; } protected set { _rightFoot = value; } }
        private Transform _spine;
        public Transform spine { get { return _spine == null ? transform : _spine; } protected set { _spine = value; } }
        private Transform _spine1;
        public Transform spine1 { get { return _spine1 == null ? transform : _spine1; } protected set { _spine1 = value; } }
        private Transform _head;
        public Transform head { get { return _head == null ? transform : _head; } protected set { _head = value; } }
        private Transform _leftHand;
        public Transform leftHand { get { return _leftHand == null ? transform : _leftHand; } protected set { _leftHand = value; } }
        private Transform _rightHand;
        public Transform rightHand { get { return _rightHand == null ? transform : _rightHand; } protected set { _rightHand = value; } }
        /// <summary>
        /// InitParts does not assign either weapon tip, so both resolve to the model's transform
        /// unless a subclass sets them through the protected setter.
        /// </summary>
        private Transform _leftWeaponTip;
        public Transform leftWeaponTip { get { return _leftWeaponTip == null ? transform : _leftWeaponTip; } protected set { _leftWeaponTip = value; } }
        private Transform _rightWeaponTip;
        public Transform rightWeaponTip { get { return _rightWeaponTip == null ? transform : _rightWeaponTip; } protected set { _rightWeaponTip = value; } }
        private Transform _muzzle;
        public Transform muzzle { get { return _muzzle == null ? transform : _muzzle; } protected set { _muzzle = value; } }
        private Transform _leftWeaponPoint;
        public Transform leftWeaponPoint { get { return _leftWeaponPoint == null ? transform : _leftWeaponPoint; } protected set { _leftWeaponPoint = value; } }
        private Transform _rightWeaponPoint;
        public Transform rightWeaponPoint { get { return _rightWeaponPoint == null ? transform : _rightWeaponPoint; } protected set { _rightWeaponPoint = value; } }

        /// <summary>
        /// Created by SetShadow and destroyed by Refresh. Update moves it under the hips each
        /// frame, and GetPartsObject returns it for the Ground part.
        /// </summary>
        private GameObject shadow;
        private SpriteRenderer shadowSR;
        /// <summary>
        /// The alpha the shadow sprite's prefab starts with. ResetColor restores it, and the
        /// fade-out scales from it down to zero.
        /// </summary>
        private float shadowAlpha;
        protected SkinnedMeshRenderer skinRenderer;

        /// <summary>
        /// The shadow sprite's local x scale, taken in SetShadow. Every shadow size Update works
        /// out is multiplied by it.
        /// </summary>
        private float defaultShadowScale = 1f;
        /// <summary>
        /// Set through SetShadowScale. It widens the upper clamp of the shadow size and how high
        /// the model can rise before the shadow shrinks away.
        /// </summary>
        protected float shadowScale = 1f;

        /// <summary>
        /// Both countdowns are set to FADE_OUT_DURATION by FadeOutColor. The silhouette one runs
        /// down first, and fadeOutWaitTime only starts counting once it reaches zero.
        /// </summary>
        private float fadeOutWaitTime;
        private float fadeOutSillhouetteWaitTime;
        private const float DAMAGE_COLOR_FADE_DURATION = 0.4f;
        private const float FADE_OUT_DURATION = 0.5f;
        private bool isFadeOut = false;

        /// <summary>
        /// Makes the switch to the transparent render state happen once per fade.
        /// ChangeOriginRenderState clears it again.
        /// </summary>
        private bool changedFadeOutRenderState;

        /// <summary>
        /// Null means no dynamic bones exist. SetDynamicBones refuses to build while this is
        /// non-null, so ClearDynamicBones must run before a rebuild.
        /// </summary>
        private List<DynamicBone> dynamicBones;
        private List<DynamicBoneCollider> dynamicBoneColliders;
        /// <summary>
        /// Tracks whether the bone components are enabled, so ActiveDynamicBones and
        /// InactiveDynamicBones act only when the state actually changes.
        /// </summary>
        private bool dynamicBonesActivate = false;

        protected bool isInitialized = false;

        /// <summary>
        /// Skips everything while not yet initialised or while the animation is paused, so fades,
        /// blinking and the shadow all freeze during a pause.
        /// </summary>
        public override void Update()
        {
            if (!isInitialized || isPausingAnimation)
            {
                return;
            }

            // Scaling by animationSpeedRatio makes blink, colour fades and the fade-out follow the
            // model's animation speed. For example, a ratio of 0.5 doubles the wall-clock length
            // of each fade phase.
            var delta = Time.deltaTime * animationSpeedRatio;

            UpdateBlinkState(delta);
            UpdateColorState();
            UpdateAdditionalColor(delta);
            UpdateBuffColor(delta);

            if (isFadeOut)
            {
                // Phase one: the silhouette alpha falls from 1 towards 0 over FADE_OUT_DURATION.
                // For example, with 0.2 s left the ratio is 0.4 and the alpha is 0.4.
                fadeOutSillhouetteWaitTime -= delta;
                if (fadeOutSillhouetteWaitTime > 0)
                {
                    var ratio = fadeOutSillhouetteWaitTime / FADE_OUT_DURATION;
                    var defaultColor = skinRenderer.material.GetColor("_BaseColor");
                    var sillhouetteAlpha = Mathf.Lerp(0, 1, ratio);
                    skinRenderer.material.SetColor("_BaseColor", new Color(defaultColor.r, defaultColor.g, defaultColor.b, sillhouetteAlpha));
                    SetWeaponSillhouetteTransparency(sillhouetteAlpha);
                }
                else
                {
                    // Phase two starts only after the silhouette countdown has run out, so a full
                    // fade takes about twice FADE_OUT_DURATION of scaled time.
                    fadeOutWaitTime -= delta;
                    if (fadeOutWaitTime > 0)
                    {
                        // Phase one's last frame can leave the silhouette slightly above zero, so
                        // the first frame of phase two forces it to 0. It also switches the skin
                        // and weapons to the transparent render state before their transparency
                        // starts to fall.
                        if (!changedFadeOutRenderState)
                        {
                            var defaultColor = skinRenderer.material.GetColor("_BaseColor");
                            skinRenderer.material.SetColor("_BaseColor", new Color(defaultColor.r, defaultColor.g, defaultColor.b, 0));
                            SetWeaponSillhouetteTransparency(0);
                            ChangeFadeOutRenderState();
                            ChangeWeaponFadeOutRenderState();
                        }
                        // The body's _Transparency falls from 1 to 0 by the same ratio. For
                        // example, 0.25 s left gives 0.5.
                        var ratio = fadeOutWaitTime / FADE_OUT_DURATION;
                        var alpha = Mathf.Lerp(0, 1, ratio);
                        skinRenderer.material.SetFloat("_Transparency", alpha);
                        SetWeaponTransparency(alpha);

                        if (shadowSR != null)
                        {
                            // Lerping between alpha 0 and shadowAlpha gives shadowAlpha times
                            // ratio, so the shadow fades in step with the body. For example, a
                            // prefab alpha of 0.6 at ratio 0.5 gives 0.3.
                            shadowSR.color = Color.Lerp(new Color(shadowSR.color.r, shadowSR.color.g, shadowSR.color.b, 0),
                                new Color(shadowSR.color.r, shadowSR.color.g, shadowSR.color.b, shadowAlpha), ratio);
                        }
                    }
                    else
                    {
                        // Both countdowns are done: base alpha, weapons and shadow are zeroed,
                        // Disappear disables the renderers, and clearing isFadeOut keeps this
                        // branch from running again.
                        var defaultColor = skinRenderer.material.GetColor("_BaseColor");
                        skinRenderer.material.SetColor("_BaseColor", new Color(defaultColor.r, defaultColor.g, defaultColor.b, 0));
                        SetWeaponTransparency(0);

                        if (shadowSR != null)
                        {
                            shadowSR.color = new Color(shadowSR.color.r, shadowSR.color.g, shadowSR.color.b, 0);
                        }

                        Disappear();
                        isFadeOut = false;
                    }
                }
            }

            if (shadow != null)
            {
                // The shadow stays on the ground plane (y = 0) directly under the hips, whatever
                // height the model is at.
                shadow.transform.position = new Vector3(hips.position.x, 0, hips.position.z);
                if (shadowSR != null)
                {
                    // The higher of head and hips is compared with the root's height. r is 5 when
                    // that bone sits at the root's height and 1 once it is 1 or more above it, so
                    // a flat body gets a larger shadow. z drops to 0 as the root rises; with
                    // shadowScale 1 the divisor is 2, so a root at y = 1 gives 0.5. For example,
                    // with the head 1.4 above a grounded root, r = 1, z = 1 and s = 1; with the
                    // head only 0.2 above, r = 4.2 and s is clamped to 1.5, times
                    // defaultShadowScale.
                    float height = head.position.y > hips.position.y ? head.position.y : hips.position.y;
                    float r = Mathf.Lerp(5, 1, Mathf.Abs(gameObject.transform.position.y - height));
                    float z = Mathf.Lerp(1, 0, Mathf.Clamp01(Mathf.Abs(gameObject.transform.position.y / (1.5f + 0.5f * (shadowScale)))));
                    float s = Mathf.Clamp(0.5f + 0.5f * r * z * shadowScale, 0.5f, 1f + 0.5f * shadowScale) * defaultShadowScale;
                    shadowSR.transform.localScale = new Vector3(s, s, s);
                }
            }
        }

        /// <summary>
        /// Runs once, guarded by isInitialized. The bone lookups come first, because everything
        /// later, including Update's shadow code, reads those transforms.
        /// </summary>
        public virtual void Init()
        {
            if (isInitialized)
            {
                return;
            }

            InitParts();
            modelAnimator = GetComponent<Animator>();
            InitAnimationState();
            // The first SkinnedMeshRenderer under the model becomes the target of every material
            // change in this class.
            skinRenderer = GetComponentInChildren<SkinnedMeshRenderer>();
            // An existing effect player is reused; one is added only when none is set. Either way
            // it is bound to this model.
            if (effectPlayer == null)
            {
                effectPlayer = gameObject.AddComponent<Jalsato.Service.Noraneco.Map.EffectPlayer>();
            }
            effectPlayer.Init(gameObject, this);

            FindHasColliders();

            ResetAnimatorCullingMode(true);
            // Set last, so Update stays idle until bones, animator, renderer, effect player and
            // colliders are all in place.
            isInitialized = true;
        }

        public static bool IsHumanModelShaderName(string shaderName)
        {
            // An exact, case-sensitive match against a single shader name.
            return shaderName == "Noraneco/SilhouetteOnHide";
        }

        public void SetPlayerModelFlag(bool flag)
        {
            isPlayersModel = flag;
        }

        /// <summary>
        /// Adds a voice player only on the first call, and later calls are ignored. A null or empty
        /// reference name falls back to the GameObject's name.
        /// </summary>
        public void AddVoicePlayer(string voiceRefName = "")
        {
            if (voicePlayer == null)
            {
                voicePlayer = gameObject.AddComponent<Jalsato.Service.Noraneco.Sound.VoicePlayer>();
                if (string.IsNullOrEmpty(voiceRefName))
                {
                    voicePlayer.Init(gameObject.name);
                }
                else
                {
                    voicePlayer.Init(voiceRefName);
                }
            }
        }

        /// <summary>
        /// Each lookup is a path below an earlier bone. Because the bone getters fall back to the
        /// root transform, a missing parent such as Hips makes the next search run from the root
        /// instead of failing on null.
        /// </summary>
        private void InitParts()
        {
            hips = transform.FindChild("Hips");
            leftFoot = hips.FindChild("LeftUpLeg/LeftLeg/LeftFoot");
            rightFoot = hips.FindChild("RightUpLeg/RightLeg/RightFoot");
            spine = hips.FindChild("Spine");
            spine1 = spine.FindChild("Spine1");
            head = spine1.FindChild("Head");
            leftHand = spine1.FindChild("LeftShoulder/LeftArm/LeftForeArm/LeftHand");
            rightHand = spine1.FindChild("RightShoulder/RightArm/RightForeArm/RightHand");
            leftWeaponPoint = leftHand.FindChild("tg_weapon_left");
            rightWeaponPoint = rightHand.FindChild("tg_weapon_right");
            muzzle = rightWeaponPoint.FindChild("muzzle");
        }

        private void FindHasColliders()
        {
            // Collects colliders on the model and its children once, at Init, so colliders added
            // later are not seen by HasCollider or HasThisCollider.
            Collider[] cols = gameObject.GetComponentsInChildren<Collider>();
            if (cols != null)
            {
                colliders.AddRange(cols);
            }
        }

        /// <summary>
        /// Tags the material Transparent and moves it to queue 3051, past the standard transparent
        /// start of 3000, so it is blended after opaque geometry while fading.
        /// </summary>
        private void ChangeFadeOutRenderState()
        {
            skinRenderer.material.SetOverrideTag("RenderType", "Transparent");
            skinRenderer.material.renderQueue = 3051;
            changedFadeOutRenderState = true;
        }

        /// <summary>
        /// Undoes ChangeFadeOutRenderState, tagging the material Opaque at queue 2500, and lets the
        /// next fade switch render state again.
        /// </summary>
        private void ChangeOriginRenderState()
        {
            skinRenderer.material.SetOverrideTag("RenderType", "Opaque");
            skinRenderer.material.renderQueue = 2500;
            changedFadeOutRenderState = false;
        }

        /// <summary>
        /// Uses the home bone and collider lists only when forHome is set and that bone list is
        /// non-empty. Otherwise it uses the regular lists, and a null param does nothing.
        /// </summary>
        public void CreateDynamicBones(CharacterModelParameter param, bool forHome)
        {
            if (param != null)
            {
                if (forHome && param.dynamicBoneForHome != null && param.dynamicBoneForHome.Count > 0)
                {
                    SetDynamicBones(ref param.dynamicBoneForHome, ref param.dynamicBoneColliderForHome);
                }
                else
                {
                    SetDynamicBones(ref param.dynamicBone, ref param.dynamicBoneCollider);
                }
            }
        }

        /// <summary>
        /// Destroys every component made by SetDynamicBones and resets the lists to null, which is
        /// what allows SetDynamicBones to build again.
        /// </summary>
        public void ClearDynamicBones()
        {
            if (dynamicBones != null)
            {
                foreach (var dynamicBone in dynamicBones)
                {
                    GameObject.Destroy(dynamicBone);
                }
            }
            if (dynamicBoneColliders != null)
            {
                foreach (var col in dynamicBoneColliders)
                {
                    GameObject.Destroy(col);
                }
            }
            dynamicBones = null;
            dynamicBoneColliders = null;
            dynamicBonesActivate = false;
        }

        /// <summary>
        /// Does nothing when the bone list is null or bones already exist. Colliders are built
        /// first, so bones can refer to them by position in the collider list.
        /// </summary>
        public void SetDynamicBones(ref List<CharacterModelParameter.DynamicBoneParam> dynamicBoneParam, ref List<CharacterModelParameter.DynamicBoneColliderParam> dynamicBoneColliderParam)
        {
            if (dynamicBoneParam == null)
            {
                return;
            }
            else if (dynamicBones != null)
            {
                return;
            }

            dynamicBones = new List<DynamicBone>();
            dynamicBoneColliders = new List<DynamicBoneCollider>();
            if (dynamicBoneColliderParam != null)
            {
                foreach (var bone in dynamicBoneColliderParam)
                {
                    // Each collider is added onto the bone found at its path, relative to the
                    // model root.
                    var parent = transform.FindChild(bone.setBonePath);
                    if (parent != null)
                    {
                        var col = parent.gameObject.AddComponent<DynamicBoneCollider>();

                        col.m_Center = bone.center;
                        col.m_Radius = bone.radius;
                        col.m_Height = bone.height;
                        col.m_Direction = bone.direction;
                        col.m_Bound = bone.bound;

                        dynamicBoneColliders.Add(col);
                    }
                    else
                    {
                        // A null placeholder keeps positions aligned. For example, if the second
                        // of three collider paths is missing, the list is [c0, null, c2] and index
                        // 2 still reaches the third collider.
                        dynamicBoneColliders.Add(null);
                    }
                }
            }

            foreach (var bone in dynamicBoneParam)
            {
                // A bone whose root path is missing is skipped and leaves no entry in
                // dynamicBones.
                var parent = transform.FindChild(bone.rootPath);
                if (parent != null)
                {
                    // Every DynamicBone component sits on the model's root object, and m_Root
                    // points it at its own bone chain.
                    var dynamicBone = gameObject.AddComponent<DynamicBone>();

                    dynamicBone.m_Root = parent;
                    dynamicBone.m_UpdateRate = bone.updateRate;
                    dynamicBone.m_Damping = bone.damping;
                    dynamicBone.m_DampingDistrib = bone.dampingDistrib;
                    dynamicBone.m_Elasticity = bone.elasticity;
                    dynamicBone.m_ElasticityDistrib = bone.elasticityDistrib;
                    dynamicBone.m_Stiffness = bone.stiffness;
                    dynamicBone.m_StiffnessDistrib = bone.stiffnessDistrib;
                    dynamicBone.m_Inert = bone.inert;
                    dynamicBone.m_InertDistrib = bone.inertDistrib;
                    dynamicBone.m_Radius = bone.radius;
                    dynamicBone.m_RadiusDistrib = bone.radiusDistrib;
                    dynamicBone.m_EndLength = bone.endLength;
                    dynamicBone.m_EndOffset = bone.endOffset;
                    dynamicBone.m_Gravity = bone.gravity;
                    dynamicBone.m_Force = bone.force;

                    if (dynamicBone.m_Colliders == null)
                    {
                        dynamicBone.m_Colliders = new List<DynamicBoneCollider>();
                    }
                    if (bone.colliderIndexes != null)
                    {
                        foreach (var index in bone.colliderIndexes)
                        {
                            // Indexes at or past the end of the list, and the null placeholders of
                            // missing colliders, are skipped.
                            if (dynamicBoneColliders.Count > index && dynamicBoneColliders[index] != null)
                            {
                                dynamicBone.m_Colliders.Add(dynamicBoneColliders[index]);
                            }
                        }
                    }

                    if (dynamicBone.m_Exclusions == null)
                    {
                        dynamicBone.m_Exclusions = new List<Transform>();
                    }
                    if (bone.exclusionPaths != null)
                    {
                        foreach (var exclusion in bone.exclusionPaths)
                        {
                            // Exclusion paths that do not resolve are skipped.
                            var exclusionTrans = transform.FindChild(exclusion);
                            if (exclusionTrans != null)
                            {
                                dynamicBone.m_Exclusions.Add(exclusionTrans);
                            }
                        }
                    }
                    dynamicBones.Add(dynamicBone);
                }
            }

            // Components added by AddComponent start enabled, so the state is recorded as active.
            dynamicBonesActivate = true;
        }

        /// <summary>
        /// Enables the bones only if they exist and are currently marked inactive.
        /// </summary>
        public void ActiveDynamicBones()
        {
            if (dynamicBones != null && !dynamicBonesActivate)
            {
                foreach (var dynamicBone in dynamicBones)
                {
                    dynamicBone.enabled = true;
                }
                dynamicBonesActivate = true;
            }
        }

        public void InactiveDynamicBones()
        {
            if (dynamicBones != null && dynamicBonesActivate)
            {
                foreach (var dynamicBone in dynamicBones)
                {
                    dynamicBone.enabled = false;
                }
                dynamicBonesActivate = false;
            }
        }

        /// <summary>
        /// Replaces the whole _BaseColor, alpha included, when the skin material has that property.
        /// The weapons are told in every case.
        /// </summary>
        public void SetSilhouetteColor(bool isEnemy)
        {
            if (skinRenderer != null && skinRenderer.material != null && skinRenderer.material.HasProperty("_BaseColor"))
            {
                if (isEnemy)
                {
                    skinRenderer.material.SetColor("_BaseColor", ENEMY_SILHOUETTE_COLOR);
                }
                else
                {
                    skinRenderer.material.SetColor("_BaseColor", ALLY_SILHOUETTE_COLOR);
                }
            }

            SetWeaponSilhouetteColor(isEnemy);
        }

        /// <summary>
        /// Buckets the angle into four Animator values: up to 15 gives 0, up to 30 gives 20, up to
        /// 60 gives 45, anything larger gives 70. For example, 40 gives 45, a negative angle gives
        /// 0, and NaN fails every comparison and gives 70.
        /// </summary>
        public void SetFireAngle(float angle)
        {
            if (modelAnimator != null)
            {
                float id = 70;
                if (angle <= 15)
                {
                    id = 0;
                }
                else if (angle <= 30)
                {
                    id = 20;
                }
                else if (angle <= 60)
                {
                    id = 45;
                }
                modelAnimator.SetFloat("FireAngle", id);
            }
        }

        public void SetMotion(int motionId)
        {
            if (modelAnimator != null)
            {
                modelAnimator.SetFloat("MotionId", motionId);
            }
        }

        private void SetPersonalityId(int personalityId)
        {
            if (modelAnimator != null)
            {
                modelAnimator.SetFloat("Personality", personalityId);
            }
        }

        protected void SetSpMotionId(int spMotionId)
        {
            if (modelAnimator != null)
            {
                modelAnimator.SetFloat("SpMotionId", spMotionId);
            }
        }

        /// <summary>
        /// Truncates the float parameter to an int. With no Animator it returns 0, which cannot be
        /// told apart from a real id of 0.
        /// </summary>
        protected int GetSpMotionId()
        {
            if (modelAnimator == null)
            {
                return 0;
            }

            return (int)modelAnimator.GetFloat("SpMotionId");
        }

        protected void SetSkillMotionId(int skillMotionId)
        {
            if (modelAnimator != null)
            {
                modelAnimator.SetFloat("SkillMotionId", skillMotionId);
            }
        }

        protected int GetSkillMotionId()
        {
            if (modelAnimator == null)
            {
                return 0;
            }

            return (int)modelAnimator.GetFloat("SkillMotionId");
        }

        /// <summary>
        /// True once Init has found at least one collider on the model or its children.
        /// </summary>
        public override bool HasCollider()
        {
            return colliders != null && colliders.Count > 0;
        }

        public override bool HasThisCollider(Collider col)
        {
            return colliders != null && colliders.Contains(col);
        }

        /// <summary>
        /// Bone parts return their bone, or the root if that bone was never found. Ground returns
        /// the shadow when it exists, and any other id returns the root.
        /// </summary>
        public override GameObject GetPartsObject(EffectParameter.PlayPartsId partsId)
        {
            switch (partsId)
            {
                case EffectParameter.PlayPartsId.Hips:
                    return hips.gameObject;
                case EffectParameter.PlayPartsId.Spine:
                    return spine.gameObject;
                case EffectParameter.PlayPartsId.Head:
                    return head.gameObject;
                case EffectParameter.PlayPartsId.RightHand:
                    return rightHand.gameObject;
                case EffectParameter.PlayPartsId.LeftHand:
                    return leftHand.gameObject;
                case EffectParameter.PlayPartsId.RightFoot:
                    return rightFoot.gameObject;
                case EffectParameter.PlayPartsId.LeftFoot:
                    return leftFoot.gameObject;
                case EffectParameter.PlayPartsId.RightWeaponTip:
                    return rightWeaponTip.gameObject;
                case EffectParameter.PlayPartsId.LeftWeaponTip:
                    return leftWeaponTip.gameObject;
                case EffectParameter.PlayPartsId.Muzzle:
                    return muzzle.gameObject;
                case EffectParameter.PlayPartsId.Ground:
                    if (shadow != null)
                    {
                        return shadow;
                    }
                    else
                    {
                        return this.gameObject;
                    }
                default:
                    return this.gameObject;
            }
        }

        /// <summary>
        /// Keeps the silhouette RGB and only zeroes its alpha, so SetSilhouetteColor or ResetColor
        /// can bring it back.
        /// </summary>
        public override void HideSilhouette()
        {
            if (skinRenderer != null && skinRenderer.material != null && skinRenderer.material.HasProperty("_BaseColor"))
            {
                var defaultColor = skinRenderer.material.GetColor("_BaseColor");
                skinRenderer.material.SetColor("_BaseColor", new Color(defaultColor.r, defaultColor.g, defaultColor.b, 0));
            }
            SetWeaponSillhouetteTransparency(0);
        }

        /// <summary>
        /// The early return stops afterimages from being paused twice when the model is already
        /// paused.
        /// </summary>
        public override void PauseAnimation()
        {
            if (isPausingAnimation)
            {
                return;
            }

            base.PauseAnimation();
            PauseAfterimageAnimation();
        }

        /// <summary>
        /// Resumes base animation and afterimages only if they are currently paused.
        /// </summary>
        public override void ResumeAnimation()
        {
            if (!isPausingAnimation)
            {
                return;
            }

            base.ResumeAnimation();
            ResumeAfterimageAnimation();
        }

        /// <summary>
        /// Passes the speed to afterimages with no pause check, unlike ChangeMotionSpeed.
        /// </summary>
        public override void ChangeAnimationSpeed(float speed)
        {
            base.ChangeAnimationSpeed(speed);
            this.ChangeAfterimageAnimationSpeed(speed);
        }

        public override void ChangeDamageColor()
        {
            ChangeAdditionalColor(damageColor, 0, DAMAGE_COLOR_FADE_DURATION, ChangedColorPriority.Damage);
        }

        /// <summary>
        /// Starts or restarts the fade only if the skin material has both _BaseColor and
        /// _Transparency. Otherwise the call has no effect and the model stays visible.
        /// </summary>
        public override void FadeOutColor()
        {
            if (skinRenderer != null && skinRenderer.material != null && skinRenderer.material.HasProperty("_BaseColor") && skinRenderer.material.HasProperty("_Transparency"))
            {
                fadeOutWaitTime = FADE_OUT_DURATION;
                fadeOutSillhouetteWaitTime = FADE_OUT_DURATION;
                isFadeOut = true;
            }
        }

        /// <summary>
        /// Neutral value is black (adds nothing). The weapon hook is called even when the skin
        /// material lacks the property.
        /// </summary>
        protected override void SetAdditionalColor(Color color)
        {
            if (skinRenderer != null && skinRenderer.material != null && skinRenderer.material.HasProperty("_AddColor"))
            {
                skinRenderer.material.SetColor("_AddColor", color);
            }
            SetWeaponAddColor(color);
        }

        /// <summary>
        /// Neutral value is white (multiplies by one). The weapon hook is called even when the skin
        /// material lacks the property.
        /// </summary>
        protected override void SetMulitpleColor(Color color)
        {
            if (skinRenderer != null && skinRenderer.material != null && skinRenderer.material.HasProperty("_MultiplyColor"))
            {
                skinRenderer.material.SetColor("_MultiplyColor", color);
            }
            SetWeaponMultiplyColor(color);
        }

        /// <summary>
        /// Puts the skin back to opaque rendering with neutral add and multiply colours, full base
        /// alpha and full transparency, and gives the shadow its prefab alpha back. Clearing
        /// isFadeOut then cancels any running fade.
        /// </summary>
        public override void ResetColor()
        {
            if (skinRenderer.material != null)
            {
                ChangeOriginRenderState();
                SetAdditionalColor(Color.black);
                SetMulitpleColor(Color.white);
                if (skinRenderer.material.HasProperty("_BaseColor"))
                {
                    var defaultColor = skinRenderer.material.GetColor("_BaseColor");
                    skinRenderer.material.SetColor("_BaseColor", new Color(defaultColor.r, defaultColor.g, defaultColor.b, 1));
                }
                if (skinRenderer.material.HasProperty("_Transparency"))
                {
                    skinRenderer.material.SetFloat("_Transparency", 1);
                }
            }

            if (shadowSR != null)
            {
                shadowSR.color = new Color(shadowSR.color.r, shadowSR.color.g, shadowSR.color.b, shadowAlpha);
            }

            ResetColorWeapon();

            isFadeOut = false;

            ResetColorState();
        }

        public void SetElementType(int type)
        {
            if (effectPlayer != null)
            {
                effectPlayer.SetElementId(type);
            }
        }

        /// <summary>
        /// Creates the shadow only once. It is instantiated under this model, and its sprite's
        /// alpha and x scale become the baselines for the fade and the size calculation.
        /// </summary>
        public void SetShadow()
        {
            if (shadow == null)
            {
                string prefabPath = "Assets3D/Others/CharacterShadow";
                shadow = BaseModel.InitPrefab(prefabPath, transform, string.Empty);
                if (shadow != null)
                {
                    shadowSR = shadow.GetComponentInChildren<SpriteRenderer>();
                    if (shadowSR != null)
                    {
                        shadowAlpha = shadowSR.color.a;
                        defaultShadowScale = shadowSR.transform.localScale.x;
                    }
                }
            }
        }

        public void SetShadowScale(float scale)
        {
            this.shadowScale = scale;
        }

        /// <summary>
        /// ResetColor runs first, while the shadow still exists, so its alpha is restored before it
        /// is destroyed. A later SetShadow then builds a fresh shadow and reads its baselines
        /// again.
        /// </summary>
        public void Refresh()
        {
            ResetColor();

            if (shadowSR != null)
            {
                shadowSR.sprite = null;
                shadowSR = null;
            }

            if (shadow != null)
            {
                GameObject.Destroy(shadow);
                shadow = null;
            }

            ResetMotionSpeed();

            if (effectPlayer != null)
            {
                effectPlayer.Refresh();
            }
        }

        /// <summary>
        /// A speed of 0 is ignored. While paused, only the base speed changes and afterimages keep
        /// their ratio.
        /// </summary>
        public override void ChangeMotionSpeed(float speed)
        {
            if (speed == 0)
            {
                return;
            }

            base.ChangeMotionSpeed(speed);

            if (isPausingAnimation)
            {
                return;
            }

            ChangeAfterimageAnimationSpeedRatio(speed);
        }

        /// <summary>
        /// Acts only when a speed change is in effect. Afterimages are left alone while paused.
        /// </summary>
        public override void ResetMotionSpeed()
        {
            if (!isChangeAnimationSpeed)
            {
                return;
            }

            base.ResetMotionSpeed();

            if (isPausingAnimation)
            {
                return;
            }

            ResetAfterimageAnimationSpeedRatio();
        }

        /// <summary>
        /// Shows the model and re-enables dynamic bones. The inner check makes a repeat call while
        /// visible leave the renderers and weapons unchanged.
        /// </summary>
        public virtual void Appear()
        {
            AppearModel();
            ActiveDynamicBones();
        }

        private void AppearModel()
        {
            if (skinRenderer != null)
            {
                // Skin, shadow and weapons are shown together only on a hidden-to-visible change.
                if (!skinRenderer.enabled)
                {
                    skinRenderer.enabled = true;
                    if (shadowSR != null)
                    {
                        shadowSR.enabled = true;
                    }
                    AppearWeapon();
                }
            }
        }

        /// <summary>
        /// Called by Update at the end of a fade as well as directly. It clears afterimages, hides
        /// skin, shadow and weapons, and disables dynamic bones.
        /// </summary>
        public void Disappear()
        {
            ClearAfterImage();
            DisappearModel();
            InactiveDynamicBones();
            ResetAnimatorCullingMode(false);
        }

        private void DisappearModel()
        {
            if (skinRenderer != null)
            {
                if (skinRenderer.enabled)
                {
                    skinRenderer.enabled = false;
                    if (shadowSR != null)
                    {
                        shadowSR.enabled = false;
                    }
                    DisappearWeapon();
                }
            }
        }

        public void Scaling(float scale)
        {
        }

        /// <summary>
        /// Uses the vector's x and y as a direction on the horizontal x–z plane, and z is ignored.
        /// For example, (1, 0) faces +x. A zero vector is skipped, because LookRotation needs a
        /// non-zero direction.
        /// </summary>
        public void Rotate(Vector3 direction)
        {
            if (direction != Vector3.zero)
            {
                transform.localRotation = Quaternion.LookRotation(new Vector3(direction.x, 0, direction.y));
            }
        }

        public void ChangeAlpha(float a)
        {
        }

        public void ResetPosition()
        {
            transform.localPosition = Vector3.zero;
        }

        public void UpdateEnd()
        {
            UpdateAfterimage();
        }

        public void Idle(int dir)
        {
            ResetAnimatorCullingMode(false);
            PlayAnimation("Idle");
        }

        public void Walk(int dir)
        {
            // Walking plays the same Run state.
            Run(dir);
        }

        public void Run(int dir)
        {
            ResetAnimatorCullingMode(false);
            effectPlayer.StayMotionEffect();
            PlayAnimation("Run");
        }

        public void Surround(int dir)
        {
        }

        public void AttackReady(int dir)
        {
        }

        /// <summary>
        /// The Animator state is "Attack" plus the number. For example, num 2 plays "Attack2".
        /// </summary>
        public void Attack(int num, int dir)
        {
            ResetAnimatorCullingMode(false);
            effectPlayer.StayMotionEffect();
            PlayAnimation("Attack" + num);
        }

        /// <summary>
        /// Motion effects are kept only on the first stage (num 1). An effect id of 0 is logged as
        /// an error, but the attack still plays.
        /// </summary>
        public void SpAttack(int motionId, int effectId, int num)
        {
            ResetAnimatorCullingMode(false);
            SetSpMotionId(motionId);
            if (num == 1)
            {
                effectPlayer.StayMotionEffect();
            }
            SetSpMotionId(motionId);
            if (effectPlayer != null)
            {
                effectPlayer.SetSpecialAttackEffectId(effectId);
                if (effectId == 0)
                {
                    Debug.LogError("Special attack effect id is zero. Character name : " + gameObject.name + " Motion id : " + motionId);
                }
            }
            PlayAnimation("SpAttack" + num);
        }

        public void WaitAttack(float duration)
        {
            PlayAnimation("Charge");
        }

        public void WaitSpAttack(int motionId, int effectId, float duration)
        {
            ResetAnimatorCullingMode(false);
            SetSpMotionId(motionId);
            if (effectPlayer != null)
            {
                effectPlayer.SetSpecialAttackEffectId(effectId);
            }
            PlayAnimation("Charge");
        }

        /// <summary>
        /// A negative duration does nothing. The charge effect's speed stretches its 0.5 s over the
        /// wait. For example, a 2 s wait gives speed 0.25.
        /// </summary>
        public void WaitSkill(int motionId, int effectId, float duration)
        {
            if (duration < 0)
            {
                return;
            }
            float chargeEffectTime = 0.5f;
            float speed = chargeEffectTime / duration;

            StopMotionEffect();
            StopMotionSound();

            if (effectPlayer != null)
            {
                effectPlayer.SetSkillEffectId(effectId);
            }
            ChargeEffect("eff_a_charge_skill01", speed);
            SetSkillMotionId(motionId);

            PlayAnimation("PrepareSkill");

            // Skill afterimages are created only while the settings report that energy saving is
            // not allowed.
            if (!Settings.SharedInstance().AllowedEnegySave())
            {
                CreateAfterimageBySkill(effectId);
            }
        }

        private void ChargeEffect(string effectName, float speed)
        {
            // An empty effect name skips playing.
            if (effectName != string.Empty)
            {
                effectPlayer.PlayEffect(effectName, -1, speed, false);
            }
        }

        /// <summary>
        /// Current motion effects and sounds stop before the new skill effect id and motion id are
        /// set, so nothing from the previous motion carries over. An id of 0 is logged but still
        /// played.
        /// </summary>
        public void Skill(int motionId, int effectId, int num, int dir)
        {
            StopMotionEffect();
            StopMotionSound();

            if (effectPlayer != null)
            {
                effectPlayer.SetSkillEffectId(effectId);
                if (effectId == 0)
                {
                    Debug.LogError("Skill effect id is zero. Character name : " + gameObject.name + " Motion id : " + motionId);
                }
            }

            SetSkillMotionId(motionId);
            PlayAnimation("Skill" + num);
        }

        /// <summary>
        /// Dead and the damage, stun, guard-break and blow states all stop the current motion
        /// effects and sounds first. Dodge and Guard instead keep them through StayMotionEffect.
        /// </summary>
        public void Dead(int dir)
        {
            StopMotionEffect();
            StopMotionSound();
            PlayAnimation("Dead");
        }

        public void Damage(int dir)
        {
            StopMotionEffect();
            StopMotionSound();
            PlayAnimation("Damage");
        }

        public void DamageBack(int dir)
        {
            StopMotionEffect();
            StopMotionSound();
            PlayAnimation("DamageBack");
        }

        public void DamageTwist(int dir)
        {
            StopMotionEffect();
            StopMotionSound();
            PlayAnimation("DamageTwist");
        }

        public virtual void DamageLarge(int dir)
        {
            StopMotionEffect();
            StopMotionSound();
            PlayAnimation("Damage_L");
        }

        public virtual void DamageBackLarge(int dir)
        {
            StopMotionEffect();
            StopMotionSound();
            PlayAnimation("Back_L");
        }

        public void Stan(int dir)
        {
            StopMotionEffect();
            StopMotionSound();
            PlayAnimation("Stan");
        }

        public void Dodge(int dir)
        {
            // Dodge also flashes the model with an extra colour under the Dodge priority.
            ChangeAdditionalColor(flashColor, 0, FLASH_COLOR_FADE_DURATION, ChangedColorPriority.Dodge);
            effectPlayer.StayMotionEffect();
            PlayAnimation("Dodge");
        }

        public void Guard(int dir)
        {
            effectPlayer.StayMotionEffect();
            PlayAnimation("Guard");
        }

        public void Guarding(int dir)
        {
            StopMotionEffect();
            StopMotionSound();
            PlayAnimation("Guarding");
        }

        public void GuardBreak(int dir)
        {
            StopMotionEffect();
            StopMotionSound();
            PlayAnimation("GuardBreak");
        }

        public void GuardBreakEnd(int dir)
        {
            PlayAnimation("GuardBreakEnd");
        }

        public void Switch()
        {
            PlayAnimation("Switch");
        }

        public void BlowStart(int dir)
        {
            StopMotionEffect();
            StopMotionSound();
            PlayAnimation("BlowStart");
        }

        public void BlowingUp(int dir)
        {
            StopMotionEffect();
            StopMotionSound();
            PlayAnimation("BlowingUp");
        }

        public void BlowingDown(int dir)
        {
            StopMotionEffect();
            StopMotionSound();
            PlayAnimation("BlowingDown");
        }

        public void BlowingRotation(int dir)
        {
            StopMotionEffect();
            StopMotionSound();
            PlayAnimation("BlowingRotation");
        }

        public void BlowingTwist1(int dir)
        {
            StopMotionEffect();
            StopMotionSound();
            PlayAnimation("BlowingTwist1");
        }

        public void BlowingTwist2(int dir)
        {
            StopMotionEffect();
            StopMotionSound();
            PlayAnimation("BlowingTwist2");
        }

        public void BlowingPin(int dir)
        {
            StopMotionEffect();
            StopMotionSound();
            PlayAnimation("BlowingPin");
        }

        public void BlowEnd(int dir)
        {
            StopMotionEffect();
            StopMotionSound();
            PlayAnimation("BlowEnd");
        }

        public void Stand(int dir)
        {
            PlayAnimation("Stand");
        }

        public void Standby()
        {
            PlayAnimation("Standby");
        }

        public void Emotion()
        {
            PlayAnimation("Emotion");
        }

        public void Falter()
        {
            PlayAnimation("Falter");
        }

        public void Lying()
        {
            PlayAnimation("Lying");
        }

        public void Rolling()
        {
            PlayAnimation("Rolling");
        }

        /// <summary>
        /// The personality parameter is set before the state plays, so the state starts with the
        /// new value. The same order holds in StandbyLeft, StandbyRight and GachaMotion.
        /// </summary>
        public void StandbyCenter(int personality)
        {
            SetPersonalityId(personality);
            PlayAnimation("StandbyCenter");
        }

        public void StandbyLeft(int personality)
        {
            SetPersonalityId(personality);
            PlayAnimation("StandbyLeft");
        }

        public void StandbyRight(int personality)
        {
            SetPersonalityId(personality);
            PlayAnimation("StandbyRight");
        }

        public void GachaMotion(int personality)
        {
            SetPersonalityId(personality);
            PlayAnimation("Gacha");
        }

        public void HomeEmotion()
        {
            PlayAnimation("HomeEmotion");
        }

        public void HomeEmotion2()
        {
            PlayAnimation("HomeEmotion2");
        }

        public void HomeEmotion3()
        {
            PlayAnimation("HomeEmotion3");
        }

        /// <summary>
        /// The Performance entry points reuse the normal motion methods with direction 0.
        /// </summary>
        public override void PerformanceIdle()
        {
            Idle(0);
        }

        public override void PerformanceRun()
        {
            Run(0);
        }

        public override void PerformanceBlowStart()
        {
            BlowStart(0);
        }

        public override void PerformanceBlowEnd()
        {
            BlowEnd(0);
        }

        public override void PerformanceLying()
        {
            Lying();
        }

        /// <summary>
        /// Base cleanup always runs. When GameMain.IsQuit is set, the rest is skipped. Otherwise
        /// the skin material is destroyed, because reading Renderer.material gives this renderer
        /// its own material instance.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();

            if (GameMain.IsQuit)
            {
                return;
            }

            if (skinRenderer != null)
            {
                GameObject.Destroy(skinRenderer.material);
                skinRenderer = null;
            }

            ClearAfterImage();
        }

        /// <summary>
        /// The trigger methods do nothing while disableMotionEffectEvent is set, and otherwise pass
        /// through to the afterimage actions.
        /// </summary>
        public override void TriggerPlayAfterimageDelay(int number, int delay, float aliveDuration)
        {
            if (disableMotionEffectEvent)
            {
                return;
            }
            PlayAfterImageDelayAction(number, delay, aliveDuration);
        }

        public override void TriggerPlayAfterimageSync(float forward, float left, float up, float angle, float aliveDuration)
        {
            if (disableMotionEffectEvent)
            {
                return;
            }
            PlayAfterImageSyncAction(forward, left, up, angle, aliveDuration);
        }

        public override void TriggerPlayAfterimageFreeze(float aliveDuration)
        {
            if (disableMotionEffectEvent)
            {
                return;
            }
            PlayAfterImageFreezeAction(aliveDuration);
        }

        #region 残像
        /// <summary>
        /// Every afterimage hook is empty here. Without an override, the calls from WaitSkill,
        /// pause and resume, speed changes, Disappear, UpdateEnd and OnDestroy have no afterimage
        /// effect.
        /// </summary>
        protected virtual void CreateAfterimageBySkill(int effectId)
        {
        }

        public virtual void CreateAfterimages(int num)
        {
        }

        protected virtual void PlayAfterImageDelayAction(int number, int delayFrame, float actDuration)
        {
        }

        protected virtual void PlayAfterImageFreezeAction(float actDuration)
        {
        }

        protected virtual void PlayAfterImageSyncAction(float forward, float left, float up, float angle, float actDuration)
        {
        }

        protected virtual void PauseAfterimageAnimation()
        {
        }

        protected virtual void ResumeAfterimageAnimation()
        {
        }

        protected virtual void ChangeAfterimageAnimationSpeed(float animationSpeed)
        {
        }

        protected virtual void ChangeAfterimageAnimationSpeedRatio(float ratio)
        {
        }

        protected virtual void ResetAfterimageAnimationSpeedRatio()
        {
        }

        protected virtual void UpdateAfterimage()
        {
        }

        protected virtual void ClearAfterImage()
        {
        }
        #endregion

        #region 武器
        /// <summary>
        /// Both EquipWeapon overloads are empty here. The weapon hooks below receive every skin
        /// colour, transparency, render-state, appear and disappear change, so an override keeps
        /// the weapon matching the body.
        /// </summary>
        public virtual void EquipWeapon(int weaponId)
        {
        }

        public virtual void EquipWeapon(string weaponName)
        {
        }

        /* 武器系の各クラスでオーバーライドしてください */
        protected virtual void SetWeaponAddColor(Color color)
        {
        }

        protected virtual void SetWeaponMultiplyColor(Color color)
        {
        }

        protected virtual void SetWeaponTransparency(float transparency)
        {
        }

        protected virtual void SetWeaponSilhouetteColor(bool isEnemy)
        {
        }

        protected virtual void SetWeaponSillhouetteTransparency(float transparency)
        {
        }

        protected virtual void ChangeWeaponFadeOutRenderState()
        {
        }

        protected virtual void ClearWeapons()
        {
        }

        protected virtual void ResetColorWeapon()
        {
        }

        protected virtual void AppearWeapon()
        {
        }

        protected virtual void DisappearWeapon()
        {
        }
        #endregion
    }
}
