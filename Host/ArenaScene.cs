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
        public static void ArenaScene()
        {
            var camera = Obj("Main Camera");
            camera.tag = "MainCamera";
            Add<Camera>(camera);
            var cam = Add<BattleCam>(camera);

            var battle = Add<BattleController>(Obj("BattleController"));
            Add<SWNetController>(battle.gameObject);
            battle.ItemsPool = Obj("Items").transform;
            battle.prefPlayerLocal = Player<CurrentPlayer>(Obj("Player")).gameObject;
            battle.prefPlayerRemote = Player<RemotePlayer>(Prefab("RemotePlayer")).gameObject;
            var item = Add<BattleItem>(Prefab("BattleItem"));
            Add<SpriteRenderer>(item.gameObject);
            item.ItemSprites = new[] { Sprite("medpack"), Sprite("money") };
            battle.prefBattleItem = item;
            var contact = Add<SpriteAnimBack>(Prefab("ContactSprite"));
            Add<SpriteRenderer>(contact.gameObject);
            battle.ContactSprite = contact;
            battle.WallFrames = new[] { Sprite("wall_0"), Sprite("wall_1") };
            battle.DamagedFrames = new[] { Sprite("damaged_0"), Sprite("damaged_1") };

            Add<PlayerController>(Obj("PlayerController"));

            var canvas = Root("Canvas");
            var ui = Child<BattleUI>(canvas, "BattleUI");
            ui.Cam = cam;
            foreach (var name in new[] { "AmmoCount", "ShopMoney", "ShopGold", "Money", "LostTime", "FpsLabel", "PingLabel", "InRoomLabel", "WeaponReloadText" })
            {
                typeof(BattleUI).GetField(name).SetValue(ui, Label(ui, name, string.Empty));
            }
            ui.Kills = new[] { Img(ui, "KillsRed"), Img(ui, "KillsBlue") };
            ui.KillsCount = new[] { Label(ui, "KillsCountRed", "0"), Label(ui, "KillsCountBlue", "0") };
            ui.Upgrade = Btn(ui, "Upgrade", "Upgrade", ui, "ClickUpgradeWeapon").gameObject;
            ui.TableButton = Btn(ui, "Table", "Table", ui, "ClickTableButton").gameObject;
            ui.ExchangeButton = Btn(ui, "Exchange", "Exchange", ui, "ClickExchange").gameObject;
            ui.NoAdsBuyButton = Btn(ui, "NoAds", "No ads", ui, "ClickBuyNoAds", string.Empty, false).gameObject;
            ui.ShopButton = Btn(ui, "Shop", "Shop", ui, "ClickShop").GetComponent<Image>();
            ui.ExitButton = Btn(ui, "Exit", "Exit", ui, "ClickExit").GetComponent<Image>();
            ui.BattleUIKillingMessageObject = Child<Animator>(ui, "KillingMessage");
            ui.prefHeadShot = HudText(Prefab("HeadShot"));

            var online = Child<OnLineTable>(ui, "OnLineTable", false);
            online.Lines = new TableLine[6];
            for (int i = 0; i < online.Lines.Length; i++)
            {
                var line = Child<TableLine>(online, "Line" + i);
                line.Nick = Label(line, "Nick", string.Empty);
                line.Deaths = Label(line, "Deaths", string.Empty);
                line.Kills = Label(line, "Kills", string.Empty);
                line.Team = Img(line, "Team");
                line.Pos = Label(line, "Pos", string.Empty);
                online.Lines[i] = line;
            }
            ui.Online = online;

            var shop = Child<BattleShop>(ui, "BattleShop", false);
            shop.Cards = new ShopCard[4];
            for (int i = 0; i < shop.Cards.Length; i++)
            {
                var card = Child<ShopCard>(shop, "Card" + i);
                foreach (var f in new[] { "Price", "Title", "CurrentLevel", "NextLevel", "progressLevelLabel", "upgradeMessageLabel" })
                {
                    typeof(ShopCard).GetField(f).SetValue(card, Label(card, f, string.Empty));
                }
                foreach (var f in new[] { "Bg", "Icon", "UpArrow", "progressFiller" })
                {
                    typeof(ShopCard).GetField(f).SetValue(card, Img(card, f));
                }
                card.Indicators = new[] { Img(card, "Indicator1"), Img(card, "Indicator2"), Img(card, "Indicator3") };
                Btn(card, "Select", "Select", shop, "CardClickSelect", i.ToString());
                Btn(card, "Buy", "Buy", shop, "CardClickBuy", i.ToString());
                shop.Cards[i] = card;
            }
            ui.Shop = shop;

            var end = Child<EndWindow>(ui, "EndWindow", false);
            end.ListRoot = Obj("List", end).transform;
            var endLine = Add<EndTableLine>(Prefab("EndTableLine"));
            endLine.Num = Label(endLine, "Num", string.Empty);
            endLine.Nick = Label(endLine, "Nick", string.Empty);
            endLine.Kills = Label(endLine, "Kills", string.Empty);
            endLine.Reward = Label(endLine, "Reward", string.Empty);
            endLine.Deaths = Label(endLine, "Deaths", string.Empty);
            endLine.Teams = new[] { Img(endLine, "Team0"), Img(endLine, "Team1") };
            end.Rect = (RectTransform)end.transform;
            end.LinePrefab = endLine;
            end.CurrKills = Label(end, "CurrKills", string.Empty);
            end.CurrReward = Label(end, "CurrReward", string.Empty);
            end.WinTeams = new[] { Obj("WinRed", end, false), Obj("WinBlue", end, false), Obj("Draw", end, false) };
            end.TopHeaders = new[] { Label(end, "Header0", string.Empty), Label(end, "Header1", string.Empty) };
            end.watchAds = Btn(end, "WatchAds", "x2", end, "ClickWatchAds").gameObject;
            Btn(end, "Again", "Play again", end, "Click", "true");
            Btn(end, "Menu", "Menu", end, "Click", "false");
            ui.EndWin = end;
        }

        /// <summary>A battle player's body parts, weapon and foot steps, as the local and remote players share them.</summary>
        private static T Player<T>(GameObject go) where T : BattlePlayer
        {
            var player = Add<T>(go);
            Add<Rigidbody2D>(go);
            Add<CircleCollider2D>(go);
            player.NickName = Child<TextMesh>(player, "NickName");
            Add<MeshRenderer>(player.NickName.gameObject);
            var weapon = Child<WeaponView>(player, "Weapon");
            weapon.Renderer = Add<SpriteRenderer>(weapon.gameObject);
            weapon.BulletPrefab = Prefab("Bullet").transform;
            Add<BulletView>(weapon.BulletPrefab.gameObject);
            player.WeaponRoot = weapon;
            var dead = Add<DeadSpot>(Prefab("DeadSpot"));
            Add<SpriteRenderer>(dead.gameObject);
            dead.DeadBodies = new[] { Sprite("dead_0") };
            player.prefDeadSpot = dead;
            var current = player as CurrentPlayer;
            if (current != null)
            {
                current.Step = Child<StepGen>(current, "Steps");
                current.Step.Prefabs = new[] { StepPrefab("StepLeft"), StepPrefab("StepRight") };
                current.Step.Sdvig = new[] { 0f, 0f };
                current.ReloadText = HudText(Obj("ReloadText", current));
            }
            return player;
        }

        private static StepTween StepPrefab(string name)
        {
            var step = Add<StepTween>(Prefab(name));
            Add<SpriteRenderer>(step.gameObject);
            return step;
        }

        private static HudText HudText(GameObject go)
        {
            var hud = Add<HudText>(go);
            hud.Text = Add<TextMesh>(go);
            return hud;
        }

        private static Sprite Sprite(string name)
        {
            var s = UnityEngine.Sprite.Create(null, new Rect(0, 0, 1, 1), Vector2.zero);
            s.name = name;
            return s;
        }
    }
}
