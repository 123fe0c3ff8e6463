/*
 * Holds boost percentages and their expiry values; each Factor property turns a percent bonus into
 * a multiplier as (value + 100) / 100, so 0 gives 1.0 and 50 gives 1.5.
 */
namespace Jalsato.Service.Noraneco.GameData
{
	/// <summary>
	/// Dividing by 100.0f keeps the fraction, so sc = 25 gives scFactor 1.25 rather than 1; values
	/// below -100 give a negative factor, for example -150 gives -0.5.
	/// </summary>
	public class Boost
	{
		// コンストラクタ
		public Boost() {}

		// オフェンスコイン
		public int sc                                         { get; set; }
						
		// SCの倍率
		public float scFactor                                 { get { return (this.sc + 100) / 100.0f; } }
		
		// SCの有効期限
		public int scExpireAt                                 { get; set; }

		// プレイヤー経験値
		public int playerExp                                  { get; set; }
						
		// プレイヤー経験値の倍率
		public float playerExpFactor                          { get { return (this.playerExp + 100) / 100.0f; } }
		
		// プレイヤー経験値の有効期限
		public int playerExpExpireAt                          { get; set; }
						
		// キャラクター強化素材
		public int characterEnhanceMaterial                   { get; set; }
						
		// キャラクター強化素材の倍率
		public float characterEnhanceMaterialFactor           { get { return (this.characterEnhanceMaterial + 100) / 100.0f; } }
		
		// キャラクター強化素材の有効期限
		public int characterEnhanceMaterialExpireAt           { get; set; }

		// キャラクターランクアップ素材
		public int characterEvolveMaterial                    { get; set; }
						
		// キャラクターランクアップ素材の倍率
		public float characterEvolveMaterialFactor            { get { return (this.characterEvolveMaterial + 100) / 100.0f; } }

		// キャラクターランクアップ素材の有効期限
		public int characterEvolveMaterialExpireAt            { get; set; }
						
		// 武器ランクアップ素材
		public int weaponEvolveMaterial                       { get; set; }
						
		// 武器ランクアップ素材の倍率
		public float weaponEvolveMaterialFactor               { get { return (this.weaponEvolveMaterial + 100) / 100.0f; } }

		// 武器ランクアップ素材の有効期限
		public int weaponEvolveMaterialExpireAt               { get; set; }		
	}
}
