/*
 * Asks the server for story data starting at a part id, passes the parsed reply to LoadPart and
 * then to the caller's callback, and reads the saved current episode back through StoryUtility.
 */
using System;

using UnityEngine;

using Jalsato.Service.Noraneco;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.ServerAPI;
using Jalsato.Service.Noraneco.Master;
using Jalsato;

using LitJson;

namespace Jalsato.Service.Noraneco.GameData
{
	public partial class Player
	{
		/**
		 * ストーリー選択などで使用するクラス。ストーリーのデータを取得します。
		 * 取得した情報はStoryUtilityが初期化されます
		 * パラメータ、リクエスト、レスポンスは以下。
		 * RequestStoryByMasterStoryPartId(int masterStoryPartId, Action onReceived = null)
		 * リクエストパラまメータ
		 *  - masterStoryPartId	指定Idより下読み込まれます
		 * レスポンスパラメータ 成功時は取得したデータで初期化される
		 * 	- StoryUtility.Instance 取得したデータで初期化される
		 */ 
		public partial class Story
		{
			public void RequestStoryByMasterStoryPartId(int masterStoryPartId ,Action onReceived = null)
			{
				// Stays false until the reply arrives and LoadPart has run.
				isLoaded_ = false;
				StoryGet cmd = new StoryGet();
				cmd.request.masterStoryPartId = masterStoryPartId;
				cmd.onReceiveResponse = (response) =>
				{
					JsonData jsonData = JsonMapper.ToObject(response.json);
					LoadPart(jsonData, masterStoryPartId);
					if (onReceived != null){
						onReceived();
					}
				};
				// The request is only queued here; onReceived runs later, after LoadPart.
				CommunicationEngine.GetInstance ().AddCommand (cmd);
			}

			/// <summary>
			/// 今回進行度を返す
			/// </summary>
			/// <returns>今回進行度</returns>
			public Episode GetCurrentPosition(){
				int firstStoryEpisodeId = 110001;
				// Falls back to 110001 when nothing was saved; the lookup returns null until
				// StoryUtility has indexed that episode.
				int id = UIPlayerPrefs.GetInt(UIPlayerPrefs.PREFS_CURRENT_STORY_EPISODE_ID, firstStoryEpisodeId);
				Episode data = StoryUtility.Instance.GetEpisodeDataById(id);
				return data;
			}

		}

	}

}
