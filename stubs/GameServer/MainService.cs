// Stand-in for the game's main server: answers the client's requests (jobs.md 3.2) from the player's record and the data files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using Network;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace GameServer
{
    /// <summary>
    /// One connection of the main service. Packets as SWNetController frames them: [0] target,
    /// [1] method, [2..5] Int32 packet id, [6..7] 0, then the payload; a reply carries the
    /// request's packet id and is sent only when that id is above 0.
    /// </summary>
    public class MainService : WebSocketBehavior
    {
        /// <summary>
        /// Experience that one (1,10) request adds.
        /// </summary>
        private const int ExpStep = 100;

        /// <summary>
        /// The daily task that buying a weapon counts for (data/tasks.json).
        /// </summary>
        private const int BuyWeaponTask = 4;

        private static string _dataFolder;
        private static int _battlePort;
        private static int _versionState;
        private static Dictionary<string, int> _settings;
        private static JsonArray _weapons;
        private static JsonArray _skins;
        private static JsonArray _ranks;
        private static JsonArray _tasks;
        private static string _newUser;
        private static readonly Random _random = new Random();

        private UserRecord _user;

        public static void Load(string dataFolder, int battlePort, int versionState)
        {
            _dataFolder = dataFolder;
            _battlePort = battlePort;
            _versionState = versionState;
            _settings = JsonSerializer.Deserialize<Dictionary<string, int>>(ReadData("settings"));
            _weapons = JsonNode.Parse(ReadData("weapons")).AsArray();
            _skins = JsonNode.Parse(ReadData("skins")).AsArray();
            _ranks = JsonNode.Parse(ReadData("ranks")).AsArray();
            _tasks = JsonNode.Parse(ReadData("tasks")).AsArray();
            _newUser = ReadData("user");
        }

        private static string ReadData(string name)
        {
            return File.ReadAllText(Path.Combine(_dataFolder, name + ".json"));
        }

        /// <summary>
        /// websocket-sharp hands a packet that arrives while it opens the connection to
        /// Delegate.BeginInvoke, which .NET lacks, and drops the connection. So the client's first
        /// packet (the sign-in, sent as soon as it is connected) is taken here from the socket's
        /// queue before the opening ends, and the socket is marked as handling no message, so that
        /// the next packet, which the client sends once it has the answer, takes the usual way.
        /// </summary>
        protected override void OnOpen()
        {
            var flags = BindingFlags.Instance | BindingFlags.NonPublic;
            var queue = (Queue<MessageEventArgs>)typeof(WebSocket).GetField("_messageEventQueue", flags).GetValue(Context.WebSocket);
            object sync = typeof(WebSocket).GetField("_forMessageEventQueue", flags).GetValue(Context.WebSocket);
            for (int wait = 0; wait < 200; wait++)
            {
                MessageEventArgs first = null;
                lock (sync)
                {
                    if (queue.Count > 0)
                    {
                        first = queue.Dequeue();
                        typeof(WebSocket).GetField("_inMessage", flags).SetValue(Context.WebSocket, false);
                    }
                }
                if (first != null)
                {
                    OnMessage(first);
                    return;
                }
                Thread.Sleep(10);
            }
        }

        protected override void OnMessage(MessageEventArgs e)
        {
            byte[] packet = e.RawData;
            if (packet.Length < 8)
            {
                return;
            }
            byte target = packet[0];
            byte method = packet[1];
            int packetId = BitConverter.ToInt32(packet, 2);
            byte[] data = packet.Skip(8).ToArray();
            byte[] reply;
            lock (this)
            {
                reply = Answer(target, method, data);
            }
            UserRecord.Save();
            Console.WriteLine("main: (" + target + "," + method + ") " + data.Length + " bytes" + (reply == null ? "" : ", reply " + reply.Length + " bytes"));
            if (reply != null && packetId > 0)
            {
                var head = new byte[8];
                head[0] = target;
                head[1] = method;
                BitConverter.GetBytes(packetId).CopyTo(head, 2);
                Send(head.Concat(reply).ToArray());
            }
        }

        /// <summary>
        /// The reply's payload, or null for none.
        /// </summary>
        private byte[] Answer(byte target, byte method, byte[] data)
        {
            if (target == 0 && method == 1)
            {
                _user = UserRecord.SignIn(Cookie("uid"), Cookie("nick"), Cookie("socialId"), _newUser);
                return Utf8(JsonSerializer.Serialize(new { uid = _user.Uid, versionState = _versionState }, UserRecord.Json));
            }
            if (target == 0 && method == 2)
            {
                string name = Encoding.UTF8.GetString(data);
                return name.All(char.IsLetter) && File.Exists(Path.Combine(_dataFolder, name + ".json")) ? Utf8(ReadData(name)) : null;
            }
            if (_user == null)
            {
                Console.WriteLine("main: no sign-in yet");
                return null;
            }
            if (target == 0 && method == 7)
            {
                return Exchange();
            }
            lock (_user)
            {
                return target == 1 ? AnswerUser(method, data) : AnswerGateway(target, method, data);
            }
        }

        private byte[] AnswerUser(byte method, byte[] data)
        {
            UserRecord u = _user;
            switch (method)
            {
                case 0:
                    return Utf8(u.ToJson());
                case 2:
                    TakeOrRefreshTask(data[0]);
                    return Utf8(TasksJson());
                case 4:
                    int skinId = BitConverter.ToInt32(data, 0);
                    if (u.Skins.Contains(skinId))
                    {
                        u.SkinId = skinId;
                    }
                    return null;
                case 5:
                    u.Name = Encoding.UTF8.GetString(data);
                    return null;
                case 6:
                    u.WeaponUpgradeLegend = JsonSerializer.Deserialize<int[][]>(Encoding.UTF8.GetString(data));
                    return new byte[] { 1 };
                case 7:
                    int bought = BuyWeapon(data[0]) ? 1 : 0;
                    return BitConverter.GetBytes(bought).Concat(Utf8(TasksJson())).ToArray();
                case (byte)C.ServerRequest.ReceiveRankStats:
                    UpdateRank();
                    return Utf8(RankStatsJson());
                case (byte)C.ServerRequest.GetRankInfo:
                    OpenRank();
                    return Utf8(RankStatsJson());
                case 10:
                    u.Exp += ExpStep;
                    UpdateRank();
                    return Utf8(JsonSerializer.Serialize(new { exp = u.Exp }, UserRecord.Json));
                case 11:
                    return BitConverter.GetBytes(BuySkin(BitConverter.ToInt32(data, 0)) ? 1 : 0);
            }
            Console.WriteLine("main: unknown command (1," + method + ")");
            return null;
        }

        private byte[] AnswerGateway(byte target, byte method, byte[] data)
        {
            UserRecord u = _user;
            if (target == 0 && method == 3)
            {
                u.BattleHash = Guid.NewGuid().ToString("N");
                byte[] hash = Utf8(u.BattleHash);
                byte[] address = Utf8("127.0.0.1");
                return BitConverter.GetBytes(_battlePort).Concat(new[] { (byte)hash.Length }).Concat(hash)
                    .Concat(new[] { (byte)address.Length }).Concat(address).ToArray();
            }
            if (target == 0 && method == (byte)GatewayState.PURCHASE_GOLD)
            {
                // Int32 key length, the UTF-8 key, one byte noAds.
                string key = Encoding.UTF8.GetString(data, 4, data.Length - 5);
                int gold;
                _settings.TryGetValue(key, out gold);
                u.Money += gold;
                if (data[data.Length - 1] != 0)
                {
                    u.NoAds = 1;
                }
                return BitConverter.GetBytes(u.Money);
            }
            if (target == 0 && method == (byte)C.ServerRequest.ReceiveAdsReward)
            {
                u.Money += BitConverter.ToInt32(data, 0);
                return null;
            }
            if (target == (byte)StatePackageType.START && method == (byte)ProcedureType.SERVER_END_BATTLE_REWARD)
            {
                return Utf8(u.LastBattle ?? JsonSerializer.Serialize(new
                {
                    team0 = 0,
                    team1 = 0,
                    winTeam = 0,
                    players = new[] { new { uid = u.Uid, name = u.Name, kills = 0, deaths = 0, lastKills = 0, battleExp = 0, team = 0, goldReward = 0 } }
                }, UserRecord.Json));
            }
            Console.WriteLine("main: unknown command (" + target + "," + method + ")");
            return null;
        }

        /// <summary>
        /// (0,7): goldCost gold for moneyValue battle money, which the battle room that the player
        /// is in adds too. The room is asked after the record's lock is let go, as the room's end
        /// locks the records inside the room's lock.
        /// </summary>
        private byte[] Exchange()
        {
            int cost = _settings["goldCost"], money;
            bool paid;
            lock (_user)
            {
                paid = _user.Money >= cost;
                if (paid)
                {
                    _user.Money -= cost;
                }
                money = _user.Money;
            }
            if (paid)
            {
                BattleRoom.Exchange(_user, _settings["moneyValue"]);
            }
            return BitConverter.GetBytes(money);
        }

        /// <summary>
        /// A finished task gives its reward and a new task. An unfinished one is replaced by a new
        /// task: free once lastTaskUpdate has passed (it then moves a day ahead), else for
        /// Settings TaskRefreshPrice, and not at all without that gold.
        /// </summary>
        private void TakeOrRefreshTask(int index)
        {
            UserRecord u = _user;
            UserRecord.DailyTask task = u.Tasks[index];
            if (task.IsFinished)
            {
                u.Money += task.Reward;
            }
            else if (DateTime.Parse(u.LastTaskUpdate) <= DateTime.Now)
            {
                u.LastTaskUpdate = DateTime.Now.AddDays(1).ToString(UserRecord.TimeFormat);
            }
            else if (u.Money >= _settings["TaskRefreshPrice"])
            {
                u.Money -= _settings["TaskRefreshPrice"];
            }
            else
            {
                return;
            }
            JsonNode[] free = _tasks.Where(t => u.Tasks.All(o => o.Id != (int)t["id"])).ToArray();
            JsonNode next = free.Length > 0 ? free[_random.Next(free.Length)] : _tasks[_random.Next(_tasks.Count)];
            u.Tasks[index] = new UserRecord.DailyTask { Id = (int)next["id"], Target = (int)next["target"], Reward = (int)next["reward"] };
        }

        private bool BuyWeapon(int weaponId)
        {
            UserRecord u = _user;
            JsonNode weapon = _weapons.FirstOrDefault(w => (int)w["Id"] == weaponId);
            if (weapon == null || weaponId >= u.WeaponsInventory.Length || u.WeaponsInventory[weaponId] >= 0)
            {
                return false;
            }
            int price = (int)weapon["Stats"][0]["GoldPrice"];
            if (u.Money < price)
            {
                return false;
            }
            u.Money -= price;
            u.WeaponsInventory[weaponId] = 0;
            foreach (UserRecord.DailyTask task in u.Tasks.Where(t => t.Id == BuyWeaponTask && !t.IsFinished))
            {
                task.CurrentResult++;
                task.IsFinished = task.CurrentResult >= task.Target;
            }
            return true;
        }

        private bool BuySkin(int skinId)
        {
            UserRecord u = _user;
            JsonNode skin = _skins.FirstOrDefault(s => (int)s["_id"] == skinId);
            if (skin == null || u.Skins.Contains(skinId) || u.Money < (int)skin["goldprice"])
            {
                return false;
            }
            u.Money -= (int)skin["goldprice"];
            u.Skins = u.Skins.Append(skinId).OrderBy(s => s).ToArray();
            return true;
        }

        /// <summary>
        /// Moves to the next rank whose requiredExp the experience reaches, once the current rank
        /// is open, so that each rank's reward is opened in turn.
        /// </summary>
        private void UpdateRank()
        {
            UserRecord u = _user;
            while (u.Ranks[u.CurrentRank].IsOpen && u.CurrentRank + 1 < _ranks.Count && u.Exp >= (int)_ranks[u.CurrentRank + 1]["requiredExp"])
            {
                u.CurrentRank++;
            }
        }

        /// <summary>
        /// Opens the current rank once and gives its reward: gold, a weapon, a skin (-1 = none).
        /// </summary>
        private void OpenRank()
        {
            UserRecord u = _user;
            if (u.Ranks[u.CurrentRank].IsOpen)
            {
                return;
            }
            u.Ranks[u.CurrentRank].IsOpen = true;
            JsonNode rank = _ranks[u.CurrentRank];
            u.Money += (int)rank["goldReward"];
            int weaponId = (int)rank["weaponIdReward"];
            if (weaponId >= 0 && u.WeaponsInventory[weaponId] < 0)
            {
                u.WeaponsInventory[weaponId] = 0;
            }
            int skinId = (int)rank["skinReward"];
            if (skinId >= 0 && !u.Skins.Contains(skinId))
            {
                u.Skins = u.Skins.Append(skinId).OrderBy(s => s).ToArray();
            }
        }

        private string RankStatsJson()
        {
            return JsonSerializer.Serialize(new { currentRank = _user.CurrentRank, ranks = _user.Ranks, money = _user.Money, weaponsInventory = _user.WeaponsInventory }, UserRecord.Json);
        }

        private string TasksJson()
        {
            return JsonSerializer.Serialize(new { tasks = _user.Tasks, lastTaskUpdate = _user.LastTaskUpdate, money = _user.Money }, UserRecord.Json);
        }

        private string Cookie(string name)
        {
            WebSocketSharp.Net.Cookie cookie = Context.CookieCollection[name];
            // websocket-sharp sends an empty value as "".
            return cookie == null ? string.Empty : cookie.Value.Trim('"');
        }

        private static byte[] Utf8(string text)
        {
            return Encoding.UTF8.GetBytes(text);
        }
    }
}
