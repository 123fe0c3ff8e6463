/*
 * Spreads the characters of a sibling Text apart horizontally by rewriting its vertex stream. It
 * assumes six vertices per character in text order, with each newline also taking six. Every
 * character on a line moves by a multiple of the spacing, offset by the line's alignment, so left,
 * centred and right text keep their anchor.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace UnityEngine.UI
{
	/// <summary>
	/// Effect to apply additional spacing between each glyph.
	/// </summary>

	[AddComponentMenu("UI/Effects/Letter Spacing", 14)]
	public class LetterSpacing : BaseMeshEffect
	{
		[SerializeField]
		private float m_spacing;

		protected LetterSpacing() 
		{ }
		
		public float spacing 
		{
			get { return m_spacing; }
			set 
			{
				// Only an actual change marks the mesh dirty, which leads to ModifyMesh running
				// again.
				if (m_spacing == value)
					return;
				m_spacing = value;
				if (graphic != null)
					graphic.SetVerticesDirty();
			}
		}

		public override void ModifyMesh(VertexHelper vh)
		{
			if (!IsActive())
				return;

			List<UIVertex> verts = new List<UIVertex>();
			vh.GetUIVertexStream(verts);

			ModifyVertices (verts);

			vh.Clear();
			vh.AddUIVertexTriangleStream(verts);
		}

		private void ModifyVertices(List<UIVertex> verts)
		{
			if (!IsActive())
				return;

			var text = GetComponent<Text> ();
			if (text == null) {
				Debug.LogWarning("LetterSpacing: Missing Text component");
				return;
			}

			string[] lines = text.text.Split('\n');

			// Spacing is in hundredths of the font size: spacing 10 at fontSize 30 gives 3 units
			// per character.
			float space = spacing * text.fontSize / 100;
			float alignmentFactor = 0;
			switch (text.alignment) {
			case TextAnchor.LowerLeft:
			case TextAnchor.MiddleLeft:
			case TextAnchor.UpperLeft:
				alignmentFactor = 0f; // left align
				break;
			case TextAnchor.LowerCenter:
			case TextAnchor.MiddleCenter:
			case TextAnchor.UpperCenter:
				alignmentFactor = 0.5f;  // centered
				break;
			case TextAnchor.LowerRight:
			case TextAnchor.MiddleRight:
			case TextAnchor.UpperRight:
				alignmentFactor = 1f; // right align
				break;
			}

			int characterCount = 0;
			for (int lineIndex = 0; lineIndex < lines.Length; lineIndex++) 
			{
				string line = lines[lineIndex];
				// Example for a centred line "abc" with space 3: lineOffset is 2*3*0.5 = 3, so the
				// offsets are -3, 0 and 3 and the centre stays put. Right alignment gives -6, -3
				// and 0.
				float lineOffset = ((line.Length-1) * space) * alignmentFactor;
				for (int i = 0; i < line.Length; i++)
				{
					int startIndex = characterCount * 6;
					int endIndex = (characterCount * 6) + 5;

					// Stops once the characters outnumber the six-vertex groups in the stream.
					if (endIndex > verts.Count - 1) {
						return;
					}
					
					UIVertex v0 = verts[startIndex + 0];
					UIVertex v1 = verts[startIndex + 1];
					UIVertex v2 = verts[startIndex + 2];
					
					UIVertex v3 = verts[startIndex + 3];
					UIVertex v4 = verts[startIndex + 5];
					UIVertex v5 = verts[startIndex + 4];

					var offset = Vector3.right * (space * i - lineOffset);

					v0.position += offset;
					v1.position += offset;
					v2.position += offset;
					v3.position += offset;
					v4.position += offset;
					v5.position += offset;
					
					verts[startIndex + 0] = v0;
					verts[startIndex + 1] = v1;
					verts[startIndex + 2] = v2;
					verts[startIndex + 3] = v3;
					verts[startIndex + 4] = v4;
					verts[startIndex + 5] = v5;

					characterCount++;
				}

				// Skips the six vertices of the newline that separates lines.
				characterCount++;
			}
		}
	}
}
