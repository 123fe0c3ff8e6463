/*
 * Mirrors the field-effect list from each Update onto GlobalEffectPlayer. Ids already known keep
 * their player id, new ids start an effect, and ids no longer listed are stopped if they loop.
 * Init must run before Update, because Update reads playEffects.
 */
using UnityEngine;
using System.Collections.Generic;
using static Jalsato.Service.Noraneco.NoranecoPlugin;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco.Map
{
	public class FieldEffectManager
	{
		/// <summary>
		/// 再生中の演出リスト[key: server id, value: Global effect player id]
		/// </summary>
		private Dictionary<int, int> playEffects;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public FieldEffectManager()
		{
		}

		/// <summary>
		/// 初期化
		/// </summary>
		public void Init()
		{
			playEffects = new Dictionary<int, int>();
		}

		/// <summary>
		/// 更新処理
		/// </summary>
		/// <param name="infos">演出情報</param>
		public void Update(List<FieldEffectInfo> infos)
		{
			Dictionary<int, int> temp = new Dictionary<int, int>();
			// １．新規で出現した演出を取得して登録する
			if (infos != null && infos.Count > 0) {
				foreach (FieldEffectInfo info in infos) {
					int globalEffectId;
					if (playEffects.TryGetValue(info.id, out globalEffectId)) {
						// 登録済みならば状態は変更しない
						temp[info.id] = globalEffectId;
						// Taking matched ids out of the old dictionary leaves only the vanished
						// ones for RemoveEffect.
						playEffects.Remove(info.id);
						continue;
					}
					CreateEffect(info, temp);
				}
			}
			// ２．未使用のままのリストはもう不要なので削除フラグを立てる
			RemoveEffect(playEffects);
			// ３．場に出ている演出情報を更新する
			playEffects = temp;
		}

		/// <summary>
		/// 新規演出の出現処理
		/// </summary>
		/// <param name="info">演出情報</param>
		/// <param name="exitList">演出登録先コレクション</param>
		public void CreateEffect(FieldEffectInfo info, Dictionary<int, int> exitList)
		{
			string name = MasterFieldEffect.GetAssetNameById(info.master_field_effect_id);
			// An id with no asset name is not registered, so it is looked up again on every later
			// Update.
			if (name == null || name == string.Empty)
				return;
			int effectId = GlobalEffectPlayer.SharedInstance().PlayEffect(
				name, info.position, -1, true, 1, false, 1);
			// A non-positive player id counts as failure. The info stays unregistered and creation
			// is retried on the next Update.
			if (effectId <= 0)
				return;
			if (exitList.ContainsKey(effectId)) {
				Debug.LogError("Already created id of effect. Id : " + info.id.ToString() 
					+ ". Prefab name : " + name);
			}
			exitList[info.id] = effectId;
		}

		/// <summary>
		/// 演出の不要状態をEffectPlayer側に通知する
		/// </summary>
		/// <param name="removeEffects">不要になった演出リスト</param>
		public void RemoveEffect(Dictionary<int, int> removeEffects)
		{
			if (removeEffects == null || removeEffects.Count <= 0) {
				return;
			}
			// 再生終了フラグを立てる
			foreach (KeyValuePair<int, int> pair in removeEffects) {
				// ループ演出のみ終了する。単発はGlobalEffectPlayerが行うため、ここでは消さない
				if (GlobalEffectPlayer.SharedInstance().IsLoopingEffect(pair.Value)) {
					GlobalEffectPlayer.SharedInstance().StopEffect(pair.Value);
				}
			}
		}
	}
}
