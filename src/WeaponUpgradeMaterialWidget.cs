/*
 * Runs a weapon compose or evolve screen. It fills the material slots and the required-SC label
 * from the chosen materials, then plays a timed sequence of tweens on the material icons and on
 * the weapon's 3D model. InitForUpgrade or InitForEvolve picks the mode and wires the tap
 * callbacks, and Refresh redraws the frames for that mode whenever the material list changes.
 * InitializeAnimation must run before any effect, because it records the model's renderers and the
 * icons' start positions that Reset later restores. StartUpgradeEffect and StartEvolveEffect call
 * OnEntryAnimation, which schedules delayed steps as coroutines kept in actionList;
 * FinishAnimation stops them and eases the model back to its idle spin and colour.
 */
#pragma warning disable 0168
#pragma warning disable 0219
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	public class WeaponUpgradeMaterialWidget : Widget
	{
		public enum UpgradeMode
		{
			Compose,
			Evolve,
		}

		/// <summary>
		/// Chooses which branch OnEntryAnimation plays; StartUpgradeEffect sets it to true and
		/// StartEvolveEffect sets it to false before starting the sequence.
		/// </summary>
		public bool isUpgrade = true;
		/// <summary>
		/// Only OnSuccessStartAnimation sets this to true, and only the compose branch schedules
		/// it, 0.8 s after entry; InitializeAnimation and Reset clear it again.
		/// </summary>
		public bool canSkip { get; private set; }

		/// <summary>
		/// Handles of the delayed steps started by RegisterAction, kept so that ResetAction can
		/// stop steps that have not fired yet.
		/// </summary>
		List<Coroutine> actionList = new List<Coroutine>();

		public UIImage materialBg;

		public CommonButtonWidget execute; // 合成ボタン

		public UIText requireScValue; // 必要SCの数値
		public UIText requireScLabel; // 必要SCの文言

		public RectTransform sc;
		public UIText requireMaterialNum3;
		public UIText evolutionMaterialName3;
		public CommonIconWidget evolutionMaterialIcon3;
		public UIText requireMaterialNum2;
		public UIText evolutionMaterialName2;
		public CommonIconWidget evolutionMaterialIcon2;
		public UIText requireMaterialNum1;
		public UIText evolutionMaterialName1;
		public CommonIconWidget evolutionMaterialIcon1;
		public UIText materialTitleLabel;
		public RectTransform evolution;

		public const int MAX_COMPOSE_MATERIAL_NUM = 9; // あまり素材最大数
		public const int MAX_EVOLVE_MATERIAL_NUM = 3; // 進化素材最大数

		public CommonIconWidget weaponIcon9;
		public CommonIconWidget weaponIcon8;
		public CommonIconWidget weaponIcon7;
		public CommonIconWidget weaponIcon6;
		public CommonIconWidget weaponIcon5;
		public CommonIconWidget weaponIcon4;
		public CommonIconWidget weaponIcon3;
		public CommonIconWidget weaponIcon2;
		public CommonIconWidget weaponIcon1;

		public UIButton materialSelect9;
		public UIButton materialSelect8;
		public UIButton materialSelect7;
		public UIButton materialSelect6;
		public UIButton materialSelect5;
		public UIButton materialSelect4;
		public UIButton materialSelect3;
		public UIButton materialSelect2;
		public UIButton materialSelect1;
		public CommonButtonWidget materialSelect;

		/// <summary>
		/// Set by the two Init methods; Refresh reads it to choose which frame layout to redraw.
		/// </summary>
		private UpgradeMode upgradeMode;
		private IWeapon weapon;
		public UIWeaponUpgradeMaterialFrame[] upgradeItems; // 強化専用
		public UIWeaponEvolveMaterialFrame[] evolveItems; // 進化専用
		public UIText upgradeTitleLabel;
		public RectTransform upgrade;

		public Master.Weapon.Category weaponCategory;
		public List<CommonIconWidget> weaponIconList;
		public List<GameObject> weaponIconEffectList;
		public List<GameObject> weaponModelList;
		public int weaponNum;
		public List<CommonIconWidget> evolutionIconList;
		public List<GameObject> evolutionIconEffectList;
		public GameObject weaponWrapper;
		public GameObject weaponRotate;
		public List<MeshRenderer> weaponMeshList;
		public WeaponUpgradeOnWeaponWidget weaponUpgradeOnWeapon;

		/// <summary>
		/// Icon parent positions captured by SetUpgradeIcon and SetEvolutionIcon before any tween
		/// moves them; Reset reads them back by index, so they stay null until InitializeAnimation
		/// has run.
		/// </summary>
		private List<Vector3> weaponIconPosList;
		private List<Vector3> evolutionIconPosList;
		private const float ANIMATION_TIME = 3.0f;
		/// <summary>
		/// Running time for the skill-up badge pulse in Update, kept within one ANIMATION_TIME
		/// cycle.
		/// </summary>
		private float amimationTimer;
		/// <summary>
		/// Given by StartEvolveEffect; OnEvolutionEndAnimation calls it at the end of the evolve
		/// sequence, and onMeshChange is called at the start of OnEvolutionAnimation.
		/// </summary>
		System.Action onFinishAnimation;
		System.Action onMeshChange;

		/// <summary>
		/// The order matters: weaponRotate is stored first because SetWeapon writes the root scale
		/// and position onto it. The icon positions are then captured while the icons are still at
		/// rest, and the idle spin starts last.
		/// </summary>
		public void InitializeAnimation( Master.Weapon.Element masterWeapon, List<GameObject> modelList, GameObject weaponRotate )
		{
			this.weaponRotate = weaponRotate;
			canSkip = false;
			SetWeapon( masterWeapon, modelList );
			SetUpgradeIcon();
			SetEvolutionIcon();
			setWeaponRotateIdle();			
		}

		/// <summary>
		/// Cancels every tween still running on the model renderers, the wrapper and the rotate
		/// root, so none keeps updating these objects after the widget is destroyed.
		/// </summary>
		void OnDestroy()
		{
			if( weaponMeshList != null )
			{
				for( int i = 0; i < weaponMeshList.Count; i++ )
				{
					if( weaponMeshList[i] != null )
					{
						LeanTween.cancel( weaponMeshList[i].gameObject );
					}
				}
			}

			if( weaponWrapper != null )
			{
				LeanTween.cancel( weaponWrapper );
			}

			if( weaponRotate != null )
			{
				LeanTween.cancel( weaponRotate );
			}
		}

		/// <summary>
		/// Each delay is counted from this call, not from the step before, so the steps overlap. In
		/// the evolve branch, OnEvolutionAnimation and OnRareStarAnimation both fire at 0.8 s, the
		/// success start fires at 0.9 s, the idle pose, spin and colour return at 2.5 s, and the
		/// end callback fires at 3.0 s.
		/// </summary>
		public void OnEntryAnimation()
		{
			if( isUpgrade )
			{
				OnUpgradeAnimation();
				RegisterAction( setWeaponRotateFast, 0.0f );
				RegisterAction( OnSuccessStartAnimation, 0.8f );
			}
			else
			{
				OnEvolutionStart();
				RegisterAction( setWeaponRotateFast, 0.0f );
				RegisterAction( OnEvolutionAnimation, 0.8f );
				RegisterAction( OnEvolutionStartAnimation, 0.9f );
				RegisterAction( OnRareStarAnimation, 0.8f );
				RegisterAction( setWeaponRotateChangeIdle, 2.5f );
				RegisterAction( setWeaponRotateIdle, 2.5f );
				RegisterAction( setWeaponColorIdle, 2.5f );
				RegisterAction( OnEvolutionEndAnimation, 3.0f );
			}
		}

		/// <summary>
		/// Skips the sequence: live tweens are cancelled and pending steps are stopped, then the
		/// model is put back into its idle pose, idle spin and idle colour.
		/// </summary>
		public void FinishAnimation()
		{
			if( weaponMeshList != null )
			{
				for( int i = 0; i < weaponMeshList.Count; i++ )
				{
					if( weaponMeshList[i] != null )
					{
						LeanTween.cancel( weaponMeshList[i].gameObject );
					}
				}
			}

			if( weaponWrapper != null )
			{
				LeanTween.cancel( weaponWrapper );
			}

			if( weaponRotate != null )
			{
				LeanTween.cancel( weaponRotate );
			}

			ResetAction();
			// These three calls use Invoke with method names as strings, so renaming those methods
			// breaks the calls without any compile error.
			Invoke( "setWeaponRotateChangeIdle", 0.0f );
			Invoke( "setWeaponRotateIdle", 0.0f );
			Invoke( "setWeaponColorIdle", 0.0f );
		}

		public void HideUpgradeSuccucessLabel()
		{
			Invoke( "OnSuccessEndAnimation", 0.0f );
		}

		public void HideEvolveSuccucessLabel()
		{
			Invoke( "OnEvolutionSuccessEnd", 0.0f );
		}

		public void OnExitAnimation()
		{
			Reset();
		}

		/// <summary>
		/// Puts every material icon back to full alpha, its recorded parent position and its
		/// resting scale, and resets each effect ring to scale one. The effect lists must hold at
		/// least as many entries as the matching icon lists.
		/// </summary>
		void Reset()
		{
			canSkip = false;
			weaponUpgradeOnWeapon.InitializeAnimation();

			for( int i = 0; i < weaponIconList.Count; i++ )
			{
				weaponIconList[i].GetComponent<CanvasGroup>().alpha = 1.0f;
				weaponIconList[i].transform.parent.localPosition = weaponIconPosList[i];
				// Resting icon scale; the entry animations shrink the icons to zero, so it has to
				// be restored here.
				weaponIconList[i].transform.localScale = Vector3.one * 0.715f;
				weaponIconEffectList[i].transform.localScale = Vector3.one;
			}

			for( int i = 0; i < evolutionIconList.Count; i++ )
			{
				evolutionIconList[i].GetComponent<CanvasGroup>().alpha = 1.0f;
				evolutionIconList[i].transform.parent.localPosition = evolutionIconPosList[i];
				evolutionIconList[i].transform.localScale = Vector3.one * 0.715f;
				evolutionIconEffectList[i].transform.localScale = Vector3.one;
			}
		}

		/// <summary>
		/// Stores one parent position per icon, in list order, so Reset can pair them by index.
		/// </summary>
		void SetUpgradeIcon()
		{
			weaponIconPosList = new List<Vector3>();

			for( int i = 0; i < weaponIconList.Count; i++ )
			{
				weaponIconPosList.Add( weaponIconList[i].transform.parent.localPosition );
			}
		}

		void SetEvolutionIcon()
		{
			evolutionIconPosList = new List<Vector3>();

			for( int i = 0; i < evolutionIconList.Count; i++ )
			{
				evolutionIconPosList.Add( evolutionIconList[i].transform.parent.localPosition );
			}
		}

		/// <summary>
		/// Fades each renderer's _AddColor from its current value back to black over 0.2 s.
		/// Renderers that are null, have no material or lack the property are skipped.
		/// </summary>
		void setWeaponColorIdle()
		{
			for( int i = 0; i != weaponMeshList.Count; ++i )
			{
				MeshRenderer weaponMeshRenderer = weaponMeshList[i];
				if( weaponMeshRenderer != null && weaponMeshRenderer.material != null && weaponMeshRenderer.material.HasProperty( "_AddColor" ) == true )
				{
					LeanTween.value( weaponMeshRenderer.gameObject, weaponMeshRenderer.material.GetColor( "_AddColor" ), Color.black, 0.2f )
						.setEase( LeanTweenType.easeInOutSine )
						.setOnUpdate( ( Color val ) =>
						{
							setMeshAddColor( val, weaponMeshRenderer );
						} )
						.setOnComplete( () =>
						{
							// Writes black once more when the tween completes, so the final value
							// is exactly black.
							setMeshAddColor( Color.black, weaponMeshRenderer );
						} );
				}
			}
		}

		/// <summary>
		/// Cancels any wrapper tween first, so the fast spin and the idle spin never stack. It then
		/// turns the wrapper 360 degrees about Y every 16 s and repeats forever.
		/// </summary>
		void setWeaponRotateIdle()
		{
			LeanTween.cancel( weaponWrapper );
			LeanTween.rotateAround( weaponWrapper, new Vector3( 0, 1, 0 ), 360.0f, 16 )
				.setEase( LeanTweenType.linear )
				.setRepeat( -1 );
		}

		/// <summary>
		/// Undoes setWeaponRotateFast over 0.5 s: the local x rotation goes from 270 back to 318,
		/// and the parent's local Y goes from 0.2 back to 0. The parent also turns once about Y at
		/// the same time.
		/// </summary>
		void setWeaponRotateChangeIdle()
		{
			LeanTween.cancel( weaponRotate );
			LeanTween.rotateLocal( weaponRotate, new Vector3( 318.0f, 218.0f, 138.0f ), 0.5f ).setEase( LeanTweenType.easeOutSine );
			LeanTween.moveLocalY( weaponRotate.transform.parent.gameObject, 0.0f, 0.5f ).setEase( LeanTweenType.easeOutSine );
			LeanTween.rotateAround( weaponRotate.transform.parent.gameObject, new Vector3( 0, 1, 0 ), 360.0f, 0.5f ).setEase( LeanTweenType.easeOutSine );

		}

		/// <summary>
		/// Same endless wrapper spin as the idle one, but one turn every 0.5 s instead of every 16
		/// s. At the same time the model tilts to x 270 and its parent rises to local Y 0.2.
		/// </summary>
		void setWeaponRotateFast()
		{
			LeanTween.cancel( weaponWrapper );
			LeanTween.cancel( weaponRotate );
			LeanTween.rotateAround( weaponWrapper, new Vector3( 0, 1, 0 ), 360.0f, 0.5f )
				.setEase( LeanTweenType.linear )
				.setRepeat( -1 );
			LeanTween.rotateLocal( weaponRotate, new Vector3( 270.0f, 218.0f, 138.0f ), 0.5f ).setEase( LeanTweenType.easeInOutSine );
			LeanTween.moveLocalY( weaponRotate.transform.parent.gameObject, 0.2f, 0.5f ).setEase( LeanTweenType.easeInOutSine );
		}

		/// <summary>
		/// Shows the compose panel, then sends each active icon along a four-point path toward the
		/// centre while it fades and shrinks, and pulses its effect ring. At the same time every
		/// model renderer's _AddColor is tinted away from black over 0.4 s.
		/// </summary>
		void OnUpgradeAnimation()
		{
			evolution.gameObject.SetActive( false );
			upgrade.gameObject.SetActive( true );

			for( int i = 0; i < weaponIconList.Count; i++ )
			{
				var icon = weaponIconList[i];
				if( icon.gameObject.activeSelf == false ) continue;
				var target = icon.transform.parent.gameObject;
				var effCircle = weaponIconEffectList[i];

				var org = effCircle.GetComponent<UIImage>().color;

				Vector3 startPos = target.transform.localPosition;
				// Each icon starts 0.04 s after the one before it; for example, i = 3 gives 0.15 −
				// 0.03 = 0.12 s.
				float time = i * 0.05f - i * 0.01f;
				// The path halves x, then reaches x 0, then ends at ((x − 648) / (2 + 0.1·i), 0).
				// For example, an icon at x 100 with i = 0 ends at x −274.
				LeanTween.moveLocal( target, new Vector3[] { startPos, new Vector3( startPos.x / 2.0f, startPos.y, startPos.z ), new Vector3( 0, startPos.y, startPos.z ), new Vector3( ( startPos.x - 648.0f ) / ( 2.0f + i * 0.1f ), 0.0f, startPos.z ) }, 0.4f ).setDelay( time ).setEase( LeanTweenType.easeInOutExpo );
				LeanTween.value( icon.gameObject, 1.0f, 0.0f, 0.3f ).setDelay( time ).setOnUpdate( ( float val ) =>
				{
					{
						icon.GetComponent<CanvasGroup>().alpha = val;
					}
				} ).setEase( LeanTweenType.easeInOutExpo )
				 .setOnStart( () =>
				 {
					NoranecoSoundEngine.GetInstance().Play( "se_home_shinka_kyouka_gousei", false, 0.5f );
				 }
				 );

				LeanTween.scale( icon.gameObject, Vector3.zero, 0.4f ).setDelay( time ).setEase( LeanTweenType.easeInOutExpo );

				var color1 = org;
                var color2 = org;
				color2.a = 0.8f;
				// Ping-pong with two repeats: the ring's alpha goes up to 0.8 and back to its
				// original colour, while its scale goes to 1.5 and back.
				LeanTween.value( effCircle, color1, color2, 0.2f ).setDelay( time ).setOnUpdate( ( Color val ) =>
				{
					{
						effCircle.GetComponent<UIImage>().color = val;
					}
				} ).setEase( LeanTweenType.easeInExpo ).setLoopPingPong().setRepeat( 2 );
				
				LeanTween.scale( effCircle, Vector3.one * 1.5f, 0.2f ).setDelay( time ).setEase( LeanTweenType.easeInExpo ).setLoopPingPong().setRepeat( 2 );
			}

			for( int i = 0; i != weaponMeshList.Count; ++i )
			{
				MeshRenderer weaponMeshRenderer = weaponMeshList[i];
				if( weaponMeshRenderer != null && weaponMeshRenderer.material != null && weaponMeshRenderer.material.HasProperty( "_AddColor" ) == true )
				{
					LeanTween.value( weaponMeshRenderer.gameObject, Color.black, new Color32( 118, 93, 78, 255 ), 0.4f )
						.setEase( LeanTweenType.easeInOutSine )
						.setOnUpdate( ( Color val ) =>
						{
							setMeshAddColor( val, weaponMeshRenderer );
						} );
				}
			}
		}
	
		/// <summary>
		/// Lets the caller skip from here on and starts the compose success display on the weapon
		/// widget.
		/// </summary>
		public void OnSuccessStartAnimation()
		{
			canSkip = true;
			weaponUpgradeOnWeapon.OnUpgradeSuccessStart();
		}

		public void OnSuccessEndAnimation()
		{
			weaponUpgradeOnWeapon.OnUpgradeSuccessEnd();
		}

		public void OnEvolutionStartAnimation()
		{
			weaponUpgradeOnWeapon.OnEvolutionSuccessStart();
		}

		/// <summary>
		/// Passes the weapon's master rarity, so this needs a weapon set by InitForUpgrade or
		/// InitForEvolve first.
		/// </summary>
		public void OnRareStarAnimation()
		{
			int rarity = weapon.masterWeapon.rarity;
			weaponUpgradeOnWeapon.OnRareStarAnimation( rarity );
		}

		/// <summary>
		/// Ends the evolve display, then runs the finish callback that StartEvolveEffect stored, if
		/// there is one.
		/// </summary>
		public void OnEvolutionEndAnimation()
		{
			weaponUpgradeOnWeapon.OnEvolutionSuccessEnd();
			if( onFinishAnimation != null )
			{
				onFinishAnimation();
			}
		}

		/// <summary>
		/// Flashes each renderer's _AddColor from its current value toward light grey and back
		/// again twice (ping-pong, 0.25 s per leg).
		/// </summary>
		public void OnLevelUpAnimation()
		{
			weaponUpgradeOnWeapon.OnLevelUpAnimation();

			for( int i = 0; i != weaponMeshList.Count; ++i )
			{
				MeshRenderer weaponMeshRenderer = weaponMeshList[i];
				if( weaponMeshRenderer != null && weaponMeshRenderer.material != null && weaponMeshRenderer.material.HasProperty( "_AddColor" ) == true )
				{
					LeanTween.value( weaponMeshRenderer.gameObject, weaponMeshRenderer.material.GetColor( "_AddColor" ), new Color( 0.8f, 0.8f, 0.8f ), 0.25f )
						.setEase( LeanTweenType.easeInOutSine )
						.setLoopPingPong()
						.setRepeat( 2 )
						.setOnUpdate( ( Color val ) =>
						{
							setMeshAddColor( val, weaponMeshRenderer );
						} );
				}
			}
		}

		public void OnEvolutionAnimation()
		{
			NoranecoSoundEngine.GetInstance().Play( "se_home_buki_shinka", false, 0.5f );

			weaponUpgradeOnWeapon.OnEvolutionAnimation();
			// Calls the mesh-change callback before the flash starts, at the same 0.8 s step.
			if( onMeshChange != null )
			{
				onMeshChange();
			}

			for( int i = 0; i != weaponMeshList.Count; ++i )
			{
				MeshRenderer weaponMeshRenderer = weaponMeshList[i];
				if( weaponMeshRenderer != null && weaponMeshRenderer.material != null && weaponMeshRenderer.material.HasProperty( "_AddColor" ) == true )
				{
					LeanTween.value( weaponMeshRenderer.gameObject, weaponMeshRenderer.material.GetColor( "_AddColor" ), new Color( 0.8f, 0.8f, 0.8f ), 0.25f )
							.setEase( LeanTweenType.easeInOutSine )
							.setLoopPingPong()
							.setRepeat( 2 )
							.setOnUpdate( ( Color val ) =>
							{
								setMeshAddColor( val, weaponMeshRenderer );
							} );
				}
			}
		}

		/// <summary>
		/// The checks are repeated here because the tween callbacks run every frame, and the
		/// renderer or its material may be gone by then.
		/// </summary>
		void setMeshAddColor( Color addColor, MeshRenderer meshRenderer )
		{
			if( meshRenderer != null && meshRenderer.material != null && meshRenderer.material.HasProperty( "_AddColor" ) == true )
			{
				meshRenderer.material.SetColor( "_AddColor", addColor );
			}
		}

		/// <summary>
		/// Same moves as OnUpgradeAnimation, but for the evolve icons: the stagger is larger and
		/// the path ends on the x axis instead of the y axis.
		/// </summary>
		void OnEvolutionStart()
		{
			evolution.gameObject.SetActive( true );
			upgrade.gameObject.SetActive( false );

			for( int i = 0; i < evolutionIconList.Count; i++ )
			{
				var icon = evolutionIconList[i];
				if( icon.gameObject.activeSelf == false ) continue;
				var target = icon.transform.parent.gameObject;
				var effCircle = evolutionIconEffectList[i];

				var org = effCircle.GetComponent<UIImage>().color;

				Vector3 startPos = target.transform.localPosition;
				// For example, i = 2 gives 0.2 − 0.02 = 0.18 s, which is 0.09 s per icon.
				float time = i * 0.1f - i * 0.01f;
				// The final point is (0, y / (2 + 0.1·i)); for example, y 200 with i = 1 ends near
				// 95.2. The merge sound plays when each icon's move starts.
				LeanTween.moveLocal( target, new Vector3[] { startPos, new Vector3( startPos.x / 2.0f, startPos.y, startPos.z ), new Vector3( 0, startPos.y, startPos.z ), new Vector3( 0, startPos.y / ( 2.0f + i * 0.1f ), startPos.z ) }, 0.4f )
				.setDelay( time )
				.setOnStart( () =>
				{
					NoranecoSoundEngine.GetInstance().Play( "se_home_shinka_kyouka_gousei", false, 0.5f );
				} )
				.setEase( LeanTweenType.easeInOutExpo );
				LeanTween.value( icon.gameObject, 1.0f, 0.0f, 0.3f ).setDelay( time ).setOnUpdate( ( float val ) =>
				{
					{
						icon.GetComponent<CanvasGroup>().alpha = val;
					}
				} ).setEase( LeanTweenType.easeInOutExpo );

				LeanTween.scale( icon.gameObject, Vector3.zero, 0.4f ).setDelay( time ).setEase( LeanTweenType.easeInOutExpo );

				var color1 = org;
				var color2 = org;
				color2.a = 0.8f;
				LeanTween.value( effCircle, color1, color2, 0.2f ).setDelay( time ).setOnUpdate( ( Color val ) =>
				{
					{
						effCircle.GetComponent<UIImage>().color = val;
					}
				} ).setEase( LeanTweenType.easeInExpo ).setLoopPingPong().setRepeat( 2 );
				LeanTween.scale( effCircle, Vector3.one * 1.5f, 0.2f ).setDelay( time ).setEase( LeanTweenType.easeInExpo ).setLoopPingPong().setRepeat( 2 );
			}

			for( int i = 0; i != weaponMeshList.Count; ++i )
			{
				MeshRenderer weaponMeshRenderer = weaponMeshList[i];
				if( weaponMeshRenderer != null && weaponMeshRenderer.material != null && weaponMeshRenderer.material.HasProperty( "_AddColor" ) == true )
				{
					LeanTween.value( weaponMeshRenderer.gameObject, Color.black, new Color32( 118, 93, 78, 255 ), 0.4f )
						.setEase( LeanTweenType.easeInOutSine )
						.setOnUpdate( ( Color val ) =>
						{
							setMeshAddColor( val, weaponMeshRenderer );
						} );
				}
			}
		}

		/// <summary>
		/// Places each model at its category's default pose and collects one MeshRenderer per
		/// model, in list order. The shared root gets the same category scale and position on each
		/// pass.
		/// </summary>
		public void SetWeapon( Master.Weapon.Element masterWeapon, List<GameObject> modelList )
		{
			weaponModelList = modelList;
			weaponMeshList = new List<MeshRenderer>();

			for( int i = 0; i < weaponModelList.Count; i++ )
			{
				GameObject weaponRotate = this.weaponRotate;
				GameObject weaponModel = modelList[i];
				// The second argument is true only for the first model, so it can get a different
				// default position from the rest.
				weaponModel.transform.localPosition = UIWeapon.GetDefaultWeaponPosition( (Master.Weapon.Category)masterWeapon.category, ( i == 0 ) );
				weaponModel.transform.localRotation = UIWeapon.GetDefaultWeaponRotation( (Master.Weapon.Category)masterWeapon.category );
				weaponRotate.transform.localScale = UIWeapon.GetDefaultRootScale( (Master.Weapon.Category)masterWeapon.category );
				weaponRotate.transform.localPosition = UIWeapon.GetDefaultRootPosition( (Master.Weapon.Category)masterWeapon.category );
				// May add null when a model has no MeshRenderer; every mesh loop skips null
				// entries.
				MeshRenderer meshRenderer = weaponModel.GetComponentInChildren<MeshRenderer>();
				weaponMeshList.Add( meshRenderer );
			}
		}

		/// <summary>
		/// Starts the step at once as a coroutine and keeps its handle for ResetAction.
		/// </summary>
		void RegisterAction( System.Action action, float delay )
		{
			var activeObject = StartCoroutine( CallFunction( action, delay ) );
			actionList.Add( activeObject );
		}

		IEnumerator CallFunction( System.Action action, float delay )
		{
			yield return new WaitForSeconds( delay );

			// Unity's overloaded equality makes this false once the widget is destroyed, so a late
			// step does nothing.
			if( this != null && action != null )
			{
				action();
			}
		}

		/// <summary>
		/// Stops each pending step, then empties the list, so a later OnEntryAnimation starts with
		/// no leftover handles.
		/// </summary>
		void ResetAction()
		{
			for( int i = 0; i < actionList.Count; i++ )
			{
				if( actionList[i] != null )
				{
					StopCoroutine( actionList[i] );
					actionList[i] = null;
				}
			}
			actionList.Clear();
		}

		#region 合成/進化資材オブジェクト
		/// <summary>合成に必要な資材数</summary>
		public int materialComposeNum { get { return upgradeItems == null ? 0 : upgradeItems.Length; } }
		public CommonButtonWidget done;
		#endregion

		/// <summary>
		/// Starts empty, so Count is valid even before an Init call.
		/// </summary>
		List<IWeapon> upgradeMaterials = new List<IWeapon>();
		public UIButton fullScreenButton;

		/// <summary>
		/// Every material frame, its icon and the select button run the same onTapFrame callback.
		/// The SC caption is filled from two localized texts before the slots are drawn.
		/// </summary>
		public void InitForUpgrade( IWeapon weapon, List<IWeapon> materials, System.Action onTapFrame )
		{
			this.upgradeMode = UpgradeMode.Compose;
			this.weapon = weapon;
			this.upgradeMaterials = materials;

			materialSelect.button.onUpAction = onTapFrame;

			this.requireScLabel.text = string.Format( MasterText.Localize( "ui_weapon_upgrade_required_sc" ), MasterText.Localize( "sc_name" ) );

			for( int i = 0; i < upgradeItems.Length; ++i )
			{
				upgradeItems[i].icon.button.onUpAction = onTapFrame;
				upgradeItems[i].frame.onUpAction = onTapFrame;
				upgradeItems[i].icon.EnableTap();
			}

			Refresh( this.upgradeMaterials );
			UpdateMaterialFrameForUpgrade();
		}

		// 進化用
		public void InitForEvolve( IWeapon weapon, List<IWeapon> materials, System.Action onTapFrame )
		{
			this.upgradeMode = UpgradeMode.Evolve;
			this.weapon = weapon;
			this.upgradeMaterials = materials;

			materialSelect.button.onUpAction = onTapFrame;

			this.requireScLabel.text = string.Format( MasterText.Localize( "ui_weapon_upgrade_required_sc" ), MasterText.Localize( "sc_name" ) );

			for( int i = 0; i < upgradeItems.Length; ++i )
			{
				upgradeItems[i].icon.button.onUpAction = onTapFrame;
				upgradeItems[i].frame.onUpAction = onTapFrame;
			}

			Refresh( this.upgradeMaterials );
			UpdateMaterialFrameForEvolve();
		}

		/// <summary>
		/// Pulses the alpha of every skill-up badge, including disabled ones, on a three-second
		/// cycle that does not depend on the effect sequences.
		/// </summary>
		void Update()
		{
			amimationTimer += Time.deltaTime;

			if( amimationTimer > ANIMATION_TIME )
			{
				amimationTimer -= ANIMATION_TIME;
			}

			float repeatTime = amimationTimer % ANIMATION_TIME;
			float alphaRatio = ( repeatTime < ANIMATION_TIME * 0.5f )
				? ( repeatTime / ( ANIMATION_TIME * 0.5f ) )
				: ( ( ANIMATION_TIME - repeatTime ) / ( ANIMATION_TIME * 0.5f ) );
			// The ratio rises from 0 to 1 over the first 1.5 s and falls back to 0 by 3 s. For
			// example, 0.75 s gives a ratio of 0.5 and an alpha of 1 − 0.125 = 0.875, while 1.5 s
			// gives an alpha of 0.
			float alpha = 1.0f - ( alphaRatio * alphaRatio * alphaRatio );

			for( int i = 0; i < upgradeItems.Length; ++i )
			{
				Color color = upgradeItems[i].skillup.color;
				color.a = alpha;
				upgradeItems[i].skillup.color = color;
			}

		}
		/// <summary>
		/// Replaces the material list and redraws it in the mode chosen by the last Init call.
		/// </summary>
		public void Refresh( List<IWeapon> materials )
		{
			this.upgradeMaterials = materials;

			// 選択枠の更新
			if( upgradeMode == UpgradeMode.Compose ) UpdateMaterialFrameForUpgrade();
			else UpdateMaterialFrameForEvolve();
		}

		/// <summary>選択操作を有効化</summary>
		public void Enable()
		{
			// Makes every material frame and icon tappable again and turns the execute button back
			// on.
			for( int i = 0; i < upgradeItems.Length; ++i )
			{
				upgradeItems[i].icon.EnableTap();
				upgradeItems[i].frame.image.raycastTarget = true;
			}
			execute.Enable( false );
		}

		/// <summary>選択操作を無効化</summary>
		public void Disable()
		{
			for( int i = 0; i < upgradeItems.Length; ++i )
			{
				upgradeItems[i].icon.DisableTap();
				upgradeItems[i].frame.image.raycastTarget = false;
			}
			execute.Disable( false );
		}

		/// <summary>
		/// Hides each slot that has no material, turns off its badge and raycast, then plays the
		/// compose sequence. upgradeItems must hold at least MAX_COMPOSE_MATERIAL_NUM entries.
		/// </summary>
		public void StartUpgradeEffect()
		{
			for( int i = 0; i < MAX_COMPOSE_MATERIAL_NUM; i++ )
			{
				var upgradeMaterial = upgradeItems[i];
				Transform parent = upgradeMaterial.icon.gameObject.transform.parent;

				// Slot i stays visible only while i < Count; for example, two materials leave only
				// slots 0 and 1 shown.
				parent.gameObject.SetActive( i < upgradeMaterials.Count );
				upgradeMaterial.skillup.enabled = false;
				upgradeMaterial.frame.image.raycastTarget = false;
			}

			isUpgrade = true;
			OnEntryAnimation();
		}

		/// <summary>
		/// Hides the quantity and name text on every evolve frame, then plays the evolve sequence.
		/// </summary>
		public void StartEvolveEffect( System.Action onFinish, System.Action onMeshChange )
		{
			isUpgrade = false;
			for( int i = 0; i < evolveItems.Length; i++ )
			{
				evolveItems[i].quantity.enabled = false;
				evolveItems[i].itemName.enabled = false;
			}

			OnEntryAnimation();
			// These callbacks are stored after the sequence has started, but before they are read,
			// because the steps that read them run from coroutines delayed by 0.8 s and 3.0 s.
			onFinishAnimation = onFinish;
			this.onMeshChange = onMeshChange;
		}

		/// <summary>
		/// Shows all nine slot parents that StartUpgradeEffect may have hidden, then restores the
		/// icons.
		/// </summary>
		public void ResetAnimation()
		{
			for( int i = 0; i < MAX_COMPOSE_MATERIAL_NUM; i++ )
			{
				var upgradeMaterial = upgradeItems[i];
				Transform parent = upgradeMaterial.icon.gameObject.transform.parent;

				parent.gameObject.SetActive( true );
			}
			Reset();
		}

		#region 表示(あまり素材選択前や進化素材選択前)の処理定義
		/// <summary>
		/// Shows the compose panel and fills one slot per material, left to right. Slots past the
		/// end of the list, and null entries, are shown empty and cannot be tapped.
		/// </summary>
		void UpdateMaterialFrameForUpgrade()
		{
			evolution.gameObject.SetActive( false );
			upgrade.gameObject.SetActive( true );

			bool isMaterialZero = upgradeMaterials.Count <= 0;

			// The select button appears only when no material is chosen. In that case the frames
			// also stop taking raycasts, so taps reach the button.
			materialSelect.gameObject.SetActive( isMaterialZero );


			for( int i = 0; i < upgradeItems.Length; ++i )
			{
				if( i < upgradeMaterials.Count && upgradeMaterials[i] != null )
				{
					upgradeItems[i].icon.gameObject.SetActive( true );
					upgradeItems[i].icon.InitializeWeaponMode( upgradeMaterials[i] );
					upgradeItems[i].icon.ShowWeaponLevel( upgradeMaterials[i] );
					upgradeItems[i].icon.EnableTap();
					// The skill-up badge shows when the material comes from the same evolution
					// origin as the weapon being upgraded.
					bool evolveSame = ( upgradeMaterials[i].masterWeapon.evolveOriginMasterWeaponId == weapon.masterWeapon.evolveOriginMasterWeaponId );
					upgradeItems[i].skillup.enabled = evolveSame;
				}
				else
				{
					upgradeItems[i].icon.gameObject.SetActive( false );
					upgradeItems[i].icon.DisableTap();
					upgradeItems[i].skillup.enabled = false;
				}

				if( isMaterialZero == true )
				{
					upgradeItems[i].frame.image.raycastTarget = false;
				}
				else
				{
					upgradeItems[i].frame.image.raycastTarget = true;
				}
			}

			// When the player holds less SC than required, the cost is wrapped in the negative
			// colour tag. "N0" adds group separators, for example 12345 becomes "12,345" in an
			// English culture.
			int requireSc = weapon.my.GetScToCompose( upgradeMaterials );

			if( GameDataManager.Instance.player.sc.amount < requireSc )
			{
				requireScValue.text = UIUtility.AddColorTag( requireSc.ToString( "N0" ), UIUtility.NegativeColor );
			}
			else
			{
				requireScValue.text = requireSc.ToString( "N0" );
			}
		}

		/// <summary>
		/// Shows the evolve panel, the SC cost from master data, and one frame per required
		/// material, each with the current and required quantities.
		/// </summary>
		void UpdateMaterialFrameForEvolve()
		{
			evolution.gameObject.SetActive( true );
			upgrade.gameObject.SetActive( false );

			// SC
			requireScValue.text = weapon.masterWeapon.evolveSc.ToString( "N0" );

			// Colours the already formatted cost when the player's SC is below the evolve cost.
			if( GameDataManager.Instance.player.sc.amount < weapon.masterWeapon.evolveSc )
			{
				requireScValue.text = UIUtility.AddColorTag( requireScValue.text, UIUtility.NegativeColor );
			}

			// マテリアル
			var materials = weapon.my.GetMaterialsToEvolve();
			var index = 0;
			foreach( var material in materials )
			{
				// Pairs with a non-positive item id or quantity are skipped without using a frame,
				// so index counts only the frames actually filled.
				if( material.Key <= 0 || material.Value <= 0 ) continue;

				var frame = evolveItems[index];

				frame.gameObject.SetActive( true );
				frame.quantity.enabled = true;
				frame.itemName.enabled = true;

				frame.icon.InitializeItemMode( material.Key );
				// Pressing the icon opens a small modal with this pair's item details and the
				// required quantity.
				frame.icon.button.onPressAction = () =>
				{
					ModalWindowSController openView = UIManager.instance.AddView( "modalWindowS" ) as ModalWindowSController;
					Jalsato.Service.Noraneco.Master.Item.Element item = Jalsato.Service.Noraneco.Master.Item.Get( material.Key );
					openView.SetItemDetailMode( item, material.Value, false, () => { } );
				};

				var current = GameDataManager.Instance.player.materialCollection.TryGetByMasterItemId( material.Key );

				var quantityRequired = material.Value;
				var quantityCurrent = current.quantity;

				frame.itemName.text = MasterText.Localize( current.masterItem.name );
				// The quantity text is built from the player's current stock and the required
				// amount.
				frame.quantity.text = UIUtility.GetQuantityFormatString( quantityCurrent, quantityRequired );
				++index;
			}

			// Frames that no required material used are hidden along with their text.
			for( int i = index; i < evolveItems.Length; ++i )
			{
				evolveItems[i].gameObject.SetActive( false );
				evolveItems[i].quantity.enabled = false;
				evolveItems[i].itemName.enabled = false;
			}
		}
		#endregion
	}
}
