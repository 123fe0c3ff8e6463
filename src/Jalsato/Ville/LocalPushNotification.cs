/*
 * Keeps a static dictionary of local notifications by key and passes each schedule or cancel
 * request to an Android activity class through static Java calls. Schedule records a new Scheduled
 * entry unless isOption is set, and Cancel removes the entry. LocalPushData uses isOption to
 * cancel or re-arm the native notification while its entry stays listed. GoToBackground saves the
 * Scheduled entries to PlayerPrefs as JSON. Initialize reloads those that are still in the future,
 * replacing any entry with the same key.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using Jalsato.Service.Noraneco;

namespace Jalsato.Ville
{
	public class LocalPushData
	{
		public long time;
		public string message;
		public ulong key;
		public State state = State.Scheduled;
		
		public LocalPushData(long time, string message, ulong key, State state)
		{
			this.time = time;
			this.message = message;
			this.key = key;
			this.state = state;
		}
		
		public void SetPush()
		{
			// Entries that are already armed are skipped, so OptionOn does not send a second
			// request for them.
			if (state == State.Scheduled) { return; }
			
			// Passing true keeps Schedule from replacing this entry in dataList with a new object.
			LocalPushNotification.Schedule(time, message, key, true);
			state = State.Scheduled;
		}
		
		public void UnsetPush()
		{
			if (state == State.Canceled) { return; }
			
			// Passing true keeps Cancel from removing the entry, so OptionOn can arm it again
			// later.
			LocalPushNotification.Cancel(key, true);
			state = State.Canceled;
		}
		
		public enum State { Scheduled, Canceled }
	}
	
	public class LocalPushNotification
	{
		/// <summary>
		/// A later Schedule with the same key replaces the earlier entry.
		/// </summary>
		public static Dictionary<ulong, LocalPushData> dataList = new Dictionary<ulong, LocalPushData>();

		public static readonly DateTime UnixEpoch = new DateTime (1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);

		public static void Initialize(long now)
		{
			string str = PlayerPrefs.GetString("LocalPushData");
			if (string.IsNullOrEmpty(str)) { return; }

			JsonData data = JsonMapper.ToObject(str);
			
			for (int i = 0; i < data.Count; i++)
			{
				JsonData row = data[i];
				long time = (long)row["time"];
				LocalPushData.State state = (LocalPushData.State)(int)row["state"];
				
				// Only future Scheduled rows are restored; with now at 1000, a row with time 1000
				// is dropped.
				if (time > now && state == LocalPushData.State.Scheduled)
				{
					string message = (string)row["message"];
					// Read through long, so the key comes back exactly as it was saved.
					ulong key =  (ulong)(long)row["key"];
					LocalPushData localPushData = new LocalPushData(time, message, key, state);
					dataList[key] = localPushData;
				}
			}
			
			// The saved copy is deleted once it has been read, so a second Initialize restores
			// nothing until GoToBackground saves again.
			PlayerPrefs.DeleteKey("LocalPushData");
		}
		
		public static void GoToBackground()
		{
			List<LocalPushData> pushDataList = new List<LocalPushData>();
			
			foreach (var pushData in dataList.Values)
			{
				if (pushData.state == LocalPushData.State.Scheduled)
				{
					pushDataList.Add(pushData);
				}
			}
			
			// Canceled entries are left out, so after OptionOff nothing is saved and the next
			// Initialize restores none of them.
			string data = JsonMapper.ToJson(pushDataList);
			PlayerPrefs.SetString("LocalPushData", data);
			PlayerPrefs.Save();
		}
		
		public static void OptionOn()
		{
			foreach (var pushData in dataList.Values)
			{
				pushData.SetPush();
			}
		}
		
		public static void OptionOff()
		{
			foreach(var key in dataList.Keys)
			{
				var pushData = dataList[key];
				pushData.UnsetPush();
			}
		}
		
		public static void Schedule(long unixtime, string message, ulong key, bool isOption = false)
		{
			// When notices are off, nothing is sent and nothing is recorded.
			if (!Settings.SharedInstance().AllowNotice) { return; }
			
			using( AndroidJavaClass javaClass  = new AndroidJavaClass( "net.obtebex.tenmega.SusanooActivity" ) )
			{
				javaClass.CallStatic( "showLocalNotification", message, unixtime, (int)key ); 
			}

			if (!isOption)
			{
				LocalPushData localPushData = new LocalPushData(unixtime, message, key, LocalPushData.State.Scheduled);
				dataList[key] = localPushData;
			}
		}
		
		public static void Cancel(ulong key, bool isOption = false)
		{
			using( AndroidJavaClass javaClass  = new AndroidJavaClass( "net.obtebex.tenmega.SusanooActivity" ) )
			{
				javaClass.CallStatic( "cancelLocalNotification", (int)key ); 
			}
			
			// Calls made from UnsetPush leave the entry listed, because UnsetPush sets the state
			// itself.
			if (!isOption && dataList.ContainsKey(key))
			{
				var pushData = dataList[key];
				pushData.state = LocalPushData.State.Canceled;
				dataList.Remove(key);
			}
		}
	}
}
