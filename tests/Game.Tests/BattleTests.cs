using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityTools.Localization;
using Xunit;

namespace Game.Tests;

/// <summary>
/// The single-player battle as the Host joins it: a guest signed in to the menu plays on map6
/// against the room that runs in the game (LocalServer, LocalServerRoom) and its bots.
/// </summary>
[Collection("Engine")]
public class BattleTests : IDisposable
{
    private readonly GameFlow _game = new GameFlow();

    public void Dispose()
    {
        _game.Dispose();
    }

    [Fact]
    public void RoundSpawnsKillsAndEndsInTheTable()
    {
        var room = Enter();
        var me = BattleController.localPlayer;
        var ui = BattleUI.instance;

        // The player spawns on team 0 at its respawn point with 2000 money and a full pistol;
        // five bots make three a team.
        Assert.Equal(0, me.Id);
        Assert.Equal(0, me.TeamId);
        Assert.True(Vector2.Distance(me.transform.position, BattleController.Map.RespawnPoints[0].ToVector()) < 1.5f);
        Assert.Equal("2000", ui.Money.text);
        Assert.Equal("12/12", ui.AmmoCount.text);
        Assert.Equal("6/20", ui.InRoomLabel.text);
        Assert.Equal(new[] { 0, 0, 0, 1, 1, 1 }, room.serverState.users.Select(u => u.team).OrderBy(t => t));

        // An enemy with 10 health two units to the right: one pistol shot (10 damage) kills it.
        var enemy = room.serverState.users.First(u => u.team == 1);
        enemy.health = 10;
        PlayerController.SetAxisAndDirection(Vector2.zero, Vector2.right);
        for (int i = 0; i < 30 && enemy.isSpawned; i++)
        {
            enemy.position = (Vector2)me.transform.position + Vector2.right * 2;
            Engine.Frame();
            BattleController.SetFire(true);
        }
        BattleController.SetFire(false);
        Assert.False(enemy.isSpawned);
        Assert.Equal(1, me.Kills);
        Assert.Equal("1", ui.KillsCount[0].text);
        Assert.Equal("2400", ui.Money.text);
        Assert.Equal("11/12", ui.AmmoCount.text);

        // With the map's max kills at one, that kill ends the round. The end table shows all six,
        // most kills first, with the header of the player's team and the reward; the main server
        // answers the rank check.
        room.mapSettings.MaxKills = 1;
        Assert.True(GameFlow.Run(() => ui.EndWin.gameObject.activeSelf, 5));
        var lines = ui.EndWin.ListRoot.GetComponentsInChildren<EndTableLine>();
        Assert.Equal(6, lines.Length);
        var kills = lines.Select(l => int.Parse(l.Kills.text)).ToArray();
        Assert.Equal(kills.OrderByDescending(k => k), kills);
        Assert.Contains(lines, l => l.Nick.text == "Bob" && l.Kills.text == "1" && l.Teams[0].gameObject.activeSelf);
        int red = room.serverState.users.Where(u => u.team == 0).Sum(u => u.kills);
        int blue = room.serverState.users.Where(u => u.team == 1).Sum(u => u.kills);
        Assert.Equal(LanguageManager.Get((red > blue ? "$youwin" : "$youloss") + "0"), ui.EndWin.TopHeaders[0].text);
        Assert.Equal("0", ui.EndWin.CurrReward.text);
        Assert.False(BattleController.localPlayerIsEntered);

        // The fire button is let go at the end, however often the player spawned: a press fires nothing.
        var press = new PointerEventData(EventSystem.current);
        ui.Fire.OnPointerDown(press);
        Assert.False(PlayerController.instance.playerShoot);
        ui.Fire.OnPointerUp(press);

        // Back to the menu behind the interstitial.
        ui.EndWin.Click(false);
        Assert.True(GameFlow.Run(() => MainController.instance != null && MainController.instance.Money.text.Length > 0, 20));
    }

    [Fact]
    public void ShotsHurtDeathOpensTheShopItemsPayAndTheShopRefusesWithoutMoney()
    {
        var room = Enter();
        var me = BattleController.localPlayer;
        var ui = BattleUI.instance;
        var self = room.serverState.users[0];

        // The mobile joystick pushed to the right moves the player right and turns it that way.
        var stick = ui.MoveJoystick;
        var start = me.transform.position;
        var press = new PointerEventData(EventSystem.current) { position = (Vector2)stick.transform.position + new Vector2(80, 0) };
        stick.OnPointerDown(press);
        Engine.RunFor(0.5f);
        stick.OnPointerUp(press);
        Assert.True(me.transform.position.x > start.x + 1);
        Assert.Equal(Vector3.right, me.Direction);

        // A bot's shot takes the pistol's damage; the shot that empties health is a death, and two
        // seconds later the respawn shop opens with an interstitial, though another player died
        // meanwhile. The emoji shown before the death goes with it.
        var enemy = room.serverState.users.First(u => u.team == 1);
        enemy.position = (Vector2)me.transform.position + Vector2.right * 2;
        enemy.direction = Vector2.left;
        room.LocalPlayerShoot(enemy.id);
        Engine.Frame();
        Assert.Equal(90, me.Health);
        BattleUI.emojiPanel.ClickEmoji(0);
        Assert.True(me.Bubble.activeSelf);
        self.health = 5;
        var printed = GameFlow.Printed(() =>
        {
            room.LocalPlayerShoot(enemy.id);
            Engine.Frame();
            Assert.Equal(1, me.Deaths);
            Assert.False(ui.Shop.gameObject.activeSelf);
            Engine.RunFor(1.5f);
            room.serverState.users.First(u => !u.isMe && u != enemy && u.isSpawned).health = 0;
            Engine.RunFor(0.6f);
        });
        Assert.True(ui.Shop.gameObject.activeSelf);
        Assert.Contains("interstitial", printed);
        Assert.Contains("shown and closed", printed);
        Assert.Equal("1", ui.KillsCount[1].text);
        enemy.position = new Vector2(20, 10);

        // The shop's exchange trades the settings' gold cost for their money value.
        ui.ClickExchange();
        Assert.Equal("490", ui.ShopGold.text);
        Assert.Equal("3000", ui.Money.text);

        // Spawning from the shop brings the player back whole, with full ammo.
        ui.Shop.ClickSpawn();
        Engine.Frame();
        Assert.True(me.isSpawned);
        Assert.Equal(100, me.Health);
        Assert.Equal("12/12", ui.AmmoCount.text);
        Assert.False(me.Bubble.activeSelf);

        // Walking over money pays the room's pick-up money; over a medpack, health goes to 100.
        var money = room.serverState.items.First(i => i.type == BattleItemType.money);
        Assert.Equal("money", GameObject.Find("item" + money.id).GetComponent<SpriteRenderer>().sprite.name);
        BattleController.SendAxis(money.position, Vector2.right);
        Engine.Frame();
        Assert.Equal("3050", ui.Money.text);
        self.health = 40;
        var medpack = room.serverState.items.First(i => i.type == BattleItemType.medpack);
        BattleController.SendAxis(medpack.position, Vector2.right);
        Engine.RunFor(0.1f);
        Assert.Equal(100, me.Health);

        // Near its respawn point the shop opens; with 100 money the pistol's upgrade (500) and the
        // quick upgrade are refused.
        me.transform.position = BattleController.Map.RespawnPoints[0].ToVector();
        Engine.Frame();
        BattleUI.SetMoney(100);
        ui.ClickOpenShop();
        Assert.True(ui.Shop.gameObject.activeSelf);
        int level = DataManager.User.WeaponsInventory[1];
        ui.Shop.CardClickBuy(ui.Shop.Cards[0]);
        ui.ClickUpgradeWeapon();
        Assert.Equal(level, DataManager.User.WeaponsInventory[1]);
        Assert.Equal("100", ui.Money.text);
        Assert.False(ui.Upgrade.activeSelf);

        // The free SMG buys and its two upgrades take 1500; then its card has nothing left to sell
        // (cost -1), and its press changes neither money nor weapon.
        var smg = ui.Shop.Cards[2];
        ui.Shop.CardClickBuy(smg);
        BattleUI.SetMoney(1500);
        ui.ClickOpenShop();
        ui.Shop.CardClickBuy(smg);
        ui.Shop.CardClickBuy(smg);
        Assert.Equal(-1, smg.Cost);
        ui.Shop.CardClickBuy(smg);
        Assert.Equal("0", ui.Money.text);
        Assert.Equal("SMG", smg.Title.text);

        // The open shop holds the player: input read each frame moves it only after Spawn.
        GameConfig.InputSettings.SetInputListner(() => PlayerController.SetAxisAndDirection(Vector2.right, Vector2.right));
        var at = me.transform.position;
        Engine.RunFor(0.5f);
        Assert.Equal(at, me.transform.position);
        ui.Shop.ClickSpawn();
        Engine.RunFor(0.5f);
        GameConfig.InputSettings.SetInputListner(null);
        Assert.True(me.transform.position.x > at.x + 1);
    }

    [Fact]
    public void RoundEndedByTimePlaysAgainAndExitLeavesAfterTheQuery()
    {
        // The round's time runs out (its end moved to now) with the shop open; Play again passes the menu
        // into a new battle, out of the shop.
        var room = Enter();
        var ui = BattleUI.instance;
        ui.ClickOpenShop();
        room.roomTime = room.ServerTime;
        Assert.True(GameFlow.Run(() => ui.EndWin.gameObject.activeSelf, 5));
        ui.EndWin.Click(true);
        Assert.True(GameFlow.Run(() => BattleUI.instance != ui && SceneManager.GetActiveScene().buildIndex == (int)Scenes.Arena
            && BattleController.localPlayerIsSpawned && Engine.ActiveComponents(typeof(BattleSplash)).Count == 0, 30));
        Assert.False(BattleUI.inShop);

        // Exit asks first; its Yes leaves for the menu.
        BattleUI.instance.ClickExit();
        GameObject.Find("AlertQuery").GetComponentsInChildren<UnityEngine.UI.Button>().Single(b => b.name == "Button0").OnPointerClick(null);
        Assert.True(GameFlow.Run(() => MainController.instance != null && MainController.instance.Money.text.Length > 0, 20));
    }

    [Fact]
    public void FireLetGoOverAButtonStopsFiring()
    {
        // Keyboard and mouse: fire held with the pointer on the arena, then let go over a button.
        Enter();
        var pc = PlayerController.instance;
        pc.inputSettings = new MouseKeyboardInputSettings();
        pc.inputSettings.SetInputListner(pc.KeyboardAndMouseInput);
        Input.SetMousePosition(new Vector3(1000, 360));
        Input.SetKey((KeyCode)pc.inputSettings.fire, true);
        Engine.RunFor(0.3f);
        Assert.True(pc.playerShoot);
        Input.SetMousePosition(GameObject.Find("Reload").transform.position);
        Engine.Frame();
        Input.SetKey((KeyCode)pc.inputSettings.fire, false);
        Engine.Frame();
        Assert.False(pc.playerShoot);
        var ammo = BattleUI.instance.AmmoCount.text;
        Engine.RunFor(1f);
        Assert.Equal(ammo, BattleUI.instance.AmmoCount.text);
    }

    [Fact]
    public void APlayerLeavingAgainWithTheSameIdLeavesTheRoom()
    {
        // A bot leaves, comes back under its id and leaves again: five are left in the room.
        var room = Enter();
        var bot = room.serverState.users.First(u => !u.isMe);
        BattleController.OnPlayerOut(bot.id);
        BattleController.AddPlayer(bot.id, bot.team, bot.nickname, bot.skinId, bot.rankId, 0, 0);
        Assert.Equal("6/20", BattleUI.instance.InRoomLabel.text);
        BattleController.OnPlayerOut(bot.id);
        Assert.Equal("5/20", BattleUI.instance.InRoomLabel.text);
    }

    [Fact]
    public void AFailingInterstitialStillLeavesForTheMenu()
    {
        // The ad throws as it shows on the way out: the menu comes all the same.
        Enter();
        var ad = (GoogleMobileAds.Api.InterstitialAd)typeof(AdManager).GetField("interstitial", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        ad.OnAdOpening += (s, e) => throw new InvalidOperationException("ad failed");
        BattleController.FightEndQuit();
        Assert.True(GameFlow.Run(() => MainController.instance != null && MainController.instance.Money.text.Length > 0, 20));
    }

    [Fact]
    public void LostMainConnectionTakesThePlayerBackToSignIn()
    {
        // Lost while the battle is left for the menu: the menu goes on to the sign-in scene.
        Enter();
        BattleController.FightEndQuit();
        SWGateway.Main.Stop();
        Assert.True(GameFlow.Run(() => Engine.ActiveComponents(typeof(AuthForm)).Count == 1, 30));

        // Signing in again reaches the menu; lost there, back to sign-in; the server back, the menu again.
        GameFlow.Find<AuthForm>().SelectAnounimus();
        GameFlow.WaitForMenu();
        _game.Server.Stop();
        Assert.True(GameFlow.Run(() => Engine.ActiveComponents(typeof(AuthForm)).Count == 1));
        _game.Server.Start();
        GameFlow.Find<AuthForm>().SelectAnounimus();
        Assert.Equal("Bob", GameFlow.WaitForMenu().Table.Nick.text);
    }

    [Fact]
    public void BotKilledAndRespawnedBeforeItsAiStartsRunsOneAi()
    {
        var room = Enter();
        var bot = (LocalServerAiPlayer)room.serverState.users[1];

        // Killed, and spawned again at once, as when its respawn comes while its AI still waits
        // to start.
        bot.health = 0;
        Assert.True(GameFlow.Run(() => !bot.isSpawned, 5));
        room.Respawn(bot.id, 0);

        // Past the auto-respawn and the start delay (3 s each at most), kept alive, the bot walks
        // at most one step of its weapon's speed a frame, not two.
        float step = (DataManager.GameWeapons[bot.weaponId].ActualStats().MoveSpeed - 2f) / 60f;
        float most = 0f;
        for (int i = 0; i < 510; i++)
        {
            bot.health = 100000;
            var at = bot.position;
            Engine.Frame();
            if (i >= 390) most = Mathf.Max(most, Vector2.Distance(at, bot.position));
        }
        Assert.True(most <= step * 1.01f, most + " > " + step);
    }

    [Fact]
    public void BotWithoutAutoRespawnStaysDead()
    {
        var room = Enter();
        var bot = (LocalServerAiPlayer)room.serverState.users[1];

        bot.isAutoRespawned = false;
        bot.health = 0;
        Assert.True(GameFlow.Run(() => !bot.isSpawned, 5));
        Engine.RunFor(3.5f);
        Assert.False(bot.isSpawned);
    }

    /// <summary>Signs in, plays single-player and runs until the player is spawned; the room it plays in.</summary>
    private LocalServerRoom Enter()
    {
        _game.SignInToMenu();
        MainController.instance.PlaySinglePlayer();
        Assert.True(GameFlow.Run(() => SceneManager.GetActiveScene().buildIndex == (int)Scenes.Arena
            && BattleController.localPlayerIsSpawned && Engine.ActiveComponents(typeof(BattleSplash)).Count == 0, 30));
        Engine.Frame();
        return (LocalServerRoom)typeof(LocalServer).GetField("localServer", BindingFlags.NonPublic | BindingFlags.Instance)
            .GetValue(BattleController.connectionBridge);
    }
}
