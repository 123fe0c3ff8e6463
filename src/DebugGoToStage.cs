/*
 * Builds a debug stage picker: on start it restores the last chosen quest id from PlayerPrefs,
 * collects localized episode titles per stage, and writes an HTML list of every quest to an
 * external file. ShowDebugStagesHtml opens that file in a web view, and a pick there copies the
 * result into the input field. ClickGoToBattle checks that the text names an existing quest, saves
 * it for the next run, removes the selection canvas and hands the id to onClick.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Ville;
using UnityEngine.UI;

namespace Jalsato.Service.Noraneco
{

	public class DebugGoToStage : MonoBehaviour
	{

		GameObject rootCanvas;

		public InputField inputField;

		static int targetStageId;

		public static bool isUseStageId = false;

		public int stageId = 0;

		public Action<int> onClick;


		// Use this for initialization
		void Start()
		{
			rootCanvas = GameObject.Find("UIContainer/debugStageSelect");

			targetStageId = PlayerPrefs.GetInt("DebugGoToStageId", 0);
			inputField.text = targetStageId.ToString();
			DebugGoToStage.isUseStageId = false;



			// ローカライズ済みのステージ名を集める
			var stageIdWithName = new Dictionary<int, string>();
			// Only episodes whose title has Japanese text are kept, keyed by the stage of their
			// quest; if several episodes map to one stage, the last one read wins.
			foreach (var e in StoryEpisode.GetAll())
			{
				// ローカライズされていなかったら処理しない
				var episodeTitleKey = e.Value.episodeTitle;
				if (!MasterText.ExistsJapanese(episodeTitleKey))
				{
					continue;
				}

				var q = Quest.Get(e.Value.masterQuestId);

				if (q != null)
				{
					stageIdWithName[q.stageId] = MasterText.Localize(e.Value.episodeTitle);
				}
			}

			// HTMLを組み立て
			var baseHtml = Resources.Load<TextAsset>("Develop/debug_selection_list").text;
			var html = string.Empty;
			foreach (var e in Quest.GetAll())
			{
				var questId = e.Value.id;
				string stageName;
				// A quest whose stage has no collected title is labelled by its own id, so quest
				// 1203 shows as "1203(1203)".
				if (!stageIdWithName.TryGetValue(e.Value.stageId, out stageName))
				{
					stageName = questId.ToString();
				}

				html += "      <li><a href=\"javascript:select('" + questId + "');\">" + stageName + "(" + questId + ")</a></li>\n";
			}
			html = baseHtml.Replace("<!-- SELECTION_LIST -->", html);

			// HTMLの書き出し
			FileUtility.WriteText("ext://debug_stages.html", html);
		}


		public void ShowDebugStagesHtml()
		{
			var wv = (WebViewController)UIManager.instance.AddView("webview");
			wv.Init(70, 50, 70, 50, "ext://debug_stages.html", true);

			// webviewから選択結果を受け取る
			wv.AddHandler("system.select", (Hashtable h) =>
			{
				// The handler's "url" value goes into the field unparsed; it is checked only when
				// ClickGoToBattle runs.
				string url = h["url"] as string;
				inputField.text = url;
				UIManager.instance.RemoveView(wv);
			});
		}


		/// <summary>
		/// Clicks the go to battle.
		/// </summary>
		public void ClickGoToBattle()
		{
			// Nothing happens unless onClick is set and the text parses to an id Quest.Get finds;
			// "abc" or an unknown id leaves the canvas in place.
			if (onClick != null)
			{
				if (inputField != null)
				{
					int val;
					if (Int32.TryParse(inputField.text, out val) && Quest.Get(val) != null)
					{
						PlayerPrefs.SetInt("DebugGoToStageId", val);
						rootCanvas.SetActive(false);
						Destroy(rootCanvas);

						onClick(val);
					}
				}
			}
		}
	}
}
