/*
 * A building or turret on the map. It finds named child parts, splits its renderers into body,
 * debris and shadow, and gives the body one cloned material that carries the color, flashing,
 * shader-animation and transparency settings. Call Init first and CreateSharedMaterial after it;
 * until the clone exists, every material write is skipped. Update advances timed work on each
 * frame: additive color, a stand yaw and body pitch blended over a set time, and a fade-out.
 * Break, Collapse, Appear and Disappear switch which renderers are visible. ResetColor restores
 * the model to the state Init left it in.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Jalsato.Service.Noraneco.Map
{
public class BuildingModel : DynamicObjectModel
{
    /// <summary>
    /// Used only by GetPrefabPath; loading at run time goes through GetAssetBundlePath instead.
    /// </summary>
    public const string PREFAB_DIR_PATH = "Assets/AssetBundle/Buildings/";

    // 銃口位置
    private Transform _muzzle;
    /// <summary>
    /// Each part getter falls back to this model's own transform when InitParts found no child with
    /// that name. Callers therefore get a valid transform and never null.
    /// </summary>
    public Transform muzzle {
        get { return this._muzzle == null ? this.transform : this._muzzle; }
        protected set { this._muzzle = value; }
    }
    private Transform _top;
    public Transform top {
        get { return this._top == null ? this.transform : this._top; }
        protected set { this._top = value; }
    }
    private Transform _bottom;
    public Transform bottom {
        get { return this._bottom == null ? this.transform : this._bottom; }
        protected set { this._bottom = value; }
    }
    private Transform _center;
    public Transform center {
        get { return this._center == null ? this.transform : this._center; }
        protected set { this._center = value; }
    }
    private Transform _stand;
    public Transform stand {
        get { return this._stand == null ? this.transform : this._stand; }
        protected set { this._stand = value; }
    }
    private Transform _body;
    public Transform body {
        get { return this._body == null ? this.transform : this._body; }
        protected set { this._body = value; }
    }
    /// <summary>
    /// Rotation state for Update. A rotation starts from the current values and ends at the target
    /// ones. currentRotateDuration counts down from targetRotateDuration, and their ratio is the
    /// blend weight.
    /// </summary>
    private Quaternion currentDirection;
    private Quaternion targetDirection;
    private float currentFireAngle;
    private float targetFireAngle;
    private float currentRotateDuration;
    private float targetRotateDuration;
    private bool hasStand;
    private bool hasBody;
    private bool isRotateStand;
    private bool isRotateBody;

    protected const float DAMAGE_COLOR_DURATION = 0.4f;
    /// <summary>
    /// Additive tint shown on a hit for DAMAGE_COLOR_DURATION seconds.
    /// </summary>
    private Color damageColor = new Color(0.8f, 0f, 0f);

    /// <summary>
    /// A per-model clone made by CreateSharedMaterial. Every building-shader renderer points at it,
    /// so one SetFloat or SetColor changes them all. OnDestroy destroys it.
    /// </summary>
    protected Material renderSharedMaterial;
    protected Renderer[] renderers;
    /// <summary>
    /// Renderers with the building shader, excluding the child named "debris". Stays null if there
    /// are none.
    /// </summary>
    protected List<Renderer> bodyRenderers;
    private Renderer shadowRenderer;
    private Renderer debrisRenderer;
    /// <summary>
    /// True after Collapse, meaning the debris renderer replaces the body. Appear and Disappear
    /// read it to pick which renderers to toggle.
    /// </summary>
    private bool isDebris;

    // 当たり判定
    private List<Collider> colliders = new List<Collider>();

    private const float FADE_OUT_DURATION = 0.25f;
    /// <summary>
    /// Seconds left in the fade. Each frame the transparency is this value divided by
    /// FADE_OUT_DURATION.
    /// </summary>
    private float fadeOutWaitTime;
    private bool isFadeOut;

    // シェーダーアニメーションフラグ
    private bool initShaderAnimationFlag = true;

    /// <summary>
    /// Set at the end of Init. Update does nothing until then, and a second Init returns early, so
    /// parts, renderers, colliders and the EffectPlayer are set up only once.
    /// </summary>
    protected bool isInitialized;

    public BuildingModel() {}

    //---------------------------------------------------

    public static string GetPrefabPath(string modelName) {
        return PREFAB_DIR_PATH + modelName + ".prefab";
    }

    public static string GetAssetBundlePath(string modelName) {
        return "buildings/" + modelName + ".unity3d";
    }

    //---------------------------------------------------

    // タイトルシーンでロードされたアセットから指定されたmodelNameのアセットを取得する
    public static void LoadBuildingAsset(string modelName, out GameObject asset)
    {
        // Reads a bundle loaded earlier from "buildings/<modelName>.unity3d" under the asset name
        // modelName. asset is whatever AssetLoader returns for it.
        asset = AssetLoader.GetLoadedAsset<GameObject>(BuildingModel.GetAssetBundlePath(modelName), modelName, null);
    }

    public static bool IsBuildingModelShaderName(string shaderName) {
        return shaderName == "Noraneco/Building";
    }

    //---------------------------------------------------

    public override void Update()
    {
        if(!isInitialized || isPausingAnimation) {
            return;
        }
        // Every timer below counts in this scaled time, so changing the animation speed ratio also
        // speeds up or slows down turning and fading.
        float delta = Time.deltaTime * animationSpeedRatio;

        UpdateAdditionalColor(delta);

        // 回転
        if(currentRotateDuration > 0) {
            // The rotation weight is remaining/total. It starts at 1, which gives the start pose,
            // and falls to 0, which gives the target. For example, with 0.5 s total and 0.2 s
            // gone, the weight is 0.3/0.5 = 0.6.
            currentRotateDuration -= delta;
            if(currentRotateDuration > 0) {
                if(isRotateStand) {
                    // The arguments are reversed (target, current) because the weight falls from 1
                    // to 0. This makes the stand move from its old heading toward the new one.
                    stand.rotation = Quaternion.Lerp(targetDirection, currentDirection, currentRotateDuration / targetRotateDuration);
                }
                if(isRotateBody) {
                    Vector3 angle = body.localEulerAngles;
                    // Targets are 360 minus a pitch of 0.01–80, so a start angle of 0 is changed
                    // to 360. The blend then runs, for example, 360→330 and not the long way
                    // 0→330.
                    if(currentFireAngle == 0) {
                        currentFireAngle = 360;
                    }
                    angle.x = Mathf.Lerp(targetFireAngle, currentFireAngle, currentRotateDuration / targetRotateDuration);
                    body.localEulerAngles = angle;
                }
            } else {
                // When time runs out the target is set exactly and the flags are cleared. Rounding
                // in the last frame's blend never leaves a residue.
                if(isRotateStand) {
                    stand.rotation = targetDirection;
                    isRotateStand = false;
                }
                if(isRotateBody) {
                    Vector3 angle = body.localEulerAngles;
                    angle.x = targetFireAngle;
                    body.localEulerAngles = angle;
                    isRotateBody = false;
                }
            }
        }

        // フェードアウト
        if(isFadeOut) {
            // Fades from 1 to 0. For example, 0.1 s into the 0.25 s fade, 0.15/0.25 = 0.6. When
            // time is up it is set to exactly 0 and stops.
            this.fadeOutWaitTime -= delta;
            if(this.fadeOutWaitTime > 0) {
                float rate = this.fadeOutWaitTime / FADE_OUT_DURATION;
                float transparency = Mathf.Lerp(0.0f, 1.0f, rate);
                this.SetTransparency(transparency);
            } else {
                this.SetTransparency(0.0f);
                this.isFadeOut = false;
            }
        }
    }

    // レンダーキュー設定
    public void SetRenderQueue(int queue)
    {
        // Writes the queue onto each body and debris renderer's shared material. After
        // CreateSharedMaterial that is the per-model clone, so it overrides the 2410 set there.
        if(this.bodyRenderers != null) {
            for(int ii = 0;ii < this.bodyRenderers.Count;ii++) {
                if(bodyRenderers[ii].sharedMaterial != null) {
                    bodyRenderers[ii].sharedMaterial.renderQueue = queue;
                }
            }
        }
        if(this.debrisRenderer != null) {
            if(this.debrisRenderer.sharedMaterial != null) {
                this.debrisRenderer.sharedMaterial.renderQueue = queue;
            }
        }
    }

    //---------------------------------------------------

    private void InitParts()
    {
        this.hasStand = false;
        this.hasBody = false;

        // GetComponentsInChildren also includes this object's own transform, so the root can match
        // a part name too.
        var childTrans = GetComponentsInChildren<Transform>();
        if(childTrans == null) return;
        // The loop runs backward, so if two children share a name, the one nearest the start of
        // the array is assigned last and wins.
        for(int ii = childTrans.Length - 1;ii >= 0;ii--) {
            if(childTrans[ii].name == "head") {
                this.top = childTrans[ii];
            } else if(childTrans[ii].name == "bottom") {
                this.bottom = childTrans[ii];
            } else if(childTrans[ii].name == "center") {
                this.center = childTrans[ii];
            } else if(childTrans[ii].name == "stand") {
                this.stand = childTrans[ii];
                this.hasStand = true;
            } else if(childTrans[ii].name == "body") {
                this.body = childTrans[ii];
                this.hasBody = true;
            } else if(childTrans[ii].name == "muzzle") {
                this.muzzle = childTrans[ii];
            }
        }
    }

    /// <summary>
    /// _AddColor lives on the shared clone. Writing it tints every body renderer at once. Black is
    /// used as the neutral value in ResetColor.
    /// </summary>
    protected override void SetAdditionalColor(Color color)
    {
        if(renderSharedMaterial != null) {
            this.renderSharedMaterial.SetColor("_AddColor", color);
        }
    }

    private void SetFlashingState(bool isFlashing)
    {
        float value = (isFlashing ? 1f : 0f);
        string propertyName = "_Flashing";
        SetFloatOfRenderMaterial(propertyName, value);
    }

    private void SetShaderAnimationState(bool isPlay)
    {
        float value = (isPlay ? 1f : 0f);
        string propertyName = "_PlayAnimation";
        SetFloatOfRenderMaterial(propertyName, value);
    }

    private void SetTransparency(float transparency)
    {
        SetFloatOfRenderMaterial("_Transparency", transparency);
    }

    public void UseVetertexColor(bool use) {
        SetFloatOfRenderMaterial("_UseVertexColor", (use ? 1 : 0));
    }

    /// <summary>
    /// Every shader toggle goes through here. The write is skipped while the shared clone is null,
    /// i.e. before CreateSharedMaterial.
    /// </summary>
    private void SetFloatOfRenderMaterial(string propertyName, float setValue)
    {
        if(renderSharedMaterial != null) {
            renderSharedMaterial.SetFloat(propertyName, setValue);
        }
    }

    //---------------------------------------------------

    public virtual void Init() {
        // Order matters: parts first, then animator and animation state, then renderers. The
        // EffectPlayer is added only once, because a repeat call returns above.
        if(isInitialized) {
            return;
        }

        InitParts();

        modelAnimator = GetComponent<Animator>();
        InitAnimationState();

        InitRenderers();

        effectPlayer = this.gameObject.AddComponent<EffectPlayer>();
        effectPlayer.Init(this.gameObject, this);

        FindHasColliders();

        isDebris = false;

        isInitialized = true;
    }

    // レンダラーの初期化
    protected void InitRenderers()
    {
        // Sorts renderers by shader name. Those with a null material or shader are ignored.
        // Repeated calls add the body renderers to the list again.
        renderers = GetComponentsInChildren<Renderer>();
        if(renderers != null) {
            for(int ii = 0;ii < renderers.Length;ii++) {
                if(renderers[ii].sharedMaterial != null
                   && renderers[ii].sharedMaterial.shader != null) {
                    if(IsBuildingModelShaderName(renderers[ii].sharedMaterial.shader.name)) {
                        // The debris mesh starts hidden and is shown only by Collapse or by Appear
                        // after a collapse.
                        if(renderers[ii].gameObject.name == "debris") {
                            debrisRenderer = renderers[ii];
                            debrisRenderer.enabled = false;
                        } else {
                            if(bodyRenderers == null) {
                                bodyRenderers = new List<Renderer>();
                            }
                            bodyRenderers.Add(renderers[ii]);
                        }
                    } else if(renderers[ii].sharedMaterial.shader.name == "Noraneco/VertexColorAlpha") {
                        // If several renderers use this shader, the last one in the array is kept.
                        shadowRenderer = renderers[ii];
                    }
                }
            }
        }
    }

    // 次第に薄くして消す
    public override void FadeOutColor()
    {
        // Restarts the fade from fully visible even if one is already running. The shadow is
        // hidden at once, not faded; ResetColor shows it again.
        this.fadeOutWaitTime = FADE_OUT_DURATION;
        // 影も消しておく
        if(shadowRenderer != null) {
            shadowRenderer.enabled = false;
        }
        isFadeOut = true;
    }


    // マテリアルを共有材質化する
    public void CreateSharedMaterial()
    {
        // Depends on the renderers array filled by Init; if it is called first, it does nothing.
        // Only the first building-shader material is cloned. Every such renderer is then pointed
        // at the clone, even if its original material was different.
        if(this.renderers != null) {
            for(int ii = 0;ii < this.renderers.Length;ii++) {
                if(renderers[ii].sharedMaterial != null
                   && renderers[ii].sharedMaterial.shader != null) {
                    if(IsBuildingModelShaderName(renderers[ii].sharedMaterial.shader.name)) {
                        // 共有マテリアルはモデル1つにつき1つを参照させる
                        if(this.renderSharedMaterial == null) {
                            // Cloning keeps the change off the asset's material, which other
                            // instances share.
                            this.renderSharedMaterial = new Material(renderers[ii].sharedMaterial);
                        }
                        renderers[ii].sharedMaterial = renderSharedMaterial;
                        renderSharedMaterial.renderQueue = 2410;
                        // Stores the _PlayAnimation value found on the material, so ResetColor can
                        // restore it after Break turns it off.
                        initShaderAnimationFlag = (renderSharedMaterial.GetFloat("_PlayAnimation") != 0);
                    }
                }
            }
        }
    }

    // シェーダーでのアニメーションを再生する
    public void PlayShaderAnimation(bool isPlay)
    {
        SetShaderAnimationState(isPlay);
    }

    private void FindHasColliders()
    {
        var foundColliders = gameObject.GetComponentsInChildren<Collider>();
        if(foundColliders != null) {
            colliders.AddRange(foundColliders);
        }
    }

    // turning
    public void Turning(Vector3 direction, float fireAngle, float changeTime)
    {
        // Both timers are reset even when direction is zero. A rotation already in progress then
        // continues toward its old target over the new duration.
        currentRotateDuration = changeTime;
        targetRotateDuration = changeTime;

        if(direction != Vector3.zero) {
            if(hasStand) {
                // Uses the 2D direction's x and y as world x and z, so the stand turns only about
                // the vertical axis.
                Vector3 turretPos =  new Vector3(direction.x, 0, direction.y);
                targetDirection = Quaternion.LookRotation(turretPos);
                currentDirection = stand.rotation;
                isRotateStand = true;
            }
            if(hasBody) {
                // For example, fireAngle 50 becomes 30, the clamp keeps it at 30, and the target
                // is 360 − 30 = 330. Input at or below 20 gives 0.01, and input at or above 100
                // gives 80.
                fireAngle -= 20.0f; // 各モデルの向きに起因することなので決定打とは言いづらいが、一応調整
                fireAngle = Mathf.Clamp(fireAngle, 0.01f, 80.0f); // 0度よりちょっと上を見るようにクランプ
                // The pitch is stored as 360 minus the angle, so a larger fireAngle lowers the
                // local x Euler angle.
                targetFireAngle = 360.0f - fireAngle;
                currentFireAngle = body.localEulerAngles.x;
                isRotateBody = true;
            }
        }

        // 特殊な回転をする可能性もあるので、durationは弄らない
        if(currentRotateDuration <= 0) {
            // A changeTime of zero or less sets the target pose at once. Update then never enters
            // its blending branch.
            if(isRotateStand) {
                stand.rotation = targetDirection;
                isRotateStand = false;
            }
            if(isRotateBody) {
                Vector3 angle = body.localEulerAngles;
                angle.x = targetFireAngle;
                body.localEulerAngles = angle;
                isRotateBody = false;
            }
        }
    }

    // 壊れる
    public virtual void Break()
    {
        // Turns off shader animation and flashing on the shared material. ResetColor turns shader
        // animation back on if the material had it on at creation.
        StopMotionEffect();
        StopMotionSound();
        PlayAnimation("Broken");

        SetShaderAnimationState(false);
        SetFlashingState(false);
    }

    // 崩壊
    public void Collapse()
    {
        // Disabling the Animator freezes the pose. ResetColor enables it again and swaps the
        // debris back for the body.
        StopMotionEffect();
        StopMotionSound();
        // アニメーションを切る
        if(modelAnimator != null) {
            modelAnimator.enabled = false;
        }
        // がれきオブジェクトをオンにする
        if(debrisRenderer != null) {
            debrisRenderer.enabled = true;
        }
        // 自分をオフにする
        if(bodyRenderers != null) {
            foreach(var renderer in bodyRenderers) {
                renderer.enabled = false;
            }
        }
        isDebris = true;
    }

    public void Idle()
    {
        PlayAnimation("Idle");
    }
    public void Attack1()
    {
        PlayAnimation("Attack");
    }
    public void Attack2()
    {
        PlayAnimation("Attack2");
    }
    public void Attack3()
    {
        PlayAnimation("Attack3");
    }
    public virtual void Open()
    {
        PlayAnimation("Open");
    }
    public virtual void Close()
    {
        PlayAnimation("Close");
    }
    public virtual void Opened()
    {
        PlayAnimation("Opened");
    }
    public virtual void Closed()
    {
        PlayAnimation("Closed");
    }
    public void Rotation()
    {
        // Skips the trigger if the last one played was "Rotate", so repeated calls do not restart
        // the rotation animation.
        if(this.prevPlayedTrigger != "Rotate") {
            PlayAnimation("Rotate");
        }
    }

    public void Appear()
    {
        // Models with a debris renderer toggle only the body or only the debris, depending on
        // isDebris, plus the shadow. Models without one turn on every renderer they found.
        if(this.debrisRenderer != null) {
            if(isDebris) {
                if(debrisRenderer != null) {
                    debrisRenderer.enabled = true;
                }
            } else {
                if(bodyRenderers != null) {
                    foreach(var renderer in bodyRenderers) {
                        renderer.enabled = true;
                    }
                }
            }
            if(shadowRenderer != null) {
                shadowRenderer.enabled = true;
            }
        } else if(renderers != null) {
            for(int ii = renderers.Length - 1;ii >= 0;ii--) {
                if(!renderers[ii].enabled) {
                    renderers[ii].enabled = true;
                }
            }
        }
    }

    public void Disappear()
    {
        // Mirrors Appear: the same split on debrisRenderer and isDebris, with each renderer turned
        // off instead.
        if(this.debrisRenderer != null) {
            if(isDebris) {
                if(debrisRenderer != null) {
                    debrisRenderer.enabled = false;
                }
            } else {
                if(bodyRenderers != null) {
                    foreach(var renderer in bodyRenderers) {
                        renderer.enabled = false;
                    }
                }
            }
            if(shadowRenderer != null) {
                shadowRenderer.enabled = false;
            }
        } else if(renderers != null) {
            for(int ii = renderers.Length - 1;ii >= 0;ii--) {
                if(renderers[ii].enabled) {
                    renderers[ii].enabled = false;
                }
            }
        }

    }

    public void Refresh()
    {
        // ResetColor already returns the renderers, animator and material to their starting state;
        // the EffectPlayer is then reset if it exists.
        ResetColor();
        if(effectPlayer != null) {
            effectPlayer.Refresh();
        }
    }

    public override bool HasCollider()
    {
        // The list is filled once in Init. Before that, both checks return false.
        return (colliders != null && colliders.Count > 0);
    }

    public override bool HasThisCollider(Collider col)
    {
        return (colliders != null && colliders.Contains(col));
    }

    /// <summary>
    /// Head shares the top transform and Spine shares the center. Any other part id falls back to
    /// the model's root object.
    /// </summary>
    public override GameObject GetPartsObject(EffectParameter.PlayPartsId partsId)
    {
        switch(partsId) {
            case EffectParameter.PlayPartsId.Muzzle :
                return muzzle.gameObject;
            case EffectParameter.PlayPartsId.Top :
            case EffectParameter.PlayPartsId.Head :
                return top.gameObject;
            case EffectParameter.PlayPartsId.Center :
            case EffectParameter.PlayPartsId.Spine :
                return center.gameObject;
            case EffectParameter.PlayPartsId.Bottom :
                return bottom.gameObject;
            default :
                return this.gameObject;
        }
    }

    //---------------------------------------------


    public override void ChangeDamageColor()
    {
        // Asks for the damage tint at its own priority level. Update advances it through
        // UpdateAdditionalColor.
        ChangeAdditionalColor(damageColor, 0, DAMAGE_COLOR_DURATION, DynamicObjectModel.ChangedColorPriority.Damage);
    }

    public override void ResetColor()
    {
        // Undoes Collapse, Break and FadeOutColor in one step: animator on, debris off, body on,
        // shader animation restored, tint black, full opacity, shadow on, fade stopped.
        if(modelAnimator != null) {
            modelAnimator.enabled = true;
        }
        if(debrisRenderer != null) {
            debrisRenderer.enabled = false;
        }
        if(bodyRenderers != null) {
            foreach(Renderer renderer in bodyRenderers) {
                renderer.enabled = true;
            }
        }

        SetShaderAnimationState(initShaderAnimationFlag);
        SetAdditionalColor(Color.black);
        SetTransparency(1.0f);
        if(shadowRenderer != null) {
            shadowRenderer.enabled = true;
        }
        ResetColorState();
        isFadeOut = false;

        isDebris = false;
    }

    public override void OnDestroy() {
        base.OnDestroy();

        // The clone made in CreateSharedMaterial belongs to this model alone, so it is destroyed
        // here along with it.
        if(this.renderSharedMaterial != null) {
            Object.Destroy(this.renderSharedMaterial);
        }
        this.renderSharedMaterial = null;
    }

    /// <summary>
    /// A building has no run motion, so both performance states play Idle.
    /// </summary>
    public override void PerformanceIdle() {
        Idle();
    }

    public override void PerformanceRun() {
        Idle();
    }
}
}
