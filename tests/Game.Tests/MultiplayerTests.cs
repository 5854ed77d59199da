using System.Collections.Concurrent;
using System.Diagnostics;
using System.Text;
using Network;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using WebSocketSharp;
using WebSocketSharp.Server;
using UnityTools.Localization;
using Xunit;

namespace Game.Tests;

/// <summary>
/// The network battle as the Host joins it: the Host's scene builders, the game server stand-in
/// (main and battle service) on loopback ports, a new guest signed in to the menu, then
/// MainController.PlayMultiPlayer, RemoteServer's packets and the server's answers. A second
/// player is a raw websocket client that signs in and joins the same room.
/// </summary>
[Collection("Engine")]
public class MultiplayerTests : IDisposable
{
    private GameFlow _game;
    private Rival _rival;

    public void Dispose()
    {
        _rival?.Dispose();
        _game?.Dispose();
        GameServer.Program.Battle?.Stop();
        GameServer.Program.RoundTime = 0;
    }

    [Fact]
    public void PlayAsksTheServerAndOpensTheBattleOnItsMap()
    {
        SignIn();
        var menu = MainController.instance;
        menu.PlayButton.raycastTarget = false;
        // A rival in skin 1 is in the room already, on team 0.
        _rival = new Rival(_game.Port, "Rival", 1);
        _rival.Send(ProcedureType.SERVER_PLAYER_SPAWN, new byte[] { 0 });

        // While the server holds the user's record, (0,3) gets no answer: after the timeout the
        // alert and the play button come back.
        var user = GameServer.UserRecord.SignIn(DataManager.User.UID, "", "", null);
        lock (user)
        {
            menu.PlayMultiPlayer();
            Assert.True(GameFlow.Run(() => menu.PlayButton.raycastTarget, 10));
            Assert.Contains(Engine.ActiveComponents(typeof(Text)), t => ((Text)t).text == LanguageManager.Get("$mainmessage"));
        }

        // The late answer still takes the player in; the battle opens on map6, as CLIENT_CONNECT
        // names it, with the rival where it stands.
        Assert.True(Play(() => BattleController.localPlayer != null && BattleController.localPlayerIsEntered && BattleController.localPlayer.isSpawned, 30));
        Assert.Equal((int)Scenes.Arena, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal(user.BattleHash, BattleController.Room.Hash);
        Assert.Equal(6, ((MapSettings)Assert.Single(Engine.ActiveComponents(typeof(MapSettings)))).Id);
        Assert.Equal(6, BattleController.Map.Id);
        Assert.Equal(new Vector3(20, 0, 0), BattleController.localPlayer.transform.position);
        Assert.Equal(1, BattleController.localPlayer.TeamId);
        Assert.Equal("2000", BattleUI.instance.Money.text);
        var rival = (RemotePlayer)Assert.Single(Engine.ActiveComponents(typeof(RemotePlayer)));
        Assert.Equal("Rival", rival.Nick);
        Assert.Equal(0, rival.TeamId);
        Assert.Equal(1, rival.skinId);
        Assert.Equal(new Vector3(-20, 0, 0), rival.transform.position);
    }

    [Fact]
    public void InBattleMovesShootsAndMeetsARemotePlayer()
    {
        SignIn();
        EnterBattle();
        var ui = BattleUI.instance;
        var me = BattleController.localPlayer;

        // The rival joins team 1, spawns and steps in front of the player; it shows as a remote
        // player that moves there.
        _rival = new Rival(_game.Port, "Rival");
        _rival.Send(ProcedureType.SERVER_PLAYER_SPAWN, new byte[] { 0 });
        Thread.Sleep(150);
        _rival.Move(-12, 0.2f);
        RemotePlayer rival = null;
        Assert.True(Play(() => (rival = Engine.ActiveComponents(typeof(RemotePlayer)).Cast<RemotePlayer>().FirstOrDefault()) != null
            && Vector3.Distance(rival.transform.position, new Vector3(-12, 0.2f)) < 0.3f, 10));
        Assert.Equal("Rival", rival.Nick);
        Assert.Equal(1, rival.TeamId);
        Assert.Equal("2/20", ui.InRoomLabel.text);

        // Aim right (the swipe rotator), moving right takes the money at (-17, 0): +50.
        ui.Dir.OnChange(Vector2.right);
        Assert.True(Play(() => ui.Money.text == "2050", 5, () => ui.MoveJoystick.OnChange(new Vector2(100, 0))));
        Assert.True(me.transform.position.x > -18.5f);
        // Back off the money's spot (it comes again after 5 s) and aim at the rival again.
        Assert.True(Play(() => me.transform.position.x < -19.5f, 2, () => ui.MoveJoystick.OnChange(new Vector2(-100, 0))));
        ui.MoveJoystick.OnChange(Vector2.zero);
        ui.Dir.OnChange(Vector2.right);

        // Fire (the fire button's handler) at the rival until the server counts the kill: kill
        // bar, kill money, kill feed.
        PlayerController.OnChangeFire(true);
        Assert.True(Play(() => ui.KillsCount[0].text == "1", 10));
        PlayerController.OnChangeFire(false);
        Assert.Equal(1, me.Kills);
        Assert.Equal(1, rival.Deaths);
        Assert.Equal("2450", ui.Money.text);
        Assert.True(_rival.Pushes(ProcedureType.SERVER_USER_KILL_INFO).Any());

        // Reload refills the magazine after the weapon's ReloadTime.
        int ammo = me.Weapon.ActualStats().Ammo;
        ui.ClickWeaponReload();
        Assert.True(Play(() => ui.AmmoCount.text == ammo + "/" + ammo && !me.inReload, 5));

        // Emoji goes to the server and back over the player; the rival sees it too.
        BattleController.SendUserEmoji(2);
        Assert.True(Play(() => _rival.Pushes(ProcedureType.SERVER_USER_EMOJI).Any(), 5));
        Assert.Equal(me.Id, BitConverter.ToInt32(_rival.Pushes(ProcedureType.SERVER_USER_EMOJI).First(), 4));

        // Battle shop near the own respawn point: upgrade the pistol (UpgradePrice 500), buy the
        // first weapon of group 1 (the sawed-off, MoneyPrice 0); the server answers with the ids.
        Assert.True(Play(() => ui.ShopButton.gameObject.activeSelf, 5));
        ui.ClickOpenShop();
        Assert.True(Play(() => ui.Shop.gameObject.activeSelf, 5));
        ui.Shop.CardClickBuy(ui.Shop.Cards[0]);
        Assert.True(Play(() => DataManager.User.WeaponsInventory[1] == 1 && ui.Money.text == "1950", 5));
        ui.Shop.CardClickBuy(ui.Shop.Cards[1]);
        Assert.True(Play(() => ui.Shop.GetWeaponBuyStatus(1) == 9, 5));
        ui.Shop.ClickSpawn();
        Assert.Equal(9, me.Weapon.Id);

        // Killed by the rival: the respawn shop shows; spawning brings the player back at full health.
        _rival.Send(ProcedureType.SERVER_PLAYER_SPAWN, new byte[] { 0 });
        Thread.Sleep(150);
        _rival.Move(me.transform.position.x + 3, me.transform.position.y, -1, 0);
        for (int i = 0; i < 12; i++) _rival.Send(ProcedureType.CLIENT_PLAYER_SHOOT, new byte[0]);
        Assert.True(Play(() => me.Deaths == 1 && ui.Shop.gameObject.activeSelf, 10));
        ui.Shop.ClickSpawn();
        Assert.True(Play(() => me.isSpawned && me.Health == 100 && !ui.Shop.gameObject.activeSelf, 5));
        Assert.Equal(9, me.Weapon.Id);
    }

    [Fact]
    public void APlayerJoiningBeforeTheClientEntersIsSeen()
    {
        SignIn();
        // The rival joins and spawns after CLIENT_CONNECT, in the second before BattleStart while
        // the client drops syncs.
        MainController.instance.PlayMultiPlayer();
        Assert.True(Play(() => BattleController.localPlayer != null, 30));
        Assert.False(BattleController.localPlayerIsEntered);
        _rival = new Rival(_game.Port, "Rival");
        _rival.Send(ProcedureType.SERVER_PLAYER_SPAWN, new byte[] { 0 });
        Assert.True(Play(() => BattleController.localPlayerIsEntered && Engine.ActiveComponents(typeof(RemotePlayer)).Count == 1, 10));
        Assert.Equal("2/20", BattleUI.instance.InRoomLabel.text);
    }

    [Fact]
    public void ExchangedMoneyPaysInTheRoom()
    {
        SignIn();
        EnterBattle();
        var ui = BattleUI.instance;
        Assert.True(Play(() => ui.ShopButton.gameObject.activeSelf, 5));
        ui.ClickOpenShop();
        Assert.True(Play(() => ui.Shop.gameObject.activeSelf, 5));

        // 10 gold for 1000 money: the room's 3000 pays both upgrades of the pistol and of the
        // sawed-off (500 and 1000 each; the sawed-off is bought first, for 0).
        ui.ClickExchange();
        Assert.True(Play(() => ui.Money.text == "3000" && GameFlow.Record().Money == 490, 5));
        ui.Shop.CardClickBuy(ui.Shop.Cards[0]);
        Assert.True(Play(() => DataManager.User.WeaponsInventory[1] == 1, 5));
        ui.Shop.CardClickBuy(ui.Shop.Cards[0]);
        Assert.True(Play(() => DataManager.User.WeaponsInventory[1] == 2, 5));
        ui.Shop.CardClickBuy(ui.Shop.Cards[1]);
        Assert.True(Play(() => ui.Shop.GetWeaponBuyStatus(1) == 9, 5));
        ui.Shop.CardClickBuy(ui.Shop.Cards[1]);
        Assert.True(Play(() => DataManager.User.WeaponsInventory[9] == 1, 5));
        ui.Shop.CardClickBuy(ui.Shop.Cards[1]);
        Assert.True(Play(() => DataManager.User.WeaponsInventory[9] == 2, 5));
        Assert.Equal("0", ui.Money.text);
    }

    [Fact]
    public void RoundEndShowsTheTableAndTheRewardThenLeaves()
    {
        SignIn(4);
        EnterBattle();
        var ui = BattleUI.instance;
        int money = int.Parse(ui.Money.text);

        // At the round time SERVER_END_BATTLE: the end table from its JSON; the reward push adds money.
        Assert.True(Play(() => ui.EndWin.gameObject.activeSelf, 10));
        Assert.Equal(DataManager.User.DisplayName, Assert.Single(Engine.ActiveComponents(typeof(EndTableLine)).Cast<EndTableLine>()).Nick.text);
        Assert.Equal("0", ui.EndWin.CurrKills.text);
        Assert.Equal((money + 10).ToString(), ui.Money.text);
        var user = GameServer.UserRecord.SignIn(DataManager.User.UID, "", "", null);
        Assert.Contains("\"uid\":\"" + user.Uid + "\"", user.LastBattle);

        // The main service's battle result request answers with the same result.
        bool answered = false;
        SWGateway.Main.Send((byte)StatePackageType.START, (byte)ProcedureType.SERVER_END_BATTLE_REWARD, BitConverter.GetBytes(BattleController.Room.Id),
            bb => answered = Encoding.UTF8.GetString(bb) == user.LastBattle);
        Assert.True(Play(() => answered, 5));

        // Leaving goes back to the menu.
        ui.EndWin.Click(false);
        Assert.True(GameFlow.Run(() => SceneManager.GetActiveScene().buildIndex == (int)Scenes.Main && MainController.instance != null
            && Engine.ActiveComponents(typeof(BattleSplash)).Count == 0, 30));
    }

    [Fact]
    public void BadConnectionShowsItsMarksAndClosedSocketsLeave()
    {
        SignIn();
        EnterBattle();
        var ui = BattleUI.instance;

        // No sync while the room is held: past LatencyMaxTime (3 s) the mark, past
        // DisconnectMaxTime (10 s) the exit button.
        lock (GameServer.BattleRoom.Current)
        {
            GameFlow.Run(() => false, 0.2);
            for (int i = 0; i < 8 && !ui.BadConnection.gameObject.activeSelf; i++) Engine.Frame(0.5f);
            Assert.True(ui.BadConnection.gameObject.activeSelf);
            Assert.False(ui.ExitButton.gameObject.activeSelf);
            for (int i = 0; i < 16; i++) Engine.Frame(0.5f);
            Assert.True(ui.ExitButton.gameObject.activeSelf);
        }

        // The battle socket closes: back to the menu.
        GameServer.Program.Battle.Stop();
        Assert.True(Play(() => SceneManager.GetActiveScene().buildIndex == (int)Scenes.Main && MainController.instance != null
            && Engine.ActiveComponents(typeof(BattleSplash)).Count == 0, 30));

        // In a new battle the main socket closes: to the sign-in scene.
        GameServer.Program.Battle.Start();
        EnterBattle();
        _game.Server.Stop();
        Assert.True(Play(() => SceneManager.GetActiveScene().buildIndex == (int)Scenes.Authorisation, 10));
    }

    /// <summary>A new server (roundTime seconds a battle, 0 = the map's) and a new guest in the menu.</summary>
    private void SignIn(int roundTime = 0)
    {
        GameServer.Program.RoundTime = roundTime;
        _game = new GameFlow();
        _game.SignInToMenu();
    }

    /// <summary>From the menu into the battle until the server has spawned the player.</summary>
    private static void EnterBattle()
    {
        MainController.instance.PlayMultiPlayer();
        Assert.True(Play(() => BattleController.localPlayer != null && BattleController.localPlayerIsEntered && BattleController.localPlayer.isSpawned
            && Engine.ActiveComponents(typeof(BattleSplash)).Count == 0, 30));
    }

    /// <summary>
    /// Frames at 60 a second of real time (the battle's clocks are the server's), each after
    /// everyFrame, until done() or the timeout in seconds.
    /// </summary>
    private static bool Play(Func<bool> done, double seconds, Action everyFrame = null)
    {
        var clock = Stopwatch.StartNew();
        double next = 0;
        while (!done())
        {
            if (clock.Elapsed.TotalSeconds > seconds) return false;
            everyFrame?.Invoke();
            Engine.Frame();
            next += 1.0 / 60;
            double ahead = next - clock.Elapsed.TotalSeconds;
            if (ahead > 0) Thread.Sleep(TimeSpan.FromSeconds(ahead));
        }
        return true;
    }

    /// <summary>
    /// A second player: signs in on the main service, asks (0,3) and joins the battle room with
    /// the hash, keeping the server's pushes.
    /// </summary>
    private sealed class Rival : IDisposable
    {
        private readonly WebSocket _main;
        private readonly WebSocket _battle;
        private readonly ConcurrentQueue<byte[]> _pushes = new ConcurrentQueue<byte[]>();

        public Rival(int port, string nick, int skin = 0)
        {
            var replies = new BlockingCollection<byte[]>();
            _main = new WebSocket("ws://127.0.0.1:" + port + "/");
            _main.SetCookie(new WebSocketSharp.Net.Cookie("uid", "") { HttpOnly = true });
            _main.SetCookie(new WebSocketSharp.Net.Cookie("nick", nick) { HttpOnly = true });
            _main.OnMessage += (s, e) => replies.Add(e.RawData);
            _main.Connect();
            // websocket-sharp's server hands a message that comes while it is still opening to
            // BeginInvoke, which .NET lacks; give it a moment.
            Thread.Sleep(50);
            byte[] Ask(byte target, byte method, byte id, byte[] data)
            {
                _main.Send(new byte[] { target, method, id, 0, 0, 0, 0, 0 }.Concat(data).ToArray());
                Assert.True(replies.TryTake(out var reply, 5000));
                return reply;
            }
            Ask(0, 1, 1, new byte[0]);
            if (skin > 0)
            {
                // Buys the skin (1,11) and wears it (1,4, no reply).
                Ask(1, 11, 2, BitConverter.GetBytes(skin));
                _main.Send(new byte[] { 1, 4, 0, 0, 0, 0, 0, 0 }.Concat(BitConverter.GetBytes(skin)).ToArray());
            }
            byte[] battle = Ask(0, 3, 3, new byte[0]);
            int battlePort = BitConverter.ToInt32(battle, 8);
            string hash = Encoding.UTF8.GetString(battle, 13, battle[12]);
            _battle = new WebSocket("ws://127.0.0.1:" + battlePort + "/");
            _battle.SetCookie(new WebSocketSharp.Net.Cookie("hash", hash) { HttpOnly = true });
            _battle.OnMessage += (s, e) => _pushes.Enqueue(e.RawData);
            _battle.Connect();
            Assert.True(SpinWait.SpinUntil(() => Pushes(ProcedureType.CLIENT_CONNECT).Any(), 5000));
        }

        /// <summary>The payloads of the pushes with that code so far.</summary>
        public IEnumerable<byte[]> Pushes(ProcedureType code)
        {
            return _pushes.Where(p => p[1] == (byte)code && BitConverter.ToInt32(p, 2) <= 0).Select(p => p.Skip(8).ToArray()).ToList();
        }

        public void Move(float x, float y, float dirX = 1, float dirY = 0)
        {
            Send(ProcedureType.CLIENT_MOVE, new[] { x, y, dirX, dirY }.SelectMany(BitConverter.GetBytes).ToArray());
        }

        public void Send(ProcedureType code, byte[] data)
        {
            _battle.Send(new byte[] { (byte)StatePackageType.START, (byte)code, 0, 0, 0, 0, 0, 0 }.Concat(data).ToArray());
        }

        public void Dispose()
        {
            _battle.Close();
            _main.Close();
        }
    }
}
