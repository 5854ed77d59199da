// Scene 2 Main: the menu. MainController with the profile, skin, gold and play buttons, and the menu's
// windows (closed at the start): gold shop with its cards, weapon gold shop with a roulette per level,
// skins shop, shop selector, skin selector, rank-up and ranks windows, rate-us, the seasonal card, daily
// tasks, and the Gold Rush object.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    public static partial class SceneBuilders
    {
        public static void MainScene()
        {
            var canvas = Root("Canvas");
            var menu = Child<MainController>(canvas, "Menu");
            // Windows is a sibling of the menu under the canvas, not a child of it.
            menu.WindowsRoot = Obj("Windows", canvas).transform;

            menu.Version = Label(menu, "Version", string.Empty);
            menu.Money = Label(menu, "Money", string.Empty);
            menu.Table = Child<StatTable>(menu, "Profile");
            menu.UserSkinImage = Img(menu, "UserSkin");
            menu.TaskBar = Add<TaskBar>(Obj("TaskBar", menu, false)).gameObject;
            menu.MessageWin = MessageWindow(menu);

            // The gold shop's cards are read from Content's children in MainController.Awake, so the
            // shop exists (closed) before the menu wakes.
            var goldShop = Child<GoldShop>(menu, "GoldShop", false);
            goldShop.Content = Obj("Content", goldShop).transform;
            // The three gold packs are consumables that all call BuyGold; they differ only by key.
            GoldCard(goldShop.Content, "Gold1", "gold_1", ProductType.Consumable, "BuyGold");
            GoldCard(goldShop.Content, "Gold2", "gold_2", ProductType.Consumable, "BuyGold");
            GoldCard(goldShop.Content, "Gold3", "gold_3", ProductType.Consumable, "BuyGold");
            var video = GoldCard(goldShop.Content, "GoldVideo", "gold_video", ProductType.Consumable, "WatchAds");
            video.isWatchAds = true;
            // The overlay that waits for the video: closed until WatchAds shows it.
            video.adSafeguard = Child<AdSafeguard>(goldShop, "AdSafeguard", false);
            // Premium and NoAds are non-consumables. Unity IAP lets a non-consumable be owned once
            // and restores it, while consumables can be bought again.
            GoldCard(goldShop.Content, "Premium", "premium", ProductType.NonConsumable, "BuyPremium");
            GoldCard(goldShop.Content, "NoAds", "no_ads", ProductType.NonConsumable, "BuyNoAds");
            Btn(goldShop, "Close", "Close", goldShop, "Close");
            menu.goldShop = goldShop;

            menu.weaponGoldShop = WeaponGoldShop(menu);
            menu.Skins = SkinSelector(menu);
            menu.nextRankWindow = NextRankWindow(menu);
            menu.ranksWindow = RanksWindow(menu);

            var halloween = Child<HalloweenCardWindow>(menu, "HalloweenCard", false);
            halloween.goldShop = goldShop;
            // This card sits in the Halloween window, not under Content, so the gold shop's Awake
            // does not list it. It still uses the same gold_3 key as Gold3.
            halloween.shopCard = GoldCard(halloween.transform, "Card", "gold_3", ProductType.Consumable, "BuyGold");
            Btn(halloween, "Close", "Close", halloween, "Close");
            menu.halloweenCard = halloween;

            var skinsShop = Child<SkinsShop>(menu, "SkinsShop", false);
            skinsShop.CardPanel = (RectTransform)Obj("Cards", skinsShop).transform;
            skinsShop.prefSkinCard = SkinCardPrefab();
            skinsShop.goldShop = goldShop;
            // Each shop gets its own dialog: the skins shop here, and the weapon gold shop in
            // WeaponGoldShop.
            skinsShop.dialogWindow = DialogWindow(skinsShop);
            Btn(skinsShop, "Close", "Close", skinsShop, "Close");

            var shopSelector = Child<ShopSelector>(menu, "ShopSelector", false);
            // Skins opens the skins shop directly; Weapons goes through the menu's
            // ClickWeaponGoldShop.
            Btn(shopSelector, "Skins", "Skins", skinsShop, "Show");
            Btn(shopSelector, "Weapons", "Weapons", menu, "ClickWeaponGoldShop");
            Btn(shopSelector, "NoAds", "No ads", menu, "ClickShop");
            // The selector keeps its Gold button. The menu's own Gold button below calls the same
            // OpenWithCallback.
            shopSelector.GoldShop = Btn(shopSelector, "Gold", "Gold", goldShop, "OpenWithCallback");
            Btn(shopSelector, "Close", "Close", shopSelector, "Close");

            // The daily tasks sit in the shop hub; their cards fill when the hub opens.
            var tasks = Child<DailyTasks>(shopSelector, "DailyTasks");
            tasks.Root = Obj("Cards", tasks).transform;
            tasks.Prefab = TaskCardPrefab();

            var goldRush = Child<GoldRushEventObject>(menu, "GoldRush");
            goldRush.isWatchAds = true;
            // Gold Rush is set up like the video card: a watch-ads flag, a key, and its own closed
            // AdSafeguard.
            goldRush.googleKey = "gold_rush";
            goldRush.adSafeguard = Child<AdSafeguard>(goldRush, "AdSafeguard", false);
            Btn(goldRush, "Watch", "Free gold", goldRush, "WatchAds");

            // The menu's own buttons.
            menu.PlayButton = Btn(menu, "Play", "Play", menu, "PlaySinglePlayer").GetComponent<Image>();
            Btn(menu, "PlayOnline", "Play online", menu, "PlayMultiPlayer");
            Btn(menu, "SelectSkin", "Skins", menu, "ClickSelectSkin");
            Btn(menu, "Shop", "Shop", shopSelector, "Show");
            Btn(menu, "GoldShop", "Gold", goldShop, "OpenWithCallback");
            Btn(menu, "Ranks", "Ranks", menu, "ShowRankList");
            Btn(menu, "Options", "Options", menu, "ClickOptions");
            Btn(menu, "Achievements", "Achievements", menu, "ClickAchiv");
            Btn(menu, "Leaderboard", "Leaderboard", menu, "ClickLeaderboard");
            Btn(menu, "Share", "Share", menu, "ClickShare");
            Btn(menu, "Chest", "Chest", menu, "ClickChest");
            // The pumpkin is the event's decoration: there while the event runs, as its card is set up then.
            Btn(menu, "Pumpkin", "Event", halloween, "OpenHalloweenCard", "", EventsManager.GetEventStatus(halloween.eventName));
        }

        /// <summary>A gold shop card; OnAction is what GoldShop.ClickBuy invokes.</summary>
        private static GoldShopCard GoldCard(Transform parent, string name, string key, ProductType type, string action)
        {
            var card = Child<GoldShopCard>(parent, name);
            card.googleKey = key;
            card.productType = type;
            // Every card is marked for both platforms.
            card.isAndroid = true;
            card.isIOS = true;
            card.RewardText = Label(card, "Reward", string.Empty);
            card.PriceText = Label(card, "Price", string.Empty);
            card.CashType = Label(card, "CashType", string.Empty);
            // Only the video card shows its timer.
            card.Timer = Label(card, "Timer", string.Empty);
            card.Timer.gameObject.SetActive(action == "WatchAds");
            // The Buy button and OnAction reach the same method: one by name through Btn, the
            // other through the delegate below.
            card.BuyButton = Btn(card, "Buy", "Buy", card, action).gameObject;
            card.Cross = Img(card, "Cross");
            card.Cross.gameObject.SetActive(false);
            // action must name exactly one public, parameterless void method of GoldShopCard. A
            // missing name gives null and CreateDelegate throws ArgumentNullException; overloads
            // throw AmbiguousMatchException; another signature throws ArgumentException.
            var method = typeof(GoldShopCard).GetMethod(action);
            card.OnAction.AddListener((UnityEngine.Events.UnityAction)System.Delegate.CreateDelegate(typeof(UnityEngine.Events.UnityAction), card, method));
            return card;
        }

        /// <summary>The weapon gold shop: a roulette per weapon level 1..3, each with a scroll per group.</summary>
        private static WeaponGoldShop WeaponGoldShop(MainController menu)
        {
            var shop = Child<WeaponGoldShop>(menu, "WeaponGoldShop", false);
            // The close clip's animation event closes the shop.
            Add<Animator>(shop.gameObject).AddClipEnd(global::WeaponGoldShop.TriggerClose, shop.Close);
            shop.dialogWindow = DialogWindow(shop);
            var card = Child<WeaponGoldShopDetailCard>(shop, "DetailCard");
            card.weaponGoldShop = shop;
            card.WeaponImage = Img(card, "WeaponImage");
            card.Name = Label(card, "Name", string.Empty);
            card.Price = Label(card, "Price", string.Empty);
            card.Damage = Label(card, "Damage", string.Empty);
            card.Ammo = Label(card, "Ammo", string.Empty);
            card.AttackSpeed = Label(card, "AttackSpeed", string.Empty);
            card.AvailableStamp = Obj("AvailableStamp", card);
            card.BuyStamp = Btn(card, "Buy", "Buy", card, "Buy").gameObject;
            shop.detailCard = card;
            // Array order is the group index. Button g passes g to SelectWeaponGroup, and Scroll
            // takes groups[0] to groups[3] for Pistols to Snipers, so all of these must move
            // together.
            string[] groups = { "Pistols", "Shotguns", "Automatic", "Snipers" };
            var groupButtons = Obj("Groups", shop);
            for (int g = 0; g < groups.Length; g++)
            {
                // weaponButtonsImage must already be a list; each entry's index matches its group
                // index.
                shop.weaponButtonsImage.Add(Btn(groupButtons.transform, groups[g], groups[g], shop, "SelectWeaponGroup", g.ToString()).GetComponent<Image>());
            }
            // One roulette item prefab is shared by all three roulettes.
            var item = Prefab("RouletItem");
            var ri = Add<WeaponGoldShopRouletItem>(item);
            Add<Button>(item);
            ri.Name = Label(ri, "Name", string.Empty);
            ri.WeaponImage = Img(ri, "WeaponImage");
            ri.Fader = Img(ri, "Fader");
            ri.AvailableStamp = Obj("AvailableStamp", ri);
            ri.BuyStamp = Obj("BuyStamp", ri);
            ri.Price = Label(ri, "Price", string.Empty);
            // Levels run 1 to 3 inclusive. Roulets receives them in order, so a roulette's index
            // is its level minus 1.
            for (int level = 1; level <= 3; level++)
            {
                var roulet = Child<WeaponGoldShopRoulet>(shop, "Roulet" + level);
                roulet.RouletLevel = level;
                roulet.prefGoldShopWeaponItem = ri;
                roulet.LookButton = Child<CanvasGroup>(roulet, "LookButton");
                Btn(roulet.LookButton, "Look", "Look", roulet, "ShowDetails");
                Btn(roulet, "Previous", "Up", roulet, "PreviousItem");
                Btn(roulet, "Next", "Down", roulet, "NextItem");
                roulet.Pistols = Scroll(roulet, groups[0]);
                roulet.Shotguns = Scroll(roulet, groups[1]);
                roulet.Automatic = Scroll(roulet, groups[2]);
                roulet.Snipers = Scroll(roulet, groups[3]);
                shop.Roulets.Add(roulet);
            }
            Btn(shop, "Close", "Close", shop, "ClickClose");
            return shop;
        }

        private static RouletScroll Scroll(WeaponGoldShopRoulet roulet, string name)
        {
            var scroll = Child<RouletScroll>(roulet, name);
            var rect = Add<ScrollRect>(scroll.gameObject);
            Add<UnityEngine.EventSystems.EventTrigger>(scroll.gameObject);
            rect.viewport = (RectTransform)Obj("Viewport", scroll).transform;
            // Content is nested under Viewport; CenterPoint sits beside Viewport, directly under
            // the scroll.
            scroll.contentPanel = (RectTransform)Obj("Content", rect.viewport).transform;
            scroll.centerPoint = (RectTransform)Obj("CenterPoint", scroll).transform;
            return scroll;
        }

        private static SkinSelector SkinSelector(MainController menu)
        {
            var selector = Child<SkinSelector>(menu, "SkinSelector", false);
            selector.Root = Obj("Skins", selector).transform;
            var view = Add<SkinView>(Prefab("SkinView"));
            view.Bg = Img(view, "Bg");
            view.Img = Img(view, "Img");
            selector.Prefab = view.transform;
            selector.Scroll = Child<UnityEngine.UI.Extensions.ScrollSnap>(selector, "Scroll");
            // ScrollSnap pages through the same Skins object that Root points to, so the two must
            // stay one object.
            selector.Scroll.Content = selector.Root;
            Btn(selector, "Previous", "<", selector.Scroll, "PreviousScreen");
            Btn(selector, "Next", ">", selector.Scroll, "NextScreen");
            Btn(selector, "Select", "Select", selector, "SelectSkin");
            return selector;
        }

        private static NextRankWindow NextRankWindow(MainController menu)
        {
            var window = Child<NextRankWindow>(menu, "NextRankWindow", false);
            // The rate-us window is a child of the menu, not of the rank window; the rank window
            // only holds a reference to it.
            var rateUs = Child<RateUsWindow>(menu, "RateUsWindow", false);
            for (int i = 1; i <= 5; i++)
            {
                // Star i passes i to SetStars, so stars[0] is one star and stars[4] is five.
                rateUs.stars.Add(Btn(rateUs, "Star" + i, i + "*", rateUs, "SetStars", i.ToString()).GetComponent<Image>());
            }
            rateUs.commentField = Obj("Comment", rateUs, false).transform;
            // The comment InputField is not stored; it is reached only through commentField.
            Child<InputField>(rateUs.commentField, "Field");
            Btn(rateUs, "Ok", "OK", rateUs, "ClickOk");
            window.RateUsWindow = rateUs.gameObject;
            window.SkinHolder = Img(window, "SkinHolder");
            window.SkinImage = Img(window.SkinHolder, "SkinImage");
            window.Chest = Btn(window, "Chest", "Open", window, "OpenChest").GetComponent<Image>();
            window.OkButton = Btn(window, "Ok", "OK", window, "ClickOk").GetComponent<Image>();
            return window;
        }

        private static RanksWindow RanksWindow(MainController menu)
        {
            var window = Child<RanksWindow>(menu, "RanksWindow", false);
            window.content = (RectTransform)Obj("Content", window).transform;
            Add<GridLayoutGroup>(window.content.gameObject).constraintCount = 3;
            var card = Add<RankCard>(Prefab("RankCard"));
            card.rankImage = Img(card, "RankImage");
            card.rewardLabel = Label(card, "Reward", string.Empty);
            card.closeChestImage = Obj("CloseChest", card);
            card.openChestImage = Obj("OpenChest", card);
            card.rewardPanel = Obj("RewardPanel", card);
            card.openCoinImage = Obj("OpenCoin", card);
            window.prefRankCarg = card;
            Btn(window, "Close", "Close", window, "Close");
            return window;
        }

        /// <summary>A shop's buy dialog: Yes hands the item to the shop, No closes it.</summary>
        private static WeaponGoldShopDialogWindow DialogWindow(Component shop)
        {
            var dialog = Child<WeaponGoldShopDialogWindow>(shop, "Dialog", false);
            dialog.weaponImage = Img(dialog, "Image");
            dialog.DialogText = Label(dialog, "Text", string.Empty);
            dialog.AskText = Label(dialog, "Ask", string.Empty);
            // This is the first Text under the button, its caption; the dialog keeps the captions,
            // not the buttons.
            dialog.ButtonYesText = Btn(dialog, "Yes", "Yes", dialog, "ClickYes").GetComponentInChildren<Text>();
            dialog.ButtonNoText = Btn(dialog, "No", "No", dialog, "ClickNo").GetComponentInChildren<Text>();
            return dialog;
        }

        /// <summary>The news banner (closed): its message is the one news item the scene carries.</summary>
        private static MessageManager MessageWindow(MainController menu)
        {
            var window = Child<MessageManager>(menu, "MessageWin", false);
            window.Bg = Img(window, "Bg");
            window.LoadBar = Obj("LoadBar", window, false);
            window.Message = new InGameMessage { Id = 1, ImgUrl = "https://news.example/banner.png", Link = "https://news.example/" };
            Btn(window, "Open", "Open", window, "MessageClick");
            return window;
        }

        private static SkinCard SkinCardPrefab()
        {
            var card = Add<SkinCard>(Prefab("SkinCard"));
            card.SkinCardImage = Img(card, "SkinCardImage");
            card.LHand = Img(card, "LHand");
            card.RHand = Img(card, "RHand");
            card.Body = Img(card, "Body");
            card.Hat = Img(card, "Hat");
            card.Name = Label(card, "Name", string.Empty);
            card.Price = Label(card, "Price", string.Empty);
            card.Description = Label(card, "Description", string.Empty);
            card.PriceContainer = Obj("PriceContainer", card);
            card.animator = Add<Animator>(card.gameObject);
            Btn(card, "Buy", "Buy", card, "ClickBuy");
            return card;
        }

        private static TaskCard TaskCardPrefab()
        {
            var card = Add<TaskCard>(Prefab("TaskCard"));
            card.TaskDescriptionText = Label(card, "Description", string.Empty);
            card.RewardValueText = Label(card, "Reward", string.Empty);
            card.BackPriceValueText = Label(card, "BackPrice", string.Empty);
            card.ProgressText = Label(card, "Progress", string.Empty);
            card.ProgressFiller = Img(card, "ProgressFiller");
            // Take and the card back's Refresh call the same ClickTakeOrRefresh.
            card.TakeRewardButton = Btn(card, "TakeReward", "Take", card, "ClickTakeOrRefresh").gameObject;
            card.CloseTaskButton = Btn(card, "CloseTask", "Replace", card, "ClickRequestNewTask").gameObject;
            // The card's back (its Swap clip turns to it): the refresh for TaskRefreshPrice.
            Btn(card, "Refresh", "New task", card, "ClickTakeOrRefresh");
            Add<Animator>(card.gameObject);
            card.BackPriceContainer = Obj("BackPriceContainer", card);
            // The prefab is left inactive; copies made with Instantiate keep that state until
            // shown.
            card.gameObject.SetActive(false);
            return card;
        }
    }
}
