/*
 * Builds and animates the line between a gate's left and right posts. InitGateLength spreads the
 * posts to the requested length, spawns a line effect under the left post, builds a strip mesh for
 * the gap and settles the gate as opened. Close fades the line in while the body glow rises to the
 * color read from the shared material at Init, and finishes in Closed; Open runs the reverse and
 * finishes in Opened. Update drives both fades from frame time and scrolls the line texture
 * whenever the gate is not settled open. It does nothing until Init has run and a line renderer
 * exists.
 */
using UnityEngine;

namespace Jalsato.Service.Noraneco.Map
{
	/// <summary>
	/// ゲートモデルのクラス.
	/// </summary>
	public class GateModel : BuildingModel
	{
		/// <summary>
		/// Opened and Closed are settled states, while Open and Close mark a fade in progress; only
		/// Opened stops the texture scroll.
		/// </summary>
		private enum GateState
		{
			None = 0,
			Opened,
			Open,
			Close,
			Closed
		}

		private const string GATE_EFFECT_PATH = "Assets3D/Gate/gateEffect";
		private const float FADE_DURATION = 0.15f;

		/// <summary>
		/// Added once per Update call, not scaled by frame time.
		/// </summary>
		private const float SCROLL_SPEED = 0.4f;
		/// <summary>
		/// Height of the line strip; five times this value is also the scroll wrap point.
		/// </summary>
		private const float LINE_WIDTH = 2f;
		/// <summary>
		/// Width of each full quad of the line mesh.
		/// </summary>
		private const float GATE_OBJECT_LENGTH = 1f;

		private MeshFilter lineEffect = null;
		private MeshRenderer lineEffectRenderer = null;
		private Color bodyTargetColor;
		private GateState state = GateState.None;

		private bool isFadeOutLineEffect = false;
		private bool isFadeInLineEffect = false;
		private float fadeWaitTime = 0f;
		private float scrollOffsetX = 0f;

		/// <summary>
		/// 初期化.
		/// </summary>
		public override void Init()
		{
			// Runs once. The body color is read after CreateSharedMaterial so it comes from the
			// shared material.
			if(isInitialized)
			{
				return;
			}

			modelAnimator = this.GetComponent<Animator>();
			InitRenderers();
			CreateSharedMaterial();
			// The captured glow is the fully closed target that both fades move toward or away
			// from.
			bodyTargetColor = GetBodyColor();

			isInitialized = true;
		}

		public void InitGateLength(float length)
		{
			// One unit is taken off before use, so length 5 becomes 4 and places the posts at x +2
			// and -2.
			length--;
			GameObject lObj = null;
			GameObject rObj = null;
			Transform lObjEffect = null;
			Transform rObjEffect = null;
			// Iterating a transform visits only its direct children, so the posts must be named
			// exactly left and right at that level.
			foreach(Transform obj in this.transform)
			{
				if(obj.name == "left")
				{
					lObj = obj.gameObject;
					lObjEffect = lObj.transform.FindChild("effect_left");
				}
				else if(obj.name == "right")
				{
					rObj = obj.gameObject;
					rObjEffect = rObj.transform.FindChild("effect_right");
				}
			}

			if(lObjEffect != null 
				&& rObjEffect != null)
			{
				// The line starts at the left effect point, so both effect points' distances from
				// their post centers are cut from the mesh length. With effect points at x ±0.5
				// and length 4, the mesh is 3 long.
				float effectSkipDistance = Mathf.Abs(lObjEffect.transform.localPosition.x) + Mathf.Abs(rObjEffect.transform.localPosition.x);
				GameObject effectPrefab = Resources.Load<GameObject>(GATE_EFFECT_PATH);
				if(effectPrefab != null)
				{
					GameObject gateEffect = GameObject.Instantiate<GameObject>(effectPrefab);
					gateEffect.transform.SetParent(lObjEffect);
					gateEffect.transform.localPosition = Vector3.zero;
					gateEffect.transform.localScale = Vector3.one;
					gateEffect.transform.localRotation = Quaternion.identity;
					lineEffect = gateEffect.GetComponent<MeshFilter>();
					lineEffectRenderer = gateEffect.GetComponent<MeshRenderer>();

					CreateLineMesh(length - effectSkipDistance);
				}
			}

			// When the original length is 1 or less, the posts stay where they are.
			if(length > 0f
				&& lObj != null
				&& rObj != null)
			{
				float halfLength = length / 2f;
				lObj.transform.localPosition = new Vector3(halfLength, lObj.transform.localPosition.y, lObj.transform.localPosition.z);
				rObj.transform.localPosition = new Vector3(-halfLength, rObj.transform.localPosition.y, rObj.transform.localPosition.z);
			}

			// Resetting the state first lets Opened run its body even if the gate was already
			// marked opened.
			state = GateState.None;
			Opened();
		}

		private void CreateLineMesh(float length)
		{
			// A negative length, which happens when the effect offsets exceed the gap, builds
			// nothing.
			if(length < 0f)
			{
				return;
			}

			Mesh mesh = new Mesh();

			// Length 3.4 gives three full quads plus one partial quad of width 0.4, for 16
			// vertices and 24 indices.
			int quadCount = (int)length;
			float residue = length-quadCount;
			int residueQuadCount = Mathf.CeilToInt(residue);

			Vector3[] vertices = new Vector3[(quadCount+residueQuadCount)*4];
			Vector2[] uv = new Vector2[(quadCount+residueQuadCount)*4];
			int[] triangles = new int[(quadCount+residueQuadCount)*6];

			float zPosition = 0f;
			float halfLineWidth = LINE_WIDTH/2f;
			for(int i=0; i<quadCount; i++)
			{
				int index = i*4;
				float x = i;
				vertices[index]	 	= new Vector3(x, -halfLineWidth,zPosition);
				vertices[index+1]	= new Vector3(x, halfLineWidth,zPosition);
				vertices[index+2]	= new Vector3(GATE_OBJECT_LENGTH+x, halfLineWidth,zPosition);
				vertices[index+3]	= new Vector3(GATE_OBJECT_LENGTH+x, -halfLineWidth,zPosition);
			}
			for(int i=0; i<quadCount; i++)
			{
				int index = i*4;
				// Each full quad maps the whole texture once.
				uv[index+0] = new Vector2(0,0);
				uv[index+1] = new Vector2(0,1);
				uv[index+2] = new Vector2(1,1);
				uv[index+3] = new Vector2(1,0);
			}
			for(int i=0; i<quadCount; i++)
			{
				int tIndex = i*6;
				int vIndex = i*4;
				// Two triangles per quad, 0-1-2 and 2-3-0.
				triangles[tIndex]	= vIndex;
				triangles[tIndex+1]	= 1+vIndex;
				triangles[tIndex+2]	= 2+vIndex;
				triangles[tIndex+3]	= 2+vIndex;
				triangles[tIndex+4]	= 3+vIndex;
				triangles[tIndex+5]	= vIndex;
			}
			
			if(residueQuadCount > 0)
			{
				int vIndex = quadCount*4;
				int tIndex = quadCount*6;
				float x = quadCount;
				vertices[vIndex]	 	= new Vector3(x, -halfLineWidth,zPosition);
				vertices[vIndex+1]	= new Vector3(x, halfLineWidth,zPosition);
				vertices[vIndex+2]	= new Vector3(residue+x, halfLineWidth,zPosition);
				vertices[vIndex+3]	= new Vector3(residue+x, -halfLineWidth,zPosition);
				uv[vIndex+0] = new Vector2(0,0);
				uv[vIndex+1] = new Vector2(0,1);
				// The partial quad's u stops at the residue, so the texture is cropped rather than
				// squeezed.
				uv[vIndex+2] = new Vector2(residue,1);
				uv[vIndex+3] = new Vector2(residue,0);
				int lineVertexIndex = quadCount*4;
				triangles[tIndex]	= lineVertexIndex;
				triangles[tIndex+1]	= 1+lineVertexIndex;
				triangles[tIndex+2]	= 2+lineVertexIndex;
				triangles[tIndex+3]	= 2+lineVertexIndex;
				triangles[tIndex+4]	= 3+lineVertexIndex;
				triangles[tIndex+5]	= lineVertexIndex;
			}

			mesh.vertices = vertices;
			mesh.uv = uv;
			mesh.triangles = triangles;

			mesh.name = "line";
			lineEffect.sharedMesh = mesh;
		}

		private Color GetBodyColor()
		{
			if(renderSharedMaterial == null)
			{
				return Color.black;
			}

			// The fades drive the shared material's _GrowBaseColor, so writing it affects every
			// renderer that uses this material.
			return renderSharedMaterial.GetColor("_GrowBaseColor");
		}

		private void SetBodyColor(Color color)
		{
			if(renderSharedMaterial != null)
			{
				renderSharedMaterial.SetColor("_GrowBaseColor", color);
			}
		}

		/// <summary>
		/// フェードアウト実行
		/// </summary>
		public void FadeOutLineEffect()
		{
			// Called by Open. It restarts the timer and cancels a fade-in, so the fade-out always
			// begins at full line alpha.
			if(!isFadeOutLineEffect && lineEffectRenderer != null)
			{
				fadeWaitTime = FADE_DURATION;
				isFadeOutLineEffect = true;
				isFadeInLineEffect = false;
			}
		}

		/// <summary>
		/// フェードイン実行
		/// </summary>
		public void FadeInLineEffect()
		{
			// Called by Close. It sets line alpha to 0 and the body to black before enabling the
			// renderer, so the fade starts from an invisible line and a dark body.
			if(!isFadeInLineEffect && lineEffectRenderer != null)
			{
				fadeWaitTime = FADE_DURATION;
				Color c = lineEffectRenderer.material.GetColor("_Color");
				lineEffectRenderer.material.SetColor("_Color", new Color(c.r, c.g, c.b, 0f));

				lineEffectRenderer.enabled = true;
				SetBodyColor(new Color(0f, 0f, 0f, 1f));
				isFadeInLineEffect = true;
				isFadeOutLineEffect = false;
			}
		}

		public override void Update()
		{
			if(isInitialized && lineEffectRenderer != null)
			{
				if(isFadeInLineEffect)
				{
					float delta = Time.deltaTime;
					fadeWaitTime -= delta;
					if(fadeWaitTime > 0f)
					{
						// The ratio falls from 1 to 0. With 0.075 s left of 0.15, the line alpha
						// and body color are both at 50% of their targets.
						float ratio = fadeWaitTime/FADE_DURATION;
						float lineAlpha = Mathf.Lerp(1f, 0f, ratio);
						Color c = lineEffectRenderer.material.GetColor("_Color");
						lineEffectRenderer.material.SetColor("_Color", new Color(c.r, c.g, c.b, lineAlpha));
						
						float bodyR = Mathf.Lerp(bodyTargetColor.r, 0f, ratio);
						float bodyG = Mathf.Lerp(bodyTargetColor.g, 0f, ratio);
						float bodyB = Mathf.Lerp(bodyTargetColor.b, 0f, ratio);
						SetBodyColor(new Color(bodyR, bodyG, bodyB, 1f));
					}
					else
					{
						// Closed sets full values and clears both fade flags.
						Closed();
					}
				}

				if(isFadeOutLineEffect)
				{
					float delta = Time.deltaTime;
					fadeWaitTime -= delta;
					if(fadeWaitTime > 0f)
					{
						float ratio = fadeWaitTime/FADE_DURATION;
						// The reverse of the fade-in: the alpha and body color fall from full
						// toward 0.
						float lineAlpha = Mathf.Lerp(0f, 1f, ratio);
						Color c = lineEffectRenderer.material.GetColor("_Color");
						lineEffectRenderer.material.SetColor("_Color", new Color(c.r, c.g, c.b, lineAlpha));

						float bodyR = Mathf.Lerp(0f, bodyTargetColor.r, ratio);
						float bodyG = Mathf.Lerp(0f, bodyTargetColor.g, ratio);
						float bodyB = Mathf.Lerp(0f, bodyTargetColor.b, ratio);
						SetBodyColor(new Color(bodyR, bodyG, bodyB, 1f));
					}
					else
					{
						Opened();
					}
				}

				// The scroll keeps running while closed or fading.
				if(state != GateState.Opened)
				{
					scrollOffsetX += SCROLL_SPEED;
					// At the wrap point only the fractional part is kept, so the offset stays
					// small.
					if(scrollOffsetX >= LINE_WIDTH*5)
					{
						scrollOffsetX = scrollOffsetX%1f;
					}
					lineEffectRenderer.material.SetTextureOffset("_MainTex", new Vector2(scrollOffsetX, 0f));
				}
			}
		}//Update

		/// <summary>
		/// 岩壁開放
		/// </summary>
		public override void Open()
		{
			FadeOutLineEffect();
			base.Open();
			// The state marks a fade in progress until Update finishes it and calls Opened.
			state = GateState.Open;
		}

		/// <summary>
		/// 岩壁出現
		/// </summary>
		public override void Close()
		{
			FadeInLineEffect();
			base.Close();
			state = GateState.Close;
		}

		/// <summary>
		/// ゲートの状態を開放状態にする
		/// </summary>
		public override void Opened()
		{
			// The guard makes repeated calls do nothing. Opening hides the line and sets the body
			// glow to black.
			if(state != GateState.Opened)
			{
				if(lineEffectRenderer != null)
				{
					lineEffectRenderer.enabled = false;
					SetBodyColor(new Color(0f, 0f, 0f, 1f));
					isFadeInLineEffect = false;
					isFadeOutLineEffect = false;
				}

				base.Opened();
				state = GateState.Opened;
			}
		}

		/// <summary>
		/// ゲートの状態を閉塞状態にする
		/// </summary>
		public override void Closed()
		{
			// Closing shows the line at full alpha and restores the captured body glow.
			if(state != GateState.Closed)
			{
				if(lineEffectRenderer != null)
				{
					Color c = lineEffectRenderer.material.GetColor("_Color");
					lineEffectRenderer.material.SetColor("_Color", new Color(c.r, c.g, c.b, 1f));

					lineEffectRenderer.enabled = true;
					SetBodyColor(bodyTargetColor);
					isFadeInLineEffect = false;
					isFadeOutLineEffect = false;
				}

				base.Closed();
				state = GateState.Closed;
			}
		}
	}
}
