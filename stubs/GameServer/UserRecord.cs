// Stand-in for the game server's player records: one record per player, kept in a JSON file that the server reads when it starts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

namespace GameServer
{
    /// <summary>
    /// The user JSON that (1,0) sends (jobs.md 4.2), field for field; names are written in
    /// camelCase. A new record is a copy of data/user.json with its own uid.
    /// </summary>
    public class UserRecord
    {
        public class RankFlag
        {
            public bool IsOpen;
        }

        public class DailyTask
        {
            public int Id;
            public bool IsFinished;
            public bool IsLooked;
            public int CurrentResult;
            public int Target;
            public int Reward;
        }

        public static readonly JsonSerializerOptions Json = new JsonSerializerOptions
        {
            IncludeFields = true,
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };

        /// <summary>
        /// lastTaskUpdate as ISO text, which DateTime.Parse reads in any culture.
        /// </summary>
        public const string TimeFormat = "yyyy-MM-ddTHH:mm:ss";

        private static readonly Dictionary<string, UserRecord> _byUid = new Dictionary<string, UserRecord>();
        private static readonly Dictionary<string, UserRecord> _bySocialId = new Dictionary<string, UserRecord>();
        private static string _file;
        private static string _written;

        /// <summary>
        /// The records file: the records, and the uid of each socialId.
        /// </summary>
        private class Records
        {
            public UserRecord[] Users;
            public Dictionary<string, string> SocialIds;
        }

        public string Uid;
        public string Name;
        public int NoAds;
        public int SkinId;
        public int Exp;
        public int Money;
        public int CurrentRank;
        public RankFlag[] Ranks;
        public int[] WeaponsInventory;
        public DailyTask[] Tasks;
        public string LastTaskUpdate;
        public int[] Skins;
        public int[][] WeaponUpgradeLegend;
        public int Kills;
        public int Deaths;
        public int Wins;
        public int Loss;
        public int Maxkills;
        public Dictionary<string, int> WeaponsUsed;
        public int Rate;

        /// <summary>
        /// The hash that (0,3) gave for the battle service.
        /// </summary>
        [JsonIgnore]
        public string BattleHash;

        /// <summary>
        /// The result JSON of the last battle, or null before the first one.
        /// </summary>
        [JsonIgnore]
        public string LastBattle;

        /// <summary>
        /// A platform sign-in (socialId not empty) finds its record by socialId, else a record is
        /// found by uid; with neither a new record is made from newUser (the user.json text), with
        /// the given uid or a new one when it is empty.
        /// </summary>
        public static UserRecord SignIn(string uid, string nick, string socialId, string newUser)
        {
            lock (_byUid)
            {
                UserRecord user;
                if (!string.IsNullOrEmpty(socialId) && _bySocialId.TryGetValue(socialId, out user))
                {
                    return user;
                }
                if (string.IsNullOrEmpty(uid) || !_byUid.TryGetValue(uid, out user))
                {
                    user = JsonSerializer.Deserialize<UserRecord>(newUser, Json);
                    user.Uid = string.IsNullOrEmpty(uid) ? Guid.NewGuid().ToString("N") : uid;
                    if (!string.IsNullOrEmpty(nick))
                    {
                        user.Name = nick;
                    }
                    user.LastTaskUpdate = DateTime.Now.ToString(TimeFormat);
                    _byUid.Add(user.Uid, user);
                }
                if (!string.IsNullOrEmpty(socialId))
                {
                    _bySocialId[socialId] = user;
                }
                return user;
            }
        }

        /// <summary>
        /// Forgets the records, then reads those of the file (null = in memory only); Save writes them there.
        /// </summary>
        public static void Load(string file)
        {
            lock (_byUid)
            {
                _file = file;
                _written = null;
                _byUid.Clear();
                _bySocialId.Clear();
                if (file == null || !File.Exists(file))
                {
                    return;
                }
                var records = JsonSerializer.Deserialize<Records>(File.ReadAllText(file), Json);
                foreach (UserRecord user in records.Users)
                {
                    _byUid.Add(user.Uid, user);
                }
                foreach (KeyValuePair<string, string> pair in records.SocialIds)
                {
                    _bySocialId.Add(pair.Key, _byUid[pair.Value]);
                }
            }
        }

        /// <summary>
        /// Writes the records to the file when they have changed since the last write; each record
        /// is read under its own lock, which the services hold while they change it.
        /// </summary>
        public static void Save()
        {
            lock (_byUid)
            {
                if (_file == null)
                {
                    return;
                }
                var users = new List<JsonNode>();
                foreach (UserRecord user in _byUid.Values)
                {
                    lock (user)
                    {
                        users.Add(JsonSerializer.SerializeToNode(user, Json));
                    }
                }
                string text = JsonSerializer.Serialize(new { Users = users, SocialIds = _bySocialId.ToDictionary(p => p.Key, p => p.Value.Uid) }, Json);
                if (text != _written)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(_file));
                    File.WriteAllText(_file + ".tmp", text);
                    File.Move(_file + ".tmp", _file, true);
                    _written = text;
                }
            }
        }

        /// <summary>
        /// The record whose BattleHash is hash, or null.
        /// </summary>
        public static UserRecord FindByBattleHash(string hash)
        {
            lock (_byUid)
            {
                return string.IsNullOrEmpty(hash) ? null : _byUid.Values.FirstOrDefault(u => u.BattleHash == hash);
            }
        }

        public string ToJson()
        {
            return JsonSerializer.Serialize(this, Json);
        }
    }
}
