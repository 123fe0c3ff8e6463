/*
 * Wraps a large boss character model: it finds named bones, tints the skinned mesh through shader
 * properties, and fades the model out and hides it. It also plays named Animator states and
 * projects a ground shadow under the hips. Init must run once before Update does anything, because
 * it looks up the renderer, Animator, effect player and colliders that the other methods use.
 * FadeOutColor only arms a timer. Update then runs a two-phase fade each frame: first the base
 * colour alpha fades, then transparency fades, and finally Disappear is called. ResetColor and
 * Refresh undo this fade state, and Appear shows the model again.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Jalsato.Service.Noraneco.Map
{
	/// <summary>
	/// Boss(10m)。
	/// </summary>
	public class HugeBossModel : DynamicObjectModel
	{
		/// <summary>
		/// モデルパラメータファイル名の後ろにつくプレフィクス。
		/// </summary>
		public const string PARAMETER_PREFIX = "_param";

		/// <summary>
		/// AssetBundle上のPath
		/// </summary>
		public const string PREFIX_ASSET_BUNDLE_PATH = "bosses/";
		/// <summary>
		/// プレハブのディレクトリ
		/// </summary>
		public const string PREFAB_DIR_PATH = "Assets/AssetBundle/Bosses/";

		/// <summary>
		/// 太腿付け根(中央)
		/// </summary>
		private Transform _center;
		/// <summary>
		/// Each bone property returns the model's own root transform when its bone was not found,
		/// so callers such as GetPartsObject never get a null transform.
		/// </summary>
		public Transform center
		{
			// Uses Unity's overloaded null check, so a destroyed or missing bone also falls back
			// to the root transform.
			get { return _center == null ? this.transform : _center; }
			protected set { this._center = value; }
		}

		/// <summary>
		/// 腰。
		/// </summary>
		private Transform _hips;
		public Transform hips
		{
			get { return _hips == null ? this.transform : _hips; }
			protected set { this._hips = value; }
		}

		/// <summary>
		/// 左足。
		/// </summary>
		private Transform _leftFoot;
		public Transform leftFoot
		{
			get { return _leftFoot == null ? this.transform : _leftFoot; }
			protected set { this._leftFoot = value; }
		}

		/// <summary>
		/// 右足。
		/// </summary>
		private Transform _rightFoot;
		public Transform rightFoot
		{
			get { return _rightFoot == null ? this.transform : _rightFoot; }
			protected set { this._rightFoot = value; }
		}

		/// <summary>
		/// 胴。
		/// </summary>
		private Transform _body;
		public Transform body
		{
			get { return _body == null ? this.transform : _body; }
			protected set { this._body = value; }
		}

		/// <summary>
		/// 頭。
		/// </summary>
		private Transform _head;
		public Transform head
		{
			get { return _head == null ? this.transform : _head; }
			protected set { this._head = value; }
		}

		/// <summary>
		/// 左手。
		/// </summary>
		private Transform _leftHand;
		public Transform leftHand
		{
			get { return _leftHand == null ? this.transform : _leftHand; }
			protected set { this._leftHand = value; }
		}

		/// <summary>
		/// 右手。
		/// </summary>
		private Transform _rightHand;
		public Transform rightHand
		{
			get { return _rightHand == null ? this.transform : _rightHand; }
			protected set { this._rightHand = value; }
		}

		/// <summary>
		/// マーク。UIを出す場所。
		/// </summary>
		private Transform _uiPoint;
		public Transform uiPoint
		{
			get { return _uiPoint == null ? this.transform : this._uiPoint; }
			protected set { this._uiPoint = value; }
		}

		/// <summary>
		/// 影
		/// </summary>
		private GameObject shadow;

		/// <summary>
		/// 減衰対象
		/// </summary>
		/// <remarks>
		/// モデルが巨大なので全体の減衰はサボっている。
		/// </remarks>
		private SpriteRenderer shadowSR;
		/// <summary>
		/// Alpha of the shadow sprite when it was created. Fades and ResetColor restore the shadow
		/// to this alpha instead of to 1.
		/// </summary>
		private float shadowAlpha;

		/// <summary>
		/// モデルのレンダラー
		/// </summary>
		private SkinnedMeshRenderer skinRenderer;

		/// <summary>
		/// ダメージ色の維持時間
		/// </summary>
		private const float DAMAGE_COLOR_FADE_DURATION = 0.4f;

		/// <summary>
		/// 減衰時間
		/// </summary>
		private const float FADE_OUT_DURATION = 0.5f;

		/// <summary>
		/// フェードアウト待ち時間
		/// </summary>
		private float fadeOutWaitTime;
		/// <summary>
		/// Time left in the first fade phase, in which only the base colour alpha drops.
		/// fadeOutWaitTime only starts counting down once this has reached zero.
		/// </summary>
		private float fadeOutSillhouetteWaitTime;

		/// <summary>
		/// フェードアウト中か？
		/// </summary>
		private bool isFadeOut;

		/// <summary>
		/// 減衰時の描画状態変化済みか？
		/// </summary>
		/// <remarks>
		/// フェードアウトの最初かつ残像が見えなくなったタイミングで描画状態を半透明にする。
		/// </remarks>
		private bool changedFadeOutRenderState;

		/// <summary>
		/// 怒っているインデックス
		/// </summary>
		private int angerPoint;

		/// <summary>
		/// destroy用Collider
		/// </summary>
		private List<Collider> colliders = new List<Collider>();

		/// <summary>
		/// 保存してるCollide位置
		/// </summary>
		private Vector3 collidePosition;

		/// <summary>
		/// HpBare位置セットしたかどうか
		/// </summary>
		private bool hasSetHpBarPosition = false;

		/// <summary>
		/// ダメージ色（リムライトモデルの場合)
		/// </summary>
		private static readonly Color damageCriticalColor = new Color( 1.0f, 0.0f, 0.0f, 1.0f );
		/// <summary>
		/// ダメージ色（リムライトモデルでない場合)
		/// </summary>
		private static readonly Color damageColor = new Color( 0.5f, 0.0f, 0.0f, 1.0f );
		/// <summary>
		/// モデルがリムライト対応か
		/// </summary>
		private bool rimLightOn = false;

		/// <summary>
		/// 初期化済みか
		/// </summary>
		protected bool isInitialized;

		/// <summary>
		/// プレハブのパスを返す。
		/// </summary>
		/// <param name="modelName"></param>
		/// <returns></returns>
		public static string GetPrefabPath( string modelName )
		{
			// Example: "boss01" gives "Assets/AssetBundle/Bosses/boss01.prefab".
			return PREFAB_DIR_PATH + modelName + ".prefab";
		}

		/// <summary>
		/// ユニティちゃんモデルでないモデルのパラメータファイルパスを返す
		/// </summary>
		/// <param name="modelName"></param>
		/// <returns></returns>
		public static string GetParamPath( string modelName )
		{
			// Example: "boss01" gives "Assets/AssetBundle/Bosses/boss01_param.asset".
			return PREFAB_DIR_PATH + modelName + PARAMETER_PREFIX + ".asset";
		}

		/// <summary>
		/// AssetBundle上のパスを取得する
		/// </summary>
		/// <param name="modelName"></param>
		/// <returns></returns>
		public static string GetAssetBundlePath( string modelName )
		{
			// Example: "boss01" gives "bosses/boss01.unity3d"; LoadHugeBossAsset uses this as the
			// bundle key.
			return PREFIX_ASSET_BUNDLE_PATH + modelName + ".unity3d";
		}
		
		/// <summary>
		/// 名前の一の位から属性IDを取得する。ダメならとりあえず1を返す
		/// </summary>
		/// <param name="modelName"></param>
		/// <returns></returns>
		public static int GetElementIdByBossModelName( string modelName )
		{
			// Default used for a null or empty name (silently) and for a non-digit last character
			// (with an error log).
			int elementId = 1;
			if( !string.IsNullOrEmpty( modelName ) )
			{
				// Only the last character is read, so "boss_3" gives 3 and "boss_12" gives 2;
				// "bossA" fails to parse and keeps 1.
				string numString = modelName.Substring( modelName.Length - 1, 1 );
				int id;
				if( Int32.TryParse( numString, out id ) )
					elementId = id;
				else
					Debug.LogError( "Model name error. Cannot get element id. Model name is " + modelName );
			}
			return elementId;
		}

		/// <summary>
		/// ロードしたアセットを取得
		/// </summary>
		/// <param name="modelName">フォルダ名</param>
		/// <param name="asset">ロードしたアセット</param>
		public static void LoadHugeBossAsset( string modelName, out GameObject asset )
		{
			// Reads from a bundle that is expected to be loaded already, with the model name
			// doubling as the asset name inside the bundle.
			asset = AssetLoader.GetLoadedAsset<GameObject>( GetAssetBundlePath( modelName ), modelName );
		}
		
		// =====================================================================
		// Handler
		// =====================================================================

		/// <summary>
		/// 更新処理。
		/// </summary>
		public override void Update()
		{
			// Nothing runs before Init, because the fade code below dereferences skinRenderer
			// without a null check.
			if( !this.isInitialized || this.isPausingAnimation ) return;
			
			// Scaling by animationSpeedRatio makes blink, colour and fade timings follow the
			// animation speed, so a ratio of 0.5 doubles the 0.5 s fade phases.
			float animationDeltaTime = Time.deltaTime * this.animationSpeedRatio;
			// 点滅
			this.UpdateBlinkState( animationDeltaTime );
			// 色状態
			this.UpdateColorState();
			// 追加色
			this.UpdateAdditionalColor( animationDeltaTime );
			// The colour updates run before the fade block on every frame, including during a
			// fade.
			this.UpdateBuffColor( animationDeltaTime );

			// フェードアウト中。
			if( this.isFadeOut )
			{
				// フェードアウト待ち時間を減らす。
				this.fadeOutSillhouetteWaitTime -= animationDeltaTime;
				// First phase: only the base colour alpha drops, while the material stays in its
				// current render state.
				if( this.fadeOutSillhouetteWaitTime > 0f )
				{
					// シルエットのフェードアウト中。
					// フェードアウト率。
					float fadeRate = this.fadeOutSillhouetteWaitTime / FADE_OUT_DURATION;

					// ベースカラー
					Color baseColor = skinRenderer.material.GetColor( "_BaseColor" );
					
					// Lerp(0,1,r) is r clamped to 0..1. For example, 0.2 s into the phase the
					// timer is 0.3, so the rate is 0.3/0.5 = 0.6 and alpha is 0.6.
					skinRenderer.material.SetColor( "_BaseColor", new Color( baseColor.r, baseColor.g, baseColor.b, Mathf.Lerp( 0f, 1f, fadeRate ) ) );
				}
				else
				{
					// フェードアウト待ち時間を減らす。
					this.fadeOutWaitTime -= animationDeltaTime;
					// Second phase: it starts on the same frame the first timer reaches zero, so
					// that frame's delta is subtracted here too.
					if( this.fadeOutWaitTime > 0f )
					{
						// フェードアウト中。モデルだけ半透明消失。
						if( !this.changedFadeOutRenderState )
						{
							// On the first frame of this phase the base alpha is pinned to 0 and
							// the material is switched to transparent. The
							// changedFadeOutRenderState flag keeps this from repeating every
							// frame.
							Color baseColor = skinRenderer.material.GetColor( "_BaseColor" );
							skinRenderer.material.SetColor( "_BaseColor", new Color( baseColor.r, baseColor.g, baseColor.b, 0f ) );
							this.ChangeFadeOutRenderState();
						}
						// フェードアウト率。
						float fadeRate = this.fadeOutWaitTime / FADE_OUT_DURATION;

						// _Transparency goes from 1 down to 0 over the phase, driving the rest of
						// the vanishing after the base alpha is gone.
						skinRenderer.material.SetFloat( "_Transparency",  Mathf.Lerp( 0f, 1f, fadeRate ) );

						if( shadowSR != null )
						{
							// The shadow fades in step with the model, from its stored shadowAlpha
							// down to 0.
							shadowSR.color = Color.Lerp( new Color( shadowSR.color.r, shadowSR.color.g, shadowSR.color.b, 0f ), new Color( shadowSR.color.r, shadowSR.color.g, shadowSR.color.b, shadowAlpha ), fadeRate );
						}
					}
					else
					{
						// End of the fade: force every alpha to 0 so no partial value is left from
						// the last frame, then hide the renderer and shadow and clear the flag so
						// this branch runs once.
						Color baseColor = skinRenderer.material.GetColor( "_BaseColor" );
						skinRenderer.material.SetColor( "_BaseColor", new Color( baseColor.r, baseColor.g, baseColor.b, 0f ) );

						if( shadowSR != null )
						{
							shadowSR.color = new Color( shadowSR.color.r, shadowSR.color.g, shadowSR.color.b, 0f );
						}
						// 消去。
						this.Disappear();

						// フェードアウト終了。
						this.isFadeOut = false;
					}
				}
			}

			// Runs every frame, fading or not. The shadow follows the hips horizontally but stays
			// pinned to y = 0.
			if( shadow != null && hips != null )
			{
				// hips falls back to the root transform, so this still works when the Hips bone is
				// missing.
				shadow.transform.position = new Vector3( hips.position.x, 0f, hips.position.z );
			}
		}

		/// <summary>
		/// 初期化。
		/// </summary>
		public void Init()
		{
			// Repeat calls are ignored. This matters because FindHasColliders appends to the list
			// and the effect player is added as a new component each time.
			if( this.isInitialized )
			{
				return;
			}

			// パーツ取得。
			this.InitParts();
			// Animator。
			this.modelAnimator = this.GetComponent<Animator>();

			// Animation状態初期化。
			this.InitAnimationState();

			// Renderer。
			this.skinRenderer = this.GetComponentInChildren<SkinnedMeshRenderer>();

			// EffectPlayerComponent。
			this.effectPlayer = this.gameObject.AddComponent<EffectPlayer>();
			// EffectPlayer初期化。
			this.effectPlayer.Init( this.gameObject, this );

			// 当たり判定オブジェクトがあれば取得
			FindHasColliders();
			
			// Animatorカリング設定
			this.ResetAnimatorCullingMode( true );

			// 初期化完了。
			this.isInitialized = true;
		}

		/// <summary>
		/// パーツ取得。
		/// </summary>
		private void InitParts()
		{
			// FindChild returns null for a missing path, and the property then falls back to the
			// root transform. So a renamed bone silently makes effects play at the model origin.
			this.hips = this.transform.FindChild( "Hips" );
			this.leftFoot = this.transform.FindChild( "Hips/LeftUpLeg1/LeftUpLeg2/LeftLeg/LeftFoot" );
			this.rightFoot = this.transform.FindChild( "Hips/RightUpLeg1/RightUpLeg2/RightLeg/RightFoot" );
			this.body = this.transform.FindChild( "Hips/Spine" );
			this.head = this.transform.FindChild( "Hips/Spine/Head" );
			this.leftHand = this.transform.FindChild( "Hips/Spine/LeftArm/LeftForeArm/LeftGun_p" );
			this.rightHand = this.transform.FindChild( "Hips/Spine/RightArm/RightForeArm/RightGun_p" );
			// center is set here but not read anywhere else in this class.
			this.center = this.transform.FindChild( "Hips/Center" );
			this.uiPoint = this.transform.FindChild( "Hips/Ui" );
		}
		
		/// <summary>
		/// 子ども以下に当たり判定があるか取得して保存しているCollidersに突っ込んでおく
		/// </summary>
		private void FindHasColliders ()
		{
			// GetComponentsInChildren also includes colliders on this object itself, not just on
			// children. By default it skips inactive objects, so colliders disabled at Init time
			// are not recorded.
			Collider[] temp = this.gameObject.GetComponentsInChildren<Collider>();
			if( temp != null )
			{
				// The list is built once at Init. HasCollider and HasThisCollider read it, and it
				// is never rebuilt.
				this.colliders.AddRange( temp );
			}
		}

		/// <summary>
		/// 当たり判定位置設定
		/// </summary>
		/// <param name="pos">位置</param>
		public void SetCollidePosition ( Vector3 pos )
		{
			// Stores the position that TryGetCollidePosition hands back later.
			collidePosition = pos;
		}

		/// <summary>
		/// 減衰描画に変更する
		/// </summary>
		private void ChangeFadeOutRenderState ()
		{
			// Transparent tag plus a queue above 3000 places the model in Unity's transparent
			// pass, so _Transparency blending can show what is behind it.
			this.skinRenderer.material.SetOverrideTag( "RenderType", "Transparent" );
			// 3051 is only slightly past the start of the transparent range (3000).
			this.skinRenderer.material.renderQueue = 3051;
			this.changedFadeOutRenderState = true;
		}

		/// <summary>
		/// 元の描画状態に戻す
		/// </summary>
		private void ChangeOriginRenderState()
		{
			this.skinRenderer.material.SetOverrideTag( "RenderType", "Opaque" );
			// 2500 is the last queue of Unity's geometry range, which returns the model to the
			// opaque pass.
			this.skinRenderer.material.renderQueue = 2500;
			this.changedFadeOutRenderState = false;
		}

		/// <summary>
		/// リムライトスイッチ
		/// </summary>
		/// <param name="on">ON/OFF</param>
		public void SwitchRimLight( bool on )
		{
			// The flag is stored even when the material has no _RimSwitch property.
			// ChangeDamageColor picks its colour from this flag, not from the material.
			this.rimLightOn = on;

			if( this.skinRenderer != null
			 && this.skinRenderer.material != null
			 && this.skinRenderer.material.HasProperty( "_RimSwitch" ) )
			{
				// Shader toggles take floats, so the bool is sent as 1 or 0.
				this.skinRenderer.material.SetFloat( "_RimSwitch", on ? 1.0f : 0.0f );
			}
		}

		/// <summary>
		/// リムライトの透明度を変える
		/// </summary>
		/// <param name="alpha">透明度（不透明0〜透明1）</param>
		private void ChangeRimAlpha( float alpha )
		{
			if( this.skinRenderer != null
			 && this.skinRenderer.material != null
			 && this.skinRenderer.material.HasProperty( "_RimAlpha" ) )
			{
				// Per the parameter note, 0 is opaque and 1 is transparent, so ResetColor's 0 and
				// ChangeDamageColor's 1 sit at opposite ends.
				this.skinRenderer.material.SetFloat( "_RimAlpha", alpha );
			}
		}

		/// <summary>
		/// ライトスイッチ
		/// </summary>
		/// <param name="on">ON/OFF</param>
		public void SwitchLight( bool on )
		{
			if( this.skinRenderer != null
			 && this.skinRenderer.material != null
			 && this.skinRenderer.material.HasProperty( "_Switch" ) )
			{
				this.skinRenderer.material.SetFloat( "_Switch", on ? 1.0f : 0.0f );
			}
		}

		/// <summary>
		/// 怒る
		/// </summary>
		public void Angry()
		{
			// Without the _WaveColorSelector property, angerPoint is not advanced at all, not just
			// left unapplied.
			if( this.skinRenderer != null
			 && this.skinRenderer.material != null
			 && this.skinRenderer.material.HasProperty( "_WaveColorSelector" ) )
			{
				angerPoint++;
				// Cycles through 0, 1, 2 and back to 0. The first call from the initial 0 selects
				// index 1.
				if( angerPoint > 2 )
				{
					angerPoint = 0;
				}
				this.SetWaveColorSelector( angerPoint );
			}
		}

		// =====================================================================
		// Privateメソッド。
		// =====================================================================

		/// <summary>
		/// 加算
		/// </summary>
		protected override void SetAdditionalColor( Color color )
		{
			if( this.skinRenderer != null
			 && this.skinRenderer.material != null
			 && this.skinRenderer.material.HasProperty( "_AddColor" ) )
			{
				// Like the other setters, this writes nothing when the shader lacks the property,
				// so unsupported materials are left unchanged.
				this.skinRenderer.material.SetColor( "_AddColor", color );
			}
		}

		/// <summary>
		/// 乗算
		/// </summary>
		protected override void SetMulitpleColor( Color color )
		{
			if( this.skinRenderer != null
			 && this.skinRenderer.material != null
			 && this.skinRenderer.material.HasProperty( "_MultiplyColor" ) )
			{
				this.skinRenderer.material.SetColor( "_MultiplyColor", color );
			}
		}

		/// <summary>
		/// アルファ
		/// </summary>
		protected override void SetAdditionalGradation( float gradation )
		{
			// 0 and 1 pass through unchanged. In-between values are raised by 0.1 and capped, so
			// 0.5 becomes 0.6 and 0.95 becomes 1.0.
			gradation = Mathf.Clamp01( gradation );
			if( gradation != 0.0f && gradation != 1.0f )
			{
				gradation = Mathf.Min( gradation + 0.1f, 1.0f );
			}

			// The result goes to the rim alpha, not to the base colour alpha.
			this.ChangeRimAlpha( gradation );
		}

		/// <summary>
		/// カラーセレクタを設定する
		/// </summary>
		/// <param name="index">0:北属性、1:南属性、2:ライム</param>
		public void SetWaveColorSelector( int index )
		{
			if( this.skinRenderer != null
			 && this.skinRenderer.material != null
			 && this.skinRenderer.material.HasProperty( "_WaveColorSelector" ) )
			{
				// The shader takes the selector as a float, so index 2 is sent as 2.0.
				this.skinRenderer.material.SetFloat( "_WaveColorSelector", (float)index );
			}
		}

		/// <summary>
		/// ウェーブの強さを設定する
		/// </summary>
		/// <param name="strength">強さ( 0 〜 1 )</param>
		public void SetWaveStrength ( float strength )
		{
			if( this.skinRenderer != null
			 && this.skinRenderer.material != null
			 && this.skinRenderer.material.HasProperty( "_WaveStrength" ) )
			{
				// The value is passed as given, without clamping to the documented 0..1.
				this.skinRenderer.material.SetFloat( "_WaveStrength", strength );
			}
		}

		/// <summary>
		/// SET_COLORの代行
		/// </summary>
		public void SetMulitply( Color color )
		{
			// Public route to the protected multiply-colour override.
			this.SetMulitpleColor( color );
		}

		// =====================================================================
		// Publicメソッド。
		// =====================================================================

		/// <summary>
		/// 当たり判定有無取得
		/// </summary>
		/// <returns>有無</returns>
		public override bool HasCollider()
		{
			// True when Init found at least one collider on this object or its children.
			return this.colliders != null && this.colliders.Count > 0;
		}

		/// <summary>
		/// 自分の当たり判定か
		/// </summary>
		/// <param name="col">-</param>
		/// <returns>判定結果</returns>
		public override bool HasThisCollider( Collider col )
		{
			// Lets a caller that gets a hit collider check whether it belongs to this boss.
			return this.colliders != null && this.colliders.Contains( col );
		}

		/// <summary>
		/// Collide位置取得
		/// </summary>
		/// <param name="position">-</param>
		/// <returns>判定結果</returns>
		public override bool TryGetCollidePosition( out Vector3 position )
		{
			// Always succeeds. Before any SetCollidePosition call the position is the default
			// Vector3.zero.
			position = this.collidePosition;
			return true;
		}

		/// <summary>
		/// 指定パーツのゲームオブジェクトを取得します。
		/// </summary>
		public override GameObject GetPartsObject( EffectParameter.PlayPartsId partsId )
		{
			// Every bone case returns a real object, because the properties fall back to the root.
			// Ids not listed here also fall through to the root object.
			switch( partsId )
			{
				case EffectParameter.PlayPartsId.Hips:
					return this.hips.gameObject;
				case EffectParameter.PlayPartsId.Spine:
					return this.body.gameObject;
				case EffectParameter.PlayPartsId.Head:
					return this.head.gameObject;
				case EffectParameter.PlayPartsId.RightHand:
					return this.rightHand.gameObject;
				case EffectParameter.PlayPartsId.LeftHand:
					return this.leftHand.gameObject;
				case EffectParameter.PlayPartsId.RightFoot:
					return this.rightFoot.gameObject;
				case EffectParameter.PlayPartsId.LeftFoot:
					return this.leftFoot.gameObject;
				case EffectParameter.PlayPartsId.Top:
					return this.uiPoint.gameObject;
				case EffectParameter.PlayPartsId.Ground:
					// Ground effects attach to the shadow when SetShadow has created one, so they
					// follow the hips at floor height.
					if( this.shadow != null ) return this.shadow;
					else return this.gameObject;
			}

			return this.gameObject;
		}

		/// <summary>
		/// ダメージ時の色変もダメージ色を加算するように変更
		/// </summary>
		public override void ChangeDamageColor()
		{
			// Rim-lit models get full red and an immediate rim alpha of 1. Other models get a
			// half-strength red, since rim alpha does not apply to them.
			if( this.rimLightOn )
			{
				// Both branches use the Damage priority and a 0.4 s fade duration.
				this.ChangeAdditionalColor( damageCriticalColor, 0.0f, DAMAGE_COLOR_FADE_DURATION, ChangedColorPriority.Damage );
				this.ChangeRimAlpha( 1.0f );
			}
			else
			{
				this.ChangeAdditionalColor( damageColor, 0.0f, DAMAGE_COLOR_FADE_DURATION, ChangedColorPriority.Damage );
			}
		}

		/// <summary>
		/// 透明にしながら消す
		/// </summary>
		public override void FadeOutColor()
		{
			// The fade only starts when the shader has both fade properties. Otherwise the call
			// does nothing, and the model neither fades nor disappears.
			if( this.skinRenderer != null
			 && this.skinRenderer.material != null
			 && this.skinRenderer.material.HasProperty( "_BaseColor" )
			 && this.skinRenderer.material.HasProperty( "_Transparency" ) )
			{
				// Both timers start at 0.5 s, but they run one after the other, so a full fade
				// takes about 1 s of animation time.
				this.fadeOutWaitTime				= FADE_OUT_DURATION;
				this.fadeOutSillhouetteWaitTime		= FADE_OUT_DURATION;
				this.isFadeOut						= true;
			}
		}

		/// <summary>
		/// 色に関する値を元に値に戻す。
		/// </summary>
		public override void ResetColor()
		{
			// Undoes everything the fade and damage tint changed: render state, rim alpha, added
			// colour, base alpha and transparency.
			if( this.skinRenderer.material != null )
			{
				// This runs first so the model is back in the opaque queue before it is made fully
				// opaque again.
				ChangeOriginRenderState();

				// ライムシェーダーのアルファをクリア
				this.ChangeRimAlpha( 0.0f );

				if( this.skinRenderer.material.HasProperty( "_AddColor" ) )
				{
					this.skinRenderer.material.SetColor( "_AddColor", Color.black );
				}

				if( this.skinRenderer.material.HasProperty( "_BaseColor" ) )
				{
					Color baseColor = this.skinRenderer.material.GetColor( "_BaseColor" );
					// Only the alpha is restored; the RGB of the base colour is kept as it is.
					this.skinRenderer.material.SetColor( "_BaseColor", new Color( baseColor.r, baseColor.g, baseColor.b, 1f ) );
				}

				if( this.skinRenderer.material.HasProperty( "_Transparency" ) )
				{
					this.skinRenderer.material.SetFloat( "_Transparency", 1f );
				}
			}
			if( shadowSR != null )
			{
				// Restores the shadow to its creation alpha, which may be less than 1.
				shadowSR.color = new Color( shadowSR.color.r, shadowSR.color.g, shadowSR.color.b, shadowAlpha );
			}

			// フェード状態解除。
			this.isFadeOut = false;

			// Clearing isFadeOut above stops Update from re-applying fade values on the next
			// frame.
			this.ResetColorState();
		}

		/// <summary>
		/// SPアタックのMOTION_IDを変更する
		/// </summary>
		private void SetSpMotionId( int spMotionId )
		{
			if( this.modelAnimator != null )
			{
				// The Animator parameter must be set before the SpAttack state plays, so the state
				// can read the chosen motion id.
				this.modelAnimator.SetFloat( "SpMotionId", (float)spMotionId );
			}
		}

		/// <summary>
		/// モデルに属性を教える。
		/// </summary>
		public void SetElementType( int type )
		{
			if( this.effectPlayer != null )
			{
				// Without Init there is no effect player, and the element id is dropped.
				this.effectPlayer.SetElementId( type );
			}
		}
		
		/// <summary>
		/// 影を出す
		/// </summary>
		public void SetShadow()
		{
			// Creates the shadow at most once, as a child of the model, and caches its sprite
			// renderer for fading.
			if( this.shadow == null )
			{
				string path = "Assets3D/Others/BirdBossShadow";
				this.shadow = BaseModel.InitPrefab( path, this.transform, string.Empty );
				if( this.shadow != null )
				{
					this.shadowSR = this.shadow.GetComponentInChildren<SpriteRenderer>();
					if( this.shadowSR != null )
					{
						// Saves the prefab's own alpha as the value that ResetColor and the fade
						// treat as fully visible.
						this.shadowAlpha = this.shadowSR.color.a;
					}
				}
			}
		}

		/// <summary>
		/// Returns the model to its post-Init look: colours reset, shadow destroyed (SetShadow will
		/// create a new one), motion speed and effect colours restored.
		/// </summary>
		public void Refresh()
		{
			// ResetColor runs before the shadow is destroyed, so its restore of the shadow alpha
			// still reaches a live object.
			this.ResetColor();

			// 影。
			if( this.shadow != null )
			{
				UnityEngine.Object.Destroy( this.shadow );
				this.shadow = null;
			}

			// 再生速度。
			this.ResetMotionSpeed();

			// 色設定初期化。
			if( this.effectPlayer != null )
			{
				this.effectPlayer.Refresh();
			}
		}

		/// <summary>
		/// モデルを表示する。
		/// </summary>
		public void Appear()
		{
			// Checking enabled first makes repeat calls cheap. The shadow is only re-enabled
			// together with the model.
			if( this.skinRenderer != null && !this.skinRenderer.enabled )
			{
				this.skinRenderer.enabled = true;
				if( shadowSR != null )
				{
					shadowSR.enabled = true;
				}
			}
			// バーを取っておいていい位置を探る
			if( !hasSetHpBarPosition && hpBarPointer != null )
			{
				// Placed once, 2.1 units below the UI bone. Afterwards the bar is not moved by
				// this code even if the bone moves.
				hpBarPointer.transform.position = new Vector3( uiPoint.position.x, ( uiPoint.position.y - 2.1f ), uiPoint.position.z );
				hasSetHpBarPosition = true;
			}
		}

		/// <summary>
		/// モデルを非表示にする。
		/// </summary>
		public void Disappear()
		{
			// Also called by Update when a fade ends. It only hides renderers; colours stay faded
			// until ResetColor is called.
			if( this.skinRenderer != null && this.skinRenderer.enabled )
			{
				this.skinRenderer.enabled = false;
				if( shadowSR != null )
				{
					shadowSR.enabled = false;
				}
			}
		}
		
		/// <summary>
		/// ポジションをリセットする
		/// </summary>
		public void ResetPosition()
		{
			// Resets only the local position, not rotation or scale.
			this.transform.localPosition = Vector3.zero;
		}
		
		/// <summary>
		/// 待機モーション。
		/// </summary>
		public void Idle()
		{
			// Locomotion states call ResetAnimatorCullingMode with false, while Init calls it with
			// true.
			this.ResetAnimatorCullingMode( false );
			this.PlayAnimation( "Idle" );
		}

		/// <summary>
		/// 歩きモーション。
		/// </summary>
		public void Walk()
		{
			this.ResetAnimatorCullingMode( false );
			// Walk and Run start the stay-type motion effect before the state change.
			this.effectPlayer.StayMotionEffect();
			this.PlayAnimation( "Walk" );
		}

		/// <summary>
		/// 走りモーション。
		/// </summary>
		public void Run()
		{
			this.ResetAnimatorCullingMode( false );
			this.effectPlayer.StayMotionEffect();
			this.PlayAnimation( "Run" );
		}

		/// <summary>
		/// 特殊攻撃。
		/// </summary>
		public void SpecialAttack( int motionId, int num )
		{
			this.ResetAnimatorCullingMode( false );
			// Only the first stage starts the stay-type motion effect. The state name is built
			// from num, so num 2 plays "SpAttack2".
			if( num == 1 )
			{
				this.effectPlayer.StayMotionEffect();
			}
			this.SetSpMotionId( motionId );
			this.PlayAnimation( "SpAttack" + num );
		}

		/// <summary>
		/// 死ぬモーション。(異属性CS用)
		/// </summary>
		public void Dead()
		{
			// Dead, Damage, Down and Stand stop running motion effects and sounds first, so
			// effects from the previous motion do not carry over.
			this.StopMotionEffect();
			this.StopMotionSound();
			this.PlayAnimation( "Dead" );
		}

		/// <summary>
		/// 怯みモーション。(異属性CS用)
		/// </summary>
		public void Damage()
		{
			this.StopMotionEffect();
			this.StopMotionSound();
			this.PlayAnimation( "Damage" );
		}

		/// <summary>
		/// 倒れる(登場演出用)
		/// </summary>
		public void Down()
		{
			this.StopMotionEffect();
			this.StopMotionSound();
			this.PlayAnimation( "Down" );
		}
		
		/// <summary>
		/// 倒れる(ループ用)
		/// </summary>
		public void DownLoop()
		{
			// Unlike Down, this loop does not stop effects or sounds.
			this.PlayAnimation( "DownLoop" );
		}

		/// <summary>
		/// 立つ(登場演出用)
		/// </summary>
		public void Stand()
		{
			this.StopMotionEffect();
			this.StopMotionSound();
			this.PlayAnimation( "Stand" );
		}
		
		/// <summary>
		/// 吠える
		/// </summary>
		public void Bark()
		{
			// Bark, Escape, Fly and Landing only change the Animator state and leave effects and
			// culling as they are.
			this.PlayAnimation( "Bark" );
		}
		
		/// <summary>
		/// 逃げる
		/// </summary>
		public void Escape()
		{
			this.PlayAnimation( "Escape" );
		}
		
		/// <summary>
		/// 飛ぶ
		/// </summary>
		public void Fly()
		{
			this.PlayAnimation( "Fly" );
		}

		/// <summary>
		/// 着陸
		/// </summary>
		public void Landing()
		{
			this.PlayAnimation( "Landing" );
		}
		
		/// <summary>
		/// 演出パックのモーションを再生する
		/// </summary>
		/// <param name="num"></param>
		public void PerformanceAction( int num )
		{
			// Example: num 3 plays the Animator state "PerformanceAction3".
			this.PlayAnimation( "PerformanceAction" + num );
		}
		
		/// <summary>
		/// Performance idle reuses Idle, so it applies the same culling reset.
		/// </summary>
		public override void PerformanceIdle()
		{
			this.Idle();
		}
		
		/// <summary>
		/// Performance run reuses Run, including its stay-type motion effect.
		/// </summary>
		public override void PerformanceRun()
		{
			this.Run();
		}
	}
}
