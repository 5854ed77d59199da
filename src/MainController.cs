/*
 * Drives the main menu scene. On entry it checks that loading has finished and that the main
 * server connection is up. It then chains gold shop setup, an optional interstitial ad, the user
 * download, resource loading and rank checks before hiding the loading screen. Button handlers
 * open shops, options, skin selection and social screens, and start local or network battles
 * through a battle splash that loads the arena. A static list of escape handlers, shared with the
 * windows, gives the Escape key to the most recently registered one, and the menu registers itself
 * to offer quitting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FacebookTools;
using JsonFx.Json;
using UnityTools.Localization;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainController : MonoBehaviour, IEscapeHandler
{
    #region singleton
    /// <summary>
    /// Set in Awake only after the loading check passes, so it stays unset when the scene is
    /// redirected to the loading scene.
    /// </summary>
    public static MainController instance;
    /// <summary>
    /// True while the quit query from EscapeHandler is open; Update ignores Escape during that
    /// time.
    /// </summary>
    bool isExitWindowOpen = false;
    #endregion
    /// <summary>
    /// Static, so it outlives this scene's instance; Update passes Escape only to the last entry,
    /// which makes the list work as a stack of open windows.
    /// </summary>
    private static List<IEscapeHandler> _handlers = new List<IEscapeHandler>();
	public Transform WindowsRoot;
    public Text Money;
    public StatTable Table;

    public Image UserSkinImage;

    /// <summary>
    /// Static flag that survives scene loads. ContinueLoad reads it, together with a surviving
    /// BattleSplash, to start another battle instead of showing the menu; the battle methods clear
    /// it and the connection timeout sets it.
    /// </summary>
    public static bool ReEnter;

    /// <summary>
    /// Seconds StartConnectionTimeout waits for the battle server reply, also used as the alert's
    /// display time.
    /// </summary>
    private float ConnectionTimeout = 2f;
    /// <summary>
    /// Cleared by the reply to the battle request; if it is still true when the wait ends, no reply
    /// came in time.
    /// </summary>
    private bool ConnectionIsTimeout = true;

    public Image PlayButton;

    public SkinSelector Skins;
    public GameObject TaskBar;

    public Text Version;

    public MessageManager MessageWin;

    public GoldShop goldShop;

    public WeaponGoldShop weaponGoldShop;

    public NextRankWindow nextRankWindow;
    public RanksWindow ranksWindow;

    public HalloweenCardWindow halloweenCard;

    /// <summary>
    /// Runs the first step of the menu start chain; the rest continues in ContinueLoad once the
    /// gold shop calls back.
    /// </summary>
    void Awake()
    {
        // Opening this scene before the loading scene has finished sends the player there instead,
        // leaving everything below unset.
        if(!SWLoadManager.Inited)
        {
            SceneManager.LoadScene((int)Scenes.Loading);
            return;
        }
            
        instance = this;
        
        // A main connection lost in the menu, or already lost while a battle ended, takes the
        // player back to the sign-in scene, as in the arena.
        if (!SWGateway.Main.Connected)
        {
            var bs = FindObjectOfType<BattleSplash>();
            if (bs != null)
                bs.Hide(true);
            OnMainServerDisconnect();
            return;
        }
        // Subscribed only once the connection is known to be up; OnDestroy removes it again.
        SWGateway.Main.OnDisconnect += OnMainServerDisconnect;

        goldShop.Init(ContinueLoad);
    }

    void OnDestroy()
    {
        if (SWGateway.Main != null)
            SWGateway.Main.OnDisconnect -= OnMainServerDisconnect;
    }

    /// <summary>
    /// Static, so the same delegate is added and removed; it unsubscribes itself before stopping
    /// the gateway and switching to the sign-in scene.
    /// </summary>
    private static void OnMainServerDisconnect()
    {
        SWGateway.Main.OnDisconnect -= OnMainServerDisconnect;
        SWGateway.Main.Stop();
        SceneManager.LoadScene((int)Scenes.Authorisation);
    }
 
    void Start()
    {
        // Awake has already redirected to the loading scene in this case, so the version text is
        // left alone.
        if(!SWLoadManager.Inited)
            return;

        Version.text = "v" + Application.version;
    }
    void Update()
    {
      // Escape is checked against the open quit query first, then goes to the newest registered
      // window, and only with an empty list straight to quitting through SWLoadManager.
      if(Input.GetKeyDown(KeyCode.Escape))
      {
          if(isExitWindowOpen)
              return;

          if (_handlers.Count > 0)
          {
              _handlers.Last().EscapeHandler();
              return;
          }

          SWLoadManager.HideModules(new int[]{1});
          SWLoadManager.Show(Application.Quit, true, 0);
      }
    }
    public void ClearPlayerPreferences()
    {
        PlayerPrefs.DeleteAll();
    }
    #region Ads
    /// <summary>
    /// Requests an interstitial only on non-desktop players with ads enabled; ActivateMain is given
    /// as both callbacks, so the menu starts whichever one the ad manager calls, and desktop
    /// players skip straight to it.
    /// </summary>
    void LoadAd()
    {
        if(!AdManager.AdsDisable && Application.platform != RuntimePlatform.OSXPlayer && Application.platform != RuntimePlatform.WindowsPlayer)
            AdManager.RequestInterstitial(ActivateMain, ActivateMain);
        else
            ActivateMain();
    }
    #endregion

    #region Actions
    /// <summary>
    /// Called by goldShop.Init when it finishes; prices are set only outside the desktop players.
    /// </summary>
    void ContinueLoad()
    {
        if (Application.platform != RuntimePlatform.OSXPlayer && Application.platform != RuntimePlatform.WindowsPlayer)
            goldShop.SetPrices();

        // The menu starts normally unless a BattleSplash survived from a battle and ReEnter is
        // set.
        var bs = FindObjectOfType<BattleSplash>();
        if (bs == null || !ReEnter)
            LoadAd();
        else //Вернулись с боя
        {
            // The last battle's server type picks the mode: remote requests a new network battle,
            // anything else starts a local one.
            if (SettingsManager.serverType == ServerType.remote)
                PlayMultiPlayer();
            else
                PlaySinglePlayer();
        }
    }

    /// <summary>
    /// Registers the menu for Escape, then asks the main server for the user. Everything after
    /// needs that reply, so it runs nested: decode the user, load MainResources, then fill the
    /// skin, gold, rank and stats UI. Five steps of 0.1 add 0.5 to the loading progress before the
    /// loading screen or battle splash is hidden and messages are shown.
    /// </summary>
    void ActivateMain()
    {
        RegisterEscape(this);
        EventsManager.SetActiveEventsDecorations(true);

        SWGateway.Main.Send(1, 0, ub =>
        {
            DataManager.DecodeUser(ub);

            SWLoadManager.AddProgress(0.1f);

            MainResources.Load(() =>
            {
                // UpdateSkin and the weapon shop read sprites from MainResources, so they must
                // wait for Load to call back.
                UpdateSkin();

                weaponGoldShop.Init(UpdateUserGoldUI);

                SWLoadManager.AddProgress(0.1f);

                UpdateUserGoldUI();
                CheckRank();

                SWLoadManager.AddProgress(0.1f);

                // The table reports a changed display name; it is stored locally and sent to the
                // server as UTF-8 bytes.
                Table.Init(displayName =>
                {
                    DataManager.User.DisplayName = displayName;
                    SWGateway.Main.Send(1, 5, new UTF8Encoding().GetBytes(displayName));
                });
                SWLoadManager.AddProgress(0.1f);

                var bs = FindObjectOfType<BattleSplash>();

                AudioManager.GenerateNextTrack();

                SWLoadManager.AddProgress(0.1f);
                // With no battle splash the loading screen is hidden; when coming back from a
                // battle, the splash is hidden instead.
                if (bs == null)
                    SWLoadManager.Hide();
                else
                    bs.Hide(true);
                MessageWin.Show();
            });
        });
        // Runs right after the user request is sent, without waiting for the reply.
        halloweenCard.Init(false);
    }

    void UpdateSkin()
    {
        UserSkinImage.sprite = MainResources.GetSkinPreview(DataManager.User.SkinId);
        UserSkinImage.SetNativeSize();
    }

    /// <summary>
    /// Fetches rank stats and shows the next-rank window while the current rank's flag in
    /// User.Ranks is false. That window's OK calls OpenRank, which ends in CheckRank again, so
    /// several ranks gained at once are shown one window after another until the flag is true. An
    /// open rank list is refreshed too.
    /// </summary>
    void CheckRank()
    {
        SWGateway.Main.Send(1, (byte)C.ServerRequest.ReceiveRankStats, bb =>
        {
            DataManager.User.RefreshUserRankStats(bb);
            Table.UpdateStat();
            if (!DataManager.User.Ranks[DataManager.User.CurrentRank])
                ShowNextRankWindow();

            if (ranksWindow.isOpen)
                ShowRankList();
        });
    }

    public void OpenRank()
    {
        SWGateway.Main.Send(1, (byte)C.ServerRequest.GetRankInfo, bb =>
        {
            DataManager.User.RefreshUserRankStats(bb);
            Table.UpdateStat();
            UpdateUserGoldUI();
            CheckRank();
        });
    }
    /// <summary>
    /// The reply is UTF-8 JSON; its "exp" value is decoded, then CheckRank shows any rank reached.
    /// A reply without "exp" throws KeyNotFoundException inside the callback.
    /// </summary>
    public void AddExpirience()
    {
        SWGateway.Main.Send(1, 10, bb =>
        {
            string json = Encoding.UTF8.GetString(bb);
            var data = JsonReader.Deserialize(json) as Dictionary<string, object>;
            DataManager.User.DecodeCurrentUserExp(data["exp"]);
            CheckRank();
        });
    }
    public void ShowNextRankWindow()
    {
        nextRankWindow.Init(() =>
        {
            OpenRank();
        });
    }
    public void ShowRankList()
    {
        ranksWindow.Init(() => UpdateUserGoldUI());
    }

    public void UpdateUserGoldUI()
    {
	    Money.text = DataManager.NumberFormatter(DataManager.User.Money);
    }
    public void ClickProfile()
	{

	}
	public void ClickChest()
	{
        AlertManager.Show(LanguageManager.Get("$indevelop"), 1f);
    }

	/// <summary>
	/// Buys the product id "no_ads"; a false result is only logged, and an exception from disabling
	/// ads is logged rather than passed on.
	/// </summary>
	public void ClickShop()
	{
	    InAppShop.Buy("no_ads", (val, result) =>
	    {
            if (!result)
            {
                Debug.Log("No buy " + val);
                return;
            }
            try
            {
                AdManager.DisableAds();
            }
            catch (Exception ex)
            {
                Debug.Log("Intersitial exception at: " + ex);
            }
	    });
    }

    public void ClickWeaponGoldShop()
    {
        weaponGoldShop.RefreshGroups();
        weaponGoldShop.gameObject.SetActive(true);
    }

    /// <summary>
    /// Achievements and leaderboard open only when an auth provider is set.
    /// </summary>
    public void ClickAchiv()
	{
        if(SettingsManager.Provider != AuthProviders.None)
            Social.ShowAchievementsUI();
    }

	public void ClickLeaderboard()
	{
        if(SettingsManager.Provider != AuthProviders.None)
            Social.ShowLeaderboardUI();
    }
	/// <summary>
	/// Clones the options prefab loaded by MainResources.Load, places it under WindowsRoot with
	/// zero size delta and position, and registers it for Escape before opening. Each settings
	/// report overwrites all four settings. On close it unregisters and destroys the clone, and
	/// with exit true it asks before quitting the same way Escape does.
	/// </summary>
	public void ClickOptions()
	{
        GameObject opt = Instantiate(MainResources.GetOptionsWin());
        opt.transform.SetParent(WindowsRoot);
        opt.transform.localScale = Vector3.one;
        opt.GetComponent<RectTransform>().sizeDelta = new Vector2(0f,0f);
        opt.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 0f);
        var optWin = opt.GetComponent<OptionsWindow>();
        RegisterEscape(optWin);
        optWin.Open(SettingsManager.SoundEnabled, SettingsManager.MusicEnabled,
	        (int)SettingsManager.Control, SettingsManager.Language,
            (s, m, c, l) =>
            {
                SettingsManager.SoundEnabled = s;
                SettingsManager.MusicEnabled = m;
                SettingsManager.Control = (MobileControlType)c;
                SettingsManager.Language = l;
            },(exit) =>
            {
                UnRegisterEscape(optWin);
                Destroy(opt);
                if(exit)
		            AlertManager.Query(LanguageManager.Get("$exitgame"), LanguageManager.Get("$bexitqueryapp"), () => 
		            {
                        SWLoadManager.HideModules(new int[]{1});
                        SWLoadManager.Show(Application.Quit,true,0);
                    });
            });
    }

	public void ClickShare()
	{
	    // The task bar stays visible until ShareScreen calls back.
	    TaskBar.SetActive(true);
        SocialTools.ShareScreen(() => TaskBar.SetActive(false));
    }

    /// <summary>
    /// Builds the list of owned skins that exist in DataManager.Skins and are displayed; selector
    /// indices map into this list. Example: owned 3, 7, 9 with 7 hidden gives [3, 9], so with
    /// current skin 9 the selector starts at 1. If the current skin isn't in the list, IndexOf
    /// gives -1.
    /// </summary>
    public void ClickSelectSkin()
    {
        List<int> availableSkins = new List<int>();
        foreach (int id in DataManager.User.Skins)
        {
            SkinClass sc = null;
            DataManager.Skins.TryGetValue(id, out sc);
            if (sc != null && sc.IsDisplayed)
                availableSkins.Add(sc.Id);
        }

        Sprite[] skinSprites = new Sprite[availableSkins.Count];
        for (int i = 0; i < availableSkins.Count; i++)
        {
            skinSprites[i] = MainResources.GetSkinPreview(availableSkins[i]);
        }
        Skins.Open(skinSprites, availableSkins.IndexOf(DataManager.User.SkinId), index =>
        {
            var toSkin = availableSkins[index];
            // Picking the current skin sends nothing; otherwise the id goes to the server as four
            // bytes in the machine's byte order from BitConverter.
            if (toSkin == DataManager.User.SkinId)
                return;

            DataManager.User.SkinId = toSkin;
            UpdateSkin();
            SWGateway.Main.Send(1, 4, BitConverter.GetBytes(DataManager.User.SkinId));
        });
    }

    #endregion
    #region OtherFunctions
    public static void RegisterEscape(IEscapeHandler handler)
    {
        _handlers.Add(handler);
    }

    /// <summary>
    /// List.Remove takes out only the first matching entry, so a handler added twice stays until it
    /// is removed twice.
    /// </summary>
    public static void UnRegisterEscape(IEscapeHandler handler)
    {
        _handlers.Remove(handler);
    }


    /// <summary>
    /// Reads the gold amount as an Int32 from the first four bytes of the reply; the gold text
    /// isn't refreshed here.
    /// </summary>
    public static void SetGold()
    {
        SWGateway.Main.Send(0, 7, settingsBytes =>
	    {
	        DataManager.User.Money = BitConverter.ToInt32(settingsBytes, 0);
	    });
    }

    /// <summary>
    /// serverType is set so that a return from the battle restarts the same mode. An existing
    /// splash loads the arena; otherwise the splash prefab is loaded and cloned first.
    /// </summary>
    public void PlaySinglePlayer()
    {
        SettingsManager.serverType = ServerType.local;
        ReEnter = false;
        AudioManager.PlayAmbient(false);
        BattleController.ConnectToLocalBattle(new RoomData());
        var bs = FindObjectOfType<BattleSplash>();
        if(bs != null)
            bs.Load((int)Scenes.Arena, null);
        else
        {
            MainResources.GetSplash(1, sp =>
            {
                Instantiate(sp).GetComponent<BattleSplash>().Load((int)Scenes.Arena, null);
            });
        }
    }

    /// <summary>
    /// The timeout coroutine starts before the request so that a missing reply is caught. Reply
    /// layout: a 4-byte port, then a length byte and that many UTF-8 bytes of hash, then a length
    /// byte and the address. Example: length bytes 3 and 9 put the hash at offsets 5 to 7 and the
    /// address at 9 to 17.
    /// </summary>
    public void PlayMultiPlayer()
    {
        SettingsManager.serverType = ServerType.remote;
        ReEnter = false;

        StartCoroutine(StartConnectionTimeout());
        SWGateway.Main.Send(0, 3, bb =>
        {
            AudioManager.PlayAmbient(false);
            ConnectionIsTimeout = false;

            int i = 0;
            int port = BitConverter.ToInt32(bb, i);
            i += 4;

            byte lenght = bb[i++];
            string hash = Encoding.UTF8.GetString(bb, i, lenght);
            i += lenght;
            byte serverAdrlength = bb[i++];
            string address = Encoding.UTF8.GetString(bb, i, serverAdrlength);
            i += serverAdrlength;
            BattleController.ConnectToNetworkBattle(new RoomData { Ip = address,Port = port,Hash = hash });
            var bs = FindObjectOfType<BattleSplash>();
            if (bs != null)
                bs.Load((int)Scenes.Arena, null);
            else
            {
                MainResources.GetSplash(1, sp =>
                {
                    Instantiate(sp).GetComponent<BattleSplash>().Load((int)Scenes.Arena, null);
                });
            }
        });
    }

    /// <summary>
    /// Each call sets the flag again. After the wait, if no reply has cleared it, an alert is
    /// shown, ReEnter is set and the play button takes clicks again.
    /// </summary>
    IEnumerator StartConnectionTimeout()
    {
        ConnectionIsTimeout = true;
        yield return new WaitForSeconds(ConnectionTimeout);
        if (ConnectionIsTimeout)
        {
            Debug.Log("GameServer недоступен");
            AlertManager.Show(LanguageManager.Get("$mainmessage"), ConnectionTimeout);
            ReEnter = true;
            PlayButton.raycastTarget = true;
        }
    }

    /// <summary>
    /// The flag stops Update from handling Escape while the query is open; cancelling clears it and
    /// adds the menu to the handler list again.
    /// </summary>
    public void EscapeHandler()
    {
        isExitWindowOpen = true;
        AlertManager.Query(LanguageManager.Get("$exitgame"), LanguageManager.Get("$bexitqueryapp"), () =>
        {
            ExitGame();
        }, () =>
        {
            isExitWindowOpen = false;
            RegisterEscape(this);
        });
    }

    public void ExitGame()
    {
        Application.Quit();
    }

    #endregion
}
