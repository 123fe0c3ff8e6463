/*
 * Drives one storyboard character slot that shows either a normal portrait, a body and a face
 * image, or a hologram version, with the Set methods leaving exactly one of them active.
 * Initialize makes both transparent and shows the normal holder. Slide and Fade start LeanTween
 * transitions on the normal portrait and return the tween through a ref parameter. Focus and
 * UnFocus tint both versions bright or dim.
 */
using UnityEngine;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
/// <summary>
/// キャラ立ち絵にバインドさせるコンポーネント。
/// </summary>
public class StoryboardCharacter : MonoBehaviour
{
public UIImage normalCharacter;
public UIImage normalCharacterFace;
public RectTransform normalCharacterHolder;
public HologramCharacterWidget holoCharacter;
public Transform holoCharacterHolder;

/// <summary>
/// Set by Initialize and read when placing the face sprite.
/// </summary>
private bool isLeftCharacter = true;

/// <summary>
/// Alpha 0 hides the image while RGB stays white, so raising only alpha shows the sprite untinted.
/// </summary>
private static readonly Color transparentWhite = new Color(1.0f, 1.0f, 1.0f, 0.0f);
private static readonly Color emptyColor = new Color(0, 0, 0, 0);
/// <summary>
/// Hologram tints for the focused and unfocused states, given as 0-255 channels and converted to
/// Color.
/// </summary>
private static readonly Color holoEnabledColor = new Color32(169, 209, 219, 0xff);
private static readonly Color holoDisabledColor = new Color32(63, 77, 81, 0xff);

public void Initialize(bool leftCharacter)
{
    this.isLeftCharacter = leftCharacter;

    // Set transparent
    SetCharacterColor(transparentWhite);
    SetHoloCharacterColor(transparentWhite);

    // Character gameObject is activated by default
    normalCharacterHolder.gameObject.SetActive(true);
    holoCharacter.gameObject.SetActive(false);
}

public void Slide(
    ref LTDescr transition,
    Vector2 startPos,
    Vector2 endPos,
    float duration)
{
    // Durations come in milliseconds and are converted to seconds for LeanTween, e.g. 500 becomes
    // 0.5 s.
    duration = duration / 1000.0f;
    // Jumps to the start first so the tween begins from a known point; onComplete snaps exactly to
    // endPos.
    normalCharacterHolder.anchoredPosition = startPos;
    transition = LeanTween.value(normalCharacterHolder.gameObject, startPos, endPos, duration)
                    .setOnUpdateVector2((Vector2 pos) =>
                            {
                                normalCharacterHolder.anchoredPosition = pos;
                            })
                    .setOnComplete(() =>
                            {
                                normalCharacterHolder.anchoredPosition = endPos;
                            });
}

public void Fade(
    ref LTDescr transition,
    Color startColor,
    Color endColor,
    float duration,
    Vector2 startPos)
{
    // Fade also places the holder at startPos but never moves it; body and face always share the
    // same color.
    duration = duration / 1000.0f;
    normalCharacterHolder.anchoredPosition = startPos;
    normalCharacter.color = startColor;
    normalCharacterFace.color = startColor;
    // This tween is attached to this component's GameObject, not to the holder as in Slide.
    transition = LeanTween.value(gameObject, startColor, endColor, duration)
                    .setOnUpdateColor((Color newColor) =>
                            {
                                normalCharacter.color = newColor;
                                normalCharacterFace.color = newColor;
                            })
                    .setOnComplete(() =>
                            {
                                normalCharacter.color = endColor;
                                normalCharacterFace.color = endColor;
                            });
}

public void SetHoloCharacter(Sprite characterSprite, Vector2 faceOffset, Sprite faceSprite = null)
{
    // With no face sprite the face is made transparent and hidden.
    if (faceSprite == null)
    {
        holoCharacter.face.color = emptyColor;
        holoCharacter.face.gameObject.SetActive(false);
    }
    else
    {
        if (isLeftCharacter)
        {
            holoCharacter.face.rectTransform.anchoredPosition =
                new Vector2(faceOffset.x, faceOffset.y);
        }
        else
        {
            holoCharacter.face.rectTransform.anchoredPosition =
                new Vector2(faceOffset.x, faceOffset.y);
        }

        holoCharacter.face.gameObject.SetActive(true);
        holoCharacter.face.sprite = faceSprite;
    }

    // The base and the mask both receive the body sprite.
    holoCharacter.baseCharacter.sprite = characterSprite;
    holoCharacter.mask.sprite = characterSprite;

    // Turning the hologram on and the normal holder off keeps only one version visible.
    holoCharacter.gameObject.SetActive(true);
    // Diable normal character
    normalCharacterHolder.gameObject.SetActive(false);
}

public void SetCharacter(Sprite characterSprite, Vector2 faceOffset, Sprite faceSprite = null)
{
    if (faceSprite == null)
    {
        // With no face sprite the face is made transparent and hidden.
        normalCharacterFace.color = emptyColor;
        normalCharacterFace.gameObject.SetActive(false);
    }
    else
    {
        normalCharacterFace.gameObject.SetActive(true);

        if (isLeftCharacter)
        {
            normalCharacterFace.rectTransform.anchoredPosition =
                new Vector2(faceOffset.x, faceOffset.y);
        }
        else
        {
            normalCharacterFace.rectTransform.anchoredPosition =
                new Vector2(faceOffset.x, faceOffset.y);
        }
    }

    normalCharacter.sprite = characterSprite;
    // Assigned even when null, so a face left from an earlier call is cleared.
    normalCharacterFace.sprite = faceSprite;
    normalCharacter.gameObject.SetActive(true);
    normalCharacterHolder.gameObject.SetActive(true);
    //Disable holo character
    holoCharacter.gameObject.SetActive(false);
}

public void Disable()
{
    // Only the normal portrait is cleared and hidden; the hologram object keeps its current state.
    normalCharacter.sprite = null;
    normalCharacter.color = emptyColor;
    normalCharacterHolder.gameObject.SetActive(false);

    normalCharacterFace.sprite = null;
    normalCharacterFace.gameObject.SetActive(false);
    normalCharacterFace.color = emptyColor;
}

public void Focus()
{
    // Only colors change here; which version is active stays as it was.
    holoCharacter.baseCharacter.color = holoEnabledColor;
    holoCharacter.face.color = holoEnabledColor;

    normalCharacter.color = Color.white;
    normalCharacterFace.color = Color.white;

}

public void UnFocus()
{
    holoCharacter.baseCharacter.color = holoDisabledColor;
    holoCharacter.face.color = holoDisabledColor;

    // Color.grey halves the brightness of the normal portrait, while the hologram takes its darker
    // preset tint.
    normalCharacter.color = Color.grey;
    normalCharacterFace.color = Color.grey;
}

public void SetCharacterColor(Color color)
{
    // Alpha is set too, so passing transparentWhite hides the portrait.
    normalCharacter.color = color;
    normalCharacterFace.color = color;
}

public void SetHoloCharacterColor(Color color)
{
    holoCharacter.baseCharacter.color = color;
    holoCharacter.face.color = color;
}
}
}
