/*
 * Keeps the player's view of the gacha specs on offer and sends draw requests. RequestGachaInfo
 * gathers the spec ids of every gacha whose open window contains the current server time and sends
 * them. Its response handler rebuilds gachaData by spec id and gachaGroup by master gacha id.
 * RequestGachaLot needs that data. Both draw methods check cost locally and queue a GachaLot
 * command; its response handler turns each drawn item into a Result and adds directly granted
 * characters, weapons and materials to the player.
 */
namespace Jalsato.Service.Noraneco.GameData
{
	using System;
	using System.Collections.Generic;

	using Service.Noraneco.Master;
	using Service.Noraneco.ServerAPI;

	[Serializable]
	public class Gacha
	{
		/// <summary>
		/// Tracks one spec's play count from the server. playCount and the service entry are
		/// derived from totalPlayCount, so RefreshGachaService must run after totalPlayCount
		/// changes.
		/// </summary>
		public class GachaData
		{
			public Master.Gacha.Element			masterGacha			{ get; private set; }
			public Master.GachaSpec.Element		masterGachaSpec		{ get; private set; }
			public Master.GachaService.Element	masterGachaService	{ get; private set; }
			
			public int playCount { get; set; }
			public int totalPlayCount { get; set; }

			/// <summary>
			/// Uses the service entry's hc when an entry exists and its hc is 0 or more, and
			/// otherwise the spec's hc, so a service hc of -1 falls back to the spec price.
			/// </summary>
			public int requiredHc {
				get {
					if (masterGachaService != null && masterGachaService.hc >= 0) {
						return masterGachaService.hc;
					}
					return masterGachaSpec.hc;
				}
			}

			public GachaData (int masterGachaSpecId, int count) {
				masterGachaSpec		= Master.GachaSpec.Get( masterGachaSpecId );
				masterGacha			= Master.Gacha.Get( masterGachaSpec.masterGachaId );

				totalPlayCount		= count;

				RefreshGachaService ();
			}

			public void RefreshGachaService()
			{
				playCount = MasterGachaService.CalcPlayCount (masterGachaSpec, totalPlayCount);
				// Looks up the entry for playCount + 1, the next play, so requiredHc prices the
				// next draw; requiredHc handles a null result.
				masterGachaService = MasterGachaService.GetByMasterGachaSpecIdAndCount (masterGachaSpec, playCount + 1);
			}
		}

		public class Result
		{
			public Master.Object.Element		masterObject	{ get; private set; }
			public Master.Weapon.Element		masterWeapon	{ get; private set; }
			public Master.Item.Element			masterItem		{ get; private set; }
			public bool							isNew			{ get; private set; }

			/// <summary>
			/// An id of 0 leaves that master entry null, so callers read the reward kind from which
			/// field is set.
			/// </summary>
			public Result( int masterObjectId, int masterWeaponId, int masterItemId, bool isNew )
			{
				if ( masterObjectId != 0 ) {
					this.masterObject = Master.Object.Get( masterObjectId );
				}
				if ( masterWeaponId != 0 ) {
					this.masterWeapon = Master.Weapon.Get( masterWeaponId );
				}
				if ( masterItemId != 0 ) {
					this.masterItem = Master.Item.Get( masterItemId );
				}
				this.isNew = isNew;
			}
		}

		public Dictionary<int, GachaData> gachaData { get; private set; }
		public Dictionary<int, List<GachaData>> gachaGroup { get; private set; }


		public Gacha()
		{
		}

		public void RequestGachaInfo( Action onReceived = null )
		{
			// Both dictionaries stay null until the response arrives, so calling RequestGachaLot
			// in that gap throws NullReferenceException on gachaData.ContainsKey.
			gachaData = null;
			gachaGroup = null;

			List<int> gachaSpecIds = new List<int> ();
			foreach (Master.Gacha.Element master in Master.Gacha.instance) {
				// Both bounds are inclusive, with the master times converted to unix time first.
				if (ServerTime.UtcToUnixTime (master.openAt) <= ServerTime.now
				    && ServerTime.now <= ServerTime.UtcToUnixTime (master.closeAt)) {

					List<Master.GachaSpec.Element> specList = MasterGachaSpec.GetByMasterGachaId (master.id);
					foreach (Master.GachaSpec.Element spec in specList) {
						gachaSpecIds.Add (spec.id);
					}
				}
			}

			var command = new GachaInfo();
			command.request.masterGachaSpecIds = gachaSpecIds.ToArray ();
			command.onReceiveResponse = ( response ) => {
				var data = LitJson.JsonMapper.ToObject<GachaInfo.Response>( response.json );

				gachaData = new Dictionary<int, GachaData> ();
				gachaGroup = new Dictionary<int, List<GachaData>> ();

				// Each response item becomes one GachaData; a repeated spec id makes
				// Dictionary.Add throw.
				foreach (GachaInfo.Response.Item item in data.items) {
					GachaData g = new GachaData( item.masterGachaSpecId, item.count );
					gachaData.Add (item.masterGachaSpecId, g);

					if (gachaGroup.ContainsKey (g.masterGacha.id)) {
						gachaGroup [g.masterGacha.id].Add (g);
					} else {
						gachaGroup.Add (g.masterGacha.id, new List<GachaData> () { g });
					}
				}

				if (onReceived != null) {
					onReceived ();
				}
			};
			CommunicationEngine.GetInstance().AddCommand( command );
		}

		public void RequestGachaLotByTicket( int masterItemId, Action<List<Result>> onReceived = null )
		{
			// Only checks that one ticket is available. The ticket is taken locally in the
			// response handler, after the callback has run.
			if ( !GameDataManager.Instance.player.itemCollection.CanConsume( masterItemId, 1 ) ) {
				throw new NoranecoException( "Lack of Gacha Ticket" );
			}

			var command = new GachaLot();
			command.request.masterItemId = masterItemId;
			command.UpdateAfter();
			command.onReceiveResponse = ( response ) => {
				var data = LitJson.JsonMapper.ToObject<GachaLot.Response>( response.json );

				var result = new List<Result>();

				foreach (var item in data.items)
				{
					result.Add (new Result (item.masterObjectId, item.masterWeaponId, item.masterItemId, item.isNew));

					// Items with a nonzero presentId are reported in the result but not added to
					// the player's collections here.
					if ( item.presentId == 0 ) {
						if ( item.characterId > 0 && item.masterObjectId > 0 ) {
							if ( item.weaponId > 0 ) {
								// 武器付きで出た場合
								Master.Object.Element mo = Master.Object.Get( item.masterObjectId );
								GameDataManager.Instance.player.AppendWeaponByMasterWeaponId( item.weaponId, mo.masterWeaponId );
							}
							GameDataManager.Instance.player.AppendCharacter( item.characterId, item.masterObjectId, item.weaponId );
						}
						if ( item.weaponId > 0 && item.masterWeaponId > 0 ) {
							GameDataManager.Instance.player.AppendWeaponByMasterWeaponId( item.weaponId, item.masterWeaponId );
						}
						if ( item.masterItemId > 0 ) {
							GameDataManager.Instance.player.AppendMaterial( item.masterItemId, 1 );
						}
					}
				}

				if (onReceived != null) {
					onReceived (result);
				}

				GameDataManager.Instance.player.itemCollection.Consume(masterItemId, 1);
			};
			CommunicationEngine.GetInstance().AddCommand( command );
		}

		public void RequestGachaLot(int masterGachaSpecId, Action<List<Result>> onReceived = null )
		{
			if (!gachaData.ContainsKey (masterGachaSpecId)) {
				throw new NoranecoException( "Target Gacha Not Found" );
			}
			GachaData gacha = gachaData[masterGachaSpecId];

			// During the first character gacha, only a character-type single-draw spec is allowed,
			// and no HC is checked or spent. Otherwise the price must not exceed the player's HC.
			if (GameDataManager.Instance.player.basicTutorial.IsFirstTimeCharacterGacha ()) {
				if (gacha.masterGacha.type != Master.Gacha.GachaType.Character) {
					throw new NoranecoException ("TUTORIAL: First time gacha is character-single-gacha only.");
				}
				if (gacha.masterGachaSpec.type != Master.GachaSpec.GachaSpecType.SingleGacha) {
					throw new NoranecoException ("TUTORIAL: First time gacha is character-single-gacha only.");
				}
			} else if (gacha.requiredHc > GameDataManager.Instance.player.hc.amount) {
				throw new NoranecoException ("HC insufficient");
			}

			var command = new GachaLot();
			command.request.gachaSpecId = gacha.masterGachaSpec.id;

			if (!GameDataManager.Instance.player.basicTutorial.IsFirstTimeCharacterGacha ()) { 
				// HC is subtracted locally before the command is queued, not in the response.
				GameDataManager.Instance.player.hc.Subtract(gacha.requiredHc);
			}

			command.UpdateAfter();
			command.onReceiveResponse = ( response ) => {
				var data = LitJson.JsonMapper.ToObject<GachaLot.Response>( response.json );

				var result = new List<Result>();

				foreach (var item in data.items)
				{
					result.Add (new Result (item.masterObjectId, item.masterWeaponId, item.masterItemId, item.isNew));

					if ( item.presentId == 0 ) {
						if ( item.characterId > 0 && item.masterObjectId > 0 ) {
							if ( item.weaponId > 0 ) {
								// 武器付きで出た場合
								Master.Object.Element mo = Master.Object.Get( item.masterObjectId );
								GameDataManager.Instance.player.AppendWeaponByMasterWeaponId( item.weaponId, mo.masterWeaponId );
							}
							GameDataManager.Instance.player.AppendCharacter( item.characterId, item.masterObjectId, item.weaponId );
						}
						if ( item.weaponId > 0 && item.masterWeaponId > 0 ) {
							GameDataManager.Instance.player.AppendWeaponByMasterWeaponId( item.weaponId, item.masterWeaponId );
						}
						if ( item.masterItemId > 0 ) {
							GameDataManager.Instance.player.AppendMaterial( item.masterItemId, 1 );
						}
					}
				}

				if (onReceived != null) {
					onReceived (result);

					// Runs only when a callback was given, and only after that callback has run.
					if (GameDataManager.Instance.player.basicTutorial.IsFirstTimeCharacterGacha ()) {
						GameDataManager.Instance.player.basicTutorial.OnFinishedCharacterGacha ();
					}
				}

				// Counts the play locally and refreshes the service entry, so requiredHc shows the
				// next draw's price.
				gacha.totalPlayCount++;
				gacha.RefreshGachaService();
			};
			CommunicationEngine.GetInstance().AddCommand( command );
		}
	}
}
