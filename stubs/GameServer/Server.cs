// Stand-in for the game server: HTTP on 127.0.0.1, the client's payload coding, the player document and test hooks.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer
{
	/// <summary>One request as the server decoded it.</summary>
	public sealed record ReceivedRequest(string Path, JsonNode Body)
	{
		/// <summary>The X-NORANECO-PAYLOADTYPE it came with: 1 plain JSON, 0x31 gzip + AES.</summary>
		public int PayloadType { get; init; }
	}

	/// <summary>
	/// POST /game_client/&lt;path&gt; answers from one player document; GET /cdn/&lt;rest&gt; serves files.
	/// Handlers run one at a time under <see cref="Sync"/>.
	/// </summary>
	public sealed partial class Server : IDisposable
	{
		// The platform SDK stand-in's setting (stubs/GameLib/GameLibSettings.cs): same variable, same default.
		public const string DeviceIdVariable = "GAMELIB_DEVICE_ID";
		public const string DefaultDeviceId = "5f2b8c1e9a4d7f3b0e6c2a9d8b1f4e7c";

		// Payload type flags of the X-NORANECO-PAYLOADTYPE header.
		const int PayloadCompress = 0x10, PayloadCrypt = 0x20;

		readonly Dictionary<string, Func<JsonObject, JsonObject>> handlers = new Dictionary<string, Func<JsonObject, JsonObject>>();
		readonly List<ReceivedRequest> requests = new List<ReceivedRequest>();
		readonly Dictionary<string, (int error, int count, string message)> faults = new Dictionary<string, (int, int, string)>();
		HttpListener listener;
		Thread loop;

		/// <summary>Taken while a request is handled; hold it to read <see cref="Document"/> consistently.</summary>
		public object Sync { get; } = new object();
		/// <summary>The player document (the shape of player.json), changed by the requests.</summary>
		public JsonObject Document { get; }
		/// <summary>Source of the AES key (its last 16 characters), as the platform SDK's getUUID gives it.</summary>
		public string DeviceId { get; set; } = string.IsNullOrEmpty(Environment.GetEnvironmentVariable(DeviceIdVariable))
			? DefaultDeviceId : Environment.GetEnvironmentVariable(DeviceIdVariable);
		/// <summary>When set, every path answers error 1 (UNDER_MAINTENANCE) with the maintenance fields.</summary>
		public bool Maintenance { get; set; }
		public string MaintenanceMessage { get; set; } = "Under maintenance.";
		/// <summary>Folder served under /cdn/.</summary>
		public string CdnFolder { get; set; }
		/// <summary>Fixed clock in unix seconds for tests; null = the system clock.</summary>
		public int? FixedTime { get; set; }
		/// <summary>Logs uploaded by debug/log and dev/log, in arrival order.</summary>
		public List<JsonNode> UploadedLogs { get; } = new List<JsonNode>();
		public Random Random { get; set; } = new Random();

		public int Port { get; private set; }
		/// <summary>http://127.0.0.1:PORT</summary>
		public string BaseUrl => "http://127.0.0.1:" + Port;

		public Server() : this(DefaultDataFile()) { }

		public Server(string dataFile) : this((JsonObject)JsonNode.Parse(File.ReadAllText(dataFile)))
		{
			CdnFolder = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(dataFile)), "cdn");
		}

		public Server(JsonObject document)
		{
			Document = document;
			Register();
		}

		/// <summary>stubs/GameServer/player.json of the source tree above the program, else the copy beside it.</summary>
		public static string DefaultDataFile()
		{
			for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
			{
				var file = Path.Combine(dir.FullName, "stubs", "GameServer", "player.json");
				if (File.Exists(file))
					return file;
			}
			return Path.Combine(AppContext.BaseDirectory, "player.json");
		}

		/// <summary>Requests received so far (copy).</summary>
		public IReadOnlyList<ReceivedRequest> Requests
		{
			get { lock (Sync) return requests.ToArray(); }
		}

		/// <summary>The next <paramref name="count"/> requests to <paramref name="path"/> answer {"error": error}, with the message when one is given.</summary>
		public void FailNext(string path, int error, int count = 1, string message = null)
		{
			lock (Sync) faults[path] = (error, count, message);
		}

		/// <summary>Listens on 127.0.0.1:port; 0 picks a free port (see <see cref="Port"/>).</summary>
		public void Start(int port = 0)
		{
			for (var attempt = 0; ; attempt++)
			{
				var p = port != 0 ? port : FreePort();
				var l = new HttpListener();
				l.Prefixes.Add("http://127.0.0.1:" + p + "/");
				try
				{
					l.Start();
				}
				catch (HttpListenerException) when (port == 0 && attempt < 5)
				{
					continue;
				}
				listener = l;
				Port = p;
				break;
			}
			loop = new Thread(Loop) { IsBackground = true, Name = "GameServer" };
			loop.Start();
		}

		public void Stop()
		{
			var l = listener;
			listener = null;
			if (l == null)
				return;
			l.Close();
			loop?.Join(2000);
		}

		public void Dispose() => Stop();

		static int FreePort()
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			var port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		void Loop()
		{
			while (true)
			{
				HttpListenerContext context;
				try
				{
					context = listener?.GetContext();
				}
				catch (Exception)
				{
					return; // closed
				}
				if (context == null)
					return;
				try
				{
					Serve(context);
				}
				catch (Exception e)
				{
					Console.Error.WriteLine("game server: " + e);
					try { Reply(context.Response, 500, "{\"error\":1019}"); } catch (Exception) { }
				}
			}
		}

		void Serve(HttpListenerContext context)
		{
			var request = context.Request;
			var path = request.Url.AbsolutePath;
			if (request.HttpMethod == "GET" && path.StartsWith("/cdn/"))
			{
				ServeFile(context.Response, path.Substring("/cdn/".Length));
				return;
			}
			const string prefix = "/game_client/";
			if (request.HttpMethod != "POST" || !path.StartsWith(prefix) || !handlers.TryGetValue(path.Substring(prefix.Length), out var handler))
			{
				Reply(context.Response, 404, "{\"error\":1004}");
				return;
			}
			path = path.Substring(prefix.Length);

			byte[] body;
			using (var memory = new MemoryStream())
			{
				request.InputStream.CopyTo(memory);
				body = memory.ToArray();
			}
			JsonObject json;
			var payloadType = int.TryParse(request.Headers["X-NORANECO-PAYLOADTYPE"], out var t) ? t : 1;
			try
			{
				json = Decode(body, payloadType, request.Headers["X-NORANECO-CRYPT-IV"]);
			}
			catch (Exception e)
			{
				// Wrong key or a broken body: the client reads error 3 (HTTP_AUTH_FAILED) from a 400.
				Console.Error.WriteLine("game server: cannot decode " + path + ": " + e.Message);
				Reply(context.Response, 400, "{\"error\":3}");
				return;
			}

			JsonObject answer;
			lock (Sync)
			{
				requests.Add(new ReceivedRequest(path, json.DeepClone()) { PayloadType = payloadType });
				if (int.TryParse(request.Headers["X-NORANECO-XUID"], out var xuid))
					Player["id"] = xuid;
				if (faults.TryGetValue(path, out var fault) && fault.count > 0)
				{
					faults[path] = (fault.error, fault.count - 1, fault.message);
					answer = Err(fault.error);
					if (fault.message != null)
						answer["message"] = fault.message;
				}
				else if (Maintenance)
				{
					answer = MaintenanceAnswer();
				}
				else
				{
					answer = handler(json);
				}
			}
			var reply = new JsonObject { ["error"] = I(answer, "error") };
			foreach (var field in answer)
			{
				if (field.Key != "error")
					reply[field.Key] = field.Value?.DeepClone();
			}
			Reply(context.Response, 200, reply.ToJsonString());
		}

		JsonObject Decode(byte[] body, int payloadType, string ivHeader)
		{
			if ((payloadType & PayloadCrypt) != 0)
			{
				var key = Encoding.UTF8.GetBytes(DeviceId.Substring(DeviceId.Length - 16));
				using (var aes = Aes.Create())
				{
					aes.Key = key;
					body = aes.DecryptCbc(body, Convert.FromHexString(ivHeader), PaddingMode.None);
				}
			}
			if ((payloadType & PayloadCompress) != 0)
			{
				// The zero padding after the gzip member is ignored by GZipStream.
				using (var gzip = new GZipStream(new MemoryStream(body), CompressionMode.Decompress))
				using (var memory = new MemoryStream())
				{
					gzip.CopyTo(memory);
					body = memory.ToArray();
				}
			}
			var text = Encoding.UTF8.GetString(body).TrimEnd('\0');
			return text.Trim().Length == 0 ? new JsonObject() : (JsonObject)JsonNode.Parse(text);
		}

		void ServeFile(HttpListenerResponse response, string rest)
		{
			var root = Path.GetFullPath(CdnFolder ?? ".");
			var file = Path.GetFullPath(Path.Combine(root, Uri.UnescapeDataString(rest)));
			if (!file.StartsWith(root + Path.DirectorySeparatorChar) || !File.Exists(file))
			{
				Reply(response, 404, "");
				return;
			}
			var data = File.ReadAllBytes(file);
			response.StatusCode = 200;
			response.ContentType = "application/octet-stream";
			response.ContentLength64 = data.Length;
			response.OutputStream.Write(data, 0, data.Length);
			response.Close();
		}

		static void Reply(HttpListenerResponse response, int status, string json)
		{
			var data = Encoding.UTF8.GetBytes(json);
			response.StatusCode = status;
			response.ContentType = "application/json; charset=utf-8";
			response.ContentLength64 = data.Length;
			response.OutputStream.Write(data, 0, data.Length);
			response.Close();
		}

		JsonObject MaintenanceAnswer()
		{
			return new JsonObject
			{
				["error"] = 1,
				["messageJa"] = MaintenanceMessage,
				["messageEn"] = MaintenanceMessage,
				["startAt"] = Now,
				["endAt"] = Now + 3600,
			};
		}

		// ---- helpers shared by the handlers ----

		int Now => FixedTime ?? (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();

		JsonObject Player => Obj(Document, "player");
		int MyId => I(Player, "id");

		static JsonObject Ok() => new JsonObject();
		static JsonObject Err(int code) => new JsonObject { ["error"] = code };

		static int I(JsonNode node, string key, int fallback = 0)
		{
			if ((node as JsonObject)?[key] is JsonValue v)
			{
				if (v.TryGetValue<int>(out var i)) return i;
				if (v.TryGetValue<long>(out var l)) return (int)l;
				if (v.TryGetValue<double>(out var d)) return (int)d;
				if (v.TryGetValue<bool>(out var b)) return b ? 1 : 0;
			}
			return fallback;
		}

		static long L(JsonNode node, string key)
		{
			if ((node as JsonObject)?[key] is JsonValue v)
			{
				if (v.TryGetValue<long>(out var l)) return l;
				if (v.TryGetValue<ulong>(out var u)) return (long)u;
				if (v.TryGetValue<int>(out var i)) return i;
				if (v.TryGetValue<double>(out var d)) return (long)d;
			}
			return 0;
		}

		static string S(JsonNode node, string key)
		{
			return (node as JsonObject)?[key] is JsonValue v && v.TryGetValue<string>(out var s) ? s : "";
		}

		static List<int> Ints(JsonNode node, string key)
		{
			var list = new List<int>();
			if ((node as JsonObject)?[key] is JsonArray array)
			{
				foreach (var item in array)
					list.Add(item is JsonValue v && v.TryGetValue<int>(out var i) ? i : 0);
			}
			return list;
		}

		static JsonArray Arr(JsonObject node, string key)
		{
			if (node[key] is JsonArray array)
				return array;
			array = new JsonArray();
			node[key] = array;
			return array;
		}

		static JsonObject Obj(JsonObject node, string key)
		{
			if (node[key] is JsonObject obj)
				return obj;
			obj = new JsonObject();
			node[key] = obj;
			return obj;
		}

		static JsonObject Find(JsonArray array, string key, int value)
		{
			foreach (var item in array)
			{
				if (item is JsonObject o && I(o, key) == value)
					return o;
			}
			return null;
		}

		static JsonArray ToArray(IEnumerable<JsonNode> items)
		{
			var array = new JsonArray();
			foreach (var item in items)
				array.Add(item);
			return array;
		}

		static JsonArray Clone(JsonArray array) => (JsonArray)array.DeepClone();

		// The master bundle's assets as last read, and the file they were read from.
		string masterFile;
		JsonArray masterAssets;

		/// <summary>The rows of a table (e.g. "Quest") of the master bundle served under /cdn/; none when absent.</summary>
		IEnumerable<JsonObject> MasterRows(string table)
		{
			var file = Path.Combine(CdnFolder ?? ".", "1_0", "android", "AssetBundles", "master", "master.unity3d");
			if (file != masterFile)
			{
				masterAssets = File.Exists(file) ? JsonNode.Parse(File.ReadAllText(file))?["assets"] as JsonArray : null;
				masterFile = file;
			}
			var asset = masterAssets?.OfType<JsonObject>().FirstOrDefault(a => string.Equals(Path.GetFileNameWithoutExtension(S(a, "name")), "master_" + table, StringComparison.OrdinalIgnoreCase));
			return (asset?["fields"]?["list"] as JsonArray)?.OfType<JsonObject>() ?? Enumerable.Empty<JsonObject>();
		}

		JsonObject MasterRow(string table, int id) => MasterRows(table).FirstOrDefault(row => I(row, "id") == id);

		/// <summary>Puts a reward into the present box; a character comes with its master row's weapon.</summary>
		void AddPresent(int category, int masterId, int quantity, string message)
		{
			var present = new JsonObject { ["id"] = NextId(), ["category"] = category, ["masterId"] = masterId, ["quantity"] = quantity, ["message"] = message, ["expireAt"] = 0 };
			if (category == 5)
				present["masterWeaponId"] = I(MasterRow("Object", masterId), "masterWeaponId");
			Arr(Document, "presents").Add(present);
		}

		/// <summary>A fresh id for characters, weapons, presents, guilds, requests and battles.</summary>
		int NextId()
		{
			var id = I(Document, "nextId", 10000);
			Document["nextId"] = id + 1;
			return id;
		}

		/// <summary>
		/// Consume commands send each balance before and after the spend: a balance below the
		/// spend answers 1008 (RESOURCE_INSUFFICIENT), else the After values become the balances.
		/// </summary>
		JsonObject Spend(JsonObject request)
		{
			foreach (var c in new[] { "hc", "sc", "gc" })
			{
				if (I(Player, c) < I(request, c + "Before") - I(request, c + "After"))
					return Err(1008);
			}
			foreach (var c in new[] { "hc", "sc", "gc" })
			{
				if (request.ContainsKey(c + "After"))
					Player[c] = I(request, c + "After");
			}
			return null;
		}

		void Register()
		{
			RegisterPlayer();
			RegisterSocial();
			RegisterBattle();
		}

		void On(string path, Func<JsonObject, JsonObject> handler) => handlers[path] = handler;
	}
}
