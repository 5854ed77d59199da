/*
 * Drives the battle HUD: it subscribes to BattleController events in Start and turns them into
 * ammo, timer, kill bar, money and online-count updates, and routes button clicks back to
 * BattleController requests whose callbacks refresh the shop and labels. Money is held in a static
 * field that Start resets and that otherwise changes only through AddMoney or SetMoney, which also
 * re-evaluate the upgrade side button. The static helpers reach the scene through instance, which
 * Awake sets only once SWLoadManager is inited. Ad requests raised inside callbacks are deferred
 * by flags to LateUpdate, which also updates the FPS label.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityTools.Localization;
using System;

public class BattleUI : MonoBehaviour 
{
    /// <summary>
    /// Seconds the headshot popup stays, passed to HudText.Init.
    /// </summary>
    private const float headshotShowTime = 1f;
    /// <summary>
    /// At or below this many seconds left, the timer text turns red.
    /// </summary>
    private const int hotTimeInSeconds = 30;
    /// <summary>
    /// Fixed denominator of the in-room label, e.g. 7 players show as 7/20.
    /// </summary>
    private const int uiPlayersLimit = 20;
    private const string BattleUIKillingTriggerName = "Kill";
    /// <summary>
    /// Weapon id marked selected in the shop at Start.
    /// </summary>
    private const int defaultWeapon = 1;

    public static BattleUI instance;

    [Header("Modules")]
    public BattleCam Cam;
    public LogPanel _logPanel;
    public EmojiPanel _emojiPanel;
    public OnLineTable Online;
    public BattleShop Shop;    
    public Animator BattleUIKillingMessageObject;

    [Header("Prefabs")]
    public HudText prefHeadShot;
    public EndWindow EndWin;

    [Header("UI elements")]
    public Text AmmoCount;
    public Text ShopMoney;
    public Text ShopGold;
    public Text Money;
    public Text LostTime;
    public Text FpsLabel;
    public Text PingLabel;
    public Text InRoomLabel;
    public Text WeaponReloadText;
    public Image ShopButton;
    public Image selectedWeapon;    
    public Image BadConnection;
    public Image ExitButton;
    public Image[] Kills;
    public Text[] KillsCount;
    public GameObject Win;
    public GameObject Upgrade;
    public GameObject TableButton;
    public GameObject ExchangeButton;
    public GameObject NoAdsBuyButton;

    [Header("Joysticks")]
    public MobileJoystick MoveJoystick;
    public FireButtonDir Fire;
    public SwipeRotator Dir; 
    
    private OptionsWindow _optionsWin;
    /// <summary>
    /// Battle money, reset to zero in each Start; static so the static AddMoney and SetMoney can
    /// reach it.
    /// </summary>
    private static int _money;
    /// <summary>
    /// Gold shown in the shop, seeded from DataManager.User.Money in Start and lowered by
    /// exchanges.
    /// </summary>
    private static int _gold;
    /// <summary>
    /// Read by OnReward to decide whether the shop must be redrawn with the new money.
    /// </summary>
    public static bool inShop;   
    /// <summary>
    /// Set from kill and ad callbacks; LateUpdate issues one interstitial request and clears it.
    /// </summary>
    private bool updateIntersitial = false;

    /// <summary>
    /// Set by the banner callback; LateUpdate uses it to show the no-ads button outside the editor.
    /// </summary>
    private bool showBanner = false;    

    public static bool _fireActived = false;
    public static bool isMoveRotation = true;

    #region FPS / Ping

    private float _frameCount = 0f;
    private float _dt = 0f;
    /// <summary>
    /// Number of FPS label updates per second; 1 gives a one-second averaging window.
    /// </summary>
    private float _updateRate = 1f;  
    private int _fps = 0;

    #endregion

    #region Properties

    public static LogPanel logPanel {
        get { return instance._logPanel; }
    }

    public static EmojiPanel emojiPanel {
        get { return instance._emojiPanel; }
    }

    #endregion

    private void Awake()
    {
        // Without the loader, instance is left unset and the shop is not hidden, and every static
        // member here reads instance.
        if (!SWLoadManager.Inited){ return; }
        
        instance = this;
         
        // The shop panel starts hidden with inShop false.
        HideShop();
    }

    void Start ()
    {
        // Money starts at zero for each battle, while gold comes from the user's saved balance.
        _money = 0;
        _gold = DataManager.User.Money;

        ShopMoney.text = Money.text = "0";
        ShopGold.text = DataManager.User.Money.ToString();

        BattleShop.SetSelected(defaultWeapon);

        //Add events
        BattleController.OnSelfSpawn += OnCurrentPlayerSpawn;
        BattleController.OnSpawn += Online.UpdateList;
        BattleController.OnChangeOnline += OnChangePlayers;

        BattleController.OnTick += OnTick;
        BattleController.OnKill += OnPlayerKill;

        BattleController.OnShoot += OnPlayerShoot;
        BattleController.OnReload += OnPlayerReloadWeapon;

        BattleController.OnEndInfo += ShowEndInfo;

        BattleController.OnRewarded += OnReward;

        BattleController.OnAlertRecived += OnServerMessage;
        BattleController.OnShopAvailable += OnShopAwailable;                 

        // Controls are set here before any spawn, and again on each spawn and on each options
        // change.
        SetPlayerControl();

        Shop.Init();
    }
    void LateUpdate(){
        // The flag is cleared before the request, so a request that throws is logged once and not
        // retried every frame.
        if(updateIntersitial){
            updateIntersitial = false;
            try{
                AdManager.RequestInterstitial(null, null);
            } catch (Exception e){                
                Debug.Log("Intersitial exception at: " + e);
            }
        }

        // In the editor the no-ads button is never shown and the flag stays set.
        if(showBanner && !Application.isEditor){
            showBanner = false;
            NoAdsBuyButton.SetActive(true);
        }

        CalculatePingAndFps();
    }

    private void OnServerMessage(int msgCode, int parameter){
        Win.SetActive(true);

        // The key is built from the code, e.g. code 2 reads "$servicemsg2", with the parameter
        // passed as text.
        AlertManager.Show(LanguageManager.Get("$servicemsg"+msgCode, parameter.ToString()), 3);
    }

    private void OnReward(int  reward){        
        AddMoney(reward);

        // An open shop is redrawn so its cards reflect the reward money.
        if(inShop){
            Shop.Show(
                DataManager.GameWeapons, 
                _money, 
                ShopCardClick, 
                ShopCardBuy, 
                ClickRespawn);
        }
    }

    #region Battle Events

    /// <summary>
    /// Initialize playercontroller and swipe rotatoe
    /// </summary>
    /// <param name="player"></param>
    /// <param name="dir"></param>
    private void OnCurrentPlayerSpawn(BattlePlayer player, Vector2 dir, int ammo)
    {
        // Spawn closes the shop and re-evaluates the upgrade button for the new weapon before the
        // camera and controls attach to the player.
        HideShop();
        CheckAvailableUpgrades();
        //follow current player
        Cam.SetTarget(player, true);
        SetPlayerControl();

        //Direction of our player
        Dir.Init(dir);        

        // Spawn starts with a full magazine, e.g. 30 shows as 30/30, and the local player's count
        // is set to match.
        AmmoCount.text = ammo+"/"+ammo;
        BattleController.localPlayer.Ammo = ammo;

        SetWeaponIcon(player.Weapon.Id);

        try {
            if(!AdManager.AdsDisable){
                // The callback only raises a flag; LateUpdate reacts to it.
                AdManager.ShowBanner(() =>{                
                    showBanner = true;
                });  
            }         
        } catch (Exception e) {
            Debug.Log("Intersitial exception at: " + e);
        }

        // Event decorations are off while alive and are turned on again by the shop, death and end
        // screens.
        EventsManager.SetActiveEventsDecorations(false);
    }
    
    private void OnPlayerShoot(int ammo, int fullammo){
        // Clamped so negative counts show as zero, e.g. -1 of 30 shows 0/30.
        AmmoCount.text = Mathf.Clamp(ammo, 0, fullammo) + "/" + fullammo;
    }

    private void OnPlayerReloadWeapon(int fullammo, float reloadTime){
        // The label and the reload flag are reset by ReloadTimeOut after the reload time.
        StartCoroutine(ReloadTimeOut(fullammo, reloadTime));
    }

    private void OnTick(float passed, float lost)
    {
        // lost is the remaining time in seconds, e.g. 75 shows 1:15 in white and 25 shows 0:25 in
        // red.
        TimeSpan timeSpan = TimeSpan.FromSeconds(lost);

        LostTime.color = lost <= hotTimeInSeconds ? Color.red : Color.white;
        // Only the Minutes component is shown, so an hour or more drops the hours.
        LostTime.text = string.Format("{0:D1}:{1:D2}", timeSpan.Minutes, timeSpan.Seconds);
    }

    private void OnChangePlayers(BattlePlayer[] online)
    {
        InRoomLabel.text = string.Format("{0}/{1}", online.Length, uiPlayersLimit);
    }

    private void OnPlayerKill(BattleKill info, Dictionary<int, BattlePlayer> battlePlayers)
    {
        // Kill bars update on every kill, whoever is involved.
        UpdateTopInfo(info);

        //update online list
        Online.UpdateList(battlePlayers.Values.ToArray());

        //only if player was killer
        if(info.KillerId == BattleController.localPlayer.Id)
        {
            // The kill reward is added only for the local killer, and SetMoney then re-checks
            // affordable upgrades.
            AddMoney(info.Price);
            BattleUIKillingMessageObject.SetTrigger(BattleUIKillingTriggerName);
        }

        // When info.LocalPlayer is set, the camera follows the killer and an interstitial request
        // is queued for LateUpdate.
        if (info.LocalPlayer)
        {            
            updateIntersitial = true;
            Cam.SetTarget(info.Killer, false);
        }
    }

    private void OnShopAwailable(bool value)
    {
        // The null check skips the toggle when ShopButton is unassigned or destroyed.
        if(ShopButton){
            ShopButton.gameObject.SetActive(value);
        }
    }

    #endregion Battle Events

    #region Functions

    public void ShowBadConnection(bool value){
        // Activation is changed only when the state actually differs.
        if(BadConnection.gameObject.activeInHierarchy != value){
            BadConnection.gameObject.SetActive(value);
        }
    }

    public void ShowExitButton(bool value){
        ExitButton.gameObject.SetActive(value);
    }
    
    /// <summary>
    /// Add local player money and update UI
    /// </summary>
    /// <param name="value">amount</param>
    public static void AddMoney(int value) {        
        // Pass a negative value to spend, e.g. AddMoney(-250) after a purchase.
        _money += value;

        SetMoney(_money);
    }

    /// <summary>
    /// Static and reads instance, so it needs an active BattleUI; both money labels get the same
    /// text.
    /// </summary>
    public static void SetMoney(int value){
        _money = value;

        // The upgrade button is recomputed whenever money changes.
        instance.CheckAvailableUpgrades();

        instance.ShopMoney.text = instance.Money.text = _money.ToString();
    }

    /// <summary>
    /// Unlike money, a gold change updates only the shop label.
    /// </summary>
    private void AddGold(int value){
        _gold += value;
               
        ShopGold.text = _gold.ToString();
    }

    /// <summary>
    /// For player who dead
    /// </summary>
    /// <param name="result">Result for battle if he was winner or not</param>
    private void ShowEndInfo(BattleResult result){
        // Ending hides the banner, the shop and the online table before the end window opens.
        try {
            AdManager.HideBanner();
        } catch (Exception e) {
            Debug.Log("Intersitial exception at: " + e);
        }

        HideShop();

        Online.gameObject.SetActive(false);        

        EventsManager.SetActiveEventsDecorations(true);

        // The flag passed back picks between ReEnter and FightEndQuit.
        EndWin.Show(result, (reenter) =>{
            //for music
            AudioManager.PlayAmbient(false);

            if(reenter)
                BattleController.ReEnter();
            else
                BattleController.FightEndQuit();
        });
    }

    #endregion Functions

    #region Update UI

    public static void UpdateTopInfo(BattleKill info)
    {
        // Each bar fills as kills over the map's MaxKills, e.g. 5 of 20 gives 0.25; indices 0 and
        // 1 are the two sides.
        instance.Kills[0].fillAmount = (float)info.Kills[0] / BattleController.Map.MaxKills;
        instance.Kills[1].fillAmount = (float)info.Kills[1] / BattleController.Map.MaxKills;

        instance.KillsCount[0].text = "" + info.Kills[0];
        instance.KillsCount[1].text = "" + info.Kills[1];
    }

    public static void ShowWeaponReloadText(bool isShow){
        instance.WeaponReloadText.gameObject.SetActive(isShow);
    }

    #endregion

    #region Buttons

    /// <summary>
    /// UI
    /// Show shop on dead
    /// </summary>
    public static void ShowShopAndAds()
    {
        // A null target releases the camera from the dead player.
        instance.Cam.SetTarget(null, true);
        instance.ShowShop(true);  

        EventsManager.SetActiveEventsDecorations(true);

        // Ads are skipped on the macOS and Windows standalone players.
        if(Application.platform != RuntimePlatform.OSXPlayer 
        && Application.platform != RuntimePlatform.WindowsPlayer){        
            try {
                if(!AdManager.AdsDisable){
                    // If no interstitial is ready, LateUpdate requests one so a later death can
                    // show it.
                    if(!AdManager.IsInterstitialLoaded){
                        instance.updateIntersitial = true;
                    }

                    if(BattleController.localPlayer.Deaths > 0){
                        // An interstitial shows on the first death and on every third, e.g. deaths
                        // 1, 3, 6 and 9 but not 2, and only when loaded; its callback queues a new
                        // request.
                        if((BattleController.localPlayer.Deaths == 1 || BattleController.localPlayer.Deaths % 3 == 0) && AdManager.IsInterstitialLoaded){
                            AdManager.ShowInterstitial(() =>{
                                instance.updateIntersitial = true;
                            });
                        }
                    }
            }
            } catch (Exception e) {
                Debug.Log("Intersitial exception at: " + e);
            }    
        }
    }

    /// <summary>
    /// UI
    /// Show tab stats
    /// </summary>
    /// <param name="value"></param>
    public void ClickTableButton(bool value)
    {
        // The stats table and its open button are never visible together.
        Online.gameObject.SetActive(value);
        TableButton.SetActive(!value);
    }

    /// <summary>
    /// UI
    /// Exit from battle   
    /// </summary>
    public void ClickExit(){
        AlertManager.Query(LanguageManager.Get("$exitgame"),  LanguageManager.Get("$bexitquery"), ClickStrongExit);
    }  
    #region InAppPurchase(NoAds)

    public void ClickBuyNoAds(){
        // The product id is "no_ads"; on success ads are disabled, and on failure val is only
        // logged.
        InAppShop.Buy("no_ads", (val, result) =>{
            if(!result){
                Debug.Log("No buy " + val);
            }
            else{                    
                try{
                    AdManager.DisableAds();  
                } catch (Exception e) {
                    Debug.Log("Intersitial exception at: " + e);
                }             
            }
        });
    }

    #endregion InAppPurchase(NoAds)

    public void ClickStrongExit(){
        BattleController.FightEndQuit();
    }
    
    /// <summary>
    /// UI
    /// Open options window
    /// </summary>
    public void ClickOptions()
    {
        // The window is parented under Win and kept in _optionsWin so the close callback can
        // destroy it.
        GameObject window = Instantiate(BattleResources.GetOptionsWin(), Win.transform);
        _optionsWin = window.GetComponent<OptionsWindow>();
        // The first callback stores sound, music, control type and language, then reapplies the
        // controls so a control change takes effect at once.
        _optionsWin.Open(SettingsManager.SoundEnabled, SettingsManager.MusicEnabled, (int)SettingsManager.Control, SettingsManager.Language, 
        (s, m, c, l) => { 
            SettingsManager.SoundEnabled = s;
            SettingsManager.MusicEnabled = m;
            SettingsManager.Control = (MobileControlType)c;
            SettingsManager.Language = l;

            SetPlayerControl();
            }, (exit) =>         
            {         
                Destroy(_optionsWin.gameObject);

                // Closing with exit set still asks for confirmation before quitting.
                if(exit)
                    AlertManager.Query(LanguageManager.Get("$exitgame"), LanguageManager.Get("$bexitquery"), 
                    () => {
                        BattleController.FightEndQuit();
                    });
            });
    }
    
    /// <summary>
    /// UI
    /// Show text over player when his killg somebody with headshot
    /// </summary>
    /// <param name="pos"></param>
    public static void ShowHeadShot(Vector3 pos)
    {
        // The popup is placed two units above the given position.
        Vector3 dir = Vector3.up * 2; 
        HudText txt = Instantiate(instance.prefHeadShot);
        txt.transform.position = pos + dir;
        txt.Init("HEADSHOT", headshotShowTime, true);
    }

    /// <summary>
    /// Detaches the move, fire and direction handlers; SetPlayerControl attaches them again.
    /// </summary>
    public static void BattleStop()
    {
        instance.MoveJoystick.OnChange = null;
        instance.Fire.OnChange -= PlayerController.OnChangeFire;
        instance.Dir.OnChange = null;
    }

    private void SetPlayerControl()
    {
        //Plugging handlres for right move control type
        //System keyboard or joysticks
        bool joystics = GameConfig.playerControlType == PlayerControllerType.mobile;

        if(joystics){
            MoveJoystick.OnChange  = PlayerController.OnChangeMove;
            // Fire is an event, so its handler is removed before it is added again; each call of
            // this method leaves one fire handler, which BattleStop removes.
            Fire.OnChange -= PlayerController.OnChangeFire;
            Fire.OnChange += PlayerController.OnChangeFire;
            Dir.OnChange = PlayerController.OnChangeDir;
        }

        // Without joysticks the handlers are left as they were and the joystick objects are only
        // hidden.
        MoveJoystick.gameObject.SetActive(joystics);
        Fire.gameObject.SetActive(joystics);
                
        // In manual mode the direction swiper is hidden even with joysticks.
        if(SettingsManager.Control == MobileControlType.manual)
        {
            //fire state is sending with input delta
            Fire.SetCallback(PlayerController.OnChangeFire);
            Dir.gameObject.SetActive(false);
        }
        else
        {
            //send input by punch
            Fire.SetCallback(null);
            Dir.gameObject.SetActive(joystics);            
        }
    }

    #region Change Weapon

    /// <summary>
    /// Used both to respawn a dead player and, while alive, to switch weapon from the shop.
    /// </summary>
    public void ClickRespawn(int weaponId){
        if(BattleController.localPlayerIsSpawned){
            BattleController.Shopping(false, null);
            BattleController.RefreshPlayerWeapon(weaponId);
            SetWeaponIcon(weaponId);            
            // Camera zoom follows the new weapon's Seek stat.
            Cam.OrthoSize = BattleController.localPlayer.Weapon.ActualStats().Seek;
            CheckAvailableUpgrades();
            HideShop();
        }
        else{            
            // A dead player respawns with the group of the chosen weapon id.
            BattleController.Respawn(DataManager.GameWeapons[weaponId].Group); 
        }    

        // Every group whose buy status is a weapon id gets that weapon's full ammo in _ammo;
        // groups with a negative status are left alone.
        int groups = Shop.WeaponGroupsCount();
        for(int i = 0; i < groups; i++){
            if(Shop.GetWeaponBuyStatus(i) >= 0){
                BattleController.localPlayer._ammo[i] = DataManager.GameWeapons[Shop.GetWeaponBuyStatus(i)].ActualStats().Ammo;
            }
        }

        // The label shows the current weapon full, e.g. 30/30.
        var am = BattleController.localPlayer.Weapon.ActualStats().Ammo;
        AmmoCount.text = am + "/" + am;

        EventsManager.SetActiveEventsDecorations(false);
    }

    /// <summary>
    /// Returns the current weapon with isUpgrade true when its level is below the top and the
    /// upgrade is affordable. Only when the level is at the top or negative does it look at the
    /// weapon after it in the group's upgrade legend, returned with isUpgrade false if its level is
    /// non-negative and it is affordable. Otherwise it returns null, including for an upgradable
    /// weapon the player cannot afford.
    /// </summary>
    private WeaponClass GetNextWeaponForUpgrade(out bool isUpgrade){
        int nextWeapon = -1;
        isUpgrade = false;
        var ret = default(WeaponClass);

        var currentWeapon = BattleController.localPlayer.Weapon;

        if(currentWeapon == null)
        {
            return ret;
        }
        
        var group = DataManager.User.WeaponUpgradeLegend[currentWeapon.Group];

        for(int a = 0; a < group.Length; a++)
        {
            // Example: legend [3, 4, 5] with weapon 4 picks 5; the last entry has no successor.
            if(group[a] == currentWeapon.Id && a != group.Length -1){
                nextWeapon = group[a+1];
            }
        }

        int currentLevel = DataManager.User.WeaponsInventory[BattleController.localPlayer.Weapon.Id];

        // With UpgradesCount 3, levels 0 and 1 can still upgrade and level 2 is the top.
        if(currentLevel >= 0 && currentLevel < BattleController.localPlayer.Weapon.UpgradesCount - 1){
            if(_money >= BattleController.localPlayer.Weapon.UpgradeStats().UpgradePrice)
            {
                isUpgrade = true;

                ret = currentWeapon;
            }
        }
        else
        {
            if(nextWeapon == -1)
            {
                return ret;
            }

            var next = DataManager.GameWeapons[nextWeapon];            
            int nextLevel = DataManager.User.WeaponsInventory[nextWeapon];

            // Only a next weapon with a non-negative inventory level is offered.
            if(nextLevel >= 0)
            {
                if(_money >= next.ActualStats().MoneyPrice)
                {
                    isUpgrade = false;

                    ret = next;
                }
            }
        }                

        return ret;
    }

    private void CheckAvailableUpgrades(){
        // Hidden first, so it stays hidden when nothing is affordable.
        Upgrade.SetActive(false);

        bool isUpgrade = false;

        var nextWeapon = GetNextWeaponForUpgrade(out isUpgrade);

        if(nextWeapon == null)
        {
            return;
        }

        // Upgrades show the UpgradeStats price; purchases show the next weapon's MoneyPrice.
        if(isUpgrade){
            ShowUpgradeButton(nextWeapon.Name, nextWeapon.UpgradeStats().UpgradePrice);
        }
        else {         
            ShowUpgradeButton(nextWeapon.Name, nextWeapon.ActualStats().MoneyPrice);
        }
    }

    private void SetWeaponIcon(int id){
        // Negative ids leave the icon unchanged.
        if(id >= 0){
            instance.selectedWeapon.sprite = MainResources.GoldShopWeapons[id];
        }
    }

    public void ClickUpgradeWeapon(){
        Upgrade.SetActive(false);

        bool isUpgrade = false;
        // The choice is re-evaluated at click time, so it matches the current money and weapon.
        var weapon = GetNextWeaponForUpgrade(out isUpgrade);

        if(weapon == null)
        {
            return;
        }

        if(isUpgrade){
            // result is treated as a weapon id on success and negative on failure.
            BattleController.UpgradeWeapon(weapon.Group, weapon.Id, (result)=>{
                if(result >= 0){
                    var par = weapon.GetUpgradedParametrInfo();

                    if(par != null)                    
                        logPanel.AddLogUpgradeWeapon(par[0], LanguageManager.Get(par[1]));

                    // The level rises by one, clamped to the top, e.g. 1 becomes 2 with
                    // UpgradesCount 3 and then stays 2; the ammo label keeps the current count
                    // over the new magazine size.
                    int currLevel = DataManager.User.WeaponsInventory[result];
                    //upgrade class in inventory list
                    DataManager.User.WeaponsInventory[result] = Mathf.Clamp(currLevel + 1, 0, DataManager.GameWeapons[result].UpgradesCount-1);
                    //decrease money
                    AddMoney(-weapon.ActualStats().UpgradePrice);
                    //Refresh ammo panel
                    AmmoCount.text = BattleController.localPlayer.Ammo + "/" + weapon.ActualStats().Ammo;                    
                }
            });
        }
        else 
        {
            BattleController.BuyWeapon(weapon.Group, (result) =>{
                if(result >= 0){
                    // A bought weapon becomes selected, is recorded in the shop, is equipped and
                    // starts with a full magazine.
                    BattleShop.SetSelected(result);

                    Shop.Buy(weapon.Group, result);

                    BattleController.RefreshPlayerWeapon(result);
                    SetWeaponIcon(weapon.Id);

                    logPanel.AddLogBuyWeapon(LanguageManager.Get("$youget"), weapon.Name);

                    AddMoney(-weapon.ActualStats().MoneyPrice);                    

                    AmmoCount.text = weapon.ActualStats().Ammo + "/" + weapon.ActualStats().Ammo;
                    BattleController.localPlayer.Ammo = weapon.ActualStats().Ammo;
                }
            });
        }
    }

    public void ClickWeaponReload() {
        // Reload is requested only when spawned, not already reloading and the magazine is not
        // full.
        if(BattleController.localPlayer.isSpawned 
        && !BattleController.localPlayer.inReload 
        && !(BattleController.localPlayer.Ammo == BattleController.localPlayer.Weapon.ActualStats().Ammo)){
            BattleController.ReloadWeapon();
        }
    }

    public void ClickWeaponSwitch(bool inLeft) {
        
        // Switching is blocked during a reload.
        if(BattleController.localPlayer.inReload)
            return;

        int currentWeaponGroup = BattleController.localPlayer.Weapon.Group;
        int groups = Shop.WeaponGroupsCount();

        int nextWeaponIndex = currentWeaponGroup;

        if(inLeft){
            // Groups wrap around, e.g. with 4 groups, left from 0 goes to 3 and right from 3 goes
            // to 0; groups with a negative buy status are skipped.
            nextWeaponIndex = currentWeaponGroup - 1 < 0 ? (groups - 1) : (currentWeaponGroup - 1);
            // The loop ends only on a group with a non-negative buy status.
            while(Shop.GetWeaponBuyStatus(nextWeaponIndex) < 0){
                if(nextWeaponIndex <= 0){
                    nextWeaponIndex = groups - 1;
                }
                else{
                    nextWeaponIndex--;
                }
            }
        } 
        else{
            nextWeaponIndex = currentWeaponGroup + 1 < groups ? (currentWeaponGroup + 1) : 0;
            while(Shop.GetWeaponBuyStatus(nextWeaponIndex) < 0){
                if(nextWeaponIndex >= groups - 1){
                    nextWeaponIndex = 0;
                }
                else{
                    nextWeaponIndex++;
                }
            }
        }

        var weaponId = Shop.GetWeaponBuyStatus(nextWeaponIndex);
        
            if(weaponId >= 0)
            BattleController.ChangeWeapon(
                nextWeaponIndex, 
                weaponId, 
                (result)=>{
                    if(result >= 0){
                        BattleShop.SetSelected(result);
                        BattleController.RefreshPlayerWeapon(result);
                        SetWeaponIcon(result);

                        AmmoCount.text = BattleController.localPlayer.Ammo + "/" + BattleController.localPlayer.Weapon.ActualStats().Ammo;                    

                        // Zoom is set through the main camera's BattleCam to the Seek stat.
                        Camera.main.GetComponent<BattleCam>().OrthoSize = BattleController.localPlayer.Weapon.ActualStats().Seek;

                        CheckAvailableUpgrades();
                    }
            });
    }

    #endregion Change Weapon

    #region Shop

    public void ClickExchange(){
        // Both values are read from DataManager.Settings by key.
        int gold = DataManager.Settings["goldCost"];
        int money = DataManager.Settings["moneyValue"];

        // Gold is traded for a fixed amount of money, both from settings.
        if(_gold >= gold){
            AddGold(-gold);
            MainController.SetGold();
            AddMoney(money);

            Debug.Log("You pay " + money + " dollars");

            Shop.Show(
                DataManager.GameWeapons, 
                _money, 
                ShopCardClick, 
                ShopCardBuy, 
                ClickRespawn);

            // The exchange button hides after one exchange and shows again only when ShowShop runs
            // while not spawned.
            ExchangeButton.SetActive(false);
        }
        else
        {
            Debug.Log("Not enought gold coins");
        }
    }

    /// <summary>
    /// UI
    /// Open shop by button open-> callback with bool arg
    /// </summary>
    public void ClickOpenShop()
    {
        // Opening is refused while dead; ShowShop is called back with the bool answer.
        if(BattleController.localPlayerIsSpawned){
            BattleController.Shopping(true, ShowShop);
        }
    }

    public static void HideShop()
    {
        inShop = false;
        instance.Shop.gameObject.SetActive(false);
    }

    /// <summary>
    /// Open - close shop
    /// </summary>
    /// <param name="value"></param>
    private void ShowShop(bool value)
    {
        if(value){
            // Gold exchange is offered only while not spawned, i.e. in the death shop.
            ExchangeButton.SetActive(!BattleController.localPlayerIsSpawned);
            Shop.Show(
                DataManager.GameWeapons, 
                _money, 
                ShopCardClick, 
                ShopCardBuy, 
                ClickRespawn);

            // The banner is hidden while the shop covers the screen.
            try {
                AdManager.HideBanner();
            } catch (Exception e) {
                Debug.Log("Intersitial exception at: " + e);
            }

            EventsManager.SetActiveEventsDecorations(true);
        }
    }

    /// <summary>
    /// UI
    /// Select item in shop
    /// </summary>
    /// <param name="card"></param>
    private void ShopCardClick(ShopCard card)
    {
        // Selecting a card equips its weapon; on success the selection mark moves and the shop
        // redraws.
        BattleController.ChangeWeapon(
            card.Group, 
            card.CurrentId, 
            (result)=>{
                if(result >= 0){
                    BattleShop.SetSelected(card.CurrentId);
                    Shop.Show(
                        DataManager.GameWeapons, 
                        _money, 
                        ShopCardClick, 
                        ShopCardBuy, 
                        ClickRespawn);
                }
        });
    }

    /// <summary>
    /// UI
    /// Buy item in shop
    /// For shop class
    /// </summary>
    /// <param name="card"></param>
    private void ShopCardBuy(ShopCard card)
    {
        WeaponClass wpn = DataManager.GameWeapons[card.CurrentId];
        int wpnState = DataManager.User.WeaponsInventory[card.CurrentId];
        int state = Shop.GetWeaponBuyStatus(card.Group);

        // A bought group whose weapon is below its top level is upgraded; otherwise the group is
        // bought, e.g. UpgradesCount 3 at level 2 falls through to buying.
        if(wpnState < wpn.UpgradesCount - 1 && state != -1){
            BattleController.UpgradeWeapon(card.Group, wpn.Id, (result) => {
                if(result >= 0){
                    // The card's own Cost is charged, not a price from the weapon stats.
                    AddMoney(-card.Cost);
                    int currLevel = DataManager.User.WeaponsInventory[result];

                    DataManager.User.WeaponsInventory[result] = Mathf.Clamp(currLevel + 1, 0, DataManager.GameWeapons[result].UpgradesCount-1);

                    Shop.Show(DataManager.GameWeapons, _money, ShopCardClick, ShopCardBuy, ClickRespawn);
                }
            });
        }
        else{
            BattleController.BuyWeapon(card.Group, (result) => {
                if(result >= 0){
                    AddMoney(-card.Cost);

                    BattleShop.SetSelected(result);

                    Shop.Buy(card.Group, result);

                    Shop.Show(DataManager.GameWeapons, _money, ShopCardClick, ShopCardBuy, ClickRespawn);
                }
            });
        }
    }

    /// <summary>
    /// Show upgrade side button with weapon and price
    /// </summary>
    /// <param name="message">Weapon name and parameters</param>
    /// <param name="cash">Price to buy upgrade</param>
    private void ShowUpgradeButton(string message, int cash) {
        // Only the price is shown, e.g. cash 250 reads "Upgrade: 250$".
        Upgrade.GetComponentInChildren<Text>(true).text = $"Upgrade: {cash}$";
        Upgrade.SetActive(true);
    }

    #endregion Shop

    /// <summary>
    /// Formats as RRGGBBAA in hex, e.g. opaque red gives "FF0000FF".
    /// </summary>
    public string ColorToHex(Color color){
        Color32 c = color;
        string hex = System.String.Format("{0:X2}{1:X2}{2:X2}{3:X2}", c.r, c.g, c.b, c.a);
        return hex;
    }

    #endregion Buttons

    #region Ping/Fps misc

    void CalculatePingAndFps()
    {
        _frameCount++;
        _dt += Time.deltaTime;
        // With _updateRate 1 the label updates about once a second; e.g. 61 frames in 1.02 s give
        // 59 FPS.
        if (_dt > 1.0 / _updateRate)
        {
            _fps = (int)(_frameCount / _dt);
            _frameCount = 0;
            // Subtracting carries the 0.02 s overshoot into the next window instead of dropping
            // it.
            _dt -= 1.0f / _updateRate;
            FpsLabel.text = "FPS:" + _fps;
        }
    }

    public void Ping(){
        StartCoroutine(PingDo());
    }
    IEnumerator PingDo(){          
        // Pings the room's Ip.
        Ping pingSender = new Ping(BattleController.Room.Ip);

        // Polls once a second until the ping completes; the time is shown in milliseconds.
        while (!pingSender.isDone)        
        {                        
            yield return new WaitForSeconds(1);
        }

        PingLabel.text = "Ping:" + pingSender.time;
        // DestroyPing releases the ping after its result is read.
        pingSender.DestroyPing();
    }

    #endregion Ping/Fps

    #region Misc

    private IEnumerator ReloadTimeOut(int ammo, float time){
        // The realtime wait ignores timeScale and ends 0.1 s early, e.g. 2 s becomes 1.9 s.
        yield return new WaitForSecondsRealtime(time - 0.1f);

        // After the wait the magazine shows full, reloading is cleared and the reload text hides.
        AmmoCount.text = ammo+"/"+ammo;

        BattleController.localPlayer.inReload = false;

        ShowWeaponReloadText(false);
    }

    #endregion Misc
}
