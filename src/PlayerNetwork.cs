/*
 * Drives one networked player in a two-team top-down shooter: team assignment, weapon skin,
 * shooting, ammo and reload, health, pickups, kill credit and death. Photon RPCs (ShotGun,
 * GetBullet, ChangeSkin, PlayerStatus, healing, Death, CreateAKill) apply the same state change on
 * every copy of the player. photonView.isMine limits local UI, camera, input, sound, money and
 * score work to the owning client. Health is the only value passed through OnPhotonSerializeView,
 * from the owner to the other copies. Ammo is the float Energy, bounded by MaxEnergy: shots lower
 * it, Reload refills it while the reload flag is set, and Update caps it and clears the flag.
 */
using UnityEngine;
using System.Collections;
using GooglePlayGames;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using UnityStandardAssets._2D;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// Photon.MonoBehaviour supplies the photonView used here both for the isMine checks and for
/// sending RPCs to the other copies of this player.
/// </summary>
public class PlayerNetwork : Photon.MonoBehaviour
{

    private Vector2 newPos;                                     //  Позиция врага до синхронизации
    private Quaternion newRot;                                  //  Вращение врага до синхронизации
    private float offSetTime;                                   //  Оффсет синхронизации
    private bool isSinch;                                       //  Синхронизировался ли враг

    //Network
    [HideInInspector]
    public NetworkManager NM;                                   //  Обьект Networkmanager

    //Camera
    [HideInInspector]
    public Camera cameraPlayer;                                 //  Камера игрока

    //Controllers
    private PlayerController PC;                                //  Контроллер игрока
    private GoogleADMob admob;

    /// <summary>
    /// Energy is a float so Reload can add fractional amounts each frame. The starting 1000 does
    /// not last: Update cuts anything above MaxEnergy down to it, and EnergyFix sets a per-weapon
    /// value one second after Start.
    /// </summary>
    [SerializeField]
    public float Energy = 1000;                                 //  Патроны
    /// <summary>
    /// Health is an int that the owner streams to the other copies. Owner-side code keeps it
    /// between 0 and 100: _ADamage floors it at 0 and healing caps it at 100.
    /// </summary>
    public int Health = 100;
    public float MaxHealth = 100;

    /// <summary>
    /// Update sets this on the owning client once Health reaches 0 or below; no method here clears
    /// it again.
    /// </summary>
    [SerializeField]
    public bool death;                                          //  Смерть?
    [SerializeField]
    public bool enabledName;                                    //  Включить надпись?
    [SerializeField]
    public bool Invisible;                                      //  Невидимость?

    /// <summary>
    /// Index 0 to 4 selects ammo capacity, reload rate, camera zoom and move speed, and for 1 it
    /// also turns on five-pellet trace tracking in Update. ChangeSkin takes its own index argument
    /// and does not write this field.
    /// </summary>
    [SerializeField]
    public int NumberWeapon;                                    //  Номер выбанного оружия

    [SerializeField]
    public int Kills;                                           //  Убийства                                       

    private float smoothing = 5f;

    public Transform FirePos;                                   //  Позиция с которой вытаетает пуля

    private Slider UIHealth;                                    //  Синхронизация
    private Text UIEnergy;                                      //  Синхронизация

    /// <summary>
    /// The owner sets this when Energy falls to 0 or below. It makes Reload refill Energy and play
    /// ReloadSound, and Update clears it once Energy reaches MaxEnergy.
    /// </summary>
    public bool reload;                                         //  Перезарядка-Удара
    public GUIStyle TextStyle;                                  //  Стиль текста

    /// <summary>
    /// Sprites for the two foot child renderers. ChangeSkin reads indices 0 and 1 for team A and 2
    /// and 3 for team B, so it needs at least four entries.
    /// </summary>
    public Sprite[] foot;

    //Private Delegates
    LayerMask Enemy;                                                        //  Враги

    /// <summary>
    /// Holds the newest shot's bullets, and every shot overwrites them. Update stretches the
    /// matching traces toward these bullets, so only the latest shot's traces follow their bullets.
    /// </summary>
    GameObject bul;                                                         //  Пули
    GameObject bul1;
    GameObject bul2;
    GameObject bul3;
    GameObject bul4;

    GameObject sleeve;
    GameObject line;
    /// <summary>
    /// Trace objects, paired index by index with bul to bul4.
    /// </summary>
    GameObject line1;                                                       //  Лучи выстрелов
    GameObject line2;
    GameObject line3;
    GameObject line4;

    /// <summary>
    /// Distance from FirePos to each bullet, recomputed every frame in Update and used as the trace
    /// length.
    /// </summary>
    float i;                                                                //  Дистанция до пули
    float i1;
    float i2;
    float i3;
    float i4;
    /// <summary>
    /// UIDamageShow sets this to 0.5. The owner's Update shows the damage indicator while it is
    /// above 0, counts it down by Time.deltaTime, then hides the indicator.
    /// </summary>
    float TimeDUI;                                                          //  Время показа индикатора урона

    [HideInInspector]
    public GameObject other;
    /// <summary>
    /// PlayerStatus decides this flag from the name it receives, and Start gives an admin owner
    /// 1000 money.
    /// </summary>
    public bool Administrator_Mode;                                         //  Является ли игрок админом
    [HideInInspector]
    public AudioSource ReloadSound;                                         //  Звук перезарядки
    [HideInInspector]                   
    public AudioSource AttackSound;                                         //  Звук атаки

    //Public Delegates
    public GameObject Blood;                                                //  Кровь

    /// <summary>
    /// PlayerStatus writes Name. It is used as the label text, as the GameObject name, and as the
    /// key in the SetScore and DamageScore RPCs.
    /// </summary>
    public string Name;                                                     //  Имя

    private Vector3 IsNotMinePosition;                                      //  Позиция врага
    private Quaternion IsNotMineRotations;                                  //  Поворот врага

    private GameObject Skin;

    [PunRPC]
    public void NonDeath(bool val)
    {
        if (val == true)
                val = false;
    }

    /// <summary>
    /// reload is still false at this point, so Reload only sets MaxEnergy for the starting
    /// NumberWeapon. It does not reach ReloadSound, which Start assigns later.
    /// </summary>
    private void Awake()                                                    //  Запуск
    {
        Reload();                                                           //  Перезарзяжек
    }

    /// <summary>
    /// Fires five pellets from FirePos: one along FirePos's own rotation and one along each child,
    /// FirePos1 to FirePos4. All get the same damage and a speed of 100 units per second. Each
    /// pellet lives 0.2 s, so it covers about 20 units, while its trace lives 1 s. The whole blast
    /// costs one unit of Energy, so the shotgun's capacity of 4 gives four blasts before a reload.
    /// </summary>
    [PunRPC]                                                                //  Глобальнный выстрел из нескольких патронов
    public void ShotGun(int _damage)
    {
        bul = (GameObject)Instantiate(Bullet, FirePos.position, FirePos.rotation);
        bul1 = (GameObject)Instantiate(Bullet, FirePos.position, FirePos.FindChild("FirePos1").transform.rotation);
        bul2 = (GameObject)Instantiate(Bullet, FirePos.position, FirePos.FindChild("FirePos2").transform.rotation);
        bul3 = (GameObject)Instantiate(Bullet, FirePos.position, FirePos.FindChild("FirePos3").transform.rotation);
        bul4 = (GameObject)Instantiate(Bullet, FirePos.position, FirePos.FindChild("FirePos4").transform.rotation);
        bul.GetComponent<Bullet>().Damage = _damage;
        bul1.GetComponent<Bullet>().Damage = _damage;
        bul2.GetComponent<Bullet>().Damage = _damage;
        bul3.GetComponent<Bullet>().Damage = _damage;
        bul4.GetComponent<Bullet>().Damage = _damage;
        line = (GameObject)Instantiate(Line, FirePos.position, FirePos.rotation);
        line1 = (GameObject)Instantiate(Line, FirePos.position, FirePos.FindChild("FirePos1").transform.rotation);
        line2 = (GameObject)Instantiate(Line, FirePos.position, FirePos.FindChild("FirePos2").transform.rotation);
        line3 = (GameObject)Instantiate(Line, FirePos.position, FirePos.FindChild("FirePos3").transform.rotation);
        line4 = (GameObject)Instantiate(Line, FirePos.position, FirePos.FindChild("FirePos4").transform.rotation);
        // Point 0 of each trace sits at the line's origin. Update moves point 1 out to the
        // bullet's current distance every frame.
        line.GetComponent<LineRenderer>().SetPosition(0, new Vector3(0, 0, 0));
        line1.GetComponent<LineRenderer>().SetPosition(0, new Vector3(0, 0, 0));
        line2.GetComponent<LineRenderer>().SetPosition(0, new Vector3(0, 0, 0));
        line3.GetComponent<LineRenderer>().SetPosition(0, new Vector3(0, 0, 0));
        line4.GetComponent<LineRenderer>().SetPosition(0, new Vector3(0, 0, 0));
        //CoordChange
        bul.GetComponent<Bullet>().Player = gameObject;
        bul1.GetComponent<Bullet>().Player = gameObject;
        bul2.GetComponent<Bullet>().Player = gameObject;
        bul3.GetComponent<Bullet>().Player = gameObject;
        bul4.GetComponent<Bullet>().Player = gameObject;
   
        // bul.transform.up matches FirePos's up, because this pellet was spawned with
        // FirePos.rotation.
        bul.GetComponent<Rigidbody2D>().velocity = bul.transform.up * 100;
        bul1.GetComponent<Rigidbody2D>().velocity = FirePos.FindChild("FirePos1").transform.up * 100;
        bul2.GetComponent<Rigidbody2D>().velocity = FirePos.FindChild("FirePos2").transform.up * 100;
        bul3.GetComponent<Rigidbody2D>().velocity = FirePos.FindChild("FirePos3").transform.up * 100;
        bul4.GetComponent<Rigidbody2D>().velocity = FirePos.FindChild("FirePos4").transform.up * 100;
        // A bullet's tag is its shooter's team tag plus "(Bullet)". A player with any other tag
        // leaves the pellets on the prefab's own tag.
        if (tag == "A Group")
        {
            bul.tag = "A Group(Bullet)";
            bul1.tag = "A Group(Bullet)";
            bul2.tag = "A Group(Bullet)";
            bul3.tag = "A Group(Bullet)";
            bul4.tag = "A Group(Bullet)";
        }
        else if (tag == "B Group")
        {
            bul.tag = "B Group(Bullet)";
            bul1.tag = "B Group(Bullet)";
            bul2.tag = "B Group(Bullet)";
            bul3.tag = "B Group(Bullet)";
            bul4.tag = "B Group(Bullet)";
        }
        Destroy(bul, 0.2f);
        Destroy(bul1, 0.2f);
        Destroy(bul2, 0.2f);
        Destroy(bul3, 0.2f);
        Destroy(bul4, 0.2f);
        Destroy(line, 1);
        Destroy(line1, 1);
        Destroy(line2, 1);
        Destroy(line3, 1);
        Destroy(line4, 1);
        // Energy drops on every copy that runs this RPC, but only the owner turns an empty
        // magazine into a reload and a notice. For example, Energy 1 becomes 0, reload is set, and
        // "Reload!" shows for 1 s.
        Energy--;
        if (Energy <= 0 && photonView.isMine)
        {
            reload = true;
            ShowNotice("Reload!", 1);
        }
        // AttackSound is assigned in Start on the owner only, so this isMine check also keeps
        // other copies from touching it.
        if (photonView.isMine && NM.Sound)
        {
            AttackSound.Play();
        }
    }

    /// <summary>
    /// Single-bullet version of ShotGun: one bullet and one trace from FirePos, both removed after
    /// 1 s, so the bullet covers about 100 units. Energy, reload and sound follow the same owner
    /// rules as ShotGun.
    /// </summary>
    [PunRPC]                                                                //  Глобальный выстрел                     
    public void GetBullet(int _damage)
    {
        bul = (GameObject)Instantiate(Bullet, FirePos.position, FirePos.rotation);
        line = (GameObject)Instantiate(Line, FirePos.position, FirePos.rotation);
        line.GetComponent<LineRenderer>().SetPosition(0, new Vector3(0, 0, 0));
        bul.GetComponent<Bullet>().Damage = _damage;
        //Movement
        bul.GetComponent<Bullet>().Player = gameObject;
        bul.GetComponent<Rigidbody2D>().velocity = bul.transform.up * 100;
        if (tag == "A Group")
        {
            bul.tag = "A Group(Bullet)";
        }
        else if (tag == "B Group")
        {
            bul.tag = "B Group(Bullet)";
        }
        Destroy(line, 1);
        Destroy(bul, 1);
        Energy--;
        if (Energy <= 0 && photonView.isMine)
        {
            reload = true;
            ShowNotice("Reload!", 1);
        }
        if (photonView.isMine && NM.Sound)
        {
            AttackSound.Play();
        }
    }

    /// <summary>
    /// Only records the flag, on every copy; no method here reads Invisible.
    /// </summary>
    [PunRPC]                                                                //  Глобавльная невидимость
    public void Invis(bool Handler)
    {
        Invisible = Handler;
    }

    /// <summary>
    /// Takes a team tag in Command and a weapon index from 0 to 4. It loads the matching sprite
    /// from Resources into both Skin and Shadow, then moves FirePos, the collider offset and Foot
    /// to that team/weapon pair's own tuned values. Afterwards the foot sprites are replaced from
    /// foot[0..1] or foot[2..3]. A weapon index outside 0 to 4 changes only the foot sprites; a
    /// Command other than the two team tags changes nothing.
    /// </summary>
    [PunRPC]
    public void ChangeSkin(int numberWeapons, string Command)               //  Поставить скин
    {
        if (Command == "A Group")
        {
            if (numberWeapons == 0)
            {
                transform.FindChild("Skin").GetComponent<SpriteRenderer>().sprite = Resources.Load("Assets/AGroup/pistol", typeof(Sprite)) as Sprite;
                transform.FindChild("Shadow").GetComponent<SpriteRenderer>().sprite = Resources.Load("Assets/AGroup/pistol", typeof(Sprite)) as Sprite;
                // FirePos is where bullets and traces spawn, so this value sets the muzzle for
                // every later shot with this skin.
                FirePos.localPosition = new Vector2(0.029f, 1.18f);
                GetComponent<CircleCollider2D>().offset = new Vector2(0.03f, 0.09f);
                transform.FindChild("Skin").transform.Find("Foot").transform.localPosition = new Vector3(0.048f, -0.14f, 0.5f);
            }
            else if (numberWeapons == 1)
            {
                transform.FindChild("Skin").GetComponent<SpriteRenderer>().sprite = Resources.Load("Assets/AGroup/shotgun", typeof(Sprite)) as Sprite;
                transform.FindChild("Shadow").GetComponent<SpriteRenderer>().sprite = Resources.Load("Assets/AGroup/shotgun", typeof(Sprite)) as Sprite;
                FirePos.localPosition = new Vector2(-0.008f, 0.96f);
                GetComponent<CircleCollider2D>().offset = new Vector2(-0.33f, 0.03f);
                transform.FindChild("Skin").transform.Find("Foot").transform.localPosition = new Vector3(-0.323f, -0.14f, 0.5f);
            }
            else if (numberWeapons == 2)
            {
                transform.FindChild("Skin").GetComponent<SpriteRenderer>().sprite = Resources.Load("Assets/AGroup/avtomat", typeof(Sprite)) as Sprite;
                transform.FindChild("Shadow").GetComponent<SpriteRenderer>().sprite = Resources.Load("Assets/AGroup/avtomat", typeof(Sprite)) as Sprite;
                FirePos.localPosition = new Vector2(-0.008f, 0.96f);
                GetComponent<CircleCollider2D>().offset = new Vector2(-0.33f, 0.03f);
                transform.FindChild("Skin").transform.Find("Foot").transform.localPosition = new Vector3(-0.323f, -0.092f, 0.5f);
            }
            else if (numberWeapons == 3)
            {
                transform.FindChild("Skin").GetComponent<SpriteRenderer>().sprite = Resources.Load("Assets/AGroup/snipe", typeof(Sprite)) as Sprite;
                transform.FindChild("Shadow").GetComponent<SpriteRenderer>().sprite = Resources.Load("Assets/AGroup/snipe", typeof(Sprite)) as Sprite;
                FirePos.localPosition = new Vector2(-0.008f, 1.626f);
                GetComponent<CircleCollider2D>().offset = new Vector2(-0.33f, 0.21f);
                transform.FindChild("Skin").transform.Find("Foot").transform.localPosition = new Vector3(-0.357f, -0.005f, 0.5f);
            }
            else if (numberWeapons == 4)
            {
                transform.FindChild("Skin").GetComponent<SpriteRenderer>().sprite = Resources.Load("Assets/AGroup/machinegun", typeof(Sprite)) as Sprite;
                transform.FindChild("Shadow").GetComponent<SpriteRenderer>().sprite = Resources.Load("Assets/AGroup/machinegun", typeof(Sprite)) as Sprite;
                FirePos.localPosition = new Vector2(-0.0172f, 1.3308f);
                GetComponent<CircleCollider2D>().offset = new Vector2(-0.3f, 0.07f);
                transform.FindChild("Skin").transform.Find("Foot").transform.localPosition = new Vector3(-0.314f, -0.101f, 0.5f);
            }
            // The team A foot sprites are set whatever the weapon index was.
            transform.FindChild("Skin").transform.FindChild("Foot").transform.FindChild("001_0").GetComponent<SpriteRenderer>().sprite = foot[0];
            transform.FindChild("Skin").transform.FindChild("Foot").transform.FindChild("001_1").GetComponent<SpriteRenderer>().sprite = foot[1];
        }
        else if (Command == "B Group")
        {
            if (numberWeapons == 0)
            {
                transform.FindChild("Skin").GetComponent<SpriteRenderer>().sprite = Resources.Load("Assets/BGroup/pistol", typeof(Sprite)) as Sprite;
                transform.FindChild("Shadow").GetComponent<SpriteRenderer>().sprite = Resources.Load("Assets/BGroup/pistol", typeof(Sprite)) as Sprite;
                FirePos.localPosition = new Vector2(-0.0172f, 1.235f);
                GetComponent<CircleCollider2D>().offset = new Vector2(0, 0.22f);
                transform.FindChild("Skin").transform.Find("Foot").transform.localPosition = new Vector3(-0.032f, -0.009f, 0.5f);
            }
            else if (numberWeapons == 1)
            {
                transform.FindChild("Skin").GetComponent<SpriteRenderer>().sprite = Resources.Load("Assets/BGroup/shotgun", typeof(Sprite)) as Sprite;
                transform.FindChild("Shadow").GetComponent<SpriteRenderer>().sprite = Resources.Load("Assets/BGroup/shotgun", typeof(Sprite)) as Sprite;
                FirePos.localPosition = new Vector2(-0.007f, 1.13f);
                GetComponent<CircleCollider2D>().offset = new Vector2(-0.27f, 0.22f);
                transform.FindChild("Skin").transform.Find("Foot").transform.localPosition = new Vector3(-0.335f, -0.009f, 0.5f);
            }
            else if (numberWeapons == 2)
            {
                transform.FindChild("Skin").GetComponent<SpriteRenderer>().sprite = Resources.Load("Assets/BGroup/avtomat", typeof(Sprite)) as Sprite;
                transform.FindChild("Shadow").GetComponent<SpriteRenderer>().sprite = Resources.Load("Assets/BGroup/avtomat", typeof(Sprite)) as Sprite;
                FirePos.localPosition = new Vector2(-0.007f, 1.051f);
                GetComponent<CircleCollider2D>().offset = new Vector2(-0.27f, 0.13f);
                transform.FindChild("Skin").transform.FindChild("Foot").transform.localPosition = new Vector3(-0.335f, -0.085f, 0.5f);
            }
            else if (numberWeapons == 3)
            {
                transform.FindChild("Skin").GetComponent<SpriteRenderer>().sprite = Resources.Load("Assets/BGroup/snipe", typeof(Sprite)) as Sprite;
                transform.FindChild("Shadow").GetComponent<SpriteRenderer>().sprite = Resources.Load("Assets/BGroup/snipe", typeof(Sprite)) as Sprite;
                FirePos.localPosition = new Vector2(-0.007f, 1.559f);
                GetComponent<CircleCollider2D>().offset = new Vector2(-0.27f, 0.13f);
                transform.FindChild("Skin").transform.Find("Foot").transform.localPosition = new Vector3(-0.335f, -0.021f, 0.5f);
            }
            else if (numberWeapons == 4)
            {
                transform.FindChild("Skin").GetComponent<SpriteRenderer>().sprite = Resources.Load("Assets/BGroup/machinegun", typeof(Sprite)) as Sprite;
                transform.FindChild("Shadow").GetComponent<SpriteRenderer>().sprite = Resources.Load("Assets/BGroup/machinegun", typeof(Sprite)) as Sprite;
                FirePos.localPosition = new Vector2(-0.007f, 1.374f);
                GetComponent<CircleCollider2D>().offset = new Vector2(-0.27f, 0.13f);
                transform.FindChild("Skin").transform.Find("Foot").transform.localPosition = new Vector3(-0.318f, -0.039f, 0.5f);
            }
            transform.FindChild("Skin").transform.FindChild("Foot").transform.FindChild("001_0").GetComponent<SpriteRenderer>().sprite = foot[2];
            transform.FindChild("Skin").transform.FindChild("Foot").transform.FindChild("001_1").GetComponent<SpriteRenderer>().sprite = foot[3];
        }
    }

    /// <summary>
    /// Spawns the "deathskin" resource at the player's position with z = 1, then removes the player
    /// through PhotonNetwork.Destroy. _ADamage sends this RPC to all clients.
    /// </summary>
    [PunRPC]                                                                //  Глобальная смерть
    void Death()
    {
        GameObject deadEffect = Resources.Load("deathskin") as GameObject;
        Instantiate(deadEffect, new Vector3(transform.position.x, transform.position.y, 1), transform.rotation);
        PhotonNetwork.Destroy(gameObject);
    }

    /// <summary>
    /// a picks the team. true puts the player in "A Group" on layer 8 with a red map marker and
    /// Enemy set to 9; false uses "B Group", layer 9, blue and Enemy 8. name is checked against
    /// seven fixed names. A match sets Administrator_Mode and replaces Name with a fixed admin
    /// label; any other name is used unchanged and clears the admin flag.
    /// </summary>
    [PunRPC]                                                                //  Задать статус
    public void PlayerStatus(bool a, string name)
    {
        if (name == "AdminUser1")
        {
            Administrator_Mode = true;
            Name = "Admin1 (ADMIN)";
        }
        else if (name == "AdminUser2")
        {
            Administrator_Mode = true;
            Name = "Admin2 (ADMIN)";
        }
        else if (name == "AdminUser3")
        {
            Administrator_Mode = true;
            Name = "Admin3 (ADMIN)";
        }
        else if (name == "AdminUser4")
        {
            Administrator_Mode = true;
            Name = "Admin4 (ADMIN)";
        }
        else if (name == "AdminUser5")
        {
            Administrator_Mode = true;
            Name = "Admin5 (ADMIN)";
        }
        else if (name == "AdminUser6")
        {
            Administrator_Mode = true;
            Name = "Admin6 (ADMIN)";
        }
        else if (name == "AdminUser7")
        {
            Administrator_Mode = true;
            Name = "Admin7 (ADMIN)";
        }

        else {
            Name = name;
            Administrator_Mode = false;
        }

        // The AdminAura child follows the flag both ways, so calling PlayerStatus again with a
        // normal name hides it.
        if (Administrator_Mode)
        {
                            transform.FindChild("AdminAura").gameObject.SetActive(true);
            }
        else
        {
                            transform.FindChild("AdminAura").gameObject.SetActive(false);
            }

        if (a == true)
        {
            // The name color changes only for admins; other players keep the label's existing
            // color.
            if (Administrator_Mode == true)
                transform.FindChild("Stats").transform.FindChild("Name").GetComponent<Text>().color = Color.red;
            tag = "A Group";
            gameObject.layer = 8;
            Enemy = 9;
            transform.FindChild("MapRender").GetComponent<SpriteRenderer>().color = Color.red;
            transform.FindChild("MapRender").gameObject.layer = 8;
        }
        else
        {
            if (Administrator_Mode == true)
                transform.FindChild("Stats").transform.FindChild("Name").GetComponent<Text>().color = Color.blue;
            tag = "B Group";
            gameObject.layer = 9;
            Enemy = 8;
            transform.FindChild("MapRender").GetComponent<SpriteRenderer>().color = Color.blue;
            transform.FindChild("MapRender").gameObject.layer = 9;
        }
    }

    /// <summary>
    /// Name is copied into the label and the GameObject name only here, so later changes to Name do
    /// not reach them. EnergyFix starts on every copy. The owner branch links this player to the
    /// scene's ChooseCommand, AttackButton, camera follower, ammo text and main camera. It then
    /// enables PlayerController and the map marker and hides the low-health overlay. NM must
    /// already be assigned, because this branch reads NM.LowHP.
    /// </summary>
    void Start()                                                            //  Старт
    {
        transform.FindChild("Stats").transform.FindChild("Name").GetComponent<Text>().text = Name;
        gameObject.name = Name;

        StartCoroutine(EnergyFix());
        if (photonView.isMine)
        {
            Skin = transform.FindChild("Skin").gameObject;
            PC = GetComponent<PlayerController>();
            FindObjectOfType<ChooseCommand>().PC = PC;
            FindObjectOfType<ChooseCommand>().PN = this;
            admob = FindObjectOfType<GoogleADMob>();
            AttackSound = transform.FindChild("SoundShot").GetComponent<AudioSource>();
            ReloadSound = transform.FindChild("SoundReload").GetComponent<AudioSource>();
            FirePos.FindChild("targetCam").GetComponent<SpriteRenderer>().enabled = true;
            FindObjectOfType<AttackButton>().player = gameObject;
            UIEnergy = GameObject.Find("UIAmmo").transform.FindChild("Value").transform.FindChild("Text").GetComponent<Text>();
            FindObjectOfType<Camera2DFollow>().target = FirePos.FindChild("targetCam").transform;
            cameraPlayer = GameObject.Find("MainCamera").GetComponent<Camera>();
            PC.enabled = true;
            transform.FindChild("MapRender").gameObject.SetActive(true);
            // CreateMoney adds this bonus on top of whatever NM._Money already holds.
            if (Administrator_Mode == true)
                CreateMoney(1000);
            NM.LowHP.gameObject.SetActive(false);
        }
    }

    private void Update()
    {
        // On the owning client, Space applies 33 damage through _ADamage with no attacker. This
        // runs the full damage and death path without crediting anyone with a kill.
        if (photonView.isMine && Input.GetKeyDown(KeyCode.Space))
        {
            _ADamage(null, 33);
        }
        // The HP bar runs on every copy from the synced Health. The fill color is only reassigned
        // when it differs from the team color.
        transform.FindChild("Stats").transform.FindChild("HpSlider").GetComponent<Slider>().value = Health;
        if (tag == "A Group" && transform.FindChild("Stats").transform.FindChild("HpSlider").transform.FindChild("Fill Area").transform.FindChild("Fill").GetComponent<Image>().color != Color.red)
        {
            transform.FindChild("Stats").transform.FindChild("HpSlider").transform.FindChild("Fill Area").transform.FindChild("Fill").GetComponent<Image>().color = Color.red;
        }
        else if (tag == "B Group" && transform.FindChild("Stats").transform.FindChild("HpSlider").transform.FindChild("Fill Area").transform.FindChild("Fill").GetComponent<Image>().color != Color.blue)
        {
            transform.FindChild("Stats").transform.FindChild("HpSlider").transform.FindChild("Fill Area").transform.FindChild("Fill").GetComponent<Image>().color = Color.blue;
        }

        // Tracking runs only while the newest bullet and trace exist. Unity compares destroyed
        // objects equal to null, so tracking stops once they are removed. For NumberWeapon 1 the
        // other four traces follow their pellets too, which relies on ShotGun having filled bul1
        // to bul4 and line1 to line4.
        if (bul != null && line != null)
        {
            i = Vector2.Distance(FirePos.position, bul.transform.position);
            line.GetComponent<LineRenderer>().SetPosition(1, new Vector3(0, i, 1));
            if (NumberWeapon == 1)
            {
                i1 = Vector2.Distance(FirePos.position, bul1.transform.position);
                i2 = Vector2.Distance(FirePos.position, bul2.transform.position);
                i3 = Vector2.Distance(FirePos.position, bul3.transform.position);
                i4 = Vector2.Distance(FirePos.position, bul4.transform.position);
                line1.GetComponent<LineRenderer>().SetPosition(1, new Vector3(0, i1, 1));
                line2.GetComponent<LineRenderer>().SetPosition(1, new Vector3(0, i2, 1));
                line3.GetComponent<LineRenderer>().SetPosition(1, new Vector3(0, i3, 1));
                line4.GetComponent<LineRenderer>().SetPosition(1, new Vector3(0, i4, 1));

            }
        }
        if (photonView.isMine == true)
        {
            if (TimeDUI > 0)
            {
                NM.InterfaceGame.transform.FindChild("_damage").gameObject.SetActive(true);
                TimeDUI -= Time.deltaTime;
            }
            else
            {
                NM.InterfaceGame.transform.FindChild("_damage").gameObject.SetActive(false);
            }

            if (Health <= 0)
            {
                death = true;
            }
            // The "00" format rounds to at least two digits. For example, Energy 7.4 with
            // MaxEnergy 10 shows "07 / 10", and 9.6 shows "10 / 10" while the reload is still
            // running.
            UIEnergy.text = Energy.ToString("00") + " / " + MaxEnergy.ToString("00");
            // The sniper (3) zooms the camera out to 12 and every other weapon uses 8; the size is
            // only written when it differs.
            if (NumberWeapon == 3 && (cameraPlayer.orthographicSize != 12))
            {
                cameraPlayer.orthographicSize = 12f;
            }
            else if (NumberWeapon != 3 && (cameraPlayer.orthographicSize != 8))
            {
                cameraPlayer.orthographicSize = 8f;
            }

            // Together the two blocks give speed 8 for weapons 3 and 4 and 12 for the rest. For 4,
            // this block does nothing because its else-if excludes 4, and the next block sets 8.
            // For 3, this block sets 8 and the next block's else-if excludes 3.
            if (NumberWeapon == 3 && PC.SpeedMove != 8)
            {
                PC.SpeedMove = 8;
            }
            else if (NumberWeapon != 4 && NumberWeapon != 3 && PC.SpeedMove != 12)
            {
                PC.SpeedMove = 12;
            }

            if (NumberWeapon == 4 && PC.SpeedMove != 8)
            {
                PC.SpeedMove = 8;
            }
            else if (NumberWeapon != 4 && NumberWeapon != 3 && PC.SpeedMove != 12)
            {
                PC.SpeedMove = 12;
            }

            // The refill runs only on the owner. Other copies' Energy only drops through shot RPCs
            // and is capped below.
            Reload();
        }
        // Runs on every copy: it caps any overshoot from the refill at MaxEnergy and ends the
        // reload once that cap is reached.
        if (Energy >= MaxEnergy)
        {
            Energy = MaxEnergy;
            reload = false;
        }
    }

    /// <summary>
    /// Capacity for the current weapon, rewritten on every Reload call: 10, 4, 15, 1 and 100 for
    /// weapons 0 to 4.
    /// </summary>
    public float MaxEnergy = 100;                                                   // Максимальная энергия (Патрон)

    /// <summary>
    /// One second after Start, sets Energy to the same per-weapon capacity that Reload uses as
    /// MaxEnergy. An index outside 0 to 4 leaves Energy as it is.
    /// </summary>
    IEnumerator EnergyFix()                                                         //  Установка энергии после перезарядки (патрон)
    {
        yield return new WaitForSeconds(1);
        if (NumberWeapon == 0)
            Energy = 10;
        if (NumberWeapon == 1)
            Energy = 4;
        if (NumberWeapon == 2)
            Energy = 15;
        if (NumberWeapon == 3)
            Energy = 1;
        if (NumberWeapon == 4)
            Energy = 100;
    }

    /// <summary>
    /// Sets MaxEnergy from NumberWeapon, then, while reload is set, keeps ReloadSound playing (if
    /// sound is on) and raises Energy by a per-second rate times Time.deltaTime. The rates are 6,
    /// 4, 6, 1 and 16. From empty, the pistol takes 10/6 ≈ 1.7 s, the shotgun 1 s, the automatic
    /// 2.5 s, the sniper 1 s and the machine gun 100/16 ≈ 6.3 s.
    /// </summary>
    private void Reload()                                                           //  Перезагрузка (патрон)
    {
        switch (NumberWeapon)
        {
            case (0):
                MaxEnergy = 10;
                break;
            case (1):
                MaxEnergy = 4;
                break;
            case (2):
                MaxEnergy = 15;
                break;
            case (3):
                MaxEnergy = 1;
                break;
            case (4):
                MaxEnergy = 100;
                break;
        }
        if (reload == true)
        {
            if (!ReloadSound.isPlaying && NM.Sound)
            {
                ReloadSound.Play();
            }
            if (Energy < MaxEnergy)
            {
                switch (NumberWeapon)
                {
                    case (0):
                        Energy = Energy + Time.deltaTime * 6;
                        break;
                    case (1):
                        Energy = Energy + Time.deltaTime * 4;
                        break;
                    case (2):
                        Energy = Energy + Time.deltaTime * 6;
                        break;
                    case (3):
                        Energy = Energy + Time.deltaTime;
                        break;
                    case (4):
                        Energy = Energy + Time.deltaTime * 16;
                        break;

                }
            }
        }
    }

    /// <summary>
    /// The owner writes Health; every other copy overwrites its own Health with the received int.
    /// Nothing else about this player goes through the stream.
    /// </summary>
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)         //  Включить сетевую передачу параметров обьекта                  
    {
        if (stream.isWriting)
        {
            stream.SendNext(Health);
        }
        else
        {
            Health = (int)stream.ReceiveNext();
        }
    }

    /// <summary>
    /// Raises Health on every copy, but only the owner caps it at 100. For example, 40 + 100 gives
    /// 140, which the owner cuts to 100. The owner's value is the one OnPhotonSerializeView sends
    /// out.
    /// </summary>
    [PunRPC]                                                                    //  Глобальное принятие
    public void healing(int value)                                       
    {
        Health += value;
        if (Health >= 100 && photonView.isMine)
        {
            Health = 100;
        }
    }

    /// <summary>
    /// The prefab needs Bullet and Rigidbody2D components, because ShotGun and GetBullet set both
    /// on each copy.
    /// </summary>
    public GameObject Bullet;

    /// <summary>
    /// The prefab needs a LineRenderer, whose points are set at spawn and again in Update.
    /// </summary>
    public GameObject Line;

    /// <summary>
    /// The victim's _ADamage sends this to the killer's PhotonView with 1 kill and 200 money. The
    /// isMine check means only the killer's own client acts on it. It reports the first-kill
    /// achievement and the kill total, and bumps a per-weapon kill achievement for weapons 0 to 3
    /// (none for 4). It then adds the reward to NM and broadcasts the new kill count under Name.
    /// </summary>
    [PunRPC]                                                                    //  Убийство 
    public void CreateAKill(int _kill, int _money, string _name)
    {
        if (!photonView.isMine)
            return;
        Social.ReportProgress("ACHIEVEMENT_FIRST_KILL_ID", 100.0f, (bool success) =>       //  Название достижения. Если достигнул, то сообщение
        {
            if (success)
            {
                Debug.Log("Achievement First Kill Unlocked");
            }
        });
        // The score is computed before NM._Kills is updated below, so it is the new total. For
        // example, 4 kills plus _kill 1 reports 5.
        Social.ReportScore(NM._Kills + _kill, "LEADERBOARD_KILLS_ID", success =>                  //  Количество убийств и вывод в кн.лидеров
        {
            Debug.Log("Reporting Score from Leadeboard");
        });
        switch (NumberWeapon)
        {
            case 0:
                GooglePlayGames.PlayGamesPlatform.Instance.IncrementAchievement("ACHIEVEMENT_PISTOL_KILLS_ID", 1, (bool success) =>         // 25 убийств из пистолета  -1
                {
                    if (success)
                    {
                        Debug.Log("Achievement 25 Kill Pistol Unlocked");
                    }
                });
                break;
            case 1:
                GooglePlayGames.PlayGamesPlatform.Instance.IncrementAchievement("ACHIEVEMENT_SHOTGUN_KILLS_ID", 1, (bool success) =>         // 25 убийств из дробовика  -2
                {
                    if (success)
                    {
                        Debug.Log("Achievement 25 Kill Shotgun Unlocked");
                    }
                });
                break;
            case 2:
                GooglePlayGames.PlayGamesPlatform.Instance.IncrementAchievement("ACHIEVEMENT_AUTOMATIC_KILLS_ID", 1, (bool success) =>         // 25 убийств из автомата  -3
                {
                    if (success)
                    {
                        Debug.Log("Achievement 25 Kill Avtomat Unlocked");
                    }
                });
                break;
            case 3:
                GooglePlayGames.PlayGamesPlatform.Instance.IncrementAchievement("ACHIEVEMENT_RIFLE_KILLS_ID", 1, (bool success) =>         // 25 убийств из винтовки  -4
                {
                    if (success)
                    {
                        Debug.Log("Achievement 25 Kill Rifle Unlocked");
                    }
                });
                break;
        }
        NM._Money = NM._Money + _money;
        NM._Kills = NM._Kills + _kill;
        // AllBuffered keeps this SetScore call for players who join the room later.
        NM.Group.GetComponent<PhotonView>().RPC("SetScore", PhotonTargets.AllBuffered, Name, "kills", NM._Kills);              //  Передача количества убийств всем 
        // The notice always says "+ 200 $", whatever _money is; _ADamage passes 200, so the two
        // match on that path.
        ShowNotice("You kill: " + _name + " + 200 $", 2);
    }

    /// <summary>
    /// Adds to NM._Money with no upper bound. Pickups and the admin start bonus both credit money
    /// through this method.
    /// </summary>
    public void CreateMoney(int Money)                                                              // Создание денег
    {
        NM._Money = NM._Money + Money;
    }

    /// <summary>
    /// Blood spawns on whichever client calls this, but Health changes only on the owner, whose
    /// value then reaches the others through the stream. Health is floored at 0. For example, 40 −
    /// 33 = 7 turns on the low-health overlay (20 or below); another 33 gives −26, which is set to
    /// 0 and starts the death sequence.
    /// </summary>
    public void _ADamage(GameObject other, int damage)                                              // урон у игрока
    {
        GameObject _effectB = Instantiate(Blood, transform.position, transform.rotation) as GameObject;
        Debug.Log("You have damage: " + damage);
        if (photonView.isMine)
        {
            Health -= damage;
            if (Health <= 0)
            {
                Health = 0;
            }
            UIDamageShow();
            if (Health <= 20)
            {
                NM.LowHP.gameObject.SetActive(true);
            }
            // On the owner this records the death and the team score (buffered for late joiners),
            // blurs the view, and hides the controls and game UI. It then opens the shop, credits
            // the attacker if one was passed, and shows an ad. Death is sent last because it
            // destroys this object on every client.
            if (Health == 0)
            {
                NM._Death++;
                NM.Group.GetComponent<PhotonView>().RPC("SetScore", PhotonTargets.AllBuffered, Name, "deaths", NM._Death);
                NM.Group.GetComponent<PhotonView>().RPC("DamageScore", PhotonTargets.AllBuffered, tag, NM._Kills, NM._Death, Name);                                                            // Глобальный урон общего счёта
                FindObjectOfType<Blur>().enabled = true;
                FindObjectOfType<InputCrossPlatform>().ManageInput("Hide");                                                                                                             
                NM.InterfaceGame.SetActive(false);
                NM.UIShop.SetActive(true);
                // A null other, as on the Space key path, records the death without giving anyone
                // a kill.
                if (other != null)
                {
                    other.GetComponent<PhotonView>().RPC("CreateAKill", PhotonTargets.AllBuffered, 1, 200, Name);
                }
                NM.ShowADS();
                photonView.RPC("Death", PhotonTargets.All);
            }
        }
    }

    /// <summary>
    /// Turning an already active notice off before turning it on gives it a fresh activation, so a
    /// new message replaces one that is showing. OffTime and the text are written right after that
    /// activation.
    /// </summary>
    public void ShowNotice(string text, float delay)                                //  Высветить сообщение
    {
        if (transform.FindChild("Stats").transform.FindChild("Notice").gameObject.activeInHierarchy)
        {
            transform.FindChild("Stats").transform.FindChild("Notice").gameObject.SetActive(false);
        }
        transform.FindChild("Stats").transform.FindChild("Notice").gameObject.SetActive(true);
        transform.FindChild("Stats").transform.FindChild("Notice").gameObject.GetComponent<Notice>().OffTime = delay;
        transform.FindChild("Stats").transform.FindChild("Notice").gameObject.GetComponent<Text>().text = text;

    }

    public void UIDamageShow()                                                      //  Обновление интерфейса
    {
        // Each hit resets the indicator window to 0.5 s rather than adding to what is left.
        TimeDUI = 0.5f;
    }

    /// <summary>
    /// Only the owner reacts to pickups, and it removes them with a local Destroy rather than
    /// through Photon. A money pickup adds 50. A medkit sends healing for 100 to all copies, and
    /// the owner's cap then brings any Health of 0 or more to exactly 100.
    /// </summary>
    void OnTriggerEnter2D(Collider2D other)                                         //  При входе в триггер объекта
    {
        if (other.tag == "Money" && photonView.isMine)                              //  Если то деньги, то
        {
            CreateMoney(50);                                                        //  +50$
            ShowNotice("+ 50$", 1);                                                 //  Показать
            Destroy(other.gameObject);                                              //  Уничтожить
        }
        if (other.tag == "Health" && photonView.isMine)                             //  Если аптечка, то
        {
            ShowNotice("MedKit!", 1);
            Destroy(other.gameObject);
            photonView.RPC("healing", PhotonTargets.All, 100);
        }
    }

}
