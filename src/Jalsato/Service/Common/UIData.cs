/*
 * Keeps RectTransform layout values in serializable form, plus a ScriptableObject that lists
 * widget part names with their saved transforms and animator names. RectTransformValues copies the
 * values from a RectTransform in its constructor, and SetValue writes them back.
 */
using UnityEngine;
using System;

namespace Jalsato.Service.Common
{
	/*
	 * オブジェクト全体で使用する情報を保持するクラス。
	 */
	
	[Serializable]
	public class RectTransformValues
	{
		public Vector3 localPosition;
		public Quaternion localRotation;
		public Vector3 localScale;
		
		public Vector2 anchorMin;
		public Vector2 anchorMax;
		public Vector2 anchoredPosition;
		public Vector2 sizeDelta;
		public Vector2 pivot;
		
		public RectTransformValues(RectTransform source)
		{
			localPosition = source.localPosition;
			localRotation = source.localRotation;
			localScale = source.localScale;
			
			anchorMin = source.anchorMin;
			anchorMax = source.anchorMax;
			anchoredPosition = source.anchoredPosition;
			sizeDelta = source.sizeDelta;
			
			pivot = source.pivot;
		}
		
		/// <summary>
		/// The ref parameter is never reassigned, so only the referenced RectTransform changes.
		/// </summary>
		public void SetValue(ref RectTransform dest)
		{
			dest.localPosition = localPosition;
			dest.localRotation = localRotation;
			dest.localScale = localScale;
			
			dest.anchorMin = anchorMin;
			dest.anchorMax = anchorMax;
			dest.anchoredPosition = anchoredPosition;
			dest.sizeDelta = sizeDelta;
			
			dest.pivot = pivot;
		}
		
		/// <summary>
		/// Declared without override, so it is used only through a RectTransformValues-typed
		/// reference; it returns only the local position.
		/// </summary>
		public string ToString()
		{
			return localPosition.ToString();
		}
	}
	
	public class UIData : ScriptableObject
	{
		public string[] WidgetPartNames;
		public RectTransformValues[] WidgetPartTransforms;
		public string[] AttachedAnimator;
	}
}
