// Stands for the game's backend server: a small HTTP server on 127.0.0.1 that serves the shipped
// definitions (defs.json) and answers the calls the game's Call* classes make, keeping one
// player's coins, stats, finished levels and pens in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer
{
    public class Server : IDisposable
    {
        // The salt pair the client mixes into its hashes (SHAHelper).
        public const string SaltKey = "salt";
        public const string SaltValue = "YOUR_SALT_VALUE";
        public const int ProfileVersion = 1;

        // Error codes, as the game's ApiConst names them.
        const int OtherSessionActive = 0, EmptySession = 20, UserNotFound = 201, NoResources = 202,
            MaxPurchases = 203, CostNotFound = 204, UnlockNotMet = 205, PurchaseNotFound = 206,
            NothingToEquip = 207, EquipableNotFound = 208, EmptyLogin = 401, WrongData = 666;

        const string Coin = "Sc";

        readonly object gate = new object();
        readonly string defsText;                       // the defs file as one line of JSON
        readonly JsonDocument defs;
        readonly Dictionary<string, JsonElement> resources = new Dictionary<string, JsonElement>();
        readonly HashSet<string> levelIds = new HashSet<string>();
        readonly int initialCoins;
        readonly string initialPen = "";

        HttpListener listener;
        Thread thread;

        // The one player.
        bool created;
        string login = "", name = "", activePen = "";
        int wins, games;
        readonly Dictionary<string, int> owned = new Dictionary<string, int>();   // typeId -> count, coins too
        readonly List<string> finished = new List<string>();
        readonly HashSet<string> transactions = new HashSet<string>();
        string sid;                                                               // current session
        readonly HashSet<string> oldSids = new HashSet<string>();

        public Server(string defsPath)
        {
            string text = File.ReadAllText(defsPath);
            // The client caches the defs and reads only the first line back, so they go out as one line.
            var relaxed = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
            defsText = JsonNode.Parse(text).ToJsonString(relaxed);
            defs = JsonDocument.Parse(defsText);

            if (defs.RootElement.TryGetProperty("resource", out JsonElement list))
            {
                foreach (JsonElement res in list.EnumerateArray())
                {
                    string typeId = Str(res, "typeId");
                    if (typeId != null && !resources.ContainsKey(typeId)) resources.Add(typeId, res);
                    JsonElement? initial = Child(Behavior(res, "Config"), "Initial");
                    if (initial.HasValue)
                    {
                        initialCoins = Int(initial.Value, Coin);
                        initialPen = Str(initial.Value, "ActivePen") ?? "";
                    }
                }
            }
            if (defs.RootElement.TryGetProperty("level", out JsonElement levels))
            {
                foreach (JsonElement level in levels.EnumerateArray())
                {
                    string id = Str(level, "levelId");
                    if (id != null) levelIds.Add(id);
                }
            }
        }

        // ---- start and stop ----

        public string BaseUrl { get; private set; }
        public int Port { get; private set; }

        public void Start()
        {
            if (listener != null) throw new InvalidOperationException("The server is already started.");
            for (int attempt = 0; ; attempt++)
            {
                int port = FreePort();
                var candidate = new HttpListener();
                candidate.Prefixes.Add("http://127.0.0.1:" + port + "/");
                try
                {
                    candidate.Start();
                    listener = candidate;
                    Port = port;
                    break;
                }
                catch (HttpListenerException) when (attempt < 5)
                {
                    candidate.Close();   // the port was taken in between; try another
                }
            }
            BaseUrl = "http://127.0.0.1:" + Port;
            thread = new Thread(Loop) { IsBackground = true, Name = "GameServer" };
            thread.Start();
        }

        public void Stop()
        {
            if (listener == null) return;
            listener.Stop();
            listener.Close();
            thread.Join(1000);
            listener = null;
        }

        public void Dispose()
        {
            Stop();
        }

        static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        // ---- the player's state, for tests and the example ----

        public bool HasPlayer { get { lock (gate) return created; } }
        public string Login { get { lock (gate) return login; } }
        public string Name { get { lock (gate) return name; } }
        public string SessionId { get { lock (gate) return sid; } }
        public int Coins { get { lock (gate) return Count(Coin); } }
        public int Wins { get { lock (gate) return wins; } }
        public int Games { get { lock (gate) return games; } }
        public int Finished { get { lock (gate) return finished.Count; } }
        public string ActivePen { get { lock (gate) return activePen; } }
        public IReadOnlyList<string> FinishedLevels { get { lock (gate) return finished.ToArray(); } }
        public IReadOnlyList<string> OwnedPens
        {
            get { lock (gate) return owned.Where(o => o.Value > 0 && IsPen(o.Key)).Select(o => o.Key).ToArray(); }
        }
        public int CountOf(string typeId) { lock (gate) return Count(typeId); }

        /// <summary>Another device logs in to the player's account: the session the game holds is replaced.</summary>
        public void LoginElsewhere()
        {
            lock (gate)
            {
                if (sid != null) oldSids.Add(sid);
                sid = Guid.NewGuid().ToString("N");
            }
        }

        // ---- HTTP ----

        void Loop()
        {
            HttpListener l = listener;
            while (l.IsListening)
            {
                HttpListenerContext context;
                try { context = l.GetContext(); }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
                {
                    break;   // stopped
                }
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string answer;
            string setCookie = null;
            try
            {
                if (request.Url.AbsolutePath.EndsWith("/defs.json"))
                {
                    answer = defsText;
                }
                else
                {
                    string body;
                    using (var reader = new StreamReader(request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
                    string route = request.QueryString["q"] ?? "";
                    if (route.StartsWith("Api/")) route = route.Substring(4);
                    string session = request.QueryString["sid"] ?? CookieSid(request.Headers["Cookie"]);
                    lock (gate) answer = Api(route, session, Fields(body), out setCookie);
                }
            }
            catch (Exception)
            {
                answer = Error(WrongData, "wrong data");   // unreadable body or field
            }

            try
            {
                byte[] bytes = Encoding.UTF8.GetBytes(answer);
                HttpListenerResponse response = context.Response;
                response.StatusCode = 200;
                response.ContentType = "application/json";
                if (setCookie != null) response.AppendHeader("Set-Cookie", setCookie);
                response.ContentLength64 = bytes.Length;
                response.OutputStream.Write(bytes, 0, bytes.Length);
                response.Close();
            }
            catch (Exception e) when (e is HttpListenerException || e is IOException || e is ObjectDisposedException)
            {
                // the client went away
            }
        }

        static string CookieSid(string header)
        {
            if (header == null) return null;
            foreach (string part in header.Split(';'))
            {
                string p = part.Trim();
                if (p.StartsWith("sid=")) return p.Substring(4);
            }
            return null;
        }

        // The request body: a flat JSON object (its values are strings, but "levels" is an object).
        static Dictionary<string, JsonElement> Fields(string body)
        {
            var fields = new Dictionary<string, JsonElement>();
            if (string.IsNullOrWhiteSpace(body)) return fields;
            using (JsonDocument doc = JsonDocument.Parse(body))
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new FormatException("body is not an object");
                foreach (JsonProperty p in doc.RootElement.EnumerateObject()) fields[p.Name] = p.Value.Clone();
            }
            return fields;
        }

        // ---- the calls (under the lock) ----

        string Api(string route, string session, Dictionary<string, JsonElement> f, out string setCookie)
        {
            setCookie = null;
            switch (route)
            {
                case "User/login": return DoLogin(f, out setCookie);
                case "User/rewardVideo": return DoRewardVideo(f);   // the client sends no sid with it
                case "Init/handshake":
                case "Game/save":
                case "User/offline":
                case "PurchaseBehavior/process":
                case "EquipableBehavior/equip":
                case "User/changeName":
                case "payment/android":
                    break;
                default:
                    return Error(WrongData, "unknown call " + route);
            }

            if (session == null || (session != sid && !oldSids.Contains(session))) return Error(EmptySession, "empty session");
            if (session != sid) return Error(OtherSessionActive, "other session active");

            switch (route)
            {
                case "Init/handshake": return Ok(new JsonObject { ["version"] = ProfileVersion });
                case "Game/save": return DoSave(f, session);
                case "User/offline": return DoOffline(f, session);
                case "PurchaseBehavior/process": return DoProcess(f);
                case "EquipableBehavior/equip": return DoEquip(f);
                case "User/changeName": return DoChangeName(f);
                default: return DoPayment(f);
            }
        }

        string DoLogin(Dictionary<string, JsonElement> f, out string setCookie)
        {
            setCookie = null;
            string l = Field(f, "login");
            if (string.IsNullOrEmpty(l)) return Error(EmptyLogin, "empty login");
            if (!created)
            {
                created = true;
                owned[Coin] = initialCoins;
                if (initialPen.Length > 0) owned[initialPen] = 1;
                activePen = initialPen;
            }
            login = l;
            name = Field(f, "name") ?? name;
            if (sid != null) oldSids.Add(sid);
            sid = Guid.NewGuid().ToString("N");
            setCookie = "sid=" + sid + "; path=/";
            return Profile();
        }

        string Profile()
        {
            var res = new JsonObject { [Coin] = new JsonObject { ["a"] = Count(Coin) } };
            foreach (KeyValuePair<string, int> item in owned)
            {
                if (item.Key != Coin && item.Value > 0) res[item.Key] = new JsonObject { ["a"] = item.Value };
            }
            if (activePen.Length > 0)
            {
                res["ActivePen"] = new JsonObject { ["Equip"] = new JsonObject { ["typeId"] = activePen } };
            }
            var levels = new JsonObject();
            foreach (string id in finished) levels[id] = 1;
            var user = new JsonObject
            {
                ["l"] = login,
                ["na"] = name,
                ["Res"] = res,
                ["Stats"] = StatsNode(),
                ["Levels"] = levels
            };
            return Ok(new JsonObject { ["version"] = ProfileVersion, ["user"] = user });
        }

        string DoSave(Dictionary<string, JsonElement> f, string session)
        {
            string typeId = Field(f, "typeId"), reward = Field(f, "reward"), result = Field(f, "result");
            if (typeId == null || reward == null || result == null) return Error(WrongData, "missing fields");
            string expected = Hash(("result", result), (SaltKey, SaltValue), ("session", session), ("typeId", typeId),
                (SaltKey, SaltValue), ("reward", reward), ("session", session));
            if (Field(f, "hash") != expected) return Error(WrongData, "wrong hash");
            int coins = int.Parse(reward);
            if (coins < 0 || !levelIds.Contains(typeId)) return Error(WrongData, "wrong data");

            games++;
            if (result == "1")
            {
                wins++;
                if (!finished.Contains(typeId)) finished.Add(typeId);
                Add(Coin, coins);
            }
            return Ok(new JsonObject { ["Stats"] = StatsNode() });
        }

        string DoOffline(Dictionary<string, JsonElement> f, string session)
        {
            string g = Field(f, "games"), w = Field(f, "wins"), c = Field(f, "currency");
            if (g == null || w == null || c == null) return Error(WrongData, "missing fields");
            string expected = Hash(("session", session), (SaltKey, SaltValue), ("currency", c), ("session", session),
                ("games", g), (SaltKey, SaltValue), ("wins", w));
            if (Field(f, "hash") != expected) return Error(WrongData, "wrong hash");
            int gameCount = int.Parse(g), winCount = int.Parse(w), currency = int.Parse(c);
            if (gameCount < 0 || winCount < 0 || currency < 0) return Error(WrongData, "wrong data");

            games += gameCount;
            wins += winCount;
            Add(Coin, currency);
            // "levels" is {"<levelId>": timestamp, ...}, or [] when there are none.
            if (f.TryGetValue("levels", out JsonElement levels))
            {
                foreach (string id in LevelNames(levels))
                {
                    if (levelIds.Contains(id) && !finished.Contains(id)) finished.Add(id);
                }
            }
            return Ok(new JsonObject { ["Stats"] = StatsNode() });
        }

        // The keys of an object; in an array, its strings and its objects' keys.
        static IEnumerable<string> LevelNames(JsonElement e)
        {
            if (e.ValueKind == JsonValueKind.Object) return e.EnumerateObject().Select(p => p.Name);
            if (e.ValueKind == JsonValueKind.String) return new[] { e.GetString() };
            if (e.ValueKind == JsonValueKind.Array) return e.EnumerateArray().SelectMany(LevelNames);
            return Enumerable.Empty<string>();
        }

        string DoProcess(Dictionary<string, JsonElement> f)
        {
            string typeId = Field(f, "typeId");
            int amount = int.Parse(Field(f, "amount") ?? "1");
            if (amount < 1) return Error(WrongData, "wrong amount");
            if (typeId == null || !resources.TryGetValue(typeId, out JsonElement res)) return Error(NoResources, "no such resource");
            JsonElement? purchase = Behavior(res, "Purchase");
            if (!purchase.HasValue) return Error(PurchaseNotFound, "not for sale");

            foreach (JsonElement need in Items(purchase.Value, "UnlockRequirements"))
            {
                string needId = Str(need, "typeId");
                int have = needId == "Stats.finish" ? finished.Count : Count(needId);
                if (have < Int(need, "value")) return Error(UnlockNotMet, "unlock requirements not met");
            }
            int max = Int(purchase.Value, "maxPurchaseAmount");
            if (max > 0 && Count(typeId) + amount > max) return Error(MaxPurchases, "max purchases reached");
            List<JsonElement> costs = Items(purchase.Value, "PurchaseCost").ToList();
            if (costs.Count == 0) return Error(CostNotFound, "no cost");
            foreach (JsonElement cost in costs)
            {
                int value = Int(cost, "value");
                if (value <= 0 || Count(Str(cost, "typeId")) < value * amount) return Error(NoResources, "not enough resources");
            }

            foreach (JsonElement cost in costs) Add(Str(cost, "typeId"), -Int(cost, "value") * amount);
            Grant(typeId, purchase.Value, amount);
            return Ok(new JsonObject { ["Stats"] = StatsNode() });
        }

        string DoEquip(Dictionary<string, JsonElement> f)
        {
            string typeId = Field(f, "typeId");
            if (typeId == null || !IsPen(typeId)) return Error(EquipableNotFound, "not equipable");
            if (Count(typeId) < 1) return Error(NothingToEquip, "not owned");
            activePen = typeId;
            return Ok(new JsonObject());
        }

        string DoChangeName(Dictionary<string, JsonElement> f)
        {
            string newName = Field(f, "name");
            if (newName == null) return Error(WrongData, "missing name");
            name = newName;
            return Ok(new JsonObject());
        }

        string DoPayment(Dictionary<string, JsonElement> f)
        {
            string productId = ProductId(Field(f, "entry"), 0);
            if (productId == null) return Error(WrongData, "no product in entry");
            KeyValuePair<string, JsonElement> found = resources.FirstOrDefault(r =>
                Str(r.Value, "externalShopId") == productId && Behavior(r.Value, "Purchase").HasValue);
            if (found.Key == null) return Error(PurchaseNotFound, "unknown product " + productId);

            // A transaction sent again (the client's offline queue) is granted only once.
            string transaction = Field(f, "id") ?? "";
            if (transaction.Length == 0 || transactions.Add(transaction))
            {
                int max = Int(Behavior(found.Value, "Purchase").Value, "maxPurchaseAmount");
                if (max <= 0 || Count(found.Key) < max) Grant(found.Key, Behavior(found.Value, "Purchase").Value, 1);
            }
            return Ok(new JsonObject { ["Stats"] = StatsNode(), ["boughtItems"] = new JsonArray(productId) });
        }

        string DoRewardVideo(Dictionary<string, JsonElement> f)
        {
            if (!created) return Error(UserNotFound, "user not found");
            int value = int.Parse(Field(f, "value") ?? "");
            if (value < 0) return Error(WrongData, "wrong value");
            Add(Coin, value);
            return Ok(new JsonObject());
        }

        // The product id sits in the entry's "jsonData" (the store's purchase data) as "productId".
        // The entry comes JSON-escaped, and jsonData is JSON inside a string, so strings that
        // mention productId are unescaped and parsed in turn.
        static string ProductId(string text, int depth)
        {
            if (text == null || depth > 4 || !text.Contains("productId")) return null;
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(text)) return ProductId(doc.RootElement, depth);
            }
            catch (JsonException)
            {
                try { return ProductId(JsonSerializer.Deserialize<string>("\"" + text + "\""), depth + 1); }
                catch (JsonException) { return null; }
            }
        }

        static string ProductId(JsonElement e, int depth)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    if (e.TryGetProperty("productId", out JsonElement id) && id.ValueKind == JsonValueKind.String) return id.GetString();
                    foreach (JsonProperty p in e.EnumerateObject())
                    {
                        string found = ProductId(p.Value, depth);
                        if (found != null) return found;
                    }
                    return null;
                case JsonValueKind.Array:
                    foreach (JsonElement item in e.EnumerateArray())
                    {
                        string found = ProductId(item, depth);
                        if (found != null) return found;
                    }
                    return null;
                case JsonValueKind.String:
                    return ProductId(e.GetString(), depth + 1);
                default:
                    return null;
            }
        }

        // ---- helpers ----

        int Count(string typeId)
        {
            return typeId != null && owned.TryGetValue(typeId, out int n) ? n : 0;
        }

        void Add(string typeId, int amount)
        {
            owned[typeId] = Math.Max(0, Count(typeId) + amount);
        }

        // Gives the resource and its PurchaseReward items.
        void Grant(string typeId, JsonElement purchase, int amount)
        {
            Add(typeId, amount);
            foreach (JsonElement reward in Items(purchase, "PurchaseReward")) Add(Str(reward, "typeId"), Int(reward, "value") * amount);
        }

        bool IsPen(string typeId)
        {
            return resources.TryGetValue(typeId, out JsonElement res) && Behavior(res, "Pen").HasValue;
        }

        JsonObject StatsNode()
        {
            return new JsonObject { ["win"] = wins, ["game"] = games, ["finish"] = finished.Count };
        }

        static string Ok(JsonNode response)
        {
            return new JsonObject { ["response"] = response }.ToJsonString();
        }

        static string Error(int code, string message)
        {
            return new JsonObject { ["exception"] = new JsonObject { ["code"] = code, ["message"] = message } }.ToJsonString();
        }

        // SHA-512 of "k=v&k=v..." as lowercase hex, as the client's SHAHelper builds it.
        static string Hash(params (string key, string value)[] pairs)
        {
            string text = string.Join("&", pairs.Select(p => p.key + "=" + p.value));
            return Convert.ToHexString(SHA512.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
        }

        static string Field(Dictionary<string, JsonElement> f, string key)
        {
            if (!f.TryGetValue(key, out JsonElement e)) return null;
            return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
        }

        static JsonElement? Child(JsonElement? e, string key)
        {
            if (!e.HasValue || e.Value.ValueKind != JsonValueKind.Object) return null;
            return e.Value.TryGetProperty(key, out JsonElement child) ? child : (JsonElement?)null;
        }

        static JsonElement? Behavior(JsonElement res, string behavior)
        {
            return Child(Child(res, "behavior_list"), behavior);
        }

        static IEnumerable<JsonElement> Items(JsonElement e, string key)
        {
            JsonElement? list = Child(e, key);
            return list.HasValue && list.Value.ValueKind == JsonValueKind.Array ? list.Value.EnumerateArray() : Enumerable.Empty<JsonElement>();
        }

        static string Str(JsonElement e, string key)
        {
            JsonElement? v = Child(e, key);
            return v.HasValue && v.Value.ValueKind == JsonValueKind.String ? v.Value.GetString() : null;
        }

        static int Int(JsonElement e, string key)
        {
            JsonElement? v = Child(e, key);
            if (!v.HasValue) return 0;
            if (v.Value.ValueKind == JsonValueKind.Number) return (int)v.Value.GetDouble();
            return v.Value.ValueKind == JsonValueKind.String && int.TryParse(v.Value.GetString(), out int n) ? n : 0;
        }
    }
}
