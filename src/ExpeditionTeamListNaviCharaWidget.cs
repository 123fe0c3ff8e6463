/*
 * Holds the navigator character's speech text, name text and talk text writer.
 */
using UnityEngine;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	public class ExpeditionTeamListNaviCharaWidget : Widget 
	{
		public UIText naviText;
		public UIText naviCharaNameValue;
		public UITalkTextWriter talkTextWriter;
	}
}
