/*
 * Declares the base shape of a battle event: a frame on which it fires, and an abstract DoIt
 * through which each subclass acts on a BattleEngine.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Jalsato
{
	namespace Service
	{
		namespace Noraneco
		{
			public class BattleEvent
			{

				// イベントの基本
				public abstract class EventBase
				{
					public int frame;                               // 発生するフレーム
					
					public EventBase(LitJson.JsonData data)
					{
					} 
					
					public abstract void DoIt(BattleEngine battleEngine);
				}

				public static void Load(ref Queue<EventBase> eventQueue, LitJson.JsonData data)
				{
				}
			}
		}
	}
}
