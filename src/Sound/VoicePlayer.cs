/*
 * Plays one character's battle voice lines through NoranecoSoundEngine, keeping at most one line
 * per instance sounding at a time. Init sorts the model into one of three voice types and loads
 * its name table from AssetInfoMaster. Each Play method then picks a clip name for that type,
 * often after a percentage roll, and asks ComparedPriority whether it may take over from the line
 * being played. Priorities come from a static table shared by every instance and set through
 * SetPriority; a smaller number wins and 9999 means nothing is held. Init must run before any Play
 * call, because until then the type defaults to GachaCharacter with no names loaded, so every Play
 * method returns without playing.
 */
using System;
using UnityEngine;
using Jalsato.Service.Noraneco.Map;

namespace Jalsato.Service.Noraneco.Sound
{
	/// <summary>
	/// ボイス再生クラス
	/// </summary>
	public class VoicePlayer : MonoBehaviour
	{
	    /// <summary>
		/// 優先度設定
		/// </summary>
		/// <param name="setPriority">設定する優先度</param>
		public static void SetPriority( VoiceInfo.PlayingPriority setPriority )
		{
			// パラメータをコンストラクターと同じにならないようにディープコピー
			priorities = new VoiceInfo.PlayingPriority();

			// 想定外の参照渡しだと嫌なので深い情報ではないがディープコピーしている
			// 各値をいじっているのでクラス定義を変更する場合は注意
			priorities.Attack       = setPriority.Attack;
			// Because priorities is static, this copy changes the rules for every VoicePlayer at
			// once, including ones already initialised, while a line already held keeps the
			// priority number stored when it started.
			priorities.FinishAttack = setPriority.FinishAttack;
			priorities.HeavyAttack  = setPriority.HeavyAttack;
			priorities.ActiveSkill  = setPriority.ActiveSkill;
			priorities.Avoid        = setPriority.Avoid;
			priorities.Damage       = setPriority.Damage;
			priorities.Blowing      = setPriority.Blowing;
			priorities.Pinch        = setPriority.Pinch;
			priorities.Dead         = setPriority.Dead;
			priorities.Kill         = setPriority.Kill;
			priorities.Gate         = setPriority.Gate;
			priorities.Sally        = setPriority.Sally;
			priorities.Switch       = setPriority.Switch;
			priorities.FillSP       = setPriority.FillSP;
			priorities.GameOver     = setPriority.GameOver;
			priorities.Win          = setPriority.Win;
		}

		/// <summary>
		/// 優先度情報
		/// </summary>
		static private VoiceInfo.PlayingPriority priorities = new VoiceInfo.PlayingPriority();

		/// <summary>
		/// ボイスタイプ
		/// </summary>
		private enum VoiceType
		{
			/// <summary>
			/// Chosen once by Init from the model name. Only GachaCharacter reaches every Play
			/// method; StrongEnemy gets damage, dead, find and heavy attack lines, and GeneralBoss
			/// gets only damage, dead and find.
			/// </summary>
			GachaCharacter	= 0,
			GeneralBoss		= 1,
			StrongEnemy		= 2,
		}

		/// <summary>
		/// 情報読み込み
		/// </summary>
		public void Init( string modelName )
		{
			ownerName = modelName;

			// These resets put the instance back to holding nothing, so the first request after
			// Init is compared against 9999 and passes for any priority below it.
			playingVoiceUniqueId	= -1;
			playingVoicePriority	= 9999;
			playAttackVoiceIndex	= -1;

			// The general boss check runs first, so a name matching both checks is treated as a
			// general boss. TryGetValue leaves the field null when the name has no entry, and the
			// Play methods read that as having no lines. When the list itself is null the field is
			// left untouched.
			if( CharacterModel.IsGeneralBoss( modelName ) )
			{
				type = VoiceType.GeneralBoss;
				if( AssetInfoMaster.SharedInstance().playGeneralCharacterVoiceList != null )
				{					
					AssetInfoMaster.SharedInstance().playGeneralCharacterVoiceList.TryGetValue( modelName, out generalBossSoundNames );
				}
			}
			else if( BaseModel.IsStrongEnemyAssetName( modelName ) )
			{
				type = VoiceType.StrongEnemy;
				if( AssetInfoMaster.SharedInstance().playStrongEnemyVoiceList != null )
				{					
					AssetInfoMaster.SharedInstance().playStrongEnemyVoiceList.TryGetValue( modelName, out strongEnemySoundNames );
				}
			}
			else
			{
				type = VoiceType.GachaCharacter;
				if( AssetInfoMaster.SharedInstance().playVoiceList != null )
				{
					AssetInfoMaster.SharedInstance().playVoiceList.TryGetValue( modelName, out gachaCharaSoundNames );
				}
			}
		}

		/// <summary>
		/// ボイス停止
		/// </summary>
		public void Stop()
		{
			// Only a non-negative id counts as a held line. The priority is reset either way, so
			// the next request with any priority below 9999 can play.
			if( playingVoiceUniqueId >= 0 )
			{
				NoranecoSoundEngine.GetInstance().Stop( playingVoiceUniqueId , false, -1 );
				playingVoiceUniqueId = -1;
			}

			playingVoicePriority = 9999;
		}

		/// <summary>
		/// 新規で再生するか
		/// </summary>
		/// <param name="comparedPriority">比較する優先度</param>
		/// <returns>結果</returns>
		private bool ComparedPriority( int comparedPriority )
		{
			// Decides whether a request may take over, and if so, stops the held line. A smaller
			// number is stronger. For example, with Attack held at 5, a Damage request at 3 passes
			// (5 <= 3 is false) and cuts it off, while a request at 5 or higher is refused. Equal
			// priorities therefore never interrupt each other.
			if( playingVoiceUniqueId >= 0 )
			{
				// 優先度を持っていても止まっている場合があるので、念のため再生しているか確認
				if( NoranecoSoundEngine.GetInstance().IsPlayingSoundId( playingVoiceUniqueId ) == false )
				{
					// 止まっている場合はステータスをリセット
					playingVoiceUniqueId	= -1;
					playingVoicePriority	= 9999;
				}
			}
			else
			{
				// With no line held, no priority is held either.
				playingVoicePriority	= 9999;
			}

			if ( playingVoicePriority <= comparedPriority )
			{
				// 比較する優先度のほうが低い場合は再生しないように
				return false;
			}

			// Stopping before returning true is what keeps one line per instance. The caller
			// overwrites playingVoiceUniqueId right after this, and the old id would otherwise be
			// lost while its line is still sounding.
			if( playingVoiceUniqueId >= 0 )
			{
				NoranecoSoundEngine.GetInstance().Stop( playingVoiceUniqueId , false, -1 );
				playingVoiceUniqueId = -1;
			}
			// The priority is stored before the caller sets the new id. If the caller's Play then
			// fails, the negative id makes the next request clear this priority.
			playingVoicePriority = comparedPriority;

			return true;
		}

		/// <summary>
		/// 通常攻撃ボイスの再生
		/// </summary>
		public void PlayAttack()
		{
			// ボス格キャラは音声を鳴らさない
			if( type != VoiceType.GachaCharacter )
			{
				return;
			}

			if( gachaCharaSoundNames == null )
			{
				return;
			}

			// 通常攻撃は1～3動作を持っている(現状)
			// それぞれに同じワードが入るとまとめて定義アセットを読み込んでしまい
			// 音声の再生が出来なくなってしまう
			// あまり初期化せずに音声間隔が空くように少しランダム処理
			int index = UnityEngine.Random.Range( 0, 3 );//0-2の範囲の配列
			// Random.Range with int arguments excludes its upper bound, so index is 0, 1 or 2. A
			// repeat of the last played slot is stepped forward with wraparound: a last slot of 2
			// and a roll of 2 gives 3, then 0. As a result, the slot after the last one is twice
			// as likely as the remaining one.
			if( playAttackVoiceIndex == index )
			{
				index++;
				if( index > 2 )
				{
					index = 0;
				}
			}

			// 再生率は共通値を取り出す
			int percent = -1;
			// percent starts at -1, so this check always fetches the shared attack rate.
			if( percent < 0 )
			{
				percent = SoundUtility.MotionSound.GetAttackPercent();
			}

			// The roll runs from 0 to 99. A rate of 30 plays on 30 of every 100 rolls, a rate of 0
			// never plays, and 100 or more always passes.
			int voiceRand = UnityEngine.Random.Range( 0, 100 );//0-99の範囲
			if( voiceRand < percent )
			{
				if( gachaCharaSoundNames.Attack != null )
				{
					// Slots the table lacks are skipped. With only two entries, a pick of 2 plays
					// nothing this time.
					if( gachaCharaSoundNames.Attack.Count > index )
					{
						if( string.IsNullOrEmpty( gachaCharaSoundNames.Attack[index] ) == false )
						{
							if( ComparedPriority( priorities.Attack ) == true )
							{
								playingVoiceUniqueId = NoranecoSoundEngine.GetInstance().Play( gachaCharaSoundNames.Attack[index], false, 0.5f );
								// The slot is recorded only when ComparedPriority let the request
								// through, so a refused or skipped pick does not affect the next
								// repeat check.
								playAttackVoiceIndex = index;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// 通常フィニッシュ攻撃ボイスの再生
		/// </summary>
		public void PlayFinishAttack()
		{
			// ボス格キャラは音声を鳴らさない
			if( type != VoiceType.GachaCharacter )
			{
				return;
			}

			if( gachaCharaSoundNames == null )
			{
				return;
			}

			int percent = -1;
			// Without a finish line name nothing is rolled. Otherwise the shared finish rate is
			// applied as for normal attacks, with no slot choice because this is a single name.
			if( string.IsNullOrEmpty( gachaCharaSoundNames.FinishAttack ) == false )
			{
				if( percent < 0 )
				{
					percent = SoundUtility.MotionSound.GetFinishAttackPercent();
				}

				int voiceRand = UnityEngine.Random.Range( 0, 100 );//0-99の範囲
				if( voiceRand < percent )
				{
					if( ComparedPriority( priorities.FinishAttack ) == true )
					{
						playingVoiceUniqueId = NoranecoSoundEngine.GetInstance().Play( gachaCharaSoundNames.FinishAttack, false, 0.5f );
					}
				}
			}
		}

		/// <summary>
		/// 重攻撃ボイスの再生
		/// </summary>
		public void PlayHeavyAttack( int index )
		{
			// The caller's index picks a slot only for strong enemies. Gacha characters have a
			// single heavy attack name and ignore the index, and general bosses never get a name
			// here, so they reach the early return.
			string heavyAttackSoundName = string.Empty;

			// キャラクター
			if( type == VoiceType.GachaCharacter && gachaCharaSoundNames != null && string.IsNullOrEmpty( gachaCharaSoundNames.HeavyAttack ) == false )
			{
				heavyAttackSoundName = gachaCharaSoundNames.HeavyAttack;
			}
			// 強敵
			else if( type == VoiceType.StrongEnemy && strongEnemySoundNames != null )
			{
				if( strongEnemySoundNames.HeavyAttack != null )
				{
					if( strongEnemySoundNames.HeavyAttack.Count > index )
					{
						if( string.IsNullOrEmpty( strongEnemySoundNames.HeavyAttack[index] ) == false )
						{
							heavyAttackSoundName = strongEnemySoundNames.HeavyAttack[index];
						}
					}
				}
			}
			// 一般ボス格は重攻撃のサウンド検索にかからない

			// 名前がなければ処理を抜ける
			if( string.IsNullOrEmpty( heavyAttackSoundName ) == true )
			{
				return;
			}

			if( ComparedPriority( priorities.HeavyAttack ) == true )
			{
				playingVoiceUniqueId = NoranecoSoundEngine.GetInstance().Play( heavyAttackSoundName, false, 0.5f );
			}
		}

		/// <summary>
		/// アクティブスキルボイスの再生
		/// </summary>
		public void PlayActiveSkill()
		{
			// ボス格キャラは音声を鳴らさない
			if( type != VoiceType.GachaCharacter )
			{
				return;
			}

			if( gachaCharaSoundNames == null )
			{
				return;
			}

			// No rate roll here. An active skill line is tried whenever a name exists, limited
			// only by priority.
			if( string.IsNullOrEmpty( gachaCharaSoundNames.ActiveSkill ) == false )
			{
				if( ComparedPriority( priorities.ActiveSkill ) == true )
				{
					playingVoiceUniqueId = NoranecoSoundEngine.GetInstance().Play( gachaCharaSoundNames.ActiveSkill, false, 0.5f );
				}
			}
		}

		/// <summary>
		/// 回避ボイスの再生
		/// </summary>
		public void PlayAvoid()
		{
			// ボス格キャラは音声を鳴らさない
			if( type != VoiceType.GachaCharacter )
			{
				return;
			}

			if( gachaCharaSoundNames == null )
			{
				return;
			}

			int percent = -1;
			// Same pattern as finish attacks: no name means no roll, and the shared avoid rate
			// decides.
			if( string.IsNullOrEmpty( gachaCharaSoundNames.Avoid ) == false )
			{
				if( percent < 0 )
				{
					percent = SoundUtility.MotionSound.GetAvoidPercent();
				}

				int voiceRand = UnityEngine.Random.Range( 0, 100 );//0-99の範囲
				if( voiceRand < percent )
				{
					if( ComparedPriority( priorities.Avoid ) == true )
					{
						playingVoiceUniqueId = NoranecoSoundEngine.GetInstance().Play( gachaCharaSoundNames.Avoid, false, 0.5f );
					}
				}
			}		
		}

		/// <summary>
		/// ダメージボイスの再生
		/// </summary>
		public void PlayDamage()
		{
			// Damage is the only event every voice type can speak, and each type uses its own rate
			// source: MotionSound for gacha characters, and StrongEnemySound or
			// GeneralCharacterSound for the others. If the type's table or name is missing, the
			// name stays empty and the method returns before rolling.
			int damagePercent = -1;
			string damageSoundName = string.Empty;

			// キャラクター
			if( type == VoiceType.GachaCharacter && gachaCharaSoundNames != null && string.IsNullOrEmpty( gachaCharaSoundNames.Damage ) == false )
			{
				damageSoundName = gachaCharaSoundNames.Damage;
				if( damagePercent < 0 )
				{
					damagePercent = SoundUtility.MotionSound.GetDamagePercent();
				}
			}
			// 強敵
			else if( type == VoiceType.StrongEnemy && strongEnemySoundNames != null && string.IsNullOrEmpty( strongEnemySoundNames.Damage ) == false )
			{
				damageSoundName = strongEnemySoundNames.Damage;
				if( damagePercent < 0 )
				{
					damagePercent = SoundUtility.StrongEnemySound.GetDamagePercent();
				}
			}
			// 一般ボス
			else if( type == VoiceType.GeneralBoss && generalBossSoundNames != null && string.IsNullOrEmpty( generalBossSoundNames.Damage ) == false )
			{
				damageSoundName = generalBossSoundNames.Damage;
				if( damagePercent < 0 )
				{
					damagePercent = SoundUtility.GeneralCharacterSound.GetDamagePercent();
				}
			}

			// 名前がなければリターン
			if( string.IsNullOrEmpty( damageSoundName ) == true )
			{
				return;
			}

			// damagePercent is always set whenever a name was found, so its -1 start never reaches
			// this roll.
			int voiceRand = UnityEngine.Random.Range( 0, 100 );//0-99の範囲
			if( voiceRand < damagePercent )
			{
				if( ComparedPriority( priorities.Damage ) == true )
				{
					playingVoiceUniqueId = NoranecoSoundEngine.GetInstance().Play( damageSoundName, false, 0.5f );
				}
			}
		}

		/// <summary>
		/// 吹っ飛びボイスの再生
		/// </summary>
		public void PlayBlowing()
		{
			// ボス格キャラは音声を鳴らさない
			if( type != VoiceType.GachaCharacter )
			{
				return;
			}

			if( gachaCharaSoundNames == null )
			{
				return;
			}

			int percent = -1;
			// Uses the blowing rate in the same roll-then-priority order as avoid.
			if( string.IsNullOrEmpty( gachaCharaSoundNames.Blowing ) == false )
			{
				if( percent < 0 )
				{
					percent = SoundUtility.MotionSound.GetBlowingPercent();
				}

				int voiceRand = UnityEngine.Random.Range( 0, 100 );//0-99の範囲
				if( voiceRand < percent )
				{
					if( ComparedPriority( priorities.Blowing ) == true )
					{
						playingVoiceUniqueId = NoranecoSoundEngine.GetInstance().Play( gachaCharaSoundNames.Blowing, false, 0.5f );
					}
				}
			}
		}

		/// <summary>
		/// ピンチボイスの再生
		/// </summary>
		public void PlayPinch()
		{
			// ボス格キャラは音声を鳴らさない
			if( type != VoiceType.GachaCharacter )
			{
				return;
			}

			if( gachaCharaSoundNames == null )
			{
				return;
			}

			// No roll: a pinch line fires whenever a name exists and its priority beats the held
			// one.
			if( string.IsNullOrEmpty( gachaCharaSoundNames.Pinch ) == false )
			{
				if( ComparedPriority( priorities.Pinch ) == true )
				{
					playingVoiceUniqueId = NoranecoSoundEngine.GetInstance().Play( gachaCharaSoundNames.Pinch, false, 0.5f );
				}
			}		
		}

		/// <summary>
		/// 死亡ボイスの再生
		/// </summary>
		public void PlayDead()
		{
			string deadSoundName = string.Empty;

			// キャラクター
			if( type == VoiceType.GachaCharacter && gachaCharaSoundNames != null && string.IsNullOrEmpty( gachaCharaSoundNames.Dead ) == false )
			{
				deadSoundName = gachaCharaSoundNames.Dead;
			}
			// 強敵
			else if( type == VoiceType.StrongEnemy && strongEnemySoundNames != null && string.IsNullOrEmpty( strongEnemySoundNames.Dead ) == false )
			{
				deadSoundName = strongEnemySoundNames.Dead;
			}
			// 一般ボス
			// 一般ボスのみ死亡ボイスがランダムで再生される
			else if( type == VoiceType.GeneralBoss && generalBossSoundNames != null && generalBossSoundNames.Dead != null )
			{
				// A general boss picks one of its first three dead lines at random. If the list is
				// shorter, for example two entries and a roll of 2, or the chosen slot is empty,
				// no name is set and nothing plays for this death.
				int index = UnityEngine.Random.Range( 0, 3 );//0-2の範囲
				if( generalBossSoundNames.Dead.Count > index )
				{
					if( string.IsNullOrEmpty( generalBossSoundNames.Dead[index] ) == false )
					{
						deadSoundName = generalBossSoundNames.Dead[index];
					}
				}
			}

			// 名前がなければ処理を抜ける
			if( string.IsNullOrEmpty( deadSoundName ) == true )
			{
				return;
			}
	
			// There is no rate roll, so a dead line plays whenever its priority beats the held
			// one.
			if( ComparedPriority( priorities.Dead ) == true )
			{
				playingVoiceUniqueId = NoranecoSoundEngine.GetInstance().Play( deadSoundName, false, 0.5f );
			}
		}

		/// <summary>
		/// キルボイスの再生
		/// </summary>
		public void PlayKill()
		{
			// ボス格キャラは音声を鳴らさない
			if( type != VoiceType.GachaCharacter )
			{
				return;
			}

			if( gachaCharaSoundNames == null )
			{
				return;
			}

			// Like pinch, a kill line has no rate roll and depends only on its name and priority.
			if( string.IsNullOrEmpty( gachaCharaSoundNames.Kill ) == false )
			{
				if( ComparedPriority( priorities.Kill ) == true )
				{
					playingVoiceUniqueId = NoranecoSoundEngine.GetInstance().Play( gachaCharaSoundNames.Kill, false, 0.5f );
				}
			}
		}

		/// <summary>
		/// 拠点ワープイン時ボイスの再生
		/// </summary>
		public void PlayGate()
		{
			// ボス格キャラは音声を鳴らさない
			if( type != VoiceType.GachaCharacter )
			{
				return;
			}

			if( gachaCharaSoundNames == null )
			{
				return;
			}

			// The gate line follows the same no-roll pattern, gated by the Gate priority.
			if( string.IsNullOrEmpty( gachaCharaSoundNames.Gate ) == false )
			{
				if( ComparedPriority( priorities.Gate ) == true )
				{
					playingVoiceUniqueId = NoranecoSoundEngine.GetInstance().Play( gachaCharaSoundNames.Gate, false, 0.5f );
				}
			}
		}

		/// <summary>
		/// 出撃ボイスの再生
		/// </summary>
		public void PlaySally()
		{
			// 徘徊と出撃は共通で良い

			PlayFind();
		}

		/// <summary>
		/// 徘徊ボイスの再生
		/// </summary>
		public void PlayFind()
		{
			// Gacha characters use their Sally name, strong enemies their Find name, and general
			// bosses a random one of their first three Find entries, chosen as in PlayDead.
			string findSoundName = string.Empty;

			// キャラクター
			if( type == VoiceType.GachaCharacter && gachaCharaSoundNames != null && string.IsNullOrEmpty( gachaCharaSoundNames.Sally ) == false )
			{
				findSoundName = gachaCharaSoundNames.Sally;
			}
			// 強敵
			else if( type == VoiceType.StrongEnemy && strongEnemySoundNames != null && string.IsNullOrEmpty( strongEnemySoundNames.Find ) == false )
			{
				findSoundName = strongEnemySoundNames.Find;
			}
			// 一般ボス
			// 一般ボスはFindもリストになっている
			else if( type == VoiceType.GeneralBoss && generalBossSoundNames != null && generalBossSoundNames.Find != null )
			{
				int index = UnityEngine.Random.Range( 0, 3 );//0-2の範囲
				if( generalBossSoundNames.Find.Count > index )
				{
					if( string.IsNullOrEmpty( generalBossSoundNames.Find[index] ) == false )
					{
						findSoundName = generalBossSoundNames.Find[index];
					}
				}
			}

			// 名前がなければ処理を抜ける
			if( string.IsNullOrEmpty( findSoundName ) == true )
			{
				return;
			}
	
			// Every type is gated by the Sally priority, which is why PlaySally can simply
			// delegate here.
			if( ComparedPriority( priorities.Sally ) == true )
			{
				playingVoiceUniqueId = NoranecoSoundEngine.GetInstance().Play( findSoundName, false, 0.5f );
			}
		}

		/// <summary>
		/// スイッチ時ボイスの再生
		/// </summary>
		public void PlaySwitch()
		{
			// ボス格キャラは音声を鳴らさない
			if( type != VoiceType.GachaCharacter )
			{
				return;
			}

			if( gachaCharaSoundNames == null )
			{
				return;
			}

			// The switch line has no roll and plays whenever a name exists and the Switch priority
			// beats the held one.
			if( string.IsNullOrEmpty( gachaCharaSoundNames.Switch ) == false )
			{
				if( ComparedPriority( priorities.Switch ) == true )
				{
					playingVoiceUniqueId = NoranecoSoundEngine.GetInstance().Play( gachaCharaSoundNames.Switch, false, 0.5f );
				}
			}		
		}

		/// <summary>
		/// ゲージチャージ時ボイスの再生
		/// </summary>
		public void PlayFillSP()
		{
			// ボス格キャラは音声を鳴らさない
			if( type != VoiceType.GachaCharacter )
			{
				return;
			}

			if( gachaCharaSoundNames == null )
			{
				return;
			}

			// The SP gauge line is tried on every call once a name exists, limited only by the
			// FillSP priority.
			if( string.IsNullOrEmpty( gachaCharaSoundNames.FillSP ) == false )
			{
				if( ComparedPriority( priorities.FillSP ) == true )
				{
					playingVoiceUniqueId = NoranecoSoundEngine.GetInstance().Play( gachaCharaSoundNames.FillSP, false, 0.5f );
				}
			}
		}

		/// <summary>
		/// 勝利時ボイスの再生
		/// </summary>
		public void PlayWin()
		{
			// ボス格キャラは音声を鳴らさない
			if( type != VoiceType.GachaCharacter )
			{
				return;
			}

			if( gachaCharaSoundNames == null )
			{
				return;
			}

			// The win line has no roll, so repeated calls replay it only while nothing stronger is
			// held.
			if( string.IsNullOrEmpty( gachaCharaSoundNames.Win ) == false )
			{
				if( ComparedPriority( priorities.Win ) == true )
				{
					playingVoiceUniqueId = NoranecoSoundEngine.GetInstance().Play( gachaCharaSoundNames.Win, false, 0.5f );
				}
			}		
		}

		/// <summary>
		/// 敗北時ボイスの再生
		/// </summary>
		public void PlayGameOver()
		{
			// ボス格キャラは音声を鳴らさない
			if( type != VoiceType.GachaCharacter )
			{
				return;
			}

			if( gachaCharaSoundNames == null )
			{
				return;
			}

			// The game over line follows the same no-roll pattern, gated by the GameOver priority.
			if( string.IsNullOrEmpty( gachaCharaSoundNames.GameOver ) == false )
			{
				if( ComparedPriority( priorities.GameOver ) == true )
				{
					playingVoiceUniqueId = NoranecoSoundEngine.GetInstance().Play( gachaCharaSoundNames.GameOver, false, 0.5f );
				}
			}
		}

		/// <summary>
		/// ボイスタイプ
		/// </summary>
		private VoiceType type;
		/// <summary>
		/// ガチャキャラボイス情報
		/// </summary>
		private VoiceInfo.VoiceNames gachaCharaSoundNames;
		/// <summary>
		/// 一般ボス格ボイス情報
		/// </summary>
		private GeneralCharacterVoiceList.GeneralCharacterVoiceNames generalBossSoundNames;
		/// <summary>
		/// 強敵ボイス情報
		/// </summary>
		private StrongEnemyVoiceList.StrongEnemyVoiceNames strongEnemySoundNames;		

		/// <summary>
		/// 所持者名
		/// </summary>
		private string ownerName;

		/// <summary>
		/// 再生中の情報保持
		/// </summary>
		private int playingVoiceUniqueId	= -1;//再生が停止する場合はResetされる
		/// <summary>
		/// 9999 is the value for nothing held, so any real priority must be below it to play.
		/// </summary>
		private int playingVoicePriority	= 9999;//再生後保持されていく。新規再生時に割り込み可能かどうかは判断する
		/// <summary>
		/// Read only by PlayAttack's repeat check. Since -1 matches no slot, the first attack pick
		/// after Init is never shifted.
		/// </summary>
		private int playAttackVoiceIndex	= -1;//通常攻撃ボイスは再生後にインデックスを保持する必要がある
	}
}
