/*
 * Renders a non-negative integer as a row of sprite digits. Init must run first: it loads the
 * digit sprites for fontName and builds one hidden child UIImage per digit slot. SetNum then
 * writes the number's digits into those slots, least significant first, and shows only as many
 * slots as the number needs. StartAlphaFade, SetColor and CancelTween act on every created slot,
 * and CancelTween stops the tweens that StartAlphaFade stored for each slot.
 */
using UnityEngine;

namespace Jalsato.Service.Common
{
public class UIBitmapNumber : Element
{
    public const string PATH_BITMAPFONT = "UIImage/BitmapFont/";

    /// <summary>
    /// Index 0 holds the ones digit, index 1 the tens, and so on.
    /// </summary>
    public UIImage[] numImages;
    
    public Sprite[] fontSprite;
    
    public LTDescr[] fontTweenAlphas;
    
    public string fontName;

	public int digits;

    private int[] nums;
    
    /// <summary>
    /// SetNum applies this to every shown digit, and nothing here changes it from 1.
    /// </summary>
    private float scale = 1.0f;
   
    public void Init(int digit)
    {
        digits = digit;

        // SetNum indexes these sprites by digit value, so the loaded set needs at least ten
        // entries.
        fontSprite = GetSprites(fontName);
        
        nums = new int[digits];

        fontTweenAlphas = new LTDescr[digits];

        numImages = new UIImage[digit];

        for (int i = 0; i < digits; i++)
        {
            GameObject numObj = new GameObject();
            UIImage image = numObj.AddComponent<UIImage>();
            image.preserveAspect = true;
            numImages[i] = numObj.GetComponent<UIImage>();
            numObj.gameObject.name = "number" + i;
            // Slot i sits 33*i units left of this object, so higher digits extend leftwards from
            // the ones place.
            numObj.gameObject.transform.position = gameObject.transform.position + new Vector3(-33 * i, 0, 0);
            numObj.transform.SetParent(transform);
            numObj.gameObject.SetActive(false);
        }
    }

    public Sprite[] GetSprites(string fontName)
    {
        return Resources.LoadAll<Sprite>(PATH_BITMAPFONT + fontName);
    }

    public void SetNum(int num, Sprite[]  specialFontSprite = null)
    {
        // 取得できる数値のサイズを保持する変数
        int tmpSize = 0;

        // Negative numbers display as 0.
        if (num < 0)
        {
            num = 0;
        }

        // Example with digits = 4 and num = 305: slots 0 to 2 get 5, 0 and 3 and are shown. Slot 3
        // also gets 3 but stays hidden, because tmpSize stops at 2. Slot 0 always shows, so zero
        // appears as a single 0. Digits beyond the slot count are dropped, so 12345 in three slots
        // shows 345.
        for (int i = 0; i < digits; i++)
        {
            // 桁数に応じた数値を取得
            nums[i] = num % 10;

            // 取得できる数字の最大桁を確認
            if (num >= 10)
            {
                num /= 10;
                tmpSize += 1;
            }

            // 画像表示の桁数がナンバーよりも大きかった場合は表示しない
            if (tmpSize >= i)
            {
                if (specialFontSprite != null)
                {
                    numImages[i].sprite = specialFontSprite[nums[i]];
                }
                else
                {
                    numImages[i].sprite = fontSprite[nums[i]];
                }

                numImages[i].transform.localScale = new Vector3(scale, scale, scale);
                numImages[i].gameObject.SetActive( true );
            }
            else
            {
                numImages[i].gameObject.SetActive( false );
            }
        }
    }

    public void StartAlphaFade(float toAlphaValue, float time)
    {
		if (numImages == null) {
			Debug.LogError ("numImages is null");
			return; 
		}
        int cache_length = numImages.Length ;
        for( int i = 0 ; i < cache_length ; i ++ )
        {
            if( numImages[ i ] != null )
            {
                // Each slot's tween is kept so that CancelTween can stop it by id.
                fontTweenAlphas[i] = LeanTween.alpha(numImages[i].gameObject.transform as RectTransform, toAlphaValue, time).setEase(LeanTweenType.easeInExpo);
            }
        }
    }

    public void SetColor(Color color)
    {
		if (numImages == null) {
			Debug.LogError ("numImages is null");
			return; 
		}
		int cache_length = numImages.Length ;
		for( int i = 0 ; i < cache_length ; i ++ )
		{
			if( numImages[ i ] != null )
			{
				numImages[i].color = color;
			}
		}
    }

    public void CancelTween()
    {
		if (numImages == null) {
			Debug.LogError ("numImages is null");
			return; 
		}
        int cache_length = numImages.Length ;
        for( int i = 0 ; i < cache_length ; i ++ )
        {
            if( numImages[ i ] != null && fontTweenAlphas[i] != null)
            {
			        LeanTween.cancel(fontTweenAlphas[i].id);
            }
        }
    }
}
}
