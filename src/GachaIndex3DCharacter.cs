/*
 * Displays a gacha result model, either a character or a weapon, with a reveal effect.
 * ChangeViewCharacter and ChangeViewWeapon record the model and its kind, then OnChange collects
 * the model's materials, flashes their _AddColor from white to black, plays the effect animator
 * and turns the character wrapper or the weapon root one full turn. The weapon wrapper also spins
 * endlessly, starting from Awake. OnDestroy cancels the tweens on every animated object.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ガチャ3Dオブジェクトマネージャー
/// </summary>
public class GachaIndex3DCharacter : MonoBehaviour
{
/// <summary>
/// キャラモデルのオブジェクト
/// </summary>
public GameObject charaWrapper;
/// <summary>
/// 武器のオブジェクト
/// </summary>
public GameObject weaponWrapper;

/// <summary>
/// エフェクトアニメーター
/// </summary>
public Animator effectAnimator;

/// <summary>
/// 現在表示しているModelオブジェクト
/// </summary>
private GameObject model;
/// <summary>
/// モデルのアニメーター
/// </summary>
private Animator charaAnimator;

/// <summary>
/// マテリアルリスト
/// </summary>
private List<Material> materialList = new List<Material>();

/// <summary>
/// 武器のオブジェクトのルート
/// </summary>
private GameObject weaponRoot;

/// <summary>
/// キャラかどうか
/// </summary>
private bool isCharacter = false;

/// <summary>
/// Awake
/// </summary>
public void Awake()
{
    // The idle weapon spin starts when the component wakes, whether or not any model is shown yet.
    setWeaponRotateIdle();
}

/// <summary>
/// オブジェクト破棄
/// </summary>
public void OnDestroy()
{
    // Stops every tween this component may have started, so none of them keeps driving these
    // objects after destruction.
    if (model != null) { LeanTween.cancel(model); }
    if (charaWrapper != null) { LeanTween.cancel(charaWrapper); }
    if (weaponRoot != null) { LeanTween.cancel(weaponRoot); }
    if (weaponWrapper != null) { LeanTween.cancel(weaponWrapper); }
}

/// <summary>
/// 表示の切り替え
/// </summary>
private void OnChange(float angle)
{
    // 破棄の場合を加味して配置
    if (model != null) { LeanTween.cancel(model); }
    // Cancelling first lets a new reveal restart cleanly while a previous one is still running;
    // the weapon wrapper's idle spin is left running.
    if (charaWrapper != null) { LeanTween.cancel(charaWrapper); }
    if (weaponRoot != null) { LeanTween.cancel(weaponRoot); }

    // setMaterialList rebuilds the list and sets each material to black, and the loop then sets
    // all of them to white, so the flash starts at full brightness.
    setMaterialList();
    for (int i=0;i <materialList.Count;i++)
    {
        Material material = materialList[i];
        setMaterialAddColor(Color.white, material);
    }

    // Over 0.5 s the add color eases from white to black; the null check skips updates once the
    // model has been destroyed mid-tween.
    LeanTween.value(model, Color.white, Color.black, 0.5f).setEase(LeanTweenType.easeInOutSine).setOnUpdate((Color val) =>
    {
        if(model != null)
        {
            for (int i = 0; i < materialList.Count; i++)
            {
                setMaterialAddColor(val, materialList[i]);
            }
        }
    });

    effectAnimator.Play("ShowStart", 0, 0f);

    // The angle is reset to zero first, so each reveal turns exactly the given angle (360) and
    // eases out over 0.75 s; characters turn via their wrapper, weapons via the root with
    // rotateAroundLocal.
    if (isCharacter)
    {
        charaWrapper.transform.localEulerAngles = Vector3.zero;
        LeanTween.rotateAround(charaWrapper, new Vector3(0, 1, 0), angle, 0.75f).setEase(LeanTweenType.easeOutExpo);
    }
    else
    {
        weaponRoot.transform.localEulerAngles = Vector3.zero;
        LeanTween.rotateAroundLocal(weaponRoot, new Vector3(0, 1, 0), angle, 0.75f).setEase(LeanTweenType.easeOutExpo);
    }
}

/// <summary>
/// キャラの表示を変更
/// </summary>
public void ChangeViewCharacter(GameObject charaModel)
{
    isCharacter = true;
    this.model = charaModel;
    materialList.Clear();
    this.model.SetActive(true);

    OnChange(360f);
}

public void ChangeViewWeapon(GameObject root, GameObject weaponModel)
{
    // weaponRoot must be set before OnChange, which rotates it, while weaponModel is the object
    // whose materials flash.
    weaponRoot = root;
    isCharacter = false;
    this.model = weaponModel;
    materialList.Clear();
    this.model.SetActive(true);

    OnChange(360f);
}

/// <summary>
/// 武器回転を行う
/// </summary>
private void setWeaponRotateIdle()
{
    LeanTween.cancel(weaponWrapper);
    // One full turn every 16 s at constant speed, repeating forever because setRepeat gets -1.
    LeanTween.rotateAround(weaponWrapper, new Vector3(0, 1, 0), 360f,16f).setEase(LeanTweenType.linear).setRepeat(-1);
}

/// <summary>
/// マテリアルリストの作成
/// </summary>
private void setMaterialList()
{
    // With no model an error is logged and the list is left as it was.
    if (model == null)
    {
        Debug.LogError("modal is null.");
        return;
    }
    materialList.Clear();
    var meshes = model.GetComponentsInChildren<MeshRenderer>();
    for (int i = 0; i < meshes.Length; i++)
    {
        // Renderer.material gives a per-renderer material instance, so add-color changes affect
        // only this model.
        materialList.Add(meshes[i].material);
    }

    // Every MeshRenderer is included, but only the first SkinnedMeshRenderer found.
    var skinMesh = model.GetComponentInChildren<SkinnedMeshRenderer>();
    if (skinMesh != null)
    {
        Material material = skinMesh.material;
        if (material != null)
        {
            materialList.Add(material);
        }
    }

    for (int i=0;i<materialList.Count;i++)
    {
        Material material = materialList[i];
        setMaterialAddColor(Color.black, material);
    }
}

private void setMaterialAddColor(Color addColor, Material material)
{
    // Every add-color change goes through this one shader property name.
    material.SetColor("_AddColor", addColor);
}
}
