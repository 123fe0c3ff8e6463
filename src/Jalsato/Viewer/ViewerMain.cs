/*
 * Drives the character viewer from the keyboard. Once ViewerInitializer reports Initialized,
 * Update runs a one-time Init over every ViewerObject under the object named ViewerObjects. After
 * that, each frame it moves the camera to follow ControlObject, maps key combinations to motions
 * and to model, weapon, stage and camera changes, and refreshes the UI texts. Held modifier keys
 * (P, Shift, K, S, A, M, U, B) decide what the arrow and number keys do. Some branches return
 * early, which skips the later handlers and the info panel for that frame. Pause state, camera
 * mode and the player-steered bullet live in private fields shared by Update and the helper
 * methods.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalsato.Service.Noraneco;
using Jalsato.Service.Noraneco.Map;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Viewer
{
	public class ViewerMain : MonoBehaviour
	{
		/// <summary>
		/// Static copy of IsNotUpdateCharaPosition, refreshed every Update so that code without a
		/// ViewerMain reference can read it.
		/// </summary>
		public static bool IsNotUpdateCharacterPosition = false ;
		
		public ViewerStage Stage;
		public ViewerObject ControlObject = null;  //操作キャラクター
		/// <summary>
		/// Init makes ControlObject aim at this object and makes every other ViewerObject aim at
		/// ControlObject.
		/// </summary>
		public ViewerObject TargetObject = null;  //標的
        public GameObject NaviCircle = null;            //ナビ画像
        public GameObject Explanation = null;           //説明表示
        public GameObject ControlBullet = null;         //任意弾
		
		public UnityEngine.UI.Text ControlAssetName = null;
		public UnityEngine.UI.Text WeaponType = null;
		public UnityEngine.UI.Text WeaponAssetName = null;
		public UnityEngine.UI.Text SkillMotionId = null;
		public UnityEngine.UI.Text SkillEffectId = null;
		public UnityEngine.UI.Text SpecialMotionId = null;
		public UnityEngine.UI.Text SpecialEffectId = null;

        /// <summary>
        /// When true, Update leaves the camera alone in every mode.
        /// </summary>
        public bool IsNotUpdateCameraPosition = false ;

        public bool IsNotUpdateCharaPosition = false ;
		
		/// <summary>
		/// Made by CreateNaviCircle from the NaviCircle prefab; Update makes a new one whenever
		/// this is null.
		/// </summary>
		private ViewerNaviCircle navi = null;               //ナビのスクリプト
        /// <summary>
        /// Exists only while P is held: it is created on P down, steered with the arrow keys, and
        /// hit and cleared on P up.
        /// </summary>
        private Bullet controllableBullet = null;
        /// <summary>
        /// Starts at ControlObject's position; only x and z change as the bullet is steered.
        /// </summary>
        private Vector3 controllableBulletPos = Vector3.zero;

		private bool isInitialized = false;	//初期化フラグ
        private bool isPause = false;	//一時停止フラグ
        private bool showExplain = false;   //説明表示フラグ
        private bool showNavi = false;		//ナビ表示フラグ
		public static bool IsQuit = false;  //シェーダーコンパイル停止用フラグ
		
		/// <summary>
		/// Stays in 0..CAMERA_MODE_MAX and starts at 0, the normal camera.
		/// </summary>
		private int cameraMode;	   //カメラ切り替え用フラグ
		
		/*カメラのモード数*/
		const int CAMERA_MODE_MAX = 3;  //３はRUNカメラ
		
		/// <summary>
		/// Unity calls this when the application quits; the only thing it does is raise the static
		/// IsQuit flag.
		/// </summary>
		public void OnApplicationQuit()
		{
			ViewerMain.IsQuit = true;
		}
		
		/// <summary>
		/// Prepares sound and the default camera before the viewer is ready; object setup waits
		/// until Update sees Initialized.
		/// </summary>
		private void Start()
		{
			NoranecoSoundEngine.GetInstance().Init(true);
			
			MapCamera.Instance.SetDefaultValues();
		}
		
		/// <summary>
		/// Runs once, after ViewerInitializer is ready. The objects are visited from last to first,
		/// and each one loads its assets and initializes before its target is set. The stage is
		/// initialized last, with ControlObject.
		/// </summary>
		private void Init()
		{
			ViewerObject[] objs = GameObject.Find("ViewerObjects").GetComponentsInChildren<ViewerObject>();
			for( int i = objs.Length - 1; i >= 0; -- i){
				objs[i].SetupAssets();
				objs[i].Init();
				
				if( ControlObject == objs[i] ){
					objs[i].SetTarget( TargetObject );
				} else {
					objs[i].SetTarget( ControlObject );
				}
			}
            Explanation.SetActive(showExplain);
			// This also creates navi, so the null check in Update only rebuilds it if it is later
			// destroyed.
			CreateNaviCircle();
			Stage.Init(ControlObject);
			isInitialized = true;
		}
		
		private void CreateNaviCircle()
		{
			navi = GameObject.Instantiate(NaviCircle).GetComponent<ViewerNaviCircle>();
			navi.Init(ControlObject);
			navi.ChangeVisiblity(showNavi);
		}
		
		/// <summary>
		/// Flips isPause and then applies it, so repeated calls alternate between Pause and Resume.
		/// </summary>
		public void SwitchPauseState()
		{	//Pause ON/OFF
			isPause = !isPause;
			if(isPause)
			{
				this.Pause();
			}
			else
			{
				this.Resume();
			}
		}
		
		/// <summary>
		/// Steps cameraMode by one and wraps around: going up from 3 gives 0, and going down from 0
		/// gives 3. Dynamic bones on ControlObject are on only in mode 3. Modes 0 to 2 reset the
		/// camera and then apply a zoom preset.
		/// </summary>
		public void SwitchCameraMode (bool increment) {
			//カメラの切り替え
			
			if(increment)  //incrementでcameraModeを1ずつ増減する
			{
				cameraMode++;
			}
			else
			{
				cameraMode--;
			}
			
			if(cameraMode > CAMERA_MODE_MAX)  //３より大きくなったらcameraModeを０リセット
			{
				cameraMode = 0;
			}
			
			if(cameraMode < 0)  //０未満になったらcameraModeを３に変更
			{
				cameraMode = 3;
			}

            //ランカメラ以外ではダイナミックボーンは切る
            if(cameraMode == CAMERA_MODE_MAX)
            {
                ControlObject.ChangeDynamicBone(true);
            }
            else
            {
                ControlObject.ChangeDynamicBone(false);
            }

            switch(cameraMode)
            {
            case 0: //通常
                MapCamera.Instance.SetDefaultValues();
                MapCamera.Instance.SetZoomForNoramalBattle();
                break;
            case 1: //地中冒険カメラ
                MapCamera.Instance.SetDefaultValues();
                MapCamera.Instance.SetZoomForHugeBossBattle1();
                break;
            case 2: //空中発光カメラ
                MapCamera.Instance.SetDefaultValues();
                MapCamera.Instance.SetZoomForHugeBossBattle2();
                break;
            // Copies TargetObject's rotation, scale and position onto the camera, with y raised by
            // 1.2; e.g. a target at (2, 0, 5) puts the camera at (2, 1.2, 5). Update calls
            // CancelMove each frame in this mode instead of following.
            case 3: //ランカメラ
	            // キャラクタ追従カメラ
	            MapCamera.Instance.transform.position = new Vector3(
										                    TargetObject.playGameObject.transform.position.x,
										                    TargetObject.playGameObject.transform.position.y + 1.2f,
										                    TargetObject.playGameObject.transform.position.z );
            	MapCamera.Instance.transform.rotation = TargetObject.playGameObject.transform.rotation;
				MapCamera.Instance.transform.localScale = TargetObject.playGameObject.transform.localScale;
            	MapCamera.Instance.CancelMove();
            	break;
            }
	    }
		
		/// <summary>
		/// Pauses effects and motion on every ViewerObject, then the global effects and bullets;
		/// Resume undoes the same set in the same order.
		/// </summary>
		public void Pause()
		{	//時間停止
			var objs = GameObject.Find("ViewerObjects").GetComponentsInChildren<ViewerObject>();
			for( int i = objs.Length - 1; i >= 0; -- i){
				objs[i].PauseEffect();
				objs[i].PauseMotion();
			}
			
			GlobalEffectPlayer.SharedInstance().PauseAllEffect();
			GlobalEffectPlayer.SharedInstance().PauseAllBullet();
		}
		
		public void Resume()
		{	//時間再開
			var objs = GameObject.Find("ViewerObjects").GetComponentsInChildren<ViewerObject>();
			for( int i = objs.Length - 1; i >= 0; -- i){
				objs[i].ResumeEffect();
				objs[i].ResumeMotion();
			}
			
			GlobalEffectPlayer.SharedInstance().ResumeAllEffect();
			GlobalEffectPlayer.SharedInstance().ResumeAllBullet();
		}
		
		/// <summary>
		/// Does nothing when there is no ControlBullet prefab or a bullet already exists, so
		/// holding P never makes a second one. The bullet starts at ControlObject's position and is
		/// set up from the prefab's name and ControlObject.model.
		/// </summary>
		private void CreateControllableBullet()
		{
			if(ControlBullet == null )
			{
				return ;
			}
			
			if(controllableBullet == null )
			{
				controllableBulletPos = ControlObject.playGameObject.transform.position;
				controllableBullet = new Bullet();
				controllableBullet.Init( ControlBullet.name, ControlObject.model, controllableBulletPos);
			}
		}
		
		/// <summary>
		/// Moves the stored position by x and z, places the bullet there and turns it toward
		/// TargetObject. The zero check skips LookRotation when the bullet sits exactly on the
		/// target.
		/// </summary>
		private void MoveControllableBullet( float x, float z )
		{
			if(controllableBullet != null)
			{
				controllableBulletPos.x += x;
				controllableBulletPos.z += z;
				controllableBullet.UpdatePosition( controllableBulletPos );
				if(TargetObject != null)
				{
					var dir = TargetObject.playGameObject.transform.position - controllableBulletPos;
					if( dir != Vector3.zero )
					{
						controllableBullet.UpdateRotation(Quaternion.LookRotation(dir)); 
					}
				}
			}
		}
		
		/// <summary>
		/// Turns the bullet's last world position into a map grid cell, plays its hit there and
		/// drops the reference, so the next P press makes a new bullet.
		/// </summary>
		private void RemoveControllableBullet()
		{
			if(controllableBullet != null)
			{
				var hitGridPos = MapRootObject3D.WorldToGridPosition( 
									controllableBulletPos.x,
									controllableBulletPos.y,
									controllableBulletPos.z);
				controllableBullet.Hit( hitGridPos );
				controllableBullet = null;
			}
		}
		
		private void Update()
		{
			// Nothing in the viewer runs until ViewerInitializer has finished.
			if( !ViewerInitializer.SharedInstance().Initialized)
			{
				return ;
			}
			
			if( !isInitialized )
            {
                Init();
            }
		
			if( navi == null )
			{
				CreateNaviCircle();
			}

            // Copies the instance flag into the static one every frame.
            IsNotUpdateCharacterPosition = IsNotUpdateCharaPosition ; 

            if( !this.IsNotUpdateCameraPosition )
            {
                // The camera only follows when ControlObject has a spawned object and
                // OverallEffect allows battle camera moves.
                if( ControlObject.playGameObject != null  && OverallEffect.SharedInstance().CanUpdateBattleCameraPos() )
                {
                    if( cameraMode != CAMERA_MODE_MAX )  //ランカメラ以外ではキャラクター位置追従
                    {
                          // The follow point is ControlObject's position shifted by 0.4 on x and
                          // z; e.g. (1, 0, 1) gives (1.4, 0, 1.4).
                          Vector3 message = new Vector3(
                                                 ControlObject.playGameObject.transform.position.x+0.4f,
                                                 ControlObject.playGameObject.transform.position.y,
                                                  ControlObject.playGameObject.transform.position.z + 0.4f);
                                             MapCamera.Instance.Move(message, null);  //カメラの位置を取得して追従
                    }
                    else
                    { //ランカメラではキャラクターとは関係ないところでカメラ移動
                        MapCamera.Instance.CancelMove();
                    }
                }
            }
			
			//なにかキーを押したらanimatorを元の状態に戻す。コントローラー対策
			if(Input.anyKeyDown)
			{
				// Runs before every other key handler, so the motion keys below start from a reset
				// animator.
				ControlObject.ResetState();
			}
			
			//任意弾
			if (Input.GetKeyDown(KeyCode.P))
			{
				// On the frame P goes down, GetKey(P) below is also true, so the new bullet can be
				// steered in that same frame.
				this.CreateControllableBullet();
			}
			// While P is held, the arrow keys move the bullet 0.05 per frame, and the return skips
			// every other key handler and the info panel refresh.
			if (Input.GetKey(KeyCode.P))
			{
				float moveVal = 0.05f;
				if (Input.GetKey(KeyCode.UpArrow))
				{
                    this.MoveControllableBullet( 0f, moveVal );
				}
				if (Input.GetKey(KeyCode.DownArrow))
				{
                    this.MoveControllableBullet( 0f, -moveVal );
				}
				if (Input.GetKey(KeyCode.RightArrow))
				{
                    this.MoveControllableBullet( moveVal, 0f );
				}
				if (Input.GetKey(KeyCode.LeftArrow))
				{
                    this.MoveControllableBullet( -moveVal, 0f );
				}
				return ;
			}
			// On release the branch above no longer returns, so this runs and the bullet hits.
			if (Input.GetKeyUp(KeyCode.P))
			{
				RemoveControllableBullet();
			}
			
			if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
			{
                // While Shift is held, the arrow keys nudge an object by 0.2 per frame; holding T
                // as well moves TargetObject instead of ControlObject.
                float moveVal = 0.2f;
                
				if (Input.GetKey(KeyCode.T))
				{
					if (Input.GetKey(KeyCode.UpArrow))
					{
						TargetObject.MoveOffset(0f, moveVal);
					}
					if (Input.GetKey(KeyCode.DownArrow))
					{
						TargetObject.MoveOffset(0f, -moveVal);
					}
					if (Input.GetKey(KeyCode.RightArrow))
					{
						TargetObject.MoveOffset(moveVal, 0f);
					}
					if (Input.GetKey(KeyCode.LeftArrow))
					{
						TargetObject.MoveOffset(-moveVal, 0f);
					}
				}
				else
				{
					if (Input.GetKey(KeyCode.UpArrow))
					{
						ControlObject.MoveOffset(0f, moveVal);
					}
					if (Input.GetKey(KeyCode.DownArrow))
					{
						ControlObject.MoveOffset(0f, -moveVal);
					}
					if (Input.GetKey(KeyCode.RightArrow))
					{
						ControlObject.MoveOffset(moveVal, 0f);
					}
					if (Input.GetKey(KeyCode.LeftArrow))
					{
						ControlObject.MoveOffset(-moveVal, 0f);
					}
				}
			}
			else if (Input.GetKey(KeyCode.K))
			{	//ズーム処理
				// With K, up and down zoom by 0.01 each frame they are held, while left and right
				// step the camera mode once per press.
				if (Input.GetKey(KeyCode.UpArrow))
				{
					MapCamera.Instance.Zoom(0.01f);
				}
				if (Input.GetKey(KeyCode.DownArrow))
				{
					MapCamera.Instance.Zoom(-0.01f);
				}
				if (Input.GetKeyDown(KeyCode.RightArrow))
				{
					this.SwitchCameraMode(true);
				}
				if (Input.GetKeyDown(KeyCode.LeftArrow))
				{
					this.SwitchCameraMode(false);
				}
			}
			else if (Input.GetKey(KeyCode.S))
			{
				if (Input.GetKeyDown(KeyCode.UpArrow))
				{
					// With S, up and down step the skill motion and right and left step the skill
					// effect, one per press; A below does the same for the special motion and
					// effect.
					ControlObject.ChangeSkillMotion(1);
				}
				if (Input.GetKeyDown(KeyCode.DownArrow))
				{
					ControlObject.ChangeSkillMotion(-1);
				}
				if (Input.GetKeyDown(KeyCode.RightArrow))
				{
					ControlObject.ChangeSkillEffect(1);
				}
				if (Input.GetKeyDown(KeyCode.LeftArrow))
				{
					ControlObject.ChangeSkillEffect(-1);
				}
			}
			else if (Input.GetKey(KeyCode.A))
			{
				if (Input.GetKeyDown(KeyCode.UpArrow))
				{
					ControlObject.ChangeSpecialMotion(1);
				}
				if (Input.GetKeyDown(KeyCode.DownArrow))
				{
					ControlObject.ChangeSpecialMotion(-1);
				}
				if (Input.GetKeyDown(KeyCode.RightArrow))
				{
					ControlObject.ChangeSpecialEffect(1);
				}
				if (Input.GetKeyDown(KeyCode.LeftArrow))
				{
					ControlObject.ChangeSpecialEffect(-1);
				}
			}
			else
			{
				// With M, the keys change stage, time, weather and heat haze, then the method
				// returns. The motion keys and the info refresh are skipped, so M with 1 changes
				// heat haze without an attack.
				if (Input.GetKey(KeyCode.M))
				{
					if (Input.GetKeyDown(KeyCode.UpArrow))
					{
						Stage.ChangeStage(true);
					}
					if (Input.GetKeyDown(KeyCode.DownArrow))
					{
						Stage.ChangeStage(false);
					}
					if (Input.GetKeyDown(KeyCode.RightArrow))
					{
						Stage.ChangeTimes(true);
					}
					if (Input.GetKeyDown(KeyCode.LeftArrow))
					{
						Stage.ChangeWeather(true);
					}
					if (Input.GetKeyDown(KeyCode.Alpha1))
					{
						Stage.ChangeHeatHaze(true);
					}
					return ;
				}
				else if ( Input.GetKey(KeyCode.U) )
				{
					if (Input.GetKeyDown(KeyCode.UpArrow))
					{
						// With U, the arrow keys step through model and weapon categories instead
						// of single models and weapons.
						ControlObject.ChangeModelCategory(true);
					}
					if (Input.GetKeyDown(KeyCode.DownArrow))
					{
						ControlObject.ChangeModelCategory(false);
					}
					if (Input.GetKeyDown(KeyCode.RightArrow))
					{
						ControlObject.ChangeWeaponCategory(true);
					}
					if (Input.GetKeyDown(KeyCode.LeftArrow))
					{
						ControlObject.ChangeWeaponCategory(false);
					}
				}
				else
				{
					if (Input.GetKeyDown(KeyCode.UpArrow))
					{
						// With no modifier held, the arrow keys step through models (up and down)
						// and weapons (right and left).
						ControlObject.ChangeModel(true);
					}
					if (Input.GetKeyDown(KeyCode.DownArrow))
					{
						ControlObject.ChangeModel(false);
					}
					if (Input.GetKeyDown(KeyCode.RightArrow))
					{
						ControlObject.ChangeWeapon(true);
					}
					if (Input.GetKeyDown(KeyCode.LeftArrow))
					{
						ControlObject.ChangeWeapon(false);
					}
				}
			}
			
			//クールダウン無しモーション
			if (Input.GetKeyDown(KeyCode.Alpha1))
			{
				// Number keys 1 to 6 give the motion property id. Holding A, S or H sends it to a
				// special attack, a skill or a huge boss motion; otherwise it plays a normal
				// attack. For example, S with 3 calls Skill(3).
				int propId = 1;	//モーションプロパティ切り替え
				
				if( Input.GetKey(KeyCode.A))
				{
					ControlObject.SpecialAttack(propId);
				} 
					
				else if( Input.GetKey(KeyCode.S))
				{
					ControlObject.Skill(propId);
				} 
				else if(Input.GetKey(KeyCode.H))
				{
					ControlObject.HugeBossMotion(propId);
				}
				else 
				{
					ControlObject.Attack(propId);
				}
			}
			if (Input.GetKeyDown(KeyCode.Alpha2))
			{
				int propId = 2;	
				
				if( Input.GetKey(KeyCode.A))
				{
					ControlObject.SpecialAttack(propId);
				} 
					
				else if( Input.GetKey(KeyCode.S))
				{
					ControlObject.Skill(propId);
				} 
				else if(Input.GetKey(KeyCode.H))
				{
					ControlObject.HugeBossMotion(propId);
				}
				else 
				{
					ControlObject.Attack(propId);
				}
			}
			if (Input.GetKeyDown(KeyCode.Alpha3))
			{
				int propId = 3;	
				
				if( Input.GetKey(KeyCode.A))
				{
					ControlObject.SpecialAttack(propId);
				} 
					
				else if( Input.GetKey(KeyCode.S))
				{
					ControlObject.Skill(propId);
				} 
				else if(Input.GetKey(KeyCode.H))
				{
					ControlObject.HugeBossMotion(propId);
				}
				else 
				{
					ControlObject.Attack(propId);
				}
			}
			if (Input.GetKeyDown(KeyCode.Alpha4))
			{
				int propId = 4;	
				
				if( Input.GetKey(KeyCode.A))
				{
					ControlObject.SpecialAttack(propId);
				} 
					
				else if( Input.GetKey(KeyCode.S))
				{
					ControlObject.Skill(propId);
				}
				else if(Input.GetKey(KeyCode.H))
				{
					ControlObject.HugeBossMotion(propId);
				} 
				else 
				{
					ControlObject.Attack(propId);
				}
			}
			if (Input.GetKeyDown(KeyCode.Alpha5))
			{
				int propId = 5;
				
				if( Input.GetKey(KeyCode.A))
				{
					ControlObject.SpecialAttack(propId);
				} 
					
				else if( Input.GetKey(KeyCode.S))
				{
					ControlObject.Skill(propId);
				} 
				else if(Input.GetKey(KeyCode.H))
				{
					ControlObject.HugeBossMotion(propId);
				}
				else 
				{
					ControlObject.Attack(propId);
				}
			}
			if (Input.GetKeyDown(KeyCode.Alpha6))
			{
				int propId = 6;	
				
				if( Input.GetKey(KeyCode.A))
				{
					ControlObject.SpecialAttack(propId);
				} 
					
				else if( Input.GetKey(KeyCode.S))
				{
					ControlObject.Skill(propId);
				} 
				else if(Input.GetKey(KeyCode.H))
				{
					ControlObject.HugeBossMotion(propId);
				}
				else 
				{
					ControlObject.Attack(propId);
				}
			}
			
			if (Input.GetKeyDown(KeyCode.I))
			{
				ControlObject.Idle();
			}
			if (Input.GetKeyDown(KeyCode.R))
			{
				ControlObject.Run();
			}
			if (Input.GetKeyDown(KeyCode.E))
			{
				ControlObject.Dead();
			}
			if (Input.GetKey(KeyCode.D))
			{
				// With D, number keys 1 to 6 play the damage, twist, stun and knockback reactions.
				if (Input.GetKeyDown(KeyCode.Alpha1))
				{
					ControlObject.Damage();
				}
				if (Input.GetKeyDown(KeyCode.Alpha2))
				{
					ControlObject.DamageTwist();
				}
				if (Input.GetKeyDown(KeyCode.Alpha3))
				{
					ControlObject.Stan();
				}
				if (Input.GetKeyDown(KeyCode.Alpha4))
				{
					ControlObject.DamageBack();
				}
				if (Input.GetKeyDown(KeyCode.Alpha5))
				{
					ControlObject.LargeDamage();
				}
				if (Input.GetKeyDown(KeyCode.Alpha6))
				{
					ControlObject.LargeDamageBack();
				}
			}
			
			if (Input.GetKeyDown(KeyCode.C))
			{
				ControlObject.WaitSpAttack();
			}
			if (Input.GetKeyDown(KeyCode.F))
			{
				ControlObject.WaitAttack();
			}
			if (Input.GetKeyDown(KeyCode.V))
			{
				ControlObject.WaitSkill();
			}
			if (Input.GetKey(KeyCode.B))
			{
				// With B, number keys 1 to 8 play the blow sequence from start to end. Holding B
				// returns early, so the else branch and the info refresh are skipped.
				if (Input.GetKeyDown(KeyCode.Alpha1))
				{
					ControlObject.BlowStart();
				}
				if (Input.GetKeyDown(KeyCode.Alpha2))
				{
					ControlObject.BlowingUp();
				}
				if (Input.GetKeyDown(KeyCode.Alpha3))
				{
					ControlObject.BlowingDown();
				}
				if (Input.GetKeyDown(KeyCode.Alpha4))
				{
					ControlObject.BlowingRotation();
				}
				if (Input.GetKeyDown(KeyCode.Alpha5))
				{
					ControlObject.BlowingTwist1();
				}
				if (Input.GetKeyDown(KeyCode.Alpha6))
				{
					ControlObject.BlowingTwist2();
				}
				if (Input.GetKeyDown(KeyCode.Alpha7))
				{
					ControlObject.BlowingPin();
				}
				if (Input.GetKeyDown(KeyCode.Alpha8))
				{
					ControlObject.BlowEnd();
				}
				return ;
			}
			else
			{
				if (Input.GetKeyDown(KeyCode.N))
				{
					ControlObject.Stand();
				}
				if (Input.GetKeyDown(KeyCode.O))
				{
					ControlObject.Dodge();
				}
				if (Input.GetKeyDown(KeyCode.Y))
				{
					ControlObject.Standby();
				}
				if (Input.GetKeyDown(KeyCode.W))
				{
					ControlObject.Walk();
				}

				if (Input.GetKeyDown(KeyCode.J))
				{
					ControlObject.Emotion();
				}

				if (Input.GetKeyDown(KeyCode.Alpha8))
				{
					// Reached only without B, so 8 pauses here while B with 8 is BlowEnd.
					this.SwitchPauseState();
				}
				
				if (Input.GetKeyDown(KeyCode.Alpha0))
				{
					// 0 toggles the navi circle, and 9 below toggles the explanation panel; both
					// flags keep their state between presses.
					showNavi = !showNavi;
					navi.ChangeVisiblity( showNavi );
				}

                if (Input.GetKeyDown(KeyCode.Alpha9))
                {
                    showExplain = !showExplain;
                    Explanation.SetActive(showExplain);
                }
			}

            // Reached only on frames where no early return happened (P, M or B held).
            UpdateControlCharaInfo();
		}

        /// <summary>
        /// Writes ControlObject's model name, weapon category label, weapon name and its four
        /// motion and effect ids into the UI texts; a null ControlObject leaves them as they were.
        /// </summary>
        private void UpdateControlCharaInfo()
        {
            if(ControlObject != null)
            {
                ControlAssetName.text = ControlObject.playGameObject.name;
                WeaponType.text = GetWeaponType( ControlObject.WeaponCategory );
                WeaponAssetName.text = ControlObject.GetEquipWeaponName();
                SkillMotionId.text = ControlObject.SkillMotionId.ToString();
                SkillEffectId.text = ControlObject.SkillEffectId.ToString();
                SpecialMotionId.text = ControlObject.SpecialMotionId.ToString();
                SpecialEffectId.text = ControlObject.SpecialEffectId.ToString();
            }
        }

        private string GetWeaponType( Weapon.Category category )
        {
            // Any category other than Hammer, DoubleSword or Knuckle falls through to the 大剣
            // label.
            switch( category )
            {
                case Weapon.Category.Hammer : return "ハンマー";
                case Weapon.Category.DoubleSword : return "双剣";
                case Weapon.Category.Knuckle : return "格闘";
            }
            return "大剣";
        }
	}
}
