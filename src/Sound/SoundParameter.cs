namespace Jalsato.Service.Noraneco.Sound {
	using UnityEngine;

	/// <summary>
	/// Sound情報
	/// </summary>
	public class SoundParameter : ScriptableObject {
		/// <summary>
		/// Declaration order is the sort order used by Sound.Comparer, so reordering or inserting
		/// members changes precedence between categories. ALL counts as none of BGM, ME, SE or
		/// voice.
		/// </summary>
		public enum Category {
			BGM,
			ME,
			Voice,
			SE,
			CharacterHomeVoice,
			CharacterBattleVoice,
			ALL,
		}
		
		public enum SameSoundMode {
			Overwrite,
			/// <summary>
			/// Purge sets Sound.exclusive; Overwrite clears it.
			/// </summary>
			Purge,
		}
		
		public enum UseCase {
			/// <summary>
			/// UseCase values are only compared for equality, so their order carries no meaning.
			/// </summary>
			OneShot,
			Common,
			Battle,
			Home,
		}
		
		// 説明
		public string description;
		
		/// <summary>
		/// Sound種別
		/// </summary>
		public Category category;
		
		/// <summary>
		/// Sound用途
		/// </summary>
		public UseCase useCase;
		
		/// <summary>
		/// 適用するMixerの名前
		/// </summary>
		public string mixerName;
		
		/// <summary>
		/// 最大の再生数
		/// </summary>
		public int maxNumber = 1;
		
		/// <summary>
		/// 同じSoundを同時に再生した時の挙動
		/// </summary>
		public SameSoundMode sameSoundMode;
		
		/// <summary>
		/// 再生リクエストからデータ紐づけまでの余裕時間
		/// </summary>
		public float delay;

		/// <summary>
		/// Sound優先度
		/// </summary>
		public int priority;
		
		/// <summary>
		/// ループ開始時間 sec
		/// </summary>
		public float loopStartTime;

		/// <summary>
		/// ループ終了時間 sec
		/// </summary>
		public float loopEndTime;

		/// <summary>
		/// ループ開始サンプル数
		/// </summary>
		public int loopStartTimeSamples;

		/// <summary>
		/// ループ終了サンプル数
		/// </summary>
		public int loopEndTimeSamples;

		/// <summary>
		/// ピッチランダマイズフラグ
		/// </summary>
		public bool isRandomPitch;

		/// <summary>
		/// ピッチの最小
		/// </summary>
		public float minPitch = 0.9f;

		/// <summary>
		/// ピッチの最大
		/// </summary>
		public float maxPitch = 1.1f;
	}
}
