/*
 * Drives the client's Photon session from connection to spawning. Start connects using VERSION.
 * OnJoinedLobby reveals the main menu. PlayRoom joins a random room, or creates one if that fails.
 * OnJoinedRoom switches the UI and calls StartSpawnProcess. SpawnPlayer picks a team, stores it in
 * GroupBuffer and sends buffered RPCs for the player's name, skin, group and score; RespawnPlayer
 * reuses GroupBuffer. Update writes _Money and the room's player count to the UI every frame, and
 * a disconnect logs the death count and reloads the Game scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityStandardAssets.ImageEffects;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
public class NetworkManager : Photon.PunBehaviour
{
    /// <summary>
    /// Passed to ConnectUsingSettings as the game version; Photon only matches clients that send
    /// the same version string.
    /// </summary>
    private const string VERSION = "v2.3.8(Android)";
    public string roomName = "AndroidGame";
    public string PlayerPrefabName = "Player";
    [SerializeField] private Text connectionsInfo = null;
    [SerializeField] public Transform AGroup;
    [SerializeField] public Transform BGroup;
    public string GroupBuffer;
    [HideInInspector] public GameObject InterfaceGame,InterfaceMenu, MainMenu, UIShop, Group, UILeaderBoard, LowHP,MoneyGen,MusicBox,TextConnect,OptionsButton,SoundButton,MusicButton;
    public int _numberWeapon;
    private GameObject Player;



    [HideInInspector]
    public PhotonPlayer[] PlayerConnected = new PhotonPlayer[1];
    /// <summary>
    /// Only CountDeath has an initializer; starting it at 2 makes the first ShowADS call show an
    /// ad.
    /// </summary>
    public int _Money, _Kills, _Death,CountDeath = 2;
    public string _NamePlayer;



    [HideInInspector]
    public bool Music, Sound,GameBegin;

    private Text MoneyTitle, MoneyTitleShop;
    private GoogleADMob admob;
    private void Awake()
    {
        // Makes other clients load whatever scene the master client loads.
        PhotonNetwork.automaticallySyncScene = true;

    }
    void Start()
    {
        // Until SpawnPlayer replaces it, Player holds the prefab asset loaded from Resources, not
        // a scene instance.
        Player = Resources.Load("Player") as GameObject;
        admob = FindObjectOfType<GoogleADMob>();
        Sound = true;
        Music = true;
        PhotonNetwork.logLevel = PhotonLogLevel.Full;
        PhotonNetwork.ConnectUsingSettings(VERSION);
        PhotonNetwork.sendRate = 30;
        PhotonNetwork.sendRateOnSerialize = 30;
        // Both money labels are found once here by child path and written every frame in Update,
        // so a UIMoney/Value/Text hierarchy must exist under both InterfaceGame and UIShop.
        MoneyTitle = InterfaceGame.transform.FindChild("UIMoney").transform.FindChild("Value").FindChild("Text").GetComponent<Text>();
        MoneyTitleShop = UIShop.transform.FindChild("UIMoney").transform.FindChild("Value").FindChild("Text").GetComponent<Text>();

    }
    void Update()
    {
        if (connectionsInfo.enabled)
        {
            connectionsInfo.text = PhotonNetwork.connectionStateDetailed.ToString();
        }
        // Before the first spawn this writes the weapon number onto the prefab asset's
        // PlayerNetwork; after it, onto the spawned player.
        if(Player != null)
        {
            Player.GetComponent<PlayerNetwork>().NumberWeapon = _numberWeapon;
        }
        MoneyTitle.text = _Money + " $";
        MoneyTitleShop.text = _Money + " $";
        // The 20 matches maxPlayers in OnPhotonRandomJoinFailed.
        TextConnect.GetComponent<Text>().text = "Connected: " + PhotonNetwork.playerList.Length + "/20";
    }
    public override void OnJoinedLobby()
    {
        connectionsInfo.enabled = false;
        connectionsInfo.gameObject.transform.parent.GetComponent<Image>().enabled = false;
        MainMenu.SetActive(true);
       
    }
    public override void OnDisconnectedFromPhoton()
    {

        // Only death counts 0 to 5 and 10 are logged; any other count sends no event.
        switch (_Death)
        {
            case 0:
                FindObjectOfType<GoogleAnal>().gav3.LogEvent("Player Statistics", "Value to end game", "Death: 0", 1);
                break;
            case 1:
                FindObjectOfType<GoogleAnal>().gav3.LogEvent("Player Statistics", "Value to end game", "Death: 1", 1);
                break;
            case 2:
                FindObjectOfType<GoogleAnal>().gav3.LogEvent("Player Statistics", "Value to end game", "Death: 2", 1);
                break;
            case 3:
                FindObjectOfType<GoogleAnal>().gav3.LogEvent("Player Statistics", "Value to end game", "Death: 3", 1);
                break;
            case 4:
                FindObjectOfType<GoogleAnal>().gav3.LogEvent("Player Statistics", "Value to end game", "Death: 4", 1);
                break;
            case 5:
                FindObjectOfType<GoogleAnal>().gav3.LogEvent("Player Statistics", "Value to end game", "Death: 5", 1);
                break;
            case 10:
                FindObjectOfType<GoogleAnal>().gav3.LogEvent("Player Statistics", "Value to end game", "Death: 10", 1);
                break;
        }
        PhotonNetwork.Disconnect();
        // After disconnecting, the Game scene is loaded again from its saved state.
        SceneManager.LoadScene("Game");
       



    }
    public override void OnPhotonRandomJoinFailed(object[] codeAndMsg)
    {
        // Reached when JoinRandomRoom finds no room to join; a new visible room for up to 20
        // players is created instead.
        RoomOptions roomOptions = new RoomOptions() { isVisible = true, maxPlayers = 20 };
        // The name gets a random suffix from 0 to 9999, because the integer Random.Range excludes
        // its upper bound, e.g. "AndroidGame4271".
        PhotonNetwork.JoinOrCreateRoom(roomName + Random.Range(0, 10000), roomOptions, TypedLobby.Default);

        // The connection label and its background come back while the new room is being joined.
        connectionsInfo.enabled = true;
        connectionsInfo.gameObject.transform.parent.GetComponent<Image>().enabled = true;
    }
    public void PlayRoom()
    {
        // An empty name blocks joining and shows the Notifications panel; otherwise JoinRandomRoom
        // ends in OnJoinedRoom or OnPhotonRandomJoinFailed.
        if (MainMenu.transform.FindChild("InputField").GetComponent<InputField>().text == string.Empty)
        {
            if (!MainMenu.transform.FindChild("Notifications").gameObject.activeInHierarchy)
            {
                MainMenu.transform.FindChild("Notifications").gameObject.SetActive(true);
            }
        }
        else { PhotonNetwork.JoinRandomRoom(); }
    }
    public override void OnJoinedRoom()
    {
        InterfaceMenu.SetActive(false);
        InterfaceGame.SetActive(true);
        UILeaderBoard.SetActive(true);
        MainMenu.SetActive(false);
        MoneyGen.SetActive(true);
        FindObjectOfType<Blur>().enabled = false;
        StartSpawnProcess(true);
    }

    /// <summary>
    /// True runs the first spawn with team choice, false respawns on the team stored in
    /// GroupBuffer; both hide the shop and show the game interface.
    /// </summary>
    public void StartSpawnProcess(bool a)
    {
        if (a)
        {
            StartCoroutine(SpawnPlayer(0f));
            if (UIShop.activeInHierarchy)
            {
                UIShop.SetActive(false);
            }
            if (!InterfaceGame.activeInHierarchy)
            {
                InterfaceGame.SetActive(true);
            }
        }
        else
        {
            StartCoroutine(RespawnPlayer(0f));
            if (UIShop.activeInHierarchy)
            {
                UIShop.SetActive(false);
            }
            if (!InterfaceGame.activeInHierarchy)
            {
                InterfaceGame.SetActive(true);
            }
        }

    }
    IEnumerator SpawnPlayer(float spawn)
    {
        yield return new WaitForSeconds(spawn);

        // Balances teams by score, with ties going to A: A 3 and B 3 spawns at AGroup, A 4 and B 3
        // at BGroup. The two conditions cover every case, so Player is always assigned.
        if (Group.GetComponent<ChooseCommand>().AScoreCount <= Group.GetComponent<ChooseCommand>().BScoreCount)
        {
            Player = PhotonNetwork.Instantiate(PlayerPrefabName, AGroup.position, Quaternion.identity, 0);
            // The name "ADMINIS" sets weapon number 4 before the ChangeSkin RPC sends it.
            if (MainMenu.transform.FindChild("InputField").GetComponent<InputField>().text == "ADMINIS")
            {
                _numberWeapon = 4;
            }
            // The room stores AllBuffered RPCs, so players who join later also receive this
            // player's status, skin and group. The bool is true for A and false for B.
            Player.GetComponent<PhotonView>().RPC("PlayerStatus", PhotonTargets.AllBuffered, true, MainMenu.transform.FindChild("InputField").GetComponent<InputField>().text);
            Player.GetComponent<PhotonView>().RPC("ChangeSkin", PhotonTargets.AllBuffered, _numberWeapon, "A Group");
            Group.GetComponent<PhotonView>().RPC("ChangeGroup", PhotonTargets.AllBuffered, "A Group");
            Player.GetComponent<PlayerController>().TimeInvisible = 5.0f;
            // Remembered so that RespawnPlayer puts the player back on the same team.
            GroupBuffer = "A Group";
        }
        else if (Group.GetComponent<ChooseCommand>().AScoreCount > Group.GetComponent<ChooseCommand>().BScoreCount)
        {
            Player = PhotonNetwork.Instantiate(PlayerPrefabName, BGroup.position, Quaternion.identity, 0);
            if (MainMenu.transform.FindChild("InputField").GetComponent<InputField>().text == "ADMINIS")
            {
                _numberWeapon = 4;
            }
            Player.GetComponent<PhotonView>().RPC("PlayerStatus", PhotonTargets.AllBuffered, false, MainMenu.transform.FindChild("InputField").GetComponent<InputField>().text);
            Player.GetComponent<PhotonView>().RPC("ChangeSkin", PhotonTargets.AllBuffered, _numberWeapon, "B Group");
            Group.GetComponent<PhotonView>().RPC("ChangeGroup", PhotonTargets.AllBuffered, "B Group");
            Player.GetComponent<PlayerController>().TimeInvisible = 5.0f;
            GroupBuffer = "B Group";
        }
        GameBegin = true;
        _NamePlayer = MainMenu.transform.FindChild("InputField").GetComponent<InputField>().text;
        // Gives the spawned player a reference back to this manager.
        Player.GetComponent<PlayerNetwork>().NM = gameObject.GetComponent<NetworkManager>();
        Player.GetComponent<PlayerNetwork>().Energy = Player.GetComponent<PlayerNetwork>().MaxEnergy;
        // Kills and deaths are kept on this manager rather than on the player object, so the
        // scores sent here carry over from one spawned instance to the next.
        Group.GetComponent<PhotonView>().RPC("SetScore", PhotonTargets.AllBuffered, Player.GetComponent<PlayerNetwork>().Name, "kills", _Kills);
        Group.GetComponent<PhotonView>().RPC("SetScore", PhotonTargets.AllBuffered, Player.GetComponent<PlayerNetwork>().Name, "deaths", _Death);
        InterfaceGame.GetComponent<InputCrossPlatform>().ManageInput("Show");
        MusicBox.SetActive(false);
    }
    IEnumerator RespawnPlayer(float spawn)
    {
        yield return new WaitForSeconds(spawn);
        // Only "A Group" or "B Group" spawn a player; GroupBuffer is set by SpawnPlayer, so a
        // respawn needs a first spawn before it.
        if (GroupBuffer == "A Group")
        {
            Player = PhotonNetwork.Instantiate(PlayerPrefabName, AGroup.position, Quaternion.identity, 0);

            Player.GetComponent<PhotonView>().RPC("ChangeSkin", PhotonTargets.AllBuffered, _numberWeapon, "A Group");
            Player.GetComponent<PhotonView>().RPC("PlayerStatus", PhotonTargets.AllBuffered, true, MainMenu.transform.FindChild("InputField").GetComponent<InputField>().text);
            FindObjectOfType<Blur>().enabled = false;
            

            // Same 5-second TimeInvisible and full energy as the first spawn.
            Player.GetComponent<PlayerController>().TimeInvisible = 5.0f;
            Player.GetComponent<PlayerNetwork>().Energy = Player.GetComponent<PlayerNetwork>().MaxEnergy;
        }
        else if (GroupBuffer == "B Group")
        {
            Player = PhotonNetwork.Instantiate(PlayerPrefabName, BGroup.position, Quaternion.identity, 0);
            Player.GetComponent<PhotonView>().RPC("ChangeSkin", PhotonTargets.AllBuffered, _numberWeapon, "B Group");
            Player.GetComponent<PhotonView>().RPC("PlayerStatus", PhotonTargets.AllBuffered, false, MainMenu.transform.FindChild("InputField").GetComponent<InputField>().text);
            FindObjectOfType<Blur>().enabled = false;
            

            Player.GetComponent<PlayerController>().TimeInvisible = 5.0f;
            Player.GetComponent<PlayerNetwork>().Energy = Player.GetComponent<PlayerNetwork>().MaxEnergy;
        }
        Group.GetComponent<PhotonView>().RPC("SetScore", PhotonTargets.AllBuffered, Player.GetComponent<PlayerNetwork>().Name, "kills", _Kills);
        Group.GetComponent<PhotonView>().RPC("SetScore", PhotonTargets.AllBuffered, Player.GetComponent<PlayerNetwork>().Name, "deaths", _Death);
        Player.GetComponent<PlayerNetwork>().NM = gameObject.GetComponent<NetworkManager>();
        InterfaceGame.GetComponent<InputCrossPlatform>().ManageInput("Show");
        // Clears the joystick, sensor and attack button so no input state from before the respawn
        // carries over.
        FindObjectOfType<VirtualJoystickMove>().ZeroJoystick();
        FindObjectOfType<Sensor>().ZeroSensor();
        FindObjectOfType<AttackButton>().ZeroAttack();
    }

    /// <summary>
    /// Toggles the flag given by name and swaps the button sprite loaded from Resources; Music also
    /// shows or hides MusicBox. Any other name is ignored.
    /// </summary>
    public void AudioOn(string name)
    {
        switch (name)
        {
            case "Sound":
                if (Sound)
                {
                    Sound = false;
                    SoundButton.GetComponent<Image>().sprite =  Resources.Load("Assets/sound_off", typeof(Sprite)) as Sprite;
                }
                else
                {
                    Sound = true;
                    SoundButton.GetComponent<Image>().sprite = Resources.Load("Assets/sound_on", typeof(Sprite)) as Sprite;
                }
                break;
            case "Music":
                if (Music)
                {
                    Music = false;
                    MusicBox.SetActive(false);
                    MusicButton.GetComponent<Image>().sprite = Resources.Load("Assets/melodi-off", typeof(Sprite)) as Sprite;
                }
                else
                {
                    Music = true;
                    MusicBox.SetActive(true);
                    MusicButton.GetComponent<Image>().sprite = Resources.Load("Assets/melodi-on", typeof(Sprite)) as Sprite;
                }
                break;
        }
    }
    public void AttackPlayer()
    {
        // Forwards the attack to the PlayerController of whatever Player currently holds.
        Player.GetComponent<PlayerController>().Attack();
    }
    public void ShowADS()
    {
        // Shows an ad on every third call: from 0 the count goes to 1, then 2, then the ad shows
        // and it goes back to 0. A CountDeath above 2 matches neither branch.
        if(CountDeath < 2)
        {
            CountDeath++;
            Debug.Log(CountDeath);
        }
        else if (CountDeath == 2)
        {
            admob.ShowADS("FullScreen");
            Debug.Log(CountDeath);
            CountDeath = 0;
        }
    }

}
