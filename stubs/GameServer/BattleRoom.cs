// Stand-in for the game's battle server: the one room that the connected players share (jobs.md 3.3).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using Network;

namespace GameServer
{
    /// <summary>
    /// One room on the first map of data/maps.json, teams 0 and 1 taken in turn. The server keeps
    /// each player's position from CLIENT_MOVE, pushes a SYNC every SyncPeriod ms, decides hits by
    /// a ray against the other team's players within the weapon's Range, spawns a money item and a
    /// medpack near each team's respawn point, and at the round's end pushes the reward and
    /// SERVER_END_BATTLE, stores the result in each UserRecord and makes way for a new room.
    /// All numbers are little-endian, as BitConverter writes them on the client.
    /// </summary>
    public class BattleRoom
    {
        public class Player
        {
            public BattleRoom Room;
            public UserRecord User;
            public Action<byte, int, byte[]> Send;
            public int Id;
            public int Team;
            public float X, Y, DirX = 1, DirY, VelX, VelY;
            public float LastMove;
            public bool Alive;
            public int Health;
            public int WeaponId;
            public int Kills, Deaths;
            public float LastKill;
            public int Money;
            public bool MoveAnswered;
            /// <summary>Upgrade level by weapon id, a copy of the user's weaponsInventory (below 0 = not owned).</summary>
            public int[] Levels;
            /// <summary>The weapon bought in each shop group, -1 = none.</summary>
            public int[] GroupWeapon;
            /// <summary>Set by the first spawn request, which the client sends as it enters (BattleStart).</summary>
            public bool Entered;
            /// <summary>
            /// The players who joined after its CLIENT_CONNECT and those who respawned (each once), for its next
            /// sync; the client drops syncs until it has entered, so they stay until then.
            /// </summary>
            public List<Player> NewPlayers = new List<Player>(), Respawns = new List<Player>();
        }

        private class Item
        {
            public int Id;
            public byte Type;
            public float X, Y;
            public float SpawnAt;
        }

        public const int KillCost = 400;
        public const int MoneyPickUp = 50;
        public const int StartMoney = 2000;
        public const int SyncPeriod = 100;
        private const float PickRange = 1f;
        private const float HitRadius = 0.6f;
        private const float ItemRespawnTime = 5f;
        private const float ItemDistance = 3f;
        private const int AlertTime = 30;
        private const float JoinDelay = 0.05f;

        /// <summary>Round length in seconds; 0 = the map's RoundTime.</summary>
        public static int RoundTime;

        private static JsonNode _map;
        private static Dictionary<int, JsonNode> _weapons;
        private static BattleRoom _current;
        private static byte _lastRoomId;

        public readonly byte Id;
        private readonly int _mapId;
        private readonly float _mapRoundTime;
        private readonly float _clockStart;
        private readonly float[][] _respawnPoints;
        private readonly Stopwatch _clock = Stopwatch.StartNew();
        private readonly List<Player> _players = new List<Player>();
        private readonly List<Item> _items = new List<Item>();
        private readonly List<Player> _joining = new List<Player>();
        private readonly List<byte[]> _shots = new List<byte[]>();
        private readonly int[] _teamKills = new int[2];
        private readonly Timer _timer;
        private int _lastPlayerId;
        private bool _alertSent;
        private bool _ended;

        public static void Load(string dataFolder, int roundTime)
        {
            RoundTime = roundTime;
            _map = JsonNode.Parse(File.ReadAllText(Path.Combine(dataFolder, "maps.json")))[0];
            _weapons = JsonNode.Parse(File.ReadAllText(Path.Combine(dataFolder, "weapons.json"))).AsArray().ToDictionary(w => (int)w["Id"]);
            lock (typeof(BattleRoom))
            {
                if (_current != null)
                {
                    _current._ended = true;
                    _current._timer.Dispose();
                    _current = null;
                }
            }
        }

        private BattleRoom()
        {
            Id = ++_lastRoomId;
            _mapId = (int)_map["Id"];
            _mapRoundTime = (int)_map["RoundTime"];
            // The client counts TimeLeft as the map's RoundTime less the server time, so a shorter
            // round starts the clock that much later.
            _clockStart = _mapRoundTime - (RoundTime > 0 ? RoundTime : _mapRoundTime);
            _respawnPoints = _map["RespawnPoints"].AsArray().Select(p => new[] { (float)p["X"], (float)p["Y"] }).ToArray();
            float cx = _respawnPoints.Average(p => p[0]), cy = _respawnPoints.Average(p => p[1]);
            foreach (float[] p in _respawnPoints.Take(2))
            {
                // Money on the way to the map's middle, a medpack to the side.
                float dx = cx - p[0], dy = cy - p[1];
                float length = (float)Math.Sqrt(dx * dx + dy * dy);
                dx = length > 0 ? dx / length : 1;
                dy = length > 0 ? dy / length : 0;
                _items.Add(new Item { Id = _items.Count + 1, Type = (byte)BattleItemType.money, X = p[0] + dx * ItemDistance, Y = p[1] + dy * ItemDistance });
                _items.Add(new Item { Id = _items.Count + 1, Type = (byte)BattleItemType.medpack, X = p[0] - dy * ItemDistance, Y = p[1] + dx * ItemDistance });
            }
            _timer = new Timer(_ => Tick(), null, SyncPeriod, SyncPeriod);
        }

        /// <summary>The room that players join now, or null.</summary>
        public static BattleRoom Current
        {
            get { lock (typeof(BattleRoom)) { return _current; } }
        }

        /// <summary>Seconds on the clock that the client shares through CLIENT_CONNECT.</summary>
        private float Now
        {
            get { return _clockStart + (float)_clock.Elapsed.TotalSeconds; }
        }

        /// <summary>
        /// Adds the user to the room (a new room when there is none); the next tick pushes CLIENT_CONNECT to it.
        /// </summary>
        public static Player Join(UserRecord user, Action<byte, int, byte[]> send)
        {
            BattleRoom room;
            lock (typeof(BattleRoom))
            {
                if (_current == null)
                {
                    _current = new BattleRoom();
                }
                room = _current;
            }
            lock (room)
            {
                var player = new Player
                {
                    Room = room,
                    User = user,
                    Send = send,
                    Id = ++room._lastPlayerId,
                    Team = room._players.Concat(room._joining).Count(p => p.Team == 0) > room._players.Concat(room._joining).Count(p => p.Team == 1) ? 1 : 0,
                    Money = StartMoney,
                    Levels = (int[])user.WeaponsInventory.Clone(),
                    GroupWeapon = new[] { user.WeaponUpgradeLegend[0][0], -1, -1, -1 }
                };
                player.WeaponId = player.GroupWeapon[0];
                player.X = room._respawnPoints[player.Team][0];
                player.Y = room._respawnPoints[player.Team][1];
                player.LastMove = room.Now;
                room._joining.Add(player);
                Console.WriteLine("battle: room " + room.Id + " player " + player.Id + " " + user.Name + " team " + player.Team);
                return player;
            }
        }

        /// <summary>
        /// Adds money to the user's player in the current room, when the user is in it: the
        /// gold that the main service's (0,7) took buys it.
        /// </summary>
        public static void Exchange(UserRecord user, int money)
        {
            BattleRoom room = Current;
            if (room == null)
            {
                return;
            }
            lock (room)
            {
                foreach (Player p in room._players.Where(p => p.User == user))
                {
                    p.Money += money;
                }
            }
        }

        public void Leave(Player player)
        {
            lock (this)
            {
                _joining.Remove(player);
                foreach (Player p in _players)
                {
                    p.NewPlayers.Remove(player);
                    p.Respawns.Remove(player);
                }
                if (_players.Remove(player))
                {
                    Push(ProcedureType.SERVER_PLAYER_OUT, w => w.Write(player.Id));
                }
            }
        }

        /// <summary>
        /// One packet from a player: the reply's payload goes back with its packet id.
        /// </summary>
        public void Receive(Player p, byte method, int packetId, byte[] data)
        {
            lock (this)
            {
                if (_ended)
                {
                    return;
                }
                byte[] reply = Answer(p, (ProcedureType)method, packetId, data);
                if (reply != null && packetId > 0)
                {
                    p.Send(method, packetId, reply);
                }
            }
        }

        private byte[] Answer(Player p, ProcedureType method, int packetId, byte[] data)
        {
            switch (method)
            {
                case ProcedureType.CLIENT_SERVER_UPDATE_WORLD:
                    return data;
                case ProcedureType.CLIENT_SERVER_SYNC:
                    return null;
                case ProcedureType.CLIENT_MOVE:
                    Move(p, BitConverter.ToSingle(data, 0), BitConverter.ToSingle(data, 4), BitConverter.ToSingle(data, 8), BitConverter.ToSingle(data, 12));
                    // The client reads one packet a frame and sends a move every frame, so only
                    // the first move after each sync is answered.
                    if (p.MoveAnswered)
                    {
                        return null;
                    }
                    p.MoveAnswered = true;
                    return Floats(p.X, p.Y, p.DirX, p.DirY);
                case ProcedureType.CLIENT_PLAYER_SHOOT:
                    Shoot(p);
                    return null;
                case ProcedureType.CLIENT_RELOAD_WEAPON:
                    return null;
                case ProcedureType.SERVER_PLAYER_SPAWN:
                    p.Entered = true;
                    Spawn(p, data[0]);
                    return null;
                case ProcedureType.CLIENT_SERVER_SHOP_STATE:
                    bool accepted = data[0] == 0 || p.Alive;
                    if (accepted)
                    {
                        Push(ProcedureType.SERVER_PLAYER_SHOP, w => { w.Write(p.Id); w.Write((int)data[0]); }, p);
                    }
                    return new[] { (byte)(accepted ? 1 : 0) };
                case ProcedureType.CLIENT_BUY_WEAPON:
                    return Weapon(p, data[0], data.Length > 1 ? data[1] : -1);
                case ProcedureType.CLIENT_UPGRADE_WEAPON:
                    return Upgrade(p, data[1]);
                case ProcedureType.CLIENT_USER_EMOJI:
                    Push(ProcedureType.SERVER_USER_EMOJI, w => { w.Write(p.Id); w.Write(BitConverter.ToInt32(data, 0)); });
                    return null;
            }
            Console.WriteLine("battle: unknown command " + method);
            return null;
        }

        private void Move(Player p, float x, float y, float dirX, float dirY)
        {
            if (!p.Alive)
            {
                return;
            }
            float now = Now, dt = now - p.LastMove;
            p.VelX = dt > 0 && dt < 1 ? (x - p.X) / dt : 0;
            p.VelY = dt > 0 && dt < 1 ? (y - p.Y) / dt : 0;
            p.X = x;
            p.Y = y;
            p.DirX = dirX;
            p.DirY = dirY;
            p.LastMove = now;
        }

        /// <summary>
        /// Respawns at the team's point with the weapon bought in the group (the first of the
        /// legend when none).
        /// </summary>
        private void Spawn(Player p, int group)
        {
            if (p.Alive || group >= p.GroupWeapon.Length)
            {
                return;
            }
            p.WeaponId = p.GroupWeapon[group] >= 0 ? p.GroupWeapon[group] : p.User.WeaponUpgradeLegend[group][0];
            p.X = _respawnPoints[p.Team][0];
            p.Y = _respawnPoints[p.Team][1];
            p.VelX = p.VelY = 0;
            p.Health = 100;
            p.Alive = true;
            foreach (Player o in _players.Where(o => !o.Respawns.Contains(p)))
            {
                o.Respawns.Add(p);
            }
        }

        /// <summary>
        /// [group] buys the next weapon of the group's legend for its MoneyPrice; [group, id]
        /// takes the weapon bought in that group. The reply is the weapon id; a refusal has none.
        /// </summary>
        private byte[] Weapon(Player p, int group, int weaponId)
        {
            int[] legend = p.User.WeaponUpgradeLegend[group];
            if (weaponId < 0)
            {
                int at = Array.IndexOf(legend, p.GroupWeapon[group]) + 1;
                if (at >= legend.Length || p.Levels[legend[at]] < 0 || p.Money < Stats(legend[at], p)["MoneyPrice"].GetValue<int>())
                {
                    return null;
                }
                weaponId = legend[at];
                p.Money -= Stats(weaponId, p)["MoneyPrice"].GetValue<int>();
                p.GroupWeapon[group] = weaponId;
            }
            else if (p.GroupWeapon[group] != weaponId)
            {
                return null;
            }
            p.WeaponId = weaponId;
            Push(ProcedureType.CLIENT_BUY_WEAPON, w => { w.Write(p.Id); w.Write(weaponId); }, p);
            return new[] { (byte)weaponId };
        }

        /// <summary>Raises the weapon's level by one for the next level's UpgradePrice.</summary>
        private byte[] Upgrade(Player p, int weaponId)
        {
            JsonNode weapon;
            if (!_weapons.TryGetValue(weaponId, out weapon) || p.Levels[weaponId] < 0 || p.Levels[weaponId] >= (int)weapon["UpgradesCount"] - 1)
            {
                return null;
            }
            int price = weapon["Stats"][p.Levels[weaponId] + 1]["UpgradePrice"].GetValue<int>();
            if (p.Money < price)
            {
                return null;
            }
            p.Money -= price;
            p.Levels[weaponId]++;
            return new[] { (byte)weaponId };
        }

        private JsonNode Stats(int weaponId, Player p)
        {
            return _weapons[weaponId]["Stats"][Math.Max(0, p.Levels[weaponId])];
        }

        /// <summary>
        /// Each pellet is a ray from the shooter along its direction, hitting the nearest living
        /// player of the other team within HitRadius of the ray and within Range.
        /// </summary>
        private void Shoot(Player p)
        {
            if (!p.Alive)
            {
                return;
            }
            JsonNode stats = Stats(p.WeaponId, p);
            float range = stats["Range"].GetValue<float>();
            int pellets = stats["Pellet"].GetValue<int>();
            float length = (float)Math.Sqrt(p.DirX * p.DirX + p.DirY * p.DirY);
            float dx = length > 0 ? p.DirX / length : 1, dy = length > 0 ? p.DirY / length : 0;
            var shots = new MemoryStream();
            var w = new BinaryWriter(shots);
            w.Write((byte)0);
            w.Write(p.Id);
            w.Write(Now);
            w.Write((byte)pellets);
            for (int i = 0; i < pellets; i++)
            {
                Player target = null;
                float best = range;
                foreach (Player o in _players.Where(o => o.Alive && o.Team != p.Team))
                {
                    float t = (o.X - p.X) * dx + (o.Y - p.Y) * dy;
                    float ox = o.X - p.X - dx * t, oy = o.Y - p.Y - dy * t;
                    if (t > 0 && t <= best && ox * ox + oy * oy <= HitRadius * HitRadius)
                    {
                        best = t;
                        target = o;
                    }
                }
                bool kill = false;
                if (target != null)
                {
                    target.Health -= stats["Damage"].GetValue<int>();
                    kill = target.Health <= 0;
                    if (kill)
                    {
                        Kill(p, target);
                    }
                }
                w.Write(target == null ? -1 : target.Id);
                w.Write(p.X + dx * best);
                w.Write(p.Y + dy * best);
                w.Write((byte)(kill ? 1 : 0));
            }
            _shots.Add(shots.ToArray());
        }

        private void Kill(Player killer, Player victim)
        {
            victim.Health = 0;
            victim.Alive = false;
            victim.Deaths++;
            killer.Kills++;
            killer.LastKill = Now;
            killer.Money += KillCost;
            _teamKills[killer.Team]++;
            Push(ProcedureType.SERVER_USER_KILL_INFO, w => { w.Write(killer.Id); w.Write(victim.Id); w.Write(0); });
        }

        /// <summary>
        /// Every SyncPeriod: item pickups and spawns, one SYNC to everyone, the alert before the
        /// end, and the end at the round time.
        /// </summary>
        private void Tick()
        {
            lock (this)
            {
                if (_ended)
                {
                    return;
                }
                float now = Now;
                // websocket-sharp's client hands a message that comes while it is still opening to
                // BeginInvoke, which .NET lacks, so CLIENT_CONNECT waits JoinDelay after the join.
                foreach (Player p in _joining.Where(p => now - p.LastMove >= JoinDelay).ToList())
                {
                    p.Send((byte)ProcedureType.CLIENT_CONNECT, 0, ConnectPacket(p));
                    _joining.Remove(p);
                    foreach (Player o in _players)
                    {
                        o.NewPlayers.Add(p);
                    }
                    _players.Add(p);
                }
                Items(now);
                foreach (Player p in _players)
                {
                    p.MoveAnswered = false;
                    p.Send((byte)ProcedureType.CLIENT_SERVER_SYNC, 0, SyncPacket(now, p));
                    if (p.Entered)
                    {
                        p.NewPlayers.Clear();
                        p.Respawns.Clear();
                    }
                }
                _shots.Clear();
                int left = (int)Math.Ceiling(_mapRoundTime - now);
                if (!_alertSent && left <= AlertTime && _players.Count > 0)
                {
                    _alertSent = true;
                    // u8 code 1 ($servicemsg1, the battle ends in {0} seconds), i32 seconds; no time.
                    byte[] message = new[] { (byte)1 }.Concat(BitConverter.GetBytes(left)).ToArray();
                    foreach (Player p in _players)
                    {
                        p.Send((byte)ProcedureType.SERVER_MESSAGE, 0, message);
                    }
                }
                if (now >= _mapRoundTime || _teamKills.Max() >= (int)_map["MaxKills"])
                {
                    End();
                }
            }
        }

        private void Items(float now)
        {
            foreach (Item item in _items)
            {
                if (item.SpawnAt > 0 && now >= item.SpawnAt)
                {
                    item.SpawnAt = 0;
                    Push(ProcedureType.SERVER_ITEM_SPAWN, w => { w.Write(item.Id); w.Write(item.X); w.Write(item.Y); w.Write(item.Type); });
                }
                if (item.SpawnAt > 0)
                {
                    continue;
                }
                Player p = _players.FirstOrDefault(o => o.Alive && (o.X - item.X) * (o.X - item.X) + (o.Y - item.Y) * (o.Y - item.Y) <= PickRange * PickRange);
                if (p == null)
                {
                    continue;
                }
                if (item.Type == (byte)BattleItemType.money)
                {
                    p.Money += MoneyPickUp;
                }
                else
                {
                    p.Health = 100;
                }
                item.SpawnAt = now + ItemRespawnTime;
                Push(ProcedureType.SERVER_ITEM_PICKUP, w => { w.Write(item.Id); w.Write(item.Type); w.Write(p.Id); });
            }
        }

        /// <summary>
        /// Pushes the reward (the gold that the end table shows) and SERVER_END_BATTLE to each
        /// player, keeps the result as each user's LastBattle and credits the user's record.
        /// </summary>
        private void End()
        {
            _ended = true;
            _timer.Dispose();
            lock (typeof(BattleRoom))
            {
                if (_current == this)
                {
                    _current = null;
                }
            }
            int winTeam = _teamKills[0] > _teamKills[1] ? 0 : _teamKills[1] > _teamKills[0] ? 1 : -1;
            string json = JsonSerializer.Serialize(new
            {
                team0 = _teamKills[0],
                team1 = _teamKills[1],
                winTeam,
                players = _players.Select(p => new
                {
                    uid = p.User.Uid,
                    name = p.User.Name,
                    kills = p.Kills,
                    deaths = p.Deaths,
                    lastKills = p.LastKill,
                    battleExp = Exp(p, winTeam),
                    team = p.Team,
                    goldReward = Gold(p, winTeam)
                }).ToArray()
            }, UserRecord.Json);
            byte[] result = Encoding.UTF8.GetBytes(json);
            foreach (Player p in _players)
            {
                lock (p.User)
                {
                    UserRecord u = p.User;
                    u.LastBattle = json;
                    u.Money += Gold(p, winTeam);
                    u.Exp += Exp(p, winTeam);
                    u.Kills += p.Kills;
                    u.Deaths += p.Deaths;
                    u.Maxkills = Math.Max(u.Maxkills, p.Kills);
                    if (winTeam >= 0)
                    {
                        u.Wins += p.Team == winTeam ? 1 : 0;
                        u.Loss += p.Team == winTeam ? 0 : 1;
                    }
                }
                p.Send((byte)ProcedureType.SERVER_END_BATTLE_REWARD, 0, Prefixed(w => w.Write(Gold(p, winTeam))));
                p.Send((byte)ProcedureType.SERVER_END_BATTLE, 0, Prefixed(w => w.Write(result)));
            }
            UserRecord.Save();
            Console.WriteLine("battle: room " + Id + " ended " + json);
        }

        private static int Gold(Player p, int winTeam)
        {
            return 10 + 5 * p.Kills + (p.Team == winTeam ? 20 : 0);
        }

        private static int Exp(Player p, int winTeam)
        {
            return 20 + 10 * p.Kills + (p.Team == winTeam ? 30 : 0);
        }

        /// <summary>
        /// f32 serverTime, u8 redKills, u8 blueKills, i32 killCost, i32 moneyPickUp, u8 mapId,
        /// i32 selfId, u8 selfTeam, i32 startMoney, u8 playerCount, u8 roomId, the other players,
        /// then u8 moneyCount, u8 medCount and the items on the map, money first.
        /// </summary>
        private byte[] ConnectPacket(Player self)
        {
            var stream = new MemoryStream();
            var w = new BinaryWriter(stream);
            w.Write(Now);
            w.Write((byte)_teamKills[0]);
            w.Write((byte)_teamKills[1]);
            w.Write(KillCost);
            w.Write(MoneyPickUp);
            w.Write((byte)_mapId);
            w.Write(self.Id);
            w.Write((byte)self.Team);
            w.Write(self.Money);
            w.Write((byte)_players.Count);
            w.Write(Id);
            foreach (Player p in _players)
            {
                w.Write(p.Id);
                w.Write(p.X);
                w.Write(p.Y);
                w.Write(p.X);
                w.Write(p.Y);
                w.Write(p.DirX);
                w.Write(p.DirY);
                w.Write((byte)p.Kills);
                w.Write((byte)p.Deaths);
                w.Write((byte)(p.Alive ? 1 : 0));
                w.Write((byte)p.User.SkinId);
                w.Write((byte)p.WeaponId);
                w.Write((byte)p.User.CurrentRank);
                w.Write((byte)p.Team);
                WriteName(w, p);
            }
            Item[] items = _items.Where(i => i.SpawnAt == 0).OrderBy(i => i.Type == (byte)BattleItemType.money ? 0 : 1).ToArray();
            w.Write((byte)items.Count(i => i.Type == (byte)BattleItemType.money));
            w.Write((byte)items.Count(i => i.Type != (byte)BattleItemType.money));
            foreach (Item item in items)
            {
                w.Write(item.Id);
                w.Write(item.X);
                w.Write(item.Y);
                w.Write(item.Type);
            }
            return stream.ToArray();
        }

        /// <summary>
        /// The sync for self: f32 time, u8 newPlayers, u8 respawns, u8 entries, u8 shotGroups, then
        /// each section. Every player in the room has an entry, a dead one with health 0: the client
        /// shows its respawn shop from the entries of its dead player.
        /// </summary>
        private byte[] SyncPacket(float now, Player self)
        {
            var stream = new MemoryStream();
            var w = new BinaryWriter(stream);
            w.Write(now);
            w.Write((byte)self.NewPlayers.Count);
            w.Write((byte)self.Respawns.Count);
            w.Write((byte)_players.Count);
            w.Write((byte)_shots.Count);
            foreach (Player p in self.NewPlayers)
            {
                w.Write(p.Id);
                w.Write((byte)p.User.SkinId);
                w.Write((byte)p.User.CurrentRank);
                w.Write((byte)p.Team);
                WriteName(w, p);
            }
            foreach (Player p in self.Respawns)
            {
                w.Write(p.Id);
                w.Write(p.X);
                w.Write(p.Y);
                w.Write(p.DirX);
                w.Write(p.DirY);
                w.Write((byte)p.WeaponId);
                w.Write((short)0);
            }
            foreach (Player p in _players)
            {
                w.Write(p.Id);
                w.Write(p.X);
                w.Write(p.Y);
                w.Write(p.DirX);
                w.Write(p.DirY);
                w.Write(p.VelX);
                w.Write(p.VelY);
                w.Write((short)(p.Alive ? p.Health : 0));
            }
            foreach (byte[] shot in _shots)
            {
                w.Write(shot);
            }
            return stream.ToArray();
        }

        private static void WriteName(BinaryWriter w, Player p)
        {
            byte[] name = Encoding.UTF8.GetBytes(p.User.Name ?? string.Empty).Take(255).ToArray();
            w.Write((byte)name.Length);
            w.Write(name);
        }

        /// <summary>f32 time, then what write adds.</summary>
        private byte[] Prefixed(Action<BinaryWriter> write)
        {
            var stream = new MemoryStream();
            var w = new BinaryWriter(stream);
            w.Write(Now);
            write(w);
            return stream.ToArray();
        }

        private static byte[] Floats(params float[] values)
        {
            return values.SelectMany(BitConverter.GetBytes).ToArray();
        }

        /// <summary>Pushes f32 time + what write adds to every player but except.</summary>
        private void Push(ProcedureType method, Action<BinaryWriter> write, Player except = null)
        {
            byte[] data = Prefixed(write);
            foreach (Player p in _players.Where(p => p != except))
            {
                p.Send((byte)method, 0, data);
            }
        }
    }
}
