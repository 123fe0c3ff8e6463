namespace Jalsato.Service.Noraneco.Sound {
	using UnityEngine;
	using System.Collections;
	using System.Collections.Generic;

	/// <summary>
	/// Sound情報
	/// </summary>
	public class Sound {
		/// <summary>
		/// Sound用途
		/// </summary>
		SoundParameter.UseCase useCase;

		/// <summary>
		/// Sound種別
		/// </summary>
		SoundParameter.Category category;

		/// <summary>
		/// 再生待ち時間
		/// </summary>
		float delay;

		/// <summary>
		/// AudioSourceの更新、設定が必要かどうか.
		/// </summary>
		public bool sourceNeedsUpdate;

		#region Property

		/// <summary>
		/// 一意なID
		/// </summary>
		public int id { get; private set; }

		/// <summary>
		/// AudioSource名
		/// </summary>
		public string assetName { get; private set; }

		/// <summary>
		/// 音量
		/// </summary>
		public float volume { get; private set; }

		/// <summary>
		/// キャッシュ for SE and Voice
		/// </summary>
		/// <param name="cache">If set to <c>true</c> cache.</param>
		public bool cache { get; private set; }

		/// <summary>
		/// 同じ音が同時になれる数
		/// </summary>
		public int canPlayingNumberOfSameSound { get; private set; }

		/// <summary>
		///  同じ音が同時に扱われた時に上書きするかどうか
		/// </summary>
		/// <param name="exclusive">If set to <c>true</c> exclusive.</param>
		public bool exclusive { get; private set; }

		/// <summary>
		/// サウンド優先度
		/// </summary>
		public int priority { get; private set; }

		/// <summary>
		/// サウンドリクエストを受けたタイミング
		/// </summary>
		public float requestTime { get; private set; }

		/// <summary>
		/// ループ開始時間
		/// </summary>
		public float loopStartTime { get; private set; }

		/// <summary>
		/// ループ終了時間
		/// </summary>
		public float loopEndTime { get; private set; }

		/// <summary>
		/// ループ開始サンプル数
		/// </summary>
		public int loopStartTimeSamples { get; private set; }

		/// <summary>
		/// ループ終了サンプル数
		/// </summary>
		public int loopEndTimeSamples { get; private set; }

		/// <summary>
		/// Fadeout後のフェード時間 
		/// </summary>
		public float FadeoutDuration = 0.5f;

		/// <summary>
		/// Fadeout開始タイミング
		/// </summary>
		public float FadeoutStartTime;

		AudioSource source;
		/// <summary>
		/// AudioSource
		/// </summary>
		public AudioSource Source {
			get { return this.source; }
			set {
				this.source = value;
                // playOnAwake is cleared so that assigning a source never starts playback by
                // itself. The update flag is raised even when the value is null.
                if (this.source != null)
                    this.source.playOnAwake = false;

                this.sourceNeedsUpdate = true;
			}
		}
		#endregion

		public class Comparer : IComparer<Sound> {
			public Comparer() { }

			/// <summary>
			/// 優先度に従ってソートするように比較する
			/// </summary>
			/// <param name="a"></param>
			/// <param name="b"></param>
			/// <returns></returns>
			public int Compare( Sound a, Sound b ) {
				// Sorts first by the declared order of the Category enum, then by ascending
				// priority, so a lower priority value comes first within one category.
				int aCategory = (int)a.category;
				int bCategory = (int)b.category;
				if (bCategory == aCategory) {
					return a.priority.CompareTo(b.priority);
				} else {
					return aCategory.CompareTo(bCategory);
				}
			}
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="uniqueId"></param>
		/// <param name="name"></param>
		/// <param name="param"></param>
		public Sound(int uniqueId, string name, SoundParameter param) {
			this.id = uniqueId;
			this.assetName = name;
			// Category is set before SetParameter because the cache flag there is derived from it.
			this.SetCategory( param );
			this.SetUseCase( param );
			this.SetParameter( param );
			this.UpdateRequestTime();
		}

		/// <summary>
		/// 再生リクエスト時間を更新
		/// </summary>
		public void UpdateRequestTime() {
			this.requestTime = Time.time;
		}
		
		/// <summary>
		/// AudioSourceを生成する.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="isBGM"></param>
		/// <param name="isCharacterHomeVoice"></param>
		/// <param name="isCharacterBattleVoice"></param>
		/// <returns></returns>
		public static AudioSource CreateAudioSource(
			string name,
			bool isBGM,
			bool isCharacterHomeVoice,
			bool isCharacterBattleVoice) {
			AudioSource audioSource   = null;
			GameObject  gameObject = null;
			// The name's prefix chooses the load path: local BGM first, then common ME and SE from
			// Resources, everything else from an already loaded bundle. Returns null when the
			// object is missing or has no AudioSource.
			if( SoundUtility.IsLocalResourceBGMAssetName(name) == true ) {
				gameObject = Resources.Load<GameObject>( "Sounds/BGM/" + name );
			}
			else if( name.StartsWith( "me_common" ) == true ) {
				gameObject = Resources.Load<GameObject>( "Sounds/ME/common/" + name );
			}
			else if( name.StartsWith( "se_common" ) == true ) {
				gameObject = Resources.Load<GameObject>( "Sounds/SE/common/" + name );
			}
			else {

				gameObject = AssetLoader.GetLoadedAsset<GameObject>(
					SoundUtility.GetAssetBundleName(
							name,
							isBGM,
							isCharacterHomeVoice,
							isCharacterBattleVoice),
					name);
			}
			if (gameObject != null) {
				audioSource = gameObject.GetComponent<AudioSource>();
			}
			return audioSource;
		}

		/// <summary>
		/// SoundParameterを生成する.
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public static SoundParameter CreateSoundParameter(string name) {
			SoundParameter param;
			// Follows the same prefix order as CreateAudioSource, so a sound and its "_param"
			// asset resolve from the same place. The bundle lookup here passes only the name.
			if( SoundUtility.IsLocalResourceBGMAssetName(name) == true ) {
				param = Resources.Load<SoundParameter>( "Sounds/BGM/" + name + "_param" );
			}
			else if( name.StartsWith( "me_common" ) == true ) {
				param = Resources.Load<SoundParameter>( "Sounds/ME/common/" + name + "_param" );
			}
			else if( name.StartsWith( "se_common" ) == true ) {
				param = Resources.Load<SoundParameter>( "Sounds/SE/common/" + name + "_param" );
			}
			else {
				param = AssetLoader.GetLoadedAsset<SoundParameter>(
					SoundUtility.GetAssetBundleName(name ),
					name + "_param"
				);
			}
			return param;
		}

		/// <summary>
		/// ループのポインタを更新
		/// </summary>
		public void UpdateLoopPoint() {
			if( this.Source == null || this.Source.clip == null ) {
				return;
			}

			// Sample-based loop points win whenever either of them is nonzero. The seconds-based
			// pair is used only when both sample values are 0, and all four at 0 leaves the
			// playback position alone, as does a loop end of 0.
			if (this.loopStartTimeSamples != 0 || this.loopEndTimeSamples != 0) {
				if (this.loopEndTimeSamples != 0 && Source.timeSamples >= loopEndTimeSamples) {
					// Carries the overshoot past the loop end over to the loop start, so the wrap
					// keeps its phase. Example: start 1000, end 5000 and position 5200 give 1200.
					// A result past the clip's length or below zero falls back to the loop start.
					int timeSamples = this.loopStartTimeSamples + (Source.timeSamples - loopEndTimeSamples);
					if (Source.clip.samples <= timeSamples || timeSamples < 0) {
						timeSamples = this.loopStartTimeSamples;
					}

					Source.timeSamples = timeSamples;
				}
			}
			else if (this.loopStartTime != 0f || this.loopEndTime != 0f) {
				if (this.loopEndTime != 0f && Source.time >= loopEndTime) {
					// Same carry-over in seconds: start 2.0, end 30.0 and time 30.1 give 2.1.
					float time = this.loopStartTime + (Source.time - this.loopEndTime);
					if (Source.clip.length <= time || time < 0f) {
						time = this.loopStartTime;
					}
					Source.time = time;
				}
			}
		}

		public void Setting( AudioSource audio, SoundParameter param, bool useMixer ) {
			// Setting Sound.
			this.SetCategory( param );
			this.SetUseCase( param );
			this.SetAudioSourceParameter( audio, param, useMixer );
			this.SetParameter( param );
		}

		/// <summary>
		/// SetCategory
		/// </summary>
		/// <param name="param">Parameter.</param>
		public void SetCategory(SoundParameter param ) {
			// A null parameter keeps the previous category; for a new instance that is the enum
			// default, BGM.
			if( param == null ) {
				return;
			}

			this.category = param.category;
		}

		public void SetUseCase( SoundParameter param ) {
			if( param == null ) {
				return;
			}

			this.useCase = param.useCase;
		}

		/// <summary>
		/// AudioSourceの各要素を設定
		/// </summary>
		public void SetAudioSourceParameter(
			AudioSource audio,
			SoundParameter param,
			bool useMixer ) {

			// Nothing is copied when either Source or the template is null.
			if (this.Source != null && audio != null) {
				this.Source.bypassEffects = audio.bypassEffects;
				this.Source.bypassListenerEffects = audio.bypassListenerEffects;
				this.Source.bypassReverbZones = audio.bypassReverbZones;
				this.Source.loop = audio.loop;
				this.Source.priority = audio.priority;

				// volume keeps the template's unscaled value; only Source.volume receives the
				// non-mixer scaling below.
				this.volume = audio.volume;
				this.Source.volume = this.volume;
				if (param == null || param.isRandomPitch == false) {
					this.Source.pitch = audio.pitch;
				}
				else {
					// Picks a uniform point between minPitch and maxPitch; with 0.9 and 1.1, a
					// draw of 0.25 gives 0.95.
					this.Source.pitch = Mathf.Lerp(param.minPitch, param.maxPitch, Random.Range(0.0f, 1.0f));
				}

				this.Source.panStereo = audio.panStereo;
				this.Source.spatialBlend = audio.spatialBlend;
				this.Source.reverbZoneMix = audio.reverbZoneMix;

				this.Source.rolloffMode = audio.rolloffMode;
				this.Source.dopplerLevel = audio.dopplerLevel;
				this.Source.spread = audio.spread;
				this.Source.minDistance = audio.minDistance;
				this.Source.maxDistance = audio.maxDistance;

				if( useMixer == true ) {
					UnityEngine.Audio.AudioMixerGroup mixer;
					// Falls back to the category's default group when no mixer name is given or
					// the name is not found. A category that matches none of the four checks
					// leaves the group as it was.
					if( param == null ||
						string.IsNullOrEmpty( param.mixerName ) ||
						!NoranecoSoundEngine.GetInstance().TryGetMixer( param.mixerName, out mixer ) ) {
						if( this.IsBGM() ) {
							this.Source.outputAudioMixerGroup = NoranecoSoundEngine.GetInstance().mixerBGM;
						}
						else if( this.IsME() ) {
							this.Source.outputAudioMixerGroup = NoranecoSoundEngine.GetInstance().mixerME;
						}
						else if( this.IsSE() ) {
							this.Source.outputAudioMixerGroup = NoranecoSoundEngine.GetInstance().mixerSE;
						}
						else if( this.IsVoice() ) {
							this.Source.outputAudioMixerGroup = NoranecoSoundEngine.GetInstance().mixerVoice;
						}
					}
					else {
						this.Source.outputAudioMixerGroup = mixer;
					}
				}
				else {
					// ダミーミクサーである場合、音量を下げる.
					if( this.IsBGM() || this.IsME() ) {
						this.Source.volume *= NoranecoSoundEngine.GetInstance().dummyMixerVolPercentConfigBGM;
					}
					else if( this.IsSE() ) {
						this.Source.volume *= NoranecoSoundEngine.GetInstance().dummyMixerVolPercentConfigSE;
					}
					else if( this.IsVoice() ) {
						this.Source.volume *= NoranecoSoundEngine.GetInstance().dummyMixerVolPercentConfigVoice;
					}
				}

				this.Source.clip = audio.clip;
			}
		}

		/// <summary>
		/// SoundParameterをセットする
		/// </summary>
		/// <param name="param"></param>
		public void SetParameter(SoundParameter param) {

			// パラメータがある場合はパラメータを設定する
			if (param != null) {
				this.delay = param.delay;
				// cache comes from the category, not from the parameter asset.
				this.cache = this.IsSEOrVoice();
				this.canPlayingNumberOfSameSound = param.maxNumber;
				this.exclusive = param.sameSoundMode == SoundParameter.SameSoundMode.Purge;
				this.priority = param.priority;

				this.loopStartTime = param.loopStartTime;
				this.loopEndTime = param.loopEndTime;
				this.loopStartTimeSamples = param.loopStartTimeSamples;
				this.loopEndTimeSamples = param.loopEndTimeSamples;
			}
		}



		#region Impl

		/// <summary>
		/// SetCategory
		/// </summary>
		/// <param name="cat"></param>
		void SetCategory(SoundParameter.Category cat) {
			category = cat;
		}

		/// <summary>
		/// SetDelay
		/// </summary>
		/// <param name="d"></param>
		void SetDelay(float d) {
			delay = d;
		}

		/// <summary>
		/// SetPriority
		/// </summary>
		/// <param name="p"></param>
		void SetPriority(int p) {
			priority = p;
		}

		/// <summary>
		/// 未使用
		/// </summary>
		/// <param name="num"></param>
		void SetMaxNumber(int num) {
			canPlayingNumberOfSameSound = num;
		}

		/// <summary>
		/// SetExclusive
		/// </summary>
		/// <param name="mode"></param>
		void SetExclusive(SoundParameter.SameSoundMode mode) {
			exclusive = mode == SoundParameter.SameSoundMode.Purge;
		}


		/// <summary>
		/// ClearAudioClip()
		/// </summary>
		public void ClearAudioClip() {
			if (this.Source != null) {
				this.Source.clip = null;
				this.Source.outputAudioMixerGroup = null;
			}
		}

		/// <summary>
		/// 音量変更
		/// </summary>
		/// <param name="vol">Vol.</param>
		public void ChangeVolume(float vol) {
			if (this.Source != null) {
				this.Source.volume = vol;

				// Repeats the scaling in SetAudioSourceParameter, but checks the engine's
				// IsUsingMixer instead of a passed flag. Example: vol 0.8 with a percentage of 0.5
				// gives 0.4.
				if (!NoranecoSoundEngine.GetInstance().IsUsingMixer) {
					if (this.IsBGM() || this.IsME()) {
						this.Source.volume *= NoranecoSoundEngine.GetInstance().dummyMixerVolPercentConfigBGM;
					}
					else if (this.IsSE()) {
						this.Source.volume *= NoranecoSoundEngine.GetInstance().dummyMixerVolPercentConfigSE;
					}
					else if (this.IsVoice()) {
						this.Source.volume *= NoranecoSoundEngine.GetInstance().dummyMixerVolPercentConfigVoice;
					}
				}
			}
		}

		/// <summary>
		/// 再生
		/// </summary>
		public void Play() {
			if (this.Source != null && this.Source.clip != null ) {
				// Rewinds so playback always starts from the first sample.
				this.Source.timeSamples = 0;
				this.Source.Play();
			}
		}

		/// <summary>
		/// PlayOneShot
		/// </summary>
		public void PlayOneShot() {
			if (this.Source != null) {
				this.Source.PlayOneShot(this.Source.clip);
			}
		}

		/// <summary>
		/// 停止
		/// </summary>
		public void Stop() {
			if (this.Source != null) {
				this.Source.Stop();
			}
		}

		/// <summary>
		/// ポーズ
		/// </summary>
		public void Pause() {
			if (this.Source != null) {
				this.Source.Pause();
			}
		}

		/// <summary>
		/// リジューム
		/// </summary>
		public void Resume() {
			if (this.Source != null) {
				this.Source.UnPause();
			}
		}

		public void Mute( bool flag ) {
			if (this.Source != null) {
				this.Source.mute = flag;
			}
		}

		/// <summary>
		/// 再生中かどうか
		/// </summary>
		/// <returns></returns>
		public bool IsPlaying() {
			return this.Source != null && this.Source.isPlaying;
		}

		/// <summary>
		/// IsBGM
		/// </summary>
		/// <returns>If set to <c>true</c> is b.</returns>
		public bool IsBGM() {
			return this.category == SoundParameter.Category.BGM;
		}

		/// <summary>
		/// IsME
		/// </summary>
		/// <returns>If set to <c>true</c> is ME.</returns>
		public bool IsME() {
			return this.category == SoundParameter.Category.ME;
		}

		/// <summary>
		/// IsSE
		/// </summary>
		/// <returns>If set to <c>true</c> is SE.</returns>
		public bool IsSE() {
			return this.category == SoundParameter.Category.SE;
		}

		/// <summary>
		/// IsVoice
		/// </summary>
		/// <returns>If set to <c>true</c> is Voice.</returns>
		public bool IsVoice() {
			// Voice covers three categories; ALL matches none of the category checks.
			return this.category == SoundParameter.Category.CharacterBattleVoice ||
				this.category == SoundParameter.Category.CharacterHomeVoice ||
				this.category == SoundParameter.Category.Voice;
		}

		/// <summary>
		/// キャラクターボイスか？
		/// </summary>
		/// <returns>If set to <c>true</c> is an キャラクターボイス.</returns>
		public bool IsCharacterVoice() {
			return this.IsCharacterHomeVoice() || this.IsCharacterBattleVoice();
		}

		/// <summary>
		/// キャラクターHomeボイスか？
		/// </summary>
		/// <returns>If set to <c>true</c> is an キャラクターボイス.</returns>
		public bool IsCharacterHomeVoice() {
			return this.category == SoundParameter.Category.CharacterHomeVoice;
		}

		/// <summary>
		/// バトルボイスか？
		/// </summary>
		/// <returns>If set to <c>true</c> is an キャラクターボイス.</returns>
		public bool IsCharacterBattleVoice() {
			return this.category == SoundParameter.Category.CharacterBattleVoice;
		}

		/// <summary>
		/// SEか（ボイスも含む）
		/// </summary>
		/// <returns>If set to <c>true</c> is SE.</returns>
		public bool IsSEOrVoice() {
			return this.IsSE() || this.IsVoice();
		}

		/// <summary>
		/// Gets a value indicating whether this instance is battle asset.
		/// </summary>
		/// <value><c>true</c> if this instance is battle asset; otherwise, <c>false</c>.</value>
		public bool IsBattleAsset() {
			return this.useCase == SoundParameter.UseCase.Battle;
		}

		/// <summary>
		/// Gets a value indicating whether this instance is home asset.
		/// </summary>
		/// <value><c>true</c> if this instance is home asset; otherwise, <c>false</c>.</value>
		public bool IsHomeAsset() {
			return this.useCase == SoundParameter.UseCase.Home;
		}

		/// <summary>
		/// Gets a value indicating whether this instance is common asset.
		/// </summary>
		/// <value><c>true</c> if this instance is common asset; otherwise, <c>false</c>.</value>
		public bool IsCommonAsset() {
			return this.useCase == SoundParameter.UseCase.Common;
		}

		/// <summary>
		/// Gets a value indicating whether this instance is one shot asset.
		/// </summary>
		/// <value><c>true</c> if this instance is one shot asset; otherwise, <c>false</c>.</value>
		public bool IsOneShotAsset() {
			return this.useCase == SoundParameter.UseCase.OneShot;
		}

		/// <summary>
		/// サウンドが再生されていいか？.
		/// </summary>
		/// <returns></returns>
		public bool ShouldPlayNow() {
			// The comparison is strictly greater, so even with a delay of 0 the sound waits until
			// Time.time has moved past the request. Example: a request at 10.0 with delay 0.5
			// plays once Time.time exceeds 10.5. Time.time is scaled time, so a timeScale of 0
			// holds delayed sounds back.
			return Time.time - this.requestTime > this.delay;
		}
		#endregion
	}
}
