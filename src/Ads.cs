/*
 * Reports named in-game milestones to two tracking plugins, FoxPlugin and the Adjust SDK. A static
 * constructor fills two lookup tables keyed by CVID, one holding integer ids for FoxPlugin.sendLtv
 * and one holding Adjust event tokens. Send and SendSale look the CVID up in each table and report
 * to each plugin whose table has an entry. Awake on a scene instance switches on both plugin
 * GameObjects and configures the Adjust component once per process, guarded by the shared static
 * isInitialized flag; a call made before that logs an error.
 */
using com.adjust.sdk;
using Jalsato.Service.Noraneco.GameData;
using System.Collections.Generic;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
	public class Ads : MonoBehaviour
	{
		public enum CVID
		{
			INITIAL_DATA_DOWNLOAD_START,
			PLAYER_DATA_INIT,
			PLAY_DATA_DOWNLOAD_START,
			TUTORIAL_CLEAR,
			SALE,
			GUILD_JOIN,
			SECTION_1_CLEAR,
			SECTION_2_CLEAR,
			SECTION_3_CLEAR
		}

		/// <summary>
		/// Integer id per CVID, handed to FoxPlugin.sendLtv; a CVID with no entry skips the whole
		/// FoxPlugin branch in Send and SendSale.
		/// </summary>
		public static Dictionary<Ads.CVID, int> fox;

		/// <summary>
		/// Adjust event token per CVID; a CVID with no entry sends no Adjust event.
		/// </summary>
		public static Dictionary<Ads.CVID, string> adjust;

		/// <summary>
		/// Static, so it is shared by every Ads instance; only Awake sets it, and once it is true
		/// any later Ads object skips setup.
		/// </summary>
		private static bool isInitialized;

		public GameObject adFox;

		public GameObject adAdjust;

		/// <summary>
		/// Runs before Ads is first used, so both tables are filled before any Send; each of the
		/// nine CVID members gets one entry in each table.
		/// </summary>
		static Ads()
		{
			Dictionary<Ads.CVID, int> foxIds = new Dictionary<Ads.CVID, int>();
			foxIds.Add(Ads.CVID.INITIAL_DATA_DOWNLOAD_START, 9271);
			foxIds.Add(Ads.CVID.PLAYER_DATA_INIT, 9272);
			foxIds.Add(Ads.CVID.PLAY_DATA_DOWNLOAD_START, 9273);
			foxIds.Add(Ads.CVID.TUTORIAL_CLEAR, 9274);
			foxIds.Add(Ads.CVID.SALE, 9275);
			foxIds.Add(Ads.CVID.GUILD_JOIN, 9276);
			foxIds.Add(Ads.CVID.SECTION_1_CLEAR, 9277);
			foxIds.Add(Ads.CVID.SECTION_2_CLEAR, 9278);
			foxIds.Add(Ads.CVID.SECTION_3_CLEAR, 9279);
			Ads.fox = foxIds;
			Dictionary<Ads.CVID, string> adjustTokens = new Dictionary<Ads.CVID, string>();
			adjustTokens.Add(Ads.CVID.INITIAL_DATA_DOWNLOAD_START, "ADJUST_EVENT_TOKEN_1");
			adjustTokens.Add(Ads.CVID.PLAYER_DATA_INIT, "ADJUST_EVENT_TOKEN_2");
			adjustTokens.Add(Ads.CVID.PLAY_DATA_DOWNLOAD_START, "ADJUST_EVENT_TOKEN_3");
			adjustTokens.Add(Ads.CVID.TUTORIAL_CLEAR, "ADJUST_EVENT_TOKEN_4");
			adjustTokens.Add(Ads.CVID.SALE, "ADJUST_EVENT_TOKEN_5");
			adjustTokens.Add(Ads.CVID.GUILD_JOIN, "ADJUST_EVENT_TOKEN_6");
			adjustTokens.Add(Ads.CVID.SECTION_1_CLEAR, "ADJUST_EVENT_TOKEN_7");
			adjustTokens.Add(Ads.CVID.SECTION_2_CLEAR, "ADJUST_EVENT_TOKEN_8");
			adjustTokens.Add(Ads.CVID.SECTION_3_CLEAR, "ADJUST_EVENT_TOKEN_9");
			Ads.adjust = adjustTokens;
			Ads.isInitialized = false;
		}

		/// <summary>
		/// Sends a milestone with no revenue: FoxPlugin gets the mapped id plus an event named
		/// after the enum member, such as "TUTORIAL_CLEAR", and Adjust gets a plain event built
		/// from the mapped token.
		/// </summary>
		public static void Send(Ads.CVID cvid)
		{
			if (!Ads.isInitialized)
			{
				Debug.LogError("Ads.Send(" + cvid + ") before initialization.");
			}
			if (Ads.fox.ContainsKey(cvid))
			{
				FoxPlugin.sendLtv(Ads.fox[cvid]);
				FoxPlugin.sendEvent(cvid.ToString(), string.Empty, string.Empty, 0);
			}
			if (Ads.adjust.ContainsKey(cvid))
			{
				AdjustEvent adjustEvent = new AdjustEvent(Ads.adjust[cvid]);
				Adjust.trackEvent(adjustEvent);
			}
		}

		/// <summary>
		/// Reports a purchase under CVID.SALE. The sku, price and currency parameters are added
		/// before sendLtv is called, and the purchase event counts a quantity of 1.
		/// price.ToString() uses the current culture's number format. Adjust receives the same
		/// price and currency as revenue.
		/// </summary>
		public static void SendSale(string sku, string name, double price, string currency)
		{
			if (!Ads.isInitialized)
			{
				Debug.LogError("Ads.SendSale() before initialization.");
			}
			if (Ads.fox.ContainsKey(Ads.CVID.SALE))
			{
				FoxPlugin.addParameter("_sku", sku);
				FoxPlugin.addParameter("_price", price.ToString());
				FoxPlugin.addParameter("_currency", currency);
				FoxPlugin.sendLtv(Ads.fox[Ads.CVID.SALE]);
				FoxPlugin.sendEventPurchase(Ads.CVID.SALE.ToString(), string.Empty, string.Empty, string.Empty, sku, name, price, 1, currency);
			}
			if (Ads.adjust.ContainsKey(Ads.CVID.SALE))
			{
				AdjustEvent adjustEvent = new AdjustEvent(Ads.adjust[Ads.CVID.SALE]);
				adjustEvent.setRevenue(price, currency);
				Adjust.trackEvent(adjustEvent);
			}
		}

		/// <summary>
		/// The early return keeps a second Ads instance from repeating setup. adFox and adAdjust
		/// must be assigned in the Inspector. The Adjust token and environment are written while
		/// adAdjust is still inactive, so they are set before the object is first activated.
		/// </summary>
		private void Awake()
		{
			if (Ads.isInitialized)
			{
				return;
			}
			this.adFox.SetActive(true);
			Adjust component = this.adAdjust.GetComponent<Adjust>();
			component.appToken = "YOUR_ADJUST_APP_TOKEN";
			component.environment = AdjustEnvironment.Production;
			this.adAdjust.SetActive(true);
			Ads.isInitialized = true;
		}
	}
}
