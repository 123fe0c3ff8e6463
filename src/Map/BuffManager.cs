/*
 * Keeps the buff and condition effects shown on map objects in step with the buff list passed to
 * each Update. It also shows a text and plays one-shot effects when a buff has just begun, and it
 * blocks a repeat of that text for a frame count. Init must run first: before it, Update returns
 * at once and GetUITextColor falls back to white. Each UpdateInfo call rebuilds the per-player
 * buff sets and the map from (object, effect) to remaining time. It removes conditions that have
 * gone, plays the one-shots, re-adds every current condition and then keeps the new map for the
 * next call. UpdateCounter then counts down the text timers.
 */
using UnityEngine;
using System.Collections.Generic;
using Jalsato.Service.Noraneco.Master;
using static Jalsato.Service.Noraneco.NoranecoPlugin;
using Color = UnityEngine.Color;

namespace Jalsato.Service.Noraneco.Map
{
	public class BuffManager
	{
		// 「攻撃を受けています」等のUIテキストを破棄するフレーム
		private const int DISCARD_TEXT_FRAME = 60;
		// [player_object_id : [master_buff_id, ... ]の辞書
		private Dictionary<int, HashSet<int>> playingPlayerBuffList;
		// [object_id : 状態異常エフェクトID]の辞書（表示のユニークさを保つために利用）
		private Dictionary<Tuple<int, int>, float> playingEffectsInfo;
		// UI表記を破棄するまで利用するコレクション
		private Dictionary<Tuple<int, int>, int> discardTextList;
		// テキストの色をマスターに依らず決定する辞書
		private Dictionary<int, Color> uiTextColors;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public BuffManager()
		{
		}

		/// <summary>
		/// 初期化
		/// </summary>
		public void Init()
		{
			playingPlayerBuffList = new Dictionary<int, HashSet<int>>();
			playingEffectsInfo = new Dictionary<Tuple<int, int>, float>();
			discardTextList = new Dictionary<Tuple<int, int>, int>();
			// 攻撃系UI
			uiTextColors = new Dictionary<int, Color>();
			// Colour keys 0 to 6 are the values MasterBuff.TryGetBattleUITextInfo may return as
			// colorKey. UpdateInfo shows any other key in white.
			uiTextColors.Add(0, new Color(1f, 1f, 1f, 1f));
			uiTextColors.Add(1, new Color(1f, 0.29f, 0.35f, 1f));
			uiTextColors.Add(2, new Color(0.8f, 0.23f, 0.29f, 1f));
			uiTextColors.Add(3, new Color(0.42f, 0.73f, 0.84f, 1f));
			uiTextColors.Add(4, new Color(0.33f, 0.58f, 0.67f, 1f));
			uiTextColors.Add(5, new Color(0.42f, 0.84f, 0.62f, 1f));
			uiTextColors.Add(6, new Color(0.33f, 0.67f, 0.49f, 1f));
		}

		/// <summary>
		/// 更新処理。場に出ているエフェクト、UIの制御を行う
		/// </summary>
		/// <param name="info">マップで表示すべき状態異常情報</param>
		public void Update(List<BuffInfo> info)
		{
			// Before Init, playingEffectsInfo is null, so this returns. While paused, or when both
			// lists are empty, the text counters in UpdateCounter are not decremented either.
			if (info == null || playingEffectsInfo == null || !OverallEffect.ExistsInstance())
				return;
			// ポーズ中、またはリストが空であれば終了する
			if ((OverallEffect.SharedInstance().IsPause()) || (info.Count <= 0 && playingEffectsInfo.Count <= 0))
				return;
			// 対象情報を取得、更新
			UpdateInfo(info);
			// UI破棄用カウンタ減算
			UpdateCounter();
		}

		/// <summary>
		/// 更新処理の実装
		/// プレイヤー側状態異常情報、場に出ているエフェクトを更新
		/// </summary>
		/// <param name="info">状態異常情報</param>
		private void UpdateInfo(List<BuffInfo> info)
		{
			// プレイヤーユニットの状態異常エフェクト表示情報を刷新する
			playingPlayerBuffList = new Dictionary<int, HashSet<int>>();
			// ObjectID-状態異常エフェクトIDコレクションの刷新を行う
			Dictionary<Tuple<int, int>, float> updated = new Dictionary<Tuple<int, int>, float>();
			// OneShotエフェクトの判別に使うコレクション
			Dictionary<int, HashSet<int>> uiAddList = new Dictionary<int, HashSet<int>>();
			// serverからの常駐エフェクト情報からObjectID-状態異常エフェクトIDコレクションを作る
			for (int i = 0; i < info.Count; i++) {
				// Entries whose object id falls past FieldObjects, or whose slot is null, are
				// skipped entirely. Every object id that reaches the later loops has passed these
				// checks in the same call.
				if (info[i].map_object_id >= MapEngine.SharedInstance().FieldObjects.Length)
					continue;
				if (MapEngine.SharedInstance().FieldObjects[info[i].map_object_id] == null)
					continue;
				int objectId = info[i].map_object_id;
				int buffId = info[i].master_buff_id;
				FieldObject target = MapEngine.SharedInstance().FieldObjects[objectId];
				int effectId1 = MasterBuff.GetConditionEffectId1(buffId);
				int effectId2 = MasterBuff.GetConditionEffectId2(buffId);
				// 付与直後であればUIテキストを表示する
				if (info[i].isBeginning == 1) {
					Tuple<int, int> newCollKey = new Tuple<int, int>(objectId, buffId);
					// The text for a given (object, buff) pair is not shown again while its
					// discard counter is still live.
					if (!discardTextList.ContainsKey(newCollKey)) {
						string textKey;
						int colorKey;
						// If no UI text is defined for the buff, neither the text nor the one-shot
						// effects play.
						if (MasterBuff.TryGetBattleUITextInfo(buffId, out textKey, out colorKey)) {
							Color color;
							if (!uiTextColors.TryGetValue(colorKey, out color)) {
								// 色対応が無い場合は白で表示する
								color = Color.white;
							}
							target.ShowBuffText(MasterText.Localize(textKey), color);
							discardTextList[newCollKey] = DISCARD_TEXT_FRAME;
							HashSet<int> oneShotEffects;
							if (!uiAddList.TryGetValue(objectId, out oneShotEffects)) {
								oneShotEffects = new HashSet<int>();
							}
							// Both effect ids are collected as returned. The set merges duplicates
							// when several buffs begin on one object in the same call.
							oneShotEffects.Add(effectId1);
							oneShotEffects.Add(effectId2);
							uiAddList[objectId] = oneShotEffects;
						}
					}
				}
				// These sets are rebuilt on every call, so TryGetPlayerBuffList only reflects the
				// latest info list.
				if (MapEngine.SharedInstance().IsPlayerCharacter(objectId)) {
					HashSet<int> buffList;
					if (!playingPlayerBuffList.TryGetValue(objectId, out buffList)) {
						buffList = new HashSet<int>();
					}
					buffList.Add(buffId);
					playingPlayerBuffList[objectId] = buffList;
				}
				// 状態異常ID（0以下）であれば常駐エフェクトに登録しない
				if (effectId1 > 0) {
					Tuple<int, int> collKey = new Tuple<int, int>(objectId, effectId1);
					float time = 0f;
					updated.TryGetValue(collKey, out time);
					// Where buffs share an effect, the longest remaining time wins. For example,
					// remainTime 2.0 and 5.0 for key (3, 7) store 5.0.
					updated[collKey] = Mathf.Max(time, info[i].remainTime);
				}
				if (effectId2 > 0) {
					Tuple<int, int> collKey = new Tuple<int, int>(objectId, effectId2);
					float time = 0f;
					updated.TryGetValue(collKey, out time);
					updated[collKey] = Mathf.Max(time, info[i].remainTime);
				}
			}
			// 消えるエフェクトを取得する
			foreach (var pair in playingEffectsInfo) {
				float time;
				if (updated.TryGetValue(pair.Key, out time))
					continue;
				if (pair.Key.Item1 >= MapEngine.SharedInstance().FieldObjects.Length)
					continue;
				if (MapEngine.SharedInstance().FieldObjects[pair.Key.Item1] == null)
					continue;
				FieldObject target = MapEngine.SharedInstance().FieldObjects[pair.Key.Item1];
				target.RemoveCondition(pair.Key.Item2);
			}
			// 付与直後のOneShotエフェクトを再生する
			foreach (var uiInfo in uiAddList) {
				foreach (int effectId in uiInfo.Value) {
					MapEngine.SharedInstance().FieldObjects[uiInfo.Key].PlayOneShotBuffEffect(effectId);
				}
			}
			// 常駐エフェクトの取得
			foreach (var pair in updated) {
				// Every current key is passed to AddCondition again on each call, along with its
				// latest remaining time.
				MapEngine.SharedInstance().FieldObjects[pair.Key.Item1].AddCondition(pair.Key.Item2, pair.Value);
			}
			// 状態異常情報を保持的に保存しておく
			playingEffectsInfo = updated;
		}

		/// <summary>
		/// フレーム数管理を行う
		/// </summary>
		private void UpdateCounter()
		{
			if (discardTextList.Count <= 0)
				return;
			// 操作中のコレクションを直接は消さないように
			Dictionary<Tuple<int, int>, int> cache = new Dictionary<Tuple<int, int>, int>(discardTextList);
			foreach (var pair in cache) {
				// A counter set to 60 in UpdateInfo reaches 59 in the same Update and is removed
				// on the 60th counted Update.
				if (pair.Value <= 1) {
					discardTextList.Remove(pair.Key);
				} else {
					discardTextList[pair.Key]--;
				}
			}
		}

		/// <summary>
		/// プレイヤーキャラクタが持つ状態異常IDリスト取得
		/// </summary>
		/// <returns>true: 対象あり false: 対象なし</returns>
		public bool TryGetPlayerBuffList(int mapObjectId, out HashSet<int> buffList)
		{
			buffList = null;
			// Returns false before Init, and for any object that had no buff in the last info
			// list. On success the caller receives the stored set itself.
			if (playingPlayerBuffList == null || !playingPlayerBuffList.TryGetValue(mapObjectId, out buffList))
				return false;
			return true;
		}

		/// <summary>
		/// マスターに依らず決められたテキスト色を取得する
		/// </summary>
		/// <returns>色、またはデフォルト（error時）</returns>
		public Color GetUITextColor(int key)
		{
			// Falls back to white for an unknown key, or when Init has not run.
			Color color = Color.white;
			if (uiTextColors == null || !uiTextColors.TryGetValue(key, out color)) {
				color = Color.white;
			}
			return color;
		}
	}
}
