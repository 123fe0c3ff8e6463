/*
 * Configures a shared button from a type and a size. The constructor fills lookup tables of rect
 * sizes, font sizes, sprite names and colours, and Initialize applies them to the root,
 * background, pressed overlay, label and icons. Awake records the background colour as the normal
 * colour and maps buttonType to the UIButton event type, so buttonType must already hold the
 * intended type when Awake runs. Enable, Disable, SetNormalColor and SetGrayoutColor later switch
 * the background between that recorded colour and the grey-out colour. UpdateLabel and
 * UpdateLabelFontSize reapply the label rules without touching sprites.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	public class CommonButtonWidget : Widget
	{
		public enum CommonButtonIcon
		{
			Close,
			/// <summary>
			/// ギルド
			/// </summary>
			Guild,
			/// <summary>
			/// プラス
			/// </summary>
			Plus,
			/// <summary>
			/// マイナス
			/// </summary>
			Minus
		}

		/// <summary>
		/// Every size has an entry in sizeDictionary, but only XS, S, M and L have a font size, so
		/// Initialize hides the label for the others.
		/// </summary>
		public enum CommonButtonSize
		{
#pragma warning disable 1591
			XS,	// 2行
			S,	// 1行小
			M,	// 1行中
			L,	// 1行大
			Icon, // アイコン
			Close, // 閉じる
			Info,  // インフォ
			XXS // 小情報
#pragma warning restore 1591
		}

		/// <summary>
		/// ボタンのイメージ
		/// </summary>
		public enum CommonButtonType
		{
#pragma warning disable 1591
			/// <summary>
			/// 一般
			/// </summary>
			Normal,
			Confirmation,
			Icon,
			Sub,
			Close,
			Info,
			InfoS,
			Plus,
			Minus,
			None,
            Confirm2
#pragma warning restore
		}

		public UIImage buttonIcon;

		public UIImage buttonCloseIcon;

		public UIImage buttonImage
		{
			get
			{
				return buttonIcon;
			}
		}

		public UIImage buttonBackground;

		public UIImage buttonBackgroundPressed;

		public UIText buttonLabel;

		public UIButton button;

		/// <summary>
		/// Captured once in Awake from the background, or UIUtility.NormalButtonColor without one;
		/// Enable and SetNormalColor restore this value, not a colour applied later by Initialize
		/// or SetButtonType.
		/// </summary>
		private Color normalColor;

		public CommonButtonSize buttonSize;

		public CommonButtonType buttonType;

		/// <summary>
		/// Sprite name under UIImage/Common, shown as a leading icon on L buttons and used as the
		/// whole background sprite on Info buttons.
		/// </summary>
		public string buttonIconName;

		/// <summary>
		/// Icon sprite per type for buttonCloseIcon; only Close, Plus and Minus have entries.
		/// </summary>
		public Dictionary<CommonButtonType, string> iconNameDictionary;

		/// <summary>
		/// For example, M gives 236 x 86, and Info and XXS both give 53 x 53.
		/// </summary>
		public Dictionary<CommonButtonSize, Vector2> sizeDictionary;

		/// <summary>
		/// Missing sizes (Icon, Close, Info, XXS) make Initialize hide the label and make
		/// UpdateLabelFontSize leave the font alone.
		/// </summary>
		public Dictionary<CommonButtonSize, int> textSizeDictionary;

		public Dictionary<CommonButtonType, string> buttonNameDictionary;

		/// <summary>
		/// Same keys and names as buttonNameDictionary; Initialize reads this table and the colour
		/// table with any key found in buttonNameDictionary, so all three must keep identical key
		/// sets.
		/// </summary>
		public Dictionary<CommonButtonType, string> buttonPressedNameDictionary;

		/// <summary>
		/// Components are 0 to 1; for example, Confirmation is full red with about 0.28 green and
		/// blue.
		/// </summary>
		public Dictionary<CommonButtonType, Color> buttonColorDictionary;

		/// <summary>
		/// Every table is built per instance here, so changing one widget's tables does not affect
		/// another widget.
		/// </summary>
		public CommonButtonWidget()
		{
			Dictionary<CommonButtonType, string> names = new Dictionary<CommonButtonType, string>();
			names.Add(CommonButtonType.Close, "buttonClose");
			names.Add(CommonButtonType.Plus, "buttonPlus");
			names.Add(CommonButtonType.Minus, "buttonMinus");
			iconNameDictionary = names;
			Dictionary<CommonButtonSize, Vector2> sizes = new Dictionary<CommonButtonSize, Vector2>();
			sizes.Add(CommonButtonSize.XS, new Vector2(158f, 147f));
			sizes.Add(CommonButtonSize.S, new Vector2(180f, 79f));
			sizes.Add(CommonButtonSize.M, new Vector2(236f, 86f));
			sizes.Add(CommonButtonSize.L, new Vector2(333f, 86f));
			sizes.Add(CommonButtonSize.Icon, new Vector2(158f, 117f));
			sizes.Add(CommonButtonSize.Close, new Vector2(120f, 77f));
			sizes.Add(CommonButtonSize.Info, new Vector2(53f, 53f));
			sizes.Add(CommonButtonSize.XXS, new Vector2(53f, 53f));
			sizeDictionary = sizes;
			Dictionary<CommonButtonSize, int> textSizes = new Dictionary<CommonButtonSize, int>();
			textSizes.Add(CommonButtonSize.XS, 30);
			textSizes.Add(CommonButtonSize.S, 30);
			textSizes.Add(CommonButtonSize.M, 32);
			textSizes.Add(CommonButtonSize.L, 36);
			textSizeDictionary = textSizes;
			// None and Confirm2 have no sprite entry, so initialising with either keeps the
			// sprites and colour the button already has.
			names = new Dictionary<CommonButtonType, string>();
			names.Add(CommonButtonType.Confirmation, "buttonBase");
			names.Add(CommonButtonType.Sub, "buttonBase");
			names.Add(CommonButtonType.Normal, "buttonBase");
			names.Add(CommonButtonType.Close, "buttonBase");
			names.Add(CommonButtonType.Icon, "buttonIcon");
			names.Add(CommonButtonType.Info, "buttonInfo");
			names.Add(CommonButtonType.InfoS, "buttonInfo");
			names.Add(CommonButtonType.Plus, "buttonPlus");
			names.Add(CommonButtonType.Minus, "buttonMinus");
			buttonNameDictionary = names;
			names = new Dictionary<CommonButtonType, string>();
			names.Add(CommonButtonType.Confirmation, "buttonBase");
			names.Add(CommonButtonType.Sub, "buttonBase");
			names.Add(CommonButtonType.Normal, "buttonBase");
			names.Add(CommonButtonType.Close, "buttonBase");
			names.Add(CommonButtonType.Icon, "buttonIcon");
			names.Add(CommonButtonType.Info, "buttonInfo");
			names.Add(CommonButtonType.InfoS, "buttonInfo");
			names.Add(CommonButtonType.Plus, "buttonPlus");
			names.Add(CommonButtonType.Minus, "buttonMinus");
			buttonPressedNameDictionary = names;
			Dictionary<CommonButtonType, Color> buttonColors = new Dictionary<CommonButtonType, Color>();
			buttonColors.Add(CommonButtonType.Confirmation, new Color(1f, 0.28235295f, 0.28235295f));
			buttonColors.Add(CommonButtonType.Sub, new Color(0.5647059f, 0.6666667f, 0.67058825f));
			buttonColors.Add(CommonButtonType.Normal, new Color(1f, 0.95686275f, 0.6f));
			buttonColors.Add(CommonButtonType.Close, new Color(0.5647059f, 0.6666667f, 0.67058825f));
			buttonColors.Add(CommonButtonType.Icon, new Color(1f, 0.95686275f, 0.6f));
			buttonColors.Add(CommonButtonType.Info, new Color(1f, 1f, 1f));
			buttonColors.Add(CommonButtonType.InfoS, new Color(1f, 1f, 1f));
			buttonColors.Add(CommonButtonType.Plus, new Color(1f, 1f, 1f));
			buttonColors.Add(CommonButtonType.Minus, new Color(1f, 1f, 1f));
			buttonColorDictionary = buttonColors;
		}

		private void Awake()
		{
			if (buttonBackground != null)
			{
				normalColor = buttonBackground.color;
			}
			else
			{
				normalColor = UIUtility.NormalButtonColor;
			}
			// Close maps to Cancel, Confirmation to OK, Confirm2 to OK2, None to None, and every
			// other type to General; button is not null-checked here, so it must be assigned.
			switch (buttonType)
			{
			case CommonButtonType.Close:
				button.eventType = UIButton.ButtonEventType.Cancel;
				break;
			case CommonButtonType.Confirmation:
				button.eventType = UIButton.ButtonEventType.OK;
				break;
			case CommonButtonType.Normal:
			case CommonButtonType.Icon:
			case CommonButtonType.Sub:
			case CommonButtonType.Info:
			case CommonButtonType.InfoS:
			case CommonButtonType.Plus:
			case CommonButtonType.Minus:
				button.eventType = UIButton.ButtonEventType.General;
				break;
            case CommonButtonType.Confirm2:
                button.eventType = UIButton.ButtonEventType.OK2;
			    break;
			case CommonButtonType.None:
				button.eventType = UIButton.ButtonEventType.None;
				break;
			}
		}

		/// <summary>
		/// Close goes through the single-argument overload; every other type reapplies its current
		/// size with the label text already on the component, rebuilding the layout from the
		/// fields' current values.
		/// </summary>
		public void Initialize()
		{
			if (buttonType == CommonButtonType.Close)
			{
				Initialize(buttonType);
			}
			else
			{
				Initialize(buttonType, buttonSize, buttonLabel.text);
			}
		}

		/// <summary>
		/// Type and size are stored first, so they stick even for Icon, which gets no other change.
		/// </summary>
		public void Initialize(CommonButtonType type, CommonButtonSize size, string label)
		{
			buttonType = type;
			buttonSize = size;
			if (type != CommonButtonType.Icon)
			{
				RectTransform rectTransform = base.transform as RectTransform;
				// Root, background, pressed overlay and button rects all get the same size; for
				// example, S makes each one 180 x 79.
				rectTransform.sizeDelta = sizeDictionary[size];
				RectTransform rectTransform2 = buttonBackground.transform as RectTransform;
				RectTransform rectTransform3 = buttonBackgroundPressed.transform as RectTransform;
				RectTransform rectTransform4 = button.transform as RectTransform;
				RectTransform rectTransform5 = rectTransform4;
				Vector2 sizeDelta = sizeDictionary[size];
				rectTransform2.sizeDelta = sizeDelta;
				sizeDelta = (rectTransform3.sizeDelta = (rectTransform5.sizeDelta = sizeDelta));
				buttonLabel.text = label;
				// Sizes without a font size hide the label, although its text was still set above.
				if (textSizeDictionary.ContainsKey(size))
				{
					buttonLabel.gameObject.SetActive(true);
					buttonLabel.fontSize = textSizeDictionary[size];
				}
				else
				{
					buttonLabel.gameObject.SetActive(false);
				}
				// For Close, Plus and Minus the root and icon are sized to the button and the icon
				// name is set; only Close keeps the icon visible, through the check further down.
				if (iconNameDictionary.ContainsKey(type))
				{
					rectTransform.sizeDelta = sizeDictionary[size];
					RectTransform rectTransform6 = buttonCloseIcon.transform as RectTransform;
					rectTransform6.sizeDelta = sizeDictionary[size];
					buttonCloseIcon.SetImageName("UIImage/Common", iconNameDictionary[type]);
				}
				// An L button with an icon name gets a 54 x 54 icon at x -113 and a label moved 28
				// right into a 235 x 59 box; otherwise the icon is hidden and the label is centred
				// in 365 x 73.
				if (buttonSize == CommonButtonSize.L && !string.IsNullOrEmpty(buttonIconName))
				{
					buttonIcon.gameObject.SetActive(true);
					buttonIcon.rectTransform.anchoredPosition = new Vector2(-113f, 0f);
					buttonIcon.rectTransform.sizeDelta = new Vector2(54f, 54f);
					buttonIcon.SetImageName("UIImage/Common", buttonIconName);
					buttonIcon.sprite = Resources.Load<Sprite>("UIImage/Common/" + buttonIconName);
					buttonLabel.rectTransform.anchoredPosition = new Vector2(28f, 0f);
					buttonLabel.rectTransform.sizeDelta = new Vector2(235f, 59f);
				}
				else
				{
					buttonIcon.gameObject.SetActive(false);
					buttonLabel.rectTransform.anchoredPosition = new Vector2(0f, 0f);
					buttonLabel.rectTransform.sizeDelta = new Vector2(365f, 73f);
				}
				// None and Confirm2 fail this check, so they keep their current sprites and
				// colour; all three type tables are read only inside it.
				if (buttonNameDictionary.ContainsKey(type))
				{
					buttonBackground.SetImageName("UIImage/Common", buttonNameDictionary[type]);
					buttonBackground.sprite = Resources.Load<Sprite>("UIImage/Common/" + buttonNameDictionary[type]);
					buttonBackground.color = buttonColorDictionary[type];
					buttonBackgroundPressed.SetImageName("UIImage/Common", buttonPressedNameDictionary[type]);
					buttonBackgroundPressed.sprite = Resources.Load<Sprite>("UIImage/Common/" + buttonPressedNameDictionary[type]);
				}
				// Alpha 0 leaves the pressed overlay invisible after every initialisation,
				// whatever its sprite.
				buttonBackgroundPressed.color = new Color(1f, 1f, 1f, 0f);
				// Runs after the icon branch, so XS always ends with a 365 x 86 label box while
				// keeping the centred position set there.
				if (size == CommonButtonSize.XS)
				{
					buttonLabel.rectTransform.sizeDelta = new Vector2(365f, 86f);
				}
				if (type == CommonButtonType.Close)
				{
					buttonCloseIcon.gameObject.SetActive(true);
				}
				else
				{
					buttonCloseIcon.gameObject.SetActive(false);
				}
				// Info buttons show no text even when a label was passed in.
				if (type == CommonButtonType.Info)
				{
					buttonLabel.text = string.Empty;
				}
				// Comes after the type-table step, so the custom icon replaces the buttonInfo
				// background sprite loaded there.
				if (type == CommonButtonType.Info && !string.IsNullOrEmpty(buttonIconName))
				{
					buttonBackground.gameObject.SetActive(true);
					buttonBackground.SetImageName("UIImage/Common", buttonIconName);
					buttonBackground.sprite = Resources.Load<Sprite>("UIImage/Common/" + buttonIconName);
				}
				// Info and InfoS use Simple images and every other type uses Sliced, as decided by
				// ShouldImageTypeSimple.
				buttonBackground.type = ((!ShouldImageTypeSimple(type)) ? Image.Type.Sliced : Image.Type.Simple);
				buttonBackgroundPressed.type = ((!ShouldImageTypeSimple(type)) ? Image.Type.Sliced : Image.Type.Simple);
			}
		}

		private bool ShouldImageTypeSimple(CommonButtonType type)
		{
			return type == CommonButtonType.Info || type == CommonButtonType.InfoS;
		}

		/// <summary>
		/// Acts only for Close and returns unchanged for any other type; it sizes root, background,
		/// overlay and icon to 120 x 77, loads the buttonClose icon and hides the label, but unlike
		/// the three-argument overload it only names the background buttonBase, without loading its
		/// sprite, setting colour or image type, or storing the type.
		/// </summary>
		public void Initialize(CommonButtonType type)
		{
			if (type == CommonButtonType.Close)
			{
				Vector2 vector = sizeDictionary[CommonButtonSize.Close];
				RectTransform rectTransform = base.transform as RectTransform;
				rectTransform.sizeDelta = vector;
				RectTransform rectTransform2 = buttonBackground.transform as RectTransform;
				rectTransform2.sizeDelta = vector;
				RectTransform rectTransform3 = buttonBackgroundPressed.transform as RectTransform;
				rectTransform3.sizeDelta = vector;
				RectTransform rectTransform4 = buttonCloseIcon.transform as RectTransform;
				rectTransform4.sizeDelta = vector;
				buttonCloseIcon.SetImageName("UIImage/Common", iconNameDictionary[type]);
				buttonCloseIcon.sprite = Resources.Load<Sprite>("UIImage/Common/" + iconNameDictionary[type]);
				buttonLabel.gameObject.SetActive(false);
				buttonBackground.SetImageName("UIImage/Common", buttonNameDictionary[type]);
				buttonCloseIcon.gameObject.SetActive(true);
			}
		}

		/// <summary>
		/// Leaves the font as it is for sizes without an entry.
		/// </summary>
		public void UpdateLabelFontSize()
		{
			if (textSizeDictionary.ContainsKey(buttonSize))
			{
				buttonLabel.fontSize = textSizeDictionary[buttonSize];
			}
		}

		/// <summary>
		/// Keeps horizontal alignment but forces vertical centring, so UpperRight becomes
		/// MiddleRight and Middle alignments stay. It then applies Initialize's label box rules,
		/// except that XS keeps its current position rather than being reset to the centre.
		/// </summary>
		public void UpdateLabel()
		{
			switch (buttonLabel.alignment)
			{
			case TextAnchor.UpperCenter:
			case TextAnchor.LowerCenter:
				buttonLabel.alignment = TextAnchor.MiddleCenter;
				break;
			case TextAnchor.UpperRight:
			case TextAnchor.LowerRight:
				buttonLabel.alignment = TextAnchor.MiddleRight;
				break;
			case TextAnchor.UpperLeft:
			case TextAnchor.LowerLeft:
				buttonLabel.alignment = TextAnchor.MiddleLeft;
				break;
			}
			if (buttonSize == CommonButtonSize.L && !string.IsNullOrEmpty(buttonIconName))
			{
				buttonLabel.rectTransform.anchoredPosition = new Vector2(28f, 0f);
				buttonLabel.rectTransform.sizeDelta = new Vector2(235f, 59f);
			}
			else if (buttonSize == CommonButtonSize.XS)
			{
				buttonLabel.rectTransform.sizeDelta = new Vector2(365f, 86f);
			}
			else
			{
				buttonLabel.rectTransform.anchoredPosition = new Vector2(0f, 0f);
				buttonLabel.rectTransform.sizeDelta = new Vector2(365f, 73f);
			}
		}

		/// <summary>
		/// Recolours the background only for Confirmation, Sub and Normal, using the constructor's
		/// colours; other types are ignored, and neither buttonType nor the sprites change.
		/// </summary>
		public void SetButtonType(CommonButtonType type)
		{
			Dictionary<CommonButtonType, Color> buttonColors = new Dictionary<CommonButtonType, Color>
			{
				{
					CommonButtonType.Confirmation,
					new Color(1f, 0.28235295f, 0.28235295f)
				},
				{
					CommonButtonType.Sub,
					new Color(0.5647059f, 0.6666667f, 0.67058825f)
				},
				{
					CommonButtonType.Normal,
					new Color(1f, 0.95686275f, 0.6f)
				}
			};
			if (buttonColors.ContainsKey(type))
			{
				buttonBackground.color = buttonColors[type];
			}
		}

		/// <summary>
		/// Shows the overlay, restores normalColor and re-enables input; with immediate, it plays
		/// Normal on layer 0 at normalised time 1, jumping to its last frame, but only when an
		/// animator and controller exist.
		/// </summary>
		public void Enable(bool immediate = false)
		{
			if (buttonBackgroundPressed != null)
			{
				buttonBackgroundPressed.gameObject.SetActive(true);
			}
			if (buttonBackground != null)
			{
				buttonBackground.color = normalColor;
			}
			button.interactable = true;
			if (immediate && button.animator != null && button.animator.runtimeAnimatorController != null)
			{
				button.animator.Play("Normal", 0, 1f);
			}
		}

		/// <summary>
		/// Mirrors Enable: hides the overlay, applies UIUtility.GrayoutColor, blocks input and can
		/// snap to the end of the Disabled state.
		/// </summary>
		public void Disable(bool immediate = false)
		{
			if (buttonBackgroundPressed != null)
			{
				buttonBackgroundPressed.gameObject.SetActive(false);
			}
			if (buttonBackground != null)
			{
				buttonBackground.color = UIUtility.GrayoutColor;
			}
			button.interactable = false;
			if (immediate && button.animator != null && button.animator.runtimeAnimatorController != null)
			{
				button.animator.Play("Disabled", 0, 1f);
			}
		}

		/// <summary>
		/// Changes only the background colour; interactivity and the overlay are left as they are.
		/// </summary>
		public void SetNormalColor()
		{
			if (buttonBackground != null)
			{
				buttonBackground.color = normalColor;
			}
		}

		/// <summary>
		/// Colour only; the button stays interactable if it was.
		/// </summary>
		public void SetGrayoutColor()
		{
			if (buttonBackground != null)
			{
				buttonBackground.color = UIUtility.GrayoutColor;
			}
		}
	}
}
