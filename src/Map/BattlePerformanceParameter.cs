using System;
using System.Collections.Generic;
using UnityEngine;

namespace Jalsato.Service.Noraneco.Map
{
	/// <summary>
	/// バトル用演出パラメータ定義クラス.
	/// </summary>
	public class BattlePerformanceParameter : ScriptableObject
	{
		/// <summary>
		/// アニメーションイベント情報.
		/// </summary>
		[Serializable]
		public class AnimeEventInfo
		{
			/// <summary>
			/// Holds the name of a method for an animation event to call at CallTime; the three
			/// argument fields let one entry carry an int, float or string value.
			/// </summary>
			public string	FunctionName;	// メソッド名.
			public int		IntArgument;	// int引数.
			public float	FloatArgument;	// float引数.
			public string	StringArgument;	// 文字列引数.
			/// <summary>
			/// CallTime is a point in the animation's own timeline, not wall-clock seconds.
			/// </summary>
			public float	CallTime;		// 指定アニメーションタイム.
		}

		/// <summary>
		/// 固有モーションイベント状態.
		/// </summary>
		[Serializable]
		public class MotionEventStatus
		{
			/// <summary>
			/// Each flag stops one kind of motion output on its own, so effects can stay while
			/// sounds are muted.
			/// </summary>
			public bool	disableMotionEffect;
			public bool	disableMotionSound;
		}

		/// <summary>
		/// 固有オブジェクトアセット名.
		/// </summary>
		[Serializable]
		public class SpecifiedObjectNames
		{
			/// <summary>
			/// One asset can be named in three ways: as a UnitModel, when worn as a weapon, and as
			/// an asset reference.
			/// </summary>
			public string	modelName;		// UnitModelに指定する名前.
			public string	weaponName;		// 武器として装着する場合の名前.
			public string	assetRefName;	// アセット参照名.
		}

		/// <summary>
		/// 画面エフェクト用点滅パラメータ.
		/// </summary>
		[Serializable]
		public class FlashParameter
		{
			/// <summary>
			/// The curve is sampled over Duration to drive the flash; Color sets its tint.
			/// </summary>
			public AnimationCurve	Curve;
			public float			Duration;
			public Color			Color;
		}

		/// <summary>
		/// ゲーム速度カーブ用パラメータ.
		/// </summary>
		[Serializable]
		public class GameSpeedParameter
		{
			/// <summary>
			/// The curve is sampled over Duration to give the game speed over time.
			/// </summary>
			public AnimationCurve	Curve;
			public float			Duration;
		}

		/// <summary>
		/// アニメーションイベント情報リスト.
		/// </summary>
		public List<AnimeEventInfo>				animeEventInfo;

		/// <summary>
		/// プレイヤーのモーションイベント抑止状態.
		/// </summary>
		public List<MotionEventStatus>			playerMotionEventStatus;

		/// <summary>
		/// エネミーのモーションイベント抑止状態.
		/// </summary>
		public List<MotionEventStatus>			enemyMotionEventStatus;

		/// <summary>
		/// スーパーボスのモーションイベント抑止状態.
		/// </summary>
		public List<MotionEventStatus>			superBossMotionEventStatus;

		/// <summary>
		/// 固定配置オブジェクトのモーションイベント抑止状態.
		/// </summary>
		public List<MotionEventStatus>			fixedObjectMotionEventStatus;

		/// <summary>
		/// 特殊配置オブジェクトのモーションイベント抑止状態.
		/// </summary>
		public List<MotionEventStatus>			specialObjectMotionEventStatus;

		/// <summary>
		/// 固定配置オブジェクト更新用アセット名.
		/// </summary>
		public List<SpecifiedObjectNames>		fixedObjectAssetNames;

		/// <summary>
		/// 特殊配置オブジェクト更新用アセット名.
		/// </summary>
		public List<SpecifiedObjectNames>		specialObjectAssetNames;

		/// <summary>
		/// 画面エフェクト用点滅パターン.
		/// </summary>
		public List<FlashParameter>				flashPattern;

		/// <summary>
		/// ゲームスピードカーブ用パターン.
		/// </summary>
		public List<GameSpeedParameter>			gameSpeedPattern;

		/// <summary>
		/// エフェクト名のプレフィックス.
		/// </summary>
		public string							effectNamePrefix;

		/// <summary>
		/// サウンド名のプレフィックス.
		/// </summary>
		public string							soundNamePrefix;
	}
}
