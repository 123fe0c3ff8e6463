/*
 * Turns each frame's list of hit records into hit sounds, one screen shake and hit effects on the
 * struck field objects. Init must run before Update: it builds the table from hit effect kind to
 * effect prefix and sound name, creates the two target-id sets and sets the per-frame cap. Each
 * Update that is not paused or past battle end first advances the swap counter and then walks the
 * hits through Assort. Assort records every target that gets an effect in the current set. When a
 * frame has too many hits, targets already in that set get a sound but no second effect until the
 * next swap empties it.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Jalsato.Service.Noraneco.Map
{
    public class HitManager
    {
        /// <summary>
        /// Default per-frame cap, copied into oneFrameMaxHitCount by Init.
        /// </summary>
        private const int ONE_FRAME_MAX_HIT_COUNT = 25; // １フレームに再生するエフェクトの最大数
		/// <summary>
		/// Cap used instead of the default when the energy-saving setting is on.
		/// </summary>
		private const int ONE_FRAME_MAX_HIT_COUNT_MIN = 10;		// エコ設定時
        /// <summary>
        /// Copied into swapWaitFrame by Init; the energy-saving setting does not change it.
        /// </summary>
        private const int SWAP_WAIT_FRAME = 15;         // この間に複数HITしても再生しないフレーム数

        /// <summary>
        /// Pairs an effect name prefix with a sound name for one hit effect kind.
        /// </summary>
        public class AssetNames
        {
            public string effectName;
            public string soundName;
            public AssetNames(string effect, string sound){
                this.effectName = effect;
                this.soundName = sound;
            }
        }
        /// <summary>
        /// Built by CreatePlayAssetNameList; hit kinds missing from it get no sound and no effect.
        /// </summary>
        Dictionary<NoranecoPlugin.HitEffect, AssetNames> playAssetNameList;     // エフェクトを再生するアセットの名前リスト

        /// <summary>
        /// Only the set at selectIndex is ever read or written; a swap replaces the newly selected
        /// set with an empty one.
        /// </summary>
        HashSet<int>[] playEffectBuffers; // エフェクトを再生したオブジェクトのIDリスト双方向バッファ
        int selectIndex;                  // playEffectBuffers使用時の参照インデックス
        /// <summary>
        /// Counts only unpaused Update calls, because Update returns before SwapBuffer while
        /// paused.
        /// </summary>
        int elapsedFrame;                 // 前回の切り替えから経過したフレーム数

        /// <summary>
        /// The 25 and 15 here are overwritten by Init, so these start values matter only if Update
        /// runs without Init.
        /// </summary>
        int oneFrameMaxHitCount = 25;   // １フレームに処理する最大再生数
		int swapWaitFrame = 15;			// swap間のフレーム数

		/// <summary>
		/// Sets up nothing; Init must be called before Update, or the buffers and the table stay
		/// null.
		/// </summary>
		public HitManager()
		{
		}

		/// <summary>
		/// Calling Init again resets the counter, the index, both sets and the table.
		/// </summary>
		public void Init() 
        {
            // 双方向バッファ作成
            this.playEffectBuffers = new HashSet<int>[]{
                                                            new HashSet<int>(),
                                                            new HashSet<int>()
                                                        };
            this.selectIndex = 0;
            this.elapsedFrame = 0;

			// 処理数調整
			oneFrameMaxHitCount = ONE_FRAME_MAX_HIT_COUNT;
			swapWaitFrame = SWAP_WAIT_FRAME;
			// Energy saving only lowers the hit cap, from 25 to 10.
			if( Settings.SharedInstance().AllowedEnegySave() ) {
				oneFrameMaxHitCount = ONE_FRAME_MAX_HIT_COUNT_MIN;
			}

            // 再生するエフェクトとアセットの対応リスト作成
            CreatePlayAssetNameList();
        }

        // エフェクトを再生するアセットの名前リストを作る
        void CreatePlayAssetNameList()
        {
            // The table is rebuilt from scratch. Dictionary.Add throws on a repeated key, so each
            // HitEffect value may appear only once.
            playAssetNameList = new Dictionary<NoranecoPlugin.HitEffect, AssetNames>();

            // Hit系 ==============================
            AssetNames hitNone    = new AssetNames("eff_common_hit_0_", "se_battle_hit_blow_normal");
            AssetNames hitFire    = new AssetNames("eff_common_hit_1_", "se_battle_hit_blow_normal");
            AssetNames hitWater   = new AssetNames("eff_common_hit_2_", "se_battle_hit_blow_normal");
            AssetNames hitThunder = new AssetNames("eff_common_hit_3_", "se_battle_hit_blow_normal");
            AssetNames hitPlant   = new AssetNames("eff_common_hit_4_", "se_battle_hit_blow_normal");
            AssetNames hitLight   = new AssetNames("eff_common_hit_5_", "se_battle_hit_blow_normal");
            AssetNames hitDark    = new AssetNames("eff_common_hit_6_", "se_battle_hit_blow_normal");

            playAssetNameList.Add(NoranecoPlugin.HitEffect.None   , hitNone); 
            playAssetNameList.Add(NoranecoPlugin.HitEffect.Fire   , hitFire); 
            playAssetNameList.Add(NoranecoPlugin.HitEffect.Water  , hitWater); 
            playAssetNameList.Add(NoranecoPlugin.HitEffect.Thunder, hitThunder ); 
            playAssetNameList.Add(NoranecoPlugin.HitEffect.Plant  , hitPlant ); 
            playAssetNameList.Add(NoranecoPlugin.HitEffect.Light  , hitLight ); 
            playAssetNameList.Add(NoranecoPlugin.HitEffect.Dark   , hitDark ); 

			// SlashHit系 ==============================
			AssetNames slashNone	 = new AssetNames("eff_common_hit_0_", "se_battle_hit_zan_normal");
			AssetNames slashFire	 = new AssetNames("eff_common_hit_1_", "se_battle_hit_zan_normal");
			AssetNames slashWater	 = new AssetNames("eff_common_hit_2_", "se_battle_hit_zan_normal");
			AssetNames slashThunder  = new AssetNames("eff_common_hit_3_", "se_battle_hit_zan_normal");
			AssetNames slashPlant	 = new AssetNames("eff_common_hit_4_", "se_battle_hit_zan_normal");
			AssetNames slashLight	 = new AssetNames("eff_common_hit_5_", "se_battle_hit_zan_normal");
			AssetNames slashDark	 = new AssetNames("eff_common_hit_6_", "se_battle_hit_zan_normal");

			// Each family reuses the same seven effect prefixes, _0_ to _6_, one per element; only
			// the sound name differs between families.
			playAssetNameList.Add(NoranecoPlugin.HitEffect.SlashNone   	, slashNone); 
			playAssetNameList.Add(NoranecoPlugin.HitEffect.SlashFire   	, slashFire); 
			playAssetNameList.Add(NoranecoPlugin.HitEffect.SlashWater  	, slashWater); 
			playAssetNameList.Add(NoranecoPlugin.HitEffect.SlashThunder	, slashThunder ); 
			playAssetNameList.Add(NoranecoPlugin.HitEffect.SlashPlant  	, slashPlant ); 
			playAssetNameList.Add(NoranecoPlugin.HitEffect.SlashLight  	, slashLight ); 
			playAssetNameList.Add(NoranecoPlugin.HitEffect.SlashDark   	, slashDark ); 

			// knuckleHit系 ==============================
			AssetNames knuckleNone    = new AssetNames("eff_common_hit_0_", "se_battle_hit_knc");
			AssetNames knuckleFire    = new AssetNames("eff_common_hit_1_", "se_battle_hit_knc");
			AssetNames knuckleWater   = new AssetNames("eff_common_hit_2_", "se_battle_hit_knc");
			AssetNames knuckleThunder = new AssetNames("eff_common_hit_3_", "se_battle_hit_knc");
			AssetNames knucklePlant   = new AssetNames("eff_common_hit_4_", "se_battle_hit_knc");
			AssetNames knuckleLight   = new AssetNames("eff_common_hit_5_", "se_battle_hit_knc");
			AssetNames knuckleDark    = new AssetNames("eff_common_hit_6_", "se_battle_hit_knc");

			playAssetNameList.Add(NoranecoPlugin.HitEffect.KnuckleNone   	, knuckleNone); 
			playAssetNameList.Add(NoranecoPlugin.HitEffect.KnuckleFire   	, knuckleFire); 
			playAssetNameList.Add(NoranecoPlugin.HitEffect.KnuckleWater  	, knuckleWater); 
			playAssetNameList.Add(NoranecoPlugin.HitEffect.KnuckleThunder	, knuckleThunder ); 
			playAssetNameList.Add(NoranecoPlugin.HitEffect.KnucklePlant  	, knucklePlant ); 
			playAssetNameList.Add(NoranecoPlugin.HitEffect.KnuckleLight  	, knuckleLight ); 
			playAssetNameList.Add(NoranecoPlugin.HitEffect.KnuckleDark   	, knuckleDark ); 

			// hammerHit系 ==============================
			AssetNames hammerNone    = new AssetNames("eff_common_hit_0_", "se_battle_hit_ham");
			AssetNames hammerFire    = new AssetNames("eff_common_hit_1_", "se_battle_hit_ham");
			AssetNames hammerWater   = new AssetNames("eff_common_hit_2_", "se_battle_hit_ham");
			AssetNames hammerThunder = new AssetNames("eff_common_hit_3_", "se_battle_hit_ham");
			AssetNames hammerPlant   = new AssetNames("eff_common_hit_4_", "se_battle_hit_ham");
			AssetNames hammerLight   = new AssetNames("eff_common_hit_5_", "se_battle_hit_ham");
			AssetNames hammerDark    = new AssetNames("eff_common_hit_6_", "se_battle_hit_ham");

			playAssetNameList.Add(NoranecoPlugin.HitEffect.HanmerNone   	, hammerNone); 
			playAssetNameList.Add(NoranecoPlugin.HitEffect.HammerFire   	, hammerFire); 
			playAssetNameList.Add(NoranecoPlugin.HitEffect.HammerWater  	, hammerWater); 
			playAssetNameList.Add(NoranecoPlugin.HitEffect.HammerThunder	, hammerThunder ); 
			playAssetNameList.Add(NoranecoPlugin.HitEffect.HammerPlant  	, hammerPlant ); 
			playAssetNameList.Add(NoranecoPlugin.HitEffect.HammerLight  	, hammerLight ); 
			playAssetNameList.Add(NoranecoPlugin.HitEffect.HammerDark   	, hammerDark ); 

			// doubleSwordHit系 ==============================
			AssetNames doubleSwordNone    = new AssetNames("eff_common_hit_0_", "se_battle_hit_dsw");
			AssetNames doubleSwordFire    = new AssetNames("eff_common_hit_1_", "se_battle_hit_dsw");
			AssetNames doubleSwordWater   = new AssetNames("eff_common_hit_2_", "se_battle_hit_dsw");
			AssetNames doubleSwordThunder = new AssetNames("eff_common_hit_3_", "se_battle_hit_dsw");
			AssetNames doubleSwordPlant   = new AssetNames("eff_common_hit_4_", "se_battle_hit_dsw");
			AssetNames doubleSwordLight   = new AssetNames("eff_common_hit_5_", "se_battle_hit_dsw");
			AssetNames doubleSwordDark    = new AssetNames("eff_common_hit_6_", "se_battle_hit_dsw");

			playAssetNameList.Add(NoranecoPlugin.HitEffect.DoubleSwordNone   	, doubleSwordNone); 
			playAssetNameList.Add(NoranecoPlugin.HitEffect.DoubleSwordFire   	, doubleSwordFire); 
			playAssetNameList.Add(NoranecoPlugin.HitEffect.DoubleSwordWater  	, doubleSwordWater); 
			playAssetNameList.Add(NoranecoPlugin.HitEffect.DoubleSwordThunder	, doubleSwordThunder ); 
			playAssetNameList.Add(NoranecoPlugin.HitEffect.DoubleSwordPlant  	, doubleSwordPlant ); 
			playAssetNameList.Add(NoranecoPlugin.HitEffect.DoubleSwordLight  	, doubleSwordLight ); 
			playAssetNameList.Add(NoranecoPlugin.HitEffect.DoubleSwordDark   	, doubleSwordDark ); 

			// largeSwordHit系 ==============================
			AssetNames largeSwordNone    = new AssetNames("eff_common_hit_0_", "se_battle_hit_lsw");
			AssetNames largeSwordFire    = new AssetNames("eff_common_hit_1_", "se_battle_hit_lsw");
			AssetNames largeSwordWater   = new AssetNames("eff_common_hit_2_", "se_battle_hit_lsw");
			AssetNames largeSwordThunder = new AssetNames("eff_common_hit_3_", "se_battle_hit_lsw");
			AssetNames largeSwordPlant   = new AssetNames("eff_common_hit_4_", "se_battle_hit_lsw");
			AssetNames largeSwordLight   = new AssetNames("eff_common_hit_5_", "se_battle_hit_lsw");
			AssetNames largeSwordDark    = new AssetNames("eff_common_hit_6_", "se_battle_hit_lsw");

			playAssetNameList.Add(NoranecoPlugin.HitEffect.LargeSwordNone   	, largeSwordNone); 
			playAssetNameList.Add(NoranecoPlugin.HitEffect.LargeSwordFire   	, largeSwordFire); 
			playAssetNameList.Add(NoranecoPlugin.HitEffect.LargeSwordWater  	, largeSwordWater); 
			playAssetNameList.Add(NoranecoPlugin.HitEffect.LargeSwordThunder	, largeSwordThunder ); 
			playAssetNameList.Add(NoranecoPlugin.HitEffect.LargeSwordPlant  	, largeSwordPlant ); 
			playAssetNameList.Add(NoranecoPlugin.HitEffect.LargeSwordLight  	, largeSwordLight ); 
			playAssetNameList.Add(NoranecoPlugin.HitEffect.LargeSwordDark   	, largeSwordDark ); 

			// energyHit系 ==============================
			AssetNames energyNone    = new AssetNames("eff_common_hit_0_", "se_battle_hit_laser");
			AssetNames energyFire    = new AssetNames("eff_common_hit_1_", "se_battle_hit_laser");
			AssetNames energyWater   = new AssetNames("eff_common_hit_2_", "se_battle_hit_laser");
			AssetNames energyThunder = new AssetNames("eff_common_hit_3_", "se_battle_hit_laser");
			AssetNames energyPlant   = new AssetNames("eff_common_hit_4_", "se_battle_hit_laser");
			AssetNames energyLight   = new AssetNames("eff_common_hit_5_", "se_battle_hit_laser");
			AssetNames energyDark    = new AssetNames("eff_common_hit_6_", "se_battle_hit_laser");

			playAssetNameList.Add(NoranecoPlugin.HitEffect.EnergyNone   	, energyNone); 
			playAssetNameList.Add(NoranecoPlugin.HitEffect.EnergyFire   	, energyFire); 
			playAssetNameList.Add(NoranecoPlugin.HitEffect.EnergyWater  	, energyWater); 
			playAssetNameList.Add(NoranecoPlugin.HitEffect.EnergyThunder	, energyThunder ); 
			playAssetNameList.Add(NoranecoPlugin.HitEffect.EnergyPlant  	, energyPlant ); 
			playAssetNameList.Add(NoranecoPlugin.HitEffect.EnergyLight  	, energyLight ); 
			playAssetNameList.Add(NoranecoPlugin.HitEffect.EnergyDark   	, energyDark ); 
        }

        /// <summary>
        /// The list must not be null, since Assort reads its Count directly.
        /// </summary>
        public void Update(List<NoranecoPlugin.HitInfo> hitInfo)
        {
            // A paused or ended battle drops the whole frame's hits and also freezes the swap
            // counter.
            if (OverallEffect.SharedInstance().IsPause() ||
                OverallEffect.SharedInstance().IsBattleEnd) {
                return;
            }

            // Swapping first means that on a swap frame the hits are checked against a freshly
            // emptied set.
            SwapBuffer();
            Assort(hitInfo);
        }

        void SwapBuffer(){
            this.elapsedFrame++;
            // With swapWaitFrame 15, the set is replaced on every 15th unpaused Update.
            if (this.elapsedFrame >= this.swapWaitFrame){
                this.elapsedFrame = 0;

                // Toggles selectIndex between 0 and 1.
                if (this.selectIndex == 0){ this.selectIndex = 1;} 
                else { this.selectIndex = 0; }

                // 次のバッファを作り直す
                this.playEffectBuffers[this.selectIndex] = new HashSet<int>();
            }
        }

        /// <summary>
        /// Plays sound, shake and effects for one frame's hits, honouring the cap and the target
        /// set.
        /// </summary>
        void Assort(List<NoranecoPlugin.HitInfo> hitInfo)
        {

            // The test is >=, so a list exactly at the cap already counts as over.
            bool isOverHitCount = hitInfo.Count >= oneFrameMaxHitCount;    // 規定より多い量のHitが発生している
            AssetNames assetNames;
			int hitCnt = hitInfo.Count;

			// 振動処理
			// 1ループ目のhitで何かしらShakeした判定
			bool calcShake = false;

			for (int i = 0; i < hitCnt; ++i) {
                
                // Over the cap, only cap minus one hits are handled: with 30 hits and a cap of 25,
                // indices 0 to 23 run (24 hits), and with 25 hits also 24. With 24 hits the list
                // is under the cap and all 24 run. With energy saving, a cap of 10 gives 9.
                if( isOverHitCount && i >= oneFrameMaxHitCount  - 1){
                    break;
                }

				// Only the first hit with stop > 0 shakes the screen in each frame; later stop
				// values are ignored. This check comes before the table lookup, so even an unknown
				// effect kind can shake.
				if( calcShake == false ) {
					if (hitInfo [i].stop > 0) {
						PlayShake (hitInfo [i].stop);
						calcShake = true;
					}
				}

                // 対応する音とエフェクトの名前リストを取得
                if (playAssetNameList.TryGetValue(hitInfo[i].effect, out assetNames))
    				{
                    // 音を鳴らす
                    NoranecoSoundEngine.GetInstance().Play(assetNames.soundName ,false,0.5f);

                    // An empty effect name means the hit plays its sound only. The sound has
                    // already played above, even for hits whose effect is skipped below.
                    if (!string.IsNullOrEmpty(assetNames.effectName)) // エフェクト無い時エフェクトパスが空なので
    					{
							// 規定より多い量のHitが発生している
							if (isOverHitCount) {
								// 処理済みのオブジェクトなので飛ばす
								if (playEffectBuffers[selectIndex].Contains (hitInfo [i].target_id)) {
									// Skips only the effect; the sound for this hit has already
									// played.
									continue;
								}
							}

							// Targets are recorded even under the cap, so they also block effects
							// in a later over-cap frame before the next swap.
							playEffectBuffers [selectIndex].Add (hitInfo [i].target_id);
							// Random.Range with int bounds excludes the upper bound, so the suffix
							// is 1, 2 or 3, e.g. "eff_common_hit_3_" becomes "eff_common_hit_3_2".
							PlayEffect( assetNames.effectName + Random.Range (1, 4).ToString (), hitInfo[i]);
						}
                    }
            }
        }


        /// <summary>
        /// Looks up the struck object by target_id and plays the named effect on it at the object's
        /// hit effect scale.
        /// </summary>
        void PlayEffect(string effectName, NoranecoPlugin.HitInfo hitInfo)
        {
            // Ids at or beyond the FieldObjects length are ignored without an effect, and so is an
            // empty slot.
            if (hitInfo.target_id < MapEngine.SharedInstance().FieldObjects.Length)
            {
                var obj = MapEngine.SharedInstance().FieldObjects[hitInfo.target_id];
				if (obj == null) { return; }

				// For huge bosses, the hit info goes by ref to CalculateHitPosition first, and the
				// flag is also passed on to the effect player.
				bool isHugeBoss = obj.IsHugeBoss();
				if (isHugeBoss) {
					var hugeObj = obj as HugeBossBase;
					if ( hugeObj != null) {
						hugeObj.CalculateHitPosition( ref hitInfo );
					}
				}
				obj.GetEffectPlayer().PlayFTMeshEffect(effectName, obj.GetHitEffectScale(), isHugeBoss);
            }
        }

        /// <summary>
        /// Turns a hit's stop value into a small random shake on the shared effect controller.
        /// </summary>
        void PlayShake(float power){
            // 画面を小さく揺らす
            var shakeCount = power / Application.targetFrameRate;

            // Amplitude is 5% of the power and the second value is the quotient plus 0.3, so the
            // power 6 example passes 0.3 and 0.5.
            OverallEffect.SharedInstance().PlayShake(power*0.05f , shakeCount + 0.3f , OverallEffect.ShakeType.Ramdom);
        }
    }
}
