/*
 * Lets UI raycasts hit an Image only where its sprite pixel has alpha above zero. The event system
 * passes a screen point to IsRaycastLocationValid. The method maps that point into the rect, then
 * into sprite texture coordinates, and allows for nine-slice borders on sliced images. It then
 * tests the alpha of that texel.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.UI.Extensions
{
	[RequireComponent(typeof(RectTransform))]
	[RequireComponent(typeof(Image))]
	[AddComponentMenu("UI/Extensions/Raycast Mask")]
	public class RaycastMask : MonoBehaviour, ICanvasRaycastFilter
	{
		Image _image;
		Sprite _sprite;
	
		void Start()
		{
			_image = GetComponent<Image>();
		}
	
		public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
		{
			_sprite = _image.sprite;
	
			RectTransform t = (RectTransform)this.transform;
			Vector2 localPos;
			RectTransformUtility.ScreenPointToLocalPointInRectangle(this.transform as RectTransform, sp, eventCamera, out localPos);
			// Moves the origin from the pivot to the bottom-left corner: with pivot 0.5 and width
			// 200, local x -100 becomes 0.
			Vector2 pivotedPos = new Vector2(localPos.x + t.pivot.x * t.rect.width, localPos.y + t.pivot.y*t.rect.height);
	
			var r = _sprite.textureRect;
			var r2 = t.rect;
			
			int x = 0;
			int y = 0;
			
			switch(_image.type)
			{
			case Image.Type.Sliced:
				
				var border = _sprite.border;
				
				// Inside a border, pixels map one to one; the centre band is stretched in
				// proportion between the borders.
				if (pivotedPos.x < border.x)
					x = Mathf.FloorToInt(r.x + pivotedPos.x);
				else if (pivotedPos.x > r2.width - border.z)
					x = Mathf.FloorToInt(r.x + r.width - (r2.width - pivotedPos.x));
				else
					x = Mathf.FloorToInt(r.x + border.x + ((pivotedPos.x - border.x) / (r2.width - border.x - border.z)) * (r.width - border.x - border.z));
	
				if (pivotedPos.y < border.y)
					y = Mathf.FloorToInt(r.y + pivotedPos.y);
				else if (pivotedPos.y > r2.height - border.w)
					y = Mathf.FloorToInt(r.y + r.height - (r2.height - pivotedPos.y));
				else
					y = Mathf.FloorToInt(r.y + border.y + ((pivotedPos.y - border.y) / (r2.height - border.y - border.w)) * (r.height - border.y - border.w)); 
				break;
			case Image.Type.Simple:
			default:
				// Plain scaling: a 100-wide texture rect in a 200-wide rect maps pivoted x 50 to
				// texel r.x + 25.
				x = Mathf.FloorToInt(r.x + r.width * pivotedPos.x / r2.width);
				y = Mathf.FloorToInt(r.y + r.height * pivotedPos.y / r2.height);
				break;
			}
	
			// GetPixel throws UnityException when the texture is not readable, and such hits are
			// rejected.
			try{
				var color = _sprite.texture.GetPixel(x, y);
				return color.a > 0;
			}catch(UnityException){
				Debug.LogWarning("Mask texture not readable, set your sprite to Texture Type 'Advanced' and check 'Read/Write Enabled'");
				return false;
			}
		}
	}
	}
