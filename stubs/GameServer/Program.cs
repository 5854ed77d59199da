// Stand-in for the game's servers: starts the main service and the battle service on 127.0.0.1.
using System;
using System.IO;
using System.Net;
using System.Threading;
using WebSocketSharp.Server;

namespace GameServer
{
    /// <summary>
    /// Options: --port N (env GAMESERVER_PORT, default 7700), --battle-port N (env
    /// GAMESERVER_BATTLE_PORT, default 7701), --version-state N (env GAMESERVER_VERSION_STATE,
    /// 0 none, 1 soft update, 2 hard update; default 0), --round-time S (env GAMESERVER_ROUND_TIME,
    /// the battle's length in seconds; default 0, the map's RoundTime). Runs until Ctrl+C. The player
    /// records live in UsersFile.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// The battle's round in seconds for Start; 0 = the map's RoundTime.
        /// </summary>
        public static int RoundTime = Option(new string[0], "--round-time", "GAMESERVER_ROUND_TIME", 0);

        /// <summary>
        /// The player records' file, beside the game's PlayerPrefs: ~/.gamedata/server-users.json.
        /// </summary>
        public static readonly string UsersFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".gamedata", "server-users.json");

        /// <summary>
        /// The battle service that the last Start began; Start stops the one before.
        /// </summary>
        public static WebSocketServer Battle;

        public static int Main(string[] args)
        {
            int port = Option(args, "--port", "GAMESERVER_PORT", 7700);
            int battlePort = Option(args, "--battle-port", "GAMESERVER_BATTLE_PORT", 7701);
            int versionState = Option(args, "--version-state", "GAMESERVER_VERSION_STATE", 0);
            RoundTime = Option(args, "--round-time", "GAMESERVER_ROUND_TIME", 0);

            WebSocketServer main = Start(port, battlePort, versionState, UsersFile);
            Console.WriteLine("Game server stand-in: main service on ws://127.0.0.1:" + port + "/ (battle port " + battlePort + ")");

            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            stop.WaitOne();
            main.Stop();
            Battle.Stop();
            return 0;
        }

        /// <summary>
        /// Loads the data files and the player records of usersFile (null = in memory only) and
        /// starts the main service and the battle service (Battle); tests call this too.
        /// </summary>
        public static WebSocketServer Start(int port, int battlePort, int versionState, string usersFile = null)
        {
            UserRecord.Load(usersFile);
            MainService.Load(AppContext.BaseDirectory + "data", battlePort, versionState);
            BattleRoom.Load(AppContext.BaseDirectory + "data", RoundTime);
            if (Battle != null)
            {
                Battle.Stop();
            }
            Battle = new WebSocketServer(IPAddress.Loopback, battlePort);
            Battle.AddWebSocketService<BattleService>("/");
            Battle.KeepClean = false;
            Battle.Start();
            var server = new WebSocketServer(IPAddress.Loopback, port);
            server.AddWebSocketService<MainService>("/");
            server.KeepClean = false;
            server.Start();
            return server;
        }

        private static int Option(string[] args, string name, string env, int value)
        {
            int i = Array.IndexOf(args, name);
            if (i >= 0 && i + 1 < args.Length)
            {
                return int.Parse(args[i + 1]);
            }
            string text = Environment.GetEnvironmentVariable(env);
            return string.IsNullOrEmpty(text) ? value : int.Parse(text);
        }
    }
}
