/*
 * Base for map models: shared static helpers that load or clone a prefab and classify asset names
 * by prefix, plus a set of empty virtual hooks for animation and color effects. Subclasses
 * override only the hooks they support. Callers can invoke any hook on any model without checking
 * its type, and an unsupported effect does nothing. The protected isDestroied flag is raised when
 * Unity destroys the component.
 */
using UnityEngine;

using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco.Map {
public abstract class BaseModel : MonoBehaviour {
    protected bool isDestroied;

    protected BaseModel() {}

    //-------------------------------------------
    // リソース読み込み用
    public static GameObject InitPrefab(string path, Transform parent, string name = "")
    {
        // Resources.Load searches the project's Resources folders. A path that finds nothing
        // returns null, and no instance is created.
        GameObject asset = Resources.Load<GameObject>(""+path);
        if(asset == null) return null;
        return InitAsset(asset, parent, name);
    }

    /// <summary>
    /// Returns null if the prefab is null or the clone fails. Otherwise it returns a clone with a
    /// reset local transform.
    /// </summary>
    public static GameObject InitAsset(GameObject prefab, Transform parent = null, string name = "")
    {
        if(prefab == null) return null;
        var instance = GameObject.Instantiate(prefab) as GameObject;
        if(instance == null) return null;
        // With no parent the clone stays at the scene root, and the local resets below then act in
        // world space.
        if(parent != null) {
            instance.transform.SetParent(parent);
        }
        // Null or empty name keeps the prefab's name, e.g. "tank(Clone)" becomes "tank".
        if(name == null || name == string.Empty) {
            instance.name = instance.name.Replace("(Clone)", string.Empty);
        } else {
            instance.name = name;
        }
        // Runs after SetParent so the clone sits exactly at the parent's origin, unscaled and
        // unrotated, whatever the parent's own transform is.
        instance.transform.localPosition = Vector3.zero;
        instance.transform.localScale = Vector3.one;
        instance.transform.localRotation = Quaternion.identity;

        return instance;
    }

    // マスタからアセット名を取得
    public static string GetAssetName(int assetId)
    {
        return MasterAsset.GetAssetNameById(assetId);
    }

    // マスタから関連アセット名を取得
    public static string GetReferenceName(int assetId)
    {
        return MasterAsset.GetReferenceNameById(assetId);
    }

    // humanアセットかどうか
    public static bool IsHumanAssetName(string assetName)
    {
        // The name must not be null, or StartsWith throws. The match is a plain prefix test, so
        // "cha_x" is true and "xcha_" is false.
        return assetName.StartsWith("cha_");
    }

    // str_アセットかどうか
    public static bool IsStrongEnemyAssetName(string assetName)
    {
        return assetName.StartsWith("str_");
    }

    // bos_かどうか
    public static bool IsHugeBossAssetName(string assetName)
    {
        return assetName.StartsWith("bos_");
    }

    // シルエット非表示
    public virtual void HideSilhouette() {}

    // アニメーション一時停止
    public virtual void PauseAnimation() {}

    // アニメーション再生
    public virtual void ResumeAnimation() {}

    // アニメーションの再生速度調整
    public virtual void ChangeAnimationSpeed(float speed) {}

    //---------------------------------------------
    // モデルの色変化用

    // ダメージ色に変化
    public virtual void ChangeDamageColor() {}

    // 次第に薄くして消すことができます
    public virtual void FadeOutColor() {}

    // 点滅
    public virtual void FlashColor() {}
    public virtual void FlashColor(Color color) {}
    public virtual void PlayBlink() {}
    public virtual void StopBlink() {}

    // 色リセット
    public virtual void ResetColor() {}

    public virtual void SetBuffColor(Color targetColor, float duration, bool isAdditional) {}

    //---------------------------------------------


    public virtual void Update() {}


    /// <summary>
    /// Overrides need to call base.OnDestroy, or isDestroied stays false.
    /// </summary>
    public virtual void OnDestroy() {
        isDestroied = true;
    }
}
}
