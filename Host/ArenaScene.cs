// Scene 3 Arena: the battle. BattleController with the battle's own SWNetController on the same object,
// the local player (CurrentPlayer, used in place), the prefabs it instantiates (remote player, item,
// contact sprite), the camera tagged MainCamera with BattleCam, PlayerController, and BattleUI with its
// scoreboard, shop, end window and controls.
using UnityEngine;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    public static partial class SceneBuilders
    {
        /// <summary>
        /// Builds the whole battle scene in one pass. The camera comes first because the HUD
        /// (ui.Cam) and the screenshot component at the end both hang off it.
        /// </summary>
        public static void ArenaScene()
        {
            var camera = Obj("Main Camera");
            // Unity's Camera.main looks cameras up by the MainCamera tag, so without this tag that
            // lookup finds no camera here.
            camera.tag = "MainCamera";
            Add<Camera>(camera);
            var cam = Add<BattleCam>(camera);
            // The camera follows the player, a little ahead of where it looks.
            cam.Distance = 2;
            cam.Speed = 5;

            var battle = Add<BattleController>(Obj("BattleController"));
            Add<SWNetController>(battle.gameObject);
            battle.ItemsPool = Obj("Items").transform;
            // The local player is built as a plain scene object, not through Prefab, so it stays
            // out of Build.Prefabs and its components remain reachable by click when they are
            // inactive.
            battle.prefPlayerLocal = Player<CurrentPlayer>(Obj("Player")).gameObject;
            // The remote player is a registered prefab. Player builds a separate Bullet and
            // DeadSpot prefab on each call, so this line and the one above make two of each.
            battle.prefPlayerRemote = Player<RemotePlayer>(Prefab("RemotePlayer")).gameObject;
            var item = Add<BattleItem>(Prefab("BattleItem"));
            Add<SpriteRenderer>(item.gameObject);
            // Index 0 is the money sprite and index 1 the medpack sprite.
            item.ItemSprites = new[] { Sprite("money"), Sprite("medpack") };
            battle.prefBattleItem = item;
            var contact = Add<SpriteAnimBack>(Prefab("ContactSprite"));
            Add<SpriteRenderer>(contact.gameObject);
            battle.ContactSprite = contact;
            battle.WallFrames = new[] { Sprite("wall_0"), Sprite("wall_1") };
            battle.DamagedFrames = new[] { Sprite("damaged_0"), Sprite("damaged_1") };

            Add<PlayerController>(Obj("PlayerController"));
            Add<UnityEngine.EventSystems.EventSystem>(Obj("EventSystem"));

            var canvas = Root("Canvas");
            var ui = Child<BattleUI>(canvas, "BattleUI");
            // The HUD sits at the top of the screen, so the mouse elsewhere is over the battle field.
            ui.transform.position = new Vector3(Screen.width / 2f, Screen.height - 50f);
            ui.Cam = cam;
            // GetField without binding flags finds only public fields. Each name here must
            // therefore be a public Text field of BattleUI, or SetValue fails on the null lookup.
            // Each label is a child named after its field and starts empty.
            foreach (var name in new[] { "AmmoCount", "ShopMoney", "ShopGold", "Money", "LostTime", "FpsLabel", "PingLabel", "InRoomLabel", "WeaponReloadText" })
            {
                typeof(BattleUI).GetField(name).SetValue(ui, Label(ui, name, string.Empty));
            }
            // Both arrays are ordered red first, blue second, and the two kill counters start at
            // "0".
            ui.Kills = new[] { Img(ui, "KillsRed"), Img(ui, "KillsBlue") };
            ui.KillsCount = new[] { Label(ui, "KillsCountRed", "0"), Label(ui, "KillsCountBlue", "0") };
            ui.Upgrade = Btn(ui, "Upgrade", "Upgrade", ui, "ClickUpgradeWeapon").gameObject;
            // Btn's args string is converted by Click.Press to the method's parameter type, so
            // "true" arrives as a bool. The table's Close button sends "false" to the same method.
            ui.TableButton = Btn(ui, "Table", "Table", ui, "ClickTableButton", "true").gameObject;
            // This button and the next two start inactive. Shop and Exit keep the Image that Btn
            // added to the button object.
            ui.NoAdsBuyButton = Btn(ui, "NoAds", "No ads", ui, "ClickBuyNoAds", string.Empty, false).gameObject;
            ui.ShopButton = Btn(ui, "Shop", "Shop", ui, "ClickOpenShop", string.Empty, false).GetComponent<Image>();
            ui.ExitButton = Btn(ui, "Exit", "Exit", ui, "ClickExit", string.Empty, false).GetComponent<Image>();
            ui.BadConnection = Img(ui, "BadConnection");
            // The bad-connection warning is hidden until the game shows it.
            ui.BadConnection.gameObject.SetActive(false);
            Btn(ui, "Reload", "Reload", ui, "ClickWeaponReload");
            // Previous and Next call one method and differ only by the bool they pass.
            Btn(ui, "Previous", "<", ui, "ClickWeaponSwitch", "true");
            Btn(ui, "Next", ">", ui, "ClickWeaponSwitch", "false");
            Btn(ui, "Options", "Options", ui, "ClickOptions");
            var emoji = Child<EmojiPanel>(ui, "EmojiPanel");
            // The content box starts inactive, so the emoji buttons built under it stay hidden
            // until the panel opens it.
            emoji.contentBox = (RectTransform)Obj("Content", emoji, false).transform;
            emoji.Emojis = new[] { Sprite("emoji_0"), Sprite("emoji_1"), Sprite("emoji_2") };
            // One button per sprite: adding a sprite to Emojis adds a button. Button Emoji2, for
            // example, is labelled emoji_2 and passes "2" to ClickEmoji.
            for (int i = 0; i < emoji.Emojis.Length; i++)
            {
                Btn(emoji.contentBox, "Emoji" + i, emoji.Emojis[i].name, emoji, "ClickEmoji", i.ToString());
            }
            Btn(emoji, "Open", "Emoji", emoji, "ShowPanel", "true");
            ui._emojiPanel = emoji;
            ui.BattleUIKillingMessageObject = Child<Animator>(ui, "KillingMessage");
            ui.prefHeadShot = HudText(Prefab("HeadShot"));

            // The scoreboard starts closed and gets six rows, Line0 to Line5, each with nick,
            // deaths, kills, team image and position.
            var online = Child<OnLineTable>(ui, "OnLineTable", false);
            online.Lines = new TableLine[6];
            for (int i = 0; i < online.Lines.Length; i++)
            {
                var line = Child<TableLine>(online, "Line" + i);
                Add<Image>(line.gameObject);
                line.Nick = Label(line, "Nick", string.Empty);
                line.Deaths = Label(line, "Deaths", string.Empty);
                line.Kills = Label(line, "Kills", string.Empty);
                line.Team = Img(line, "Team");
                line.Pos = Label(line, "Pos", string.Empty);
                online.Lines[i] = line;
            }
            Btn(online, "Close", "Close", ui, "ClickTableButton", "false");
            ui.Online = online;

            // The shop starts closed with four cards.
            var shop = Child<BattleShop>(ui, "BattleShop", false);
            shop.Cards = new ShopCard[4];
            for (int i = 0; i < shop.Cards.Length; i++)
            {
                var card = Child<ShopCard>(shop, "Card" + i);
                // As with BattleUI, these names must be public ShopCard fields of the matching
                // type: Text here, Image in the next loop.
                foreach (var f in new[] { "Price", "Title", "CurrentLevel", "NextLevel", "progressLevelLabel", "upgradeMessageLabel" })
                {
                    typeof(ShopCard).GetField(f).SetValue(card, Label(card, f, string.Empty));
                }
                foreach (var f in new[] { "Bg", "Icon", "UpArrow", "progressFiller" })
                {
                    typeof(ShopCard).GetField(f).SetValue(card, Img(card, f));
                }
                card.Indicators = new[] { Img(card, "Indicator1"), Img(card, "Indicator2"), Img(card, "Indicator3") };
                card.PriceContainer = Img(card, "PriceContainer").gameObject;
                // The three state objects on each card start hidden.
                card.NotAllow = Obj("NotAllow", card, false);
                card.Selected = Obj("Selected", card, false);
                card.upgradeMessage = Obj("UpgradeMessage", card, false);
                // The shop's methods are passed as delegates, so each card's buttons hand that
                // card to the shop.
                CardBtn(card, "Select", shop.CardClickSelect);
                CardBtn(card, "Buy", shop.CardClickBuy);
                shop.Cards[i] = card;
            }
            Btn(shop, "Spawn", "Spawn", shop, "ClickSpawn");
            Btn(shop, "Options", "Options", shop, "ClickOptions");
            // The Exchange button sits inside the shop but calls BattleUI, which also keeps the
            // reference.
            ui.ExchangeButton = Btn(shop, "Exchange", "Exchange", ui, "ClickExchange").gameObject;
            ui.Shop = shop;

            // The end window starts closed. Its rows are copies of the EndTableLine prefab placed
            // under ListRoot.
            var end = Child<EndWindow>(ui, "EndWindow", false);
            end.ListRoot = Obj("List", end).transform;
            var endLine = Add<EndTableLine>(Prefab("EndTableLine"));
            endLine.Num = Label(endLine, "Num", string.Empty);
            endLine.Nick = Label(endLine, "Nick", string.Empty);
            endLine.Kills = Label(endLine, "Kills", string.Empty);
            endLine.Reward = Label(endLine, "Reward", string.Empty);
            endLine.Deaths = Label(endLine, "Deaths", string.Empty);
            endLine.Teams = new[] { Img(endLine, "Team0"), Img(endLine, "Team1") };
            // Both team images on the row template start hidden.
            foreach (var team in endLine.Teams) team.gameObject.SetActive(false);
            end.Rect = (RectTransform)end.transform;
            end.LinePrefab = endLine;
            end.CurrKills = Label(end, "CurrKills", string.Empty);
            end.CurrReward = Label(end, "CurrReward", string.Empty);
            // WinTeams is ordered draw, red win, blue win, and all three start hidden.
            end.WinTeams = new[] { Obj("Draw", end, false), Obj("WinRed", end, false), Obj("WinBlue", end, false) };
            end.TopHeaders = new[] { Label(end, "Header0", string.Empty), Label(end, "Header1", string.Empty) };
            end.watchAds = Btn(end, "WatchAds", "x2", end, "ClickWatchAds").gameObject;
            // Both buttons call Click: "true" for play again, "false" for the menu.
            Btn(end, "Again", "Play again", end, "Click", "true");
            Btn(end, "Menu", "Menu", end, "Click", "false");
            // The ad safeguard and the next-rank window start closed inside the end window.
            end.adSafeguard = Child<AdSafeguard>(end, "AdSafeguard", false);
            Btn(end.adSafeguard, "Back", "Back", end.adSafeguard, "ClickBack");
            end.nextRankWindow = Child<NextRankWindow>(end, "NextRankWindow", false);
            end.nextRankWindow.Chest = Btn(end.nextRankWindow, "Chest", "Open", end.nextRankWindow, "OpenChest").GetComponent<Image>();
            end.nextRankWindow.OkButton = Btn(end.nextRankWindow, "Ok", "OK", end.nextRankWindow, "ClickOk").GetComponent<Image>();
            end.nextRankWindow.RateUsWindow = Obj("RateUsWindow", end.nextRankWindow, false);
            ui.EndWin = end;

            // The tuning panels; their sliders and texts are the engine's fill.
            var debug = Obj("Debug", canvas);
            // ControlsSetup and SetupCamera share one active object under the canvas.
            Add<ControlsSetup>(debug);
            Add<SetupCamera>(debug);
            // The gamepad cursor moves over its parent, the screen.
            var cursor = Add<CursorInputModule>(Obj("Cursor", debug.transform));
            // The cursor's parent rect is stretched to the full screen size, for example 800 by
            // 600 on an 800x600 screen.
            cursor.parentRect = (RectTransform)debug.transform;
            cursor.parentRect.sizeDelta = new Vector2(Screen.width, Screen.height);
            // Screenshots are taken through a component on the main camera.
            Add<MakeScreenShot>(camera);
        }

        /// <summary>
        /// A shop card's button: Unity's button passes the card to the shop, so its click line is the button's own
        /// (click Button#n.OnPointerClick).
        /// </summary>
        private static void CardBtn(ShopCard card, string name, UnityEngine.Events.UnityAction<ShopCard> click)
        {
            var b = Child<Button>(card, name);
            b.gameObject.AddComponent<Image>();
            Label(b, "Text", name);
            // This Click component is not attached to onClick. It only lets the screen listing
            // print the button's own click line, while the lambda below does the real press.
            var shown = b.gameObject.AddComponent<Click>();
            shown.Target = b;
            shown.Method = "OnPointerClick";
            // The lambda captures card, so each card's buttons pass their own card rather than the
            // last one built.
            b.onClick.AddListener(() => click(card));
        }

        /// <summary>A battle player's body parts, weapon and foot steps, as the local and remote players share them.</summary>
        private static T Player<T>(GameObject go) where T : BattlePlayer
        {
            var player = Add<T>(go);
            // Both player kinds get 2D physics: a rigid body and a circle collider.
            Add<Rigidbody2D>(go);
            Add<CircleCollider2D>(go);
            player.NickName = Child<TextMesh>(player, "NickName");
            // The nick's TextMesh needs a MeshRenderer on its object to be drawn.
            Add<MeshRenderer>(player.NickName.gameObject);
            var weapon = Child<WeaponView>(player, "Weapon");
            weapon.Renderer = Add<SpriteRenderer>(weapon.gameObject);
            // The bullet prefab is built here, once per Player call, and carries a BulletView.
            weapon.BulletPrefab = Prefab("Bullet").transform;
            Add<BulletView>(weapon.BulletPrefab.gameObject);
            player.WeaponRoot = weapon;
            // The speech bubble starts hidden. Its Emoji renderer is the image the bubble shows.
            player.Bubble = Obj("Bubble", player, false);
            player.BubbleImage = Child<SpriteRenderer>(player.Bubble.transform, "Emoji");
            var dead = Add<DeadSpot>(Prefab("DeadSpot"));
            Add<SpriteRenderer>(dead.gameObject);
            dead.DeadBodies = new[] { Sprite("dead_0") };
            player.prefDeadSpot = dead;
            var current = player as CurrentPlayer;
            // Only the local player gets footsteps and a reload text; remote players skip this
            // block.
            if (current != null)
            {
                current.Step = Child<StepGen>(current, "Steps");
                current.Step.Prefabs = new[] { StepPrefab(current.Step, "StepLeft"), StepPrefab(current.Step, "StepRight") };
                // Sdvig has two entries, one each for the left and right step prefabs.
                current.Step.Sdvig = new[] { 0f, 0f };
                current.ReloadText = HudText(Obj("ReloadText", current));
            }
            return player;
        }

        /// <summary>A foot print under the steps: it follows the player, and its copies stay where they were made.</summary>
        private static StepTween StepPrefab(Component steps, string name)
        {
            // Each step template is an inactive child of the step generator, with its own
            // SpriteRenderer as its target.
            var step = Child<StepTween>(steps, name, false);
            step.Target = Add<SpriteRenderer>(step.gameObject);
            return step;
        }

        private static HudText HudText(GameObject go)
        {
            var hud = Add<HudText>(go);
            // The TextMesh sits on the same object as the HudText that drives it.
            hud.Text = Add<TextMesh>(go);
            return hud;
        }

        private static Sprite Sprite(string name)
        {
            // The sprite has no texture. Only its name matters, which the screen listing prints as
            // "sprite <name>" for images that show it.
            var s = UnityEngine.Sprite.Create(null, new Rect(0, 0, 1, 1), Vector2.zero);
            s.name = name;
            return s;
        }
    }
}
