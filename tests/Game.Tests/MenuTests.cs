/*
 * Each test signs a guest in to the menu through GameFlow, then drives the menu by pressing
 * buttons the scene builders wired (GameFlow.Press) or by calling handlers directly, and spins
 * frames with GameFlow.Run until the server's answer shows in DataManager.User or the UI.
 * Server-side data is changed by editing the object GameFlow.Record() returns, which the tests
 * treat as the live record, so edits surface on the next fetch or sign-in. GameFlow.Printed
 * captures the console to check opened URLs and log lines.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using UnityTools.Localization;
using Xunit;

namespace Game.Tests;

/// <summary>
/// The menu's jobs, each from a guest signed in through the Host's scene builders and the game server
/// stand-in, pressing the buttons that the builders wired.
/// </summary>
[Collection("Engine")]
public class MenuTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance per test, so each test gets its own server, port and PlayerPrefs
    /// folder.
    /// </summary>
    private readonly GameFlow _game = new GameFlow();

    public void Dispose()
    {
        _game.Dispose();
    }

    [Fact]
    public void ProfileShowsTheStatsAndTheNewNameIsKept()
    {
        var menu = _game.SignInToMenu();
        menu.Table.Nick.text = "Alice";
        menu.Table.EditNick("Alice");
        var record = GameFlow.Record();
        // record is the server's object, so its Name changes once the server has handled the
        // rename.
        Assert.True(GameFlow.Run(() => record.Name == "Alice"));

        // The next start shows what the server holds then; the favourite is the most used weapon.
        record.Kills = 30;
        record.Wins = 3;
        record.Loss = 1;
        record.Maxkills = 9;
        record.Rate = 17;
        record.WeaponsUsed = new Dictionary<string, int> { ["1"] = 2, ["9"] = 40 };
        // Signing in again in the same data folder makes the guest a known player, who goes
        // straight in and gets the edited record.
        var table = _game.SignInToMenu().Table;
        // 75 % is 3 wins over 3 + 1 games; the favourite is weapon 9, used 40 times against 2 for
        // weapon 1.
        Assert.Equal(new[] { "Alice", "30", "3", "9", "17", "75 %", DataManager.GameWeapons[9].Name, "0 / 100 XP", "0" },
            new[] { table.Nick.text, table.KillStat.text, table.WinStat.text, table.MaxKillStat.text, table.WorldStat.text,
                table.PercStat.text, table.FavStat.text, table.Exp.text, table.Rank.sprite.name });
    }

    [Fact]
    public void ExperienceOpensEachPendingRankWithItsReward()
    {
        var menu = _game.SignInToMenu();
        var window = menu.nextRankWindow;
        GameFlow.Record().Exp = 250;
        menu.AddExpirience();
        Assert.True(GameFlow.Run(() => window.gameObject.activeSelf));
        // 350 against the 250 set on the server is the 100 that AddExpirience adds.
        Assert.Equal(350, DataManager.User.Exp);
        Assert.Equal("Private", window.RankName.text);

        // Rank 1 hides a skin in the chest; OK opens the rank, and rank 2 follows.
        Assert.False(window.OkButton.gameObject.activeSelf || window.SkinImage.gameObject.activeInHierarchy);
        GameFlow.Press<NextRankWindow>("OpenChest");
        Assert.True(window.SkinHolder.gameObject.activeSelf);
        GameFlow.Press<NextRankWindow>("ClickOk");
        Assert.True(GameFlow.Run(() => DataManager.User.CurrentRank == 2 && window.gameObject.activeSelf));
        // 500 → 550 here and 650 after rank 2: each of these two ranks pays 50 gold.
        Assert.Equal("550", menu.Money.text);
        Assert.Equal("Corporal", window.RankName.text);
        Assert.False(window.RateUsWindow.activeSelf);

        // Rank 2's weapon reaches the inventory, and rank 2 asks for a rating.
        GameFlow.Press<NextRankWindow>("OpenChest");
        GameFlow.Press<NextRankWindow>("ClickOk");
        // A value of zero or more at the reward weapon's index marks it as held.
        Assert.True(GameFlow.Run(() => DataManager.User.WeaponsInventory[DataManager.Ranks[2].WeaponIdReward] >= 0));
        Assert.Equal("650", menu.Money.text);
        Assert.True(window.RateUsWindow.activeSelf);
        // After the last pending rank the window closes, leaving the rating window open.
        Assert.False(window.gameObject.activeSelf);

        GameFlow.Press<MainController>("ShowRankList");
        // One RankCard is built per entry of DataManager.Ranks.
        Assert.Equal(DataManager.Ranks.Count, menu.ranksWindow.content.GetComponentsInChildren<RankCard>().Length);
        GameFlow.Press<RanksWindow>("Close");
        Assert.False(menu.ranksWindow.gameObject.activeSelf);
    }

    [Fact]
    public void SkinIsBoughtWithGoldAndThenWorn()
    {
        var menu = _game.SignInToMenu();
        GameFlow.Press<ShopSelector>("Show");
        GameFlow.Press<SkinsShop>("Show");
        var shop = GameFlow.Find<SkinsShop>();
        var cards = shop.CardPanel.GetComponentsInChildren<SkinCard>();
        var dialog = shop.dialogWindow;

        // Scout costs 600 of the 500 gold: No closes the dialog, Yes buys the gold card that covers 100.
        cards.Single(c => c.SkinId == 2).ClickBuy();
        Assert.Equal(LanguageManager.Get("$notenoughtmoneyask"), dialog.AskText.text);
        GameFlow.Press<WeaponGoldShopDialogWindow>("ClickNo");
        Assert.False(dialog.gameObject.activeSelf);
        cards.Single(c => c.SkinId == 2).ClickBuy();
        // The gold card's purchase is only logged as not paid and no gold arrives, so the balance
        // is still 500 for the next buy.
        Assert.Contains("gold_2 not paid", GameFlow.Printed(() => GameFlow.Press<WeaponGoldShopDialogWindow>("ClickYes")));

        cards.Single(c => c.SkinId == 1).ClickInfo();
        cards.Single(c => c.SkinId == 1).ClickBuy();
        GameFlow.Press<WeaponGoldShopDialogWindow>("ClickYes");
        Assert.True(GameFlow.Run(() => DataManager.User.Skins.Contains(1)));
        Assert.Equal(new[] { "200", "200" }, new[] { menu.Money.text, shop.UserGold.text });
        // The server holds the starting skin 0 and the bought skin 1, and 500 − 300 = 200 gold.
        Assert.Equal(new[] { 0, 1 }, GameFlow.Record().Skins);
        Assert.Equal(200, GameFlow.Record().Money);
        GameFlow.Press<SkinsShop>("Close");

        // The owned skins are offered; the worn one sends nothing, the other is worn and sent.
        GameFlow.Press<MainController>("ClickSelectSkin");
        // One image per owned skin: 0 and 1.
        Assert.Equal(2, menu.Skins.SkinImages.Length);
        // The first screen is the worn skin 0, so selecting it leaves SkinId at 0.
        GameFlow.Press<SkinSelector>("SelectSkin");
        Assert.Equal(0, DataManager.User.SkinId);
        GameFlow.Press<MainController>("ClickSelectSkin");
        GameFlow.Press<ScrollSnap>("NextScreen");
        GameFlow.Press<SkinSelector>("SelectSkin");
        Assert.Equal("1", menu.UserSkinImage.sprite.name);
        Assert.True(GameFlow.Run(() => GameFlow.Record().SkinId == 1));
    }

    [Fact]
    public void WeaponIsBoughtAndTheLayoutIsSentOnClose()
    {
        var menu = _game.SignInToMenu();
        var shop = menu.weaponGoldShop;
        GameFlow.Press<ShopSelector>("Show");
        GameFlow.Press<MainController>("ClickWeaponGoldShop");
        // n = 1 presses the second matching button, which selects group 1, the group read from
        // Roulets[1] below.
        GameFlow.Press<WeaponGoldShop>("SelectWeaponGroup", 1);
        var roulet = shop.Roulets[1];
        GameFlow.Press<WeaponGoldShopRoulet>("NextItem", 1);
        GameFlow.Press<WeaponGoldShopRoulet>("PreviousItem", 1);
        roulet.ShowDetails();
        Assert.True(shop.isDetailCardOpen);
        int id = roulet.WeaponsGroups[1].SelectedWeaponId;
        Assert.Equal(DataManager.GameWeapons[id].ActualStats().AttackSpeed.ToString(), shop.detailCard.AttackSpeed.text);
        // The expected balance is computed before buying, from the selected weapon's gold price.
        int gold = DataManager.User.Money - DataManager.GameWeapons[id].ActualStats().GoldPrice;

        GameFlow.Press<WeaponGoldShopDetailCard>("Buy");
        GameFlow.Press<WeaponGoldShopDialogWindow>("ClickYes");
        // Once bought, the weapon's inventory entry reads 0.
        Assert.True(GameFlow.Run(() => DataManager.User.WeaponsInventory[id] == 0));
        Assert.Equal(gold, DataManager.User.Money);
        Assert.True(DataManager.User.Tasks.Single(t => t.id == 4).isFinished);

        // Close shuts the detail card first; then the layout goes and the answer closes the shop.
        GameFlow.Press<WeaponGoldShop>("ClickClose");
        Assert.False(shop.isDetailCardOpen);
        GameFlow.Press<WeaponGoldShop>("ClickClose");
        Assert.True(GameFlow.Run(() => !shop.gameObject.activeSelf));
        Assert.Equal(DataManager.User.WeaponUpgradeLegend, GameFlow.Record().WeaponUpgradeLegend);
        // Slot [1][1] of the layout the server received holds the weapon just bought.
        Assert.Equal(id, GameFlow.Record().WeaponUpgradeLegend[1][1]);
        Assert.Equal(DataManager.NumberFormatter(gold), menu.Money.text);
    }

    [Fact]
    public void OptionsAreKeptAndTheLanguageChangesTheTexts()
    {
        _game.SignInToMenu();
        GameFlow.Press<MainController>("ClickOptions");
        var options = GameFlow.Find<OptionsWindow>();
        var exit = options.GetComponentInChildren<TextTranslator>().GetComponent<Text>();
        Assert.Equal("Exit", exit.text);

        // Each change goes through the window's own handler; ClickToggle(1) picks control type 1,
        // checked below.
        options.SoundToggle.isOn = false;
        options.SoundChange(false);
        options.Group.ClickToggle(1);
        options.LanguageChange("de");
        Assert.True(GameFlow.Run(() => SettingsManager.Language == "de"));
        Assert.Equal("Beenden", exit.text);
        Assert.False(SettingsManager.SoundEnabled);
        Assert.True(SettingsManager.MusicEnabled);
        Assert.Equal((MobileControlType)1, SettingsManager.Control);

        // Closing with exit asks, in the new language, whether to quit.
        options.CloseWindow(true);
        Engine.Frame();
        // Unity's overloaded == makes a destroyed component equal null, so this shows the window
        // was destroyed.
        Assert.True(options == null);
        Assert.Contains(Engine.ActiveComponents(typeof(Text)), t => ((Text)t).text == "Das Spiel beenden?");
    }

    [Fact]
    public void DailyTaskIsReplacedOrItsRewardTaken()
    {
        var menu = _game.SignInToMenu();
        GameFlow.Press<ShopSelector>("Show");
        var cards = GameFlow.Find<DailyTasks>().Root.GetComponentsInChildren<TaskCard>();
        // The first card shows progress 0 of a target of 20 and a reward of 50.
        Assert.Equal(new[] { "0/20", "50" }, new[] { cards[0].ProgressText.text, cards[0].RewardValueText.text });

        // The first replacement of the day is free, the next costs TaskRefreshPrice; a second tap
        // within 3 s is not sent.
        cards[0].ClickTakeOrRefresh();
        Assert.True(GameFlow.Run(() => DataManager.User.Tasks[0].id != 1));
        // Card 0 is tapped again within 3 s, so that tap is dropped; card 1's tap is the paid
        // second replacement.
        cards[0].ClickTakeOrRefresh();
        cards[1].ClickTakeOrRefresh();
        Assert.True(GameFlow.Run(() => DataManager.User.Money != 500));
        // The 0.3 s wait gives any second charge time to arrive, so the single deduction below is
        // meaningful.
        GameFlow.Run(() => false, 0.3);
        Assert.Equal(500 - DataManager.Settings["TaskRefreshPrice"], DataManager.User.Money);

        // A finished task gives its reward and a new task.
        GameFlow.Record().Tasks[2].IsFinished = true;
        int reward = DataManager.User.Tasks[2].reward;
        cards[2].ClickTakeOrRefresh();
        // 450 is the balance after the one paid replacement, and the task's reward is added to it.
        Assert.True(GameFlow.Run(() => DataManager.User.Money == 450 + reward));
        Assert.Equal(DataManager.NumberFormatter(450 + reward), menu.Money.text);
        Assert.Equal(DataManager.User.Tasks[2].reward.ToString(), cards[2].RewardValueText.text);
    }

    [Fact]
    public void DailyTaskRefreshTakesALongerTaskList()
    {
        _game.SignInToMenu();
        GameFlow.Press<ShopSelector>("Show");
        var record = GameFlow.Record();
        // A fourth task is appended on the server; the refresh reply carries the whole list, so
        // both the client's tasks and the cards grow to 4.
        record.Tasks = record.Tasks.Append(new GameServer.UserRecord.DailyTask { Id = 5, Target = 5, Reward = 40 }).ToArray();
        GameFlow.Find<DailyTasks>().Root.GetComponentsInChildren<TaskCard>()[0].ClickTakeOrRefresh();
        Assert.True(GameFlow.Run(() => DataManager.User.Tasks.Length == 4));
        Assert.Equal(4, GameFlow.Find<DailyTasks>().Root.GetComponentsInChildren<TaskCard>().Length);
    }

    [Fact]
    public void RatingSharingNewsAndEscapeFromTheTopWindow()
    {
        var menu = _game.SignInToMenu();
        var rate = menu.nextRankWindow.RateUsWindow.GetComponent<RateUsWindow>();
        rate.gameObject.SetActive(true);
        // With no stars set, OK opens the store page for Application.identifier.
        Assert.Contains("OpenURL market://details?id=" + Application.identifier, GameFlow.Printed(() => GameFlow.Press<RateUsWindow>("ClickOk")));
        rate.gameObject.SetActive(true);
        // The second SetStars button with a comment makes OK open a mail whose body is the
        // URL-encoded comment.
        GameFlow.Press<RateUsWindow>("SetStars", 1);
        rate.commentField.GetComponentInChildren<InputField>().text = "too hard";
        Assert.Contains("OpenURL mailto:feedback@mail.example?subject=Rate%20commentaries&body=too%20hard",
            GameFlow.Printed(() => GameFlow.Press<RateUsWindow>("ClickOk")));

        // A guest has no achievements or leaderboard to show.
        Assert.DoesNotContain("UI:", GameFlow.Printed(() => { menu.ClickAchiv(); menu.ClickLeaderboard(); }));

        // The spinner shows until the screenshot is handed on.
        menu.ClickShare();
        Assert.True(menu.TaskBar.activeSelf);
        Assert.True(GameFlow.Run(() => !menu.TaskBar.activeSelf));
        // The spinner hides only after share.png has been written under persistentDataPath.
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "share.png")));
        Assert.Contains("Coming soon", GameFlow.Printed(() => GameFlow.Press<MainController>("ClickChest")));

        // The news shows once the player's data is in, and only once.
        Assert.True(menu.MessageWin.gameObject.activeSelf);
        Assert.Contains("OpenURL https://news.example/", GameFlow.Printed(() => GameFlow.Press<MessageManager>("MessageClick")));
        menu.MessageWin.Show();
        // After the first showing, a second Show leaves the news window hidden.
        Assert.False(menu.MessageWin.gameObject.activeSelf);

        GameFlow.Press<ShopSelector>("Show");
        GameFlow.Press<SkinsShop>("Show");
        // Each Escape closes only the top window: the skin shop, then the shop selector, then it
        // asks to quit.
        Escape();
        Assert.Empty(Engine.ActiveComponents(typeof(SkinsShop)));
        Assert.Single(Engine.ActiveComponents(typeof(ShopSelector)));
        Escape();
        Assert.Empty(Engine.ActiveComponents(typeof(ShopSelector)));
        Assert.Contains("Quit the game?", GameFlow.Printed(Escape));
    }

    [Fact]
    public void SignedInPlayerSeesAchievementsAndLeaderboard()
    {
        // Signing in through the provider instead of as a guest is what makes achievements and the
        // leaderboard available.
        _game.StartToSignIn().SelectProvider();
        var menu = GameFlow.WaitForMenu();
        var printed = GameFlow.Printed(() => { menu.ClickAchiv(); menu.ClickLeaderboard(); });
        Assert.Contains("[PlayGames] Achievements UI", printed);
        Assert.Contains("[PlayGames] Leaderboard UI: LEADERBOARD_ID_PLACEHOLDER", printed);
    }

    /// <summary>
    /// Holds Escape for one frame and releases it for the next, so each call is a single press to
    /// the menu.
    /// </summary>
    private static void Escape()
    {
        Input.SetKey(KeyCode.Escape, true);
        Engine.Frame();
        Input.SetKey(KeyCode.Escape, false);
        Engine.Frame();
    }
}
