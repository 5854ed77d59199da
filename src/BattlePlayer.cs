using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public enum ServerType
{
    remote,
    test,
    local,
    online
}

/// <summary>
/// Класс для реализации             абстрактно:дерева, птички, сундука
/// отображения плеера               с которым обязан взаимодействовать
///                                  любой представитель со-ор игры
/// 
/// наследник BasePlayer,            конечный объект, представленный на игровом
/// должен реализовать               экране. эта "вещь" содержит в себе данные
/// абстрактные методы               игрока и влияет на них.
///
/// основной класс - отладчик        отвечает и за спавн, и за поведение игрока,
/// для реализации состояния         и за существование трупика.
/// </summary>

public abstract class BattlePlayer : MonoBehaviour
{
    private const string FireSoundKey = "fire";
    private const string ReloadSoundKey = "reload";

    /// <summary>
    /// пространственные
    /// </summary>
    #region Variables

    /// <summary>
    /// тип сервера
    /// </summary>
    [Tooltip("Server Type")]
    public ServerType connectionType = ServerType.remote;

    /// <summary>
    /// Слой для вычислений при проверки попадания в "другие объекты на сцене"
    /// используется при вычислении попадания луча в игрока
    /// </summary>
    [Tooltip("")]
    public LayerMask FireMask;

    /// <summary>
    /// Идентификатор
    /// </summary>
    public int Id = -1;

    /// <summary>
    /// индентификатор команды
    /// </summary>
    protected int _teamId = -1;

    /// <summary>
    /// Текущее оружие
    /// </summary>
    protected WeaponClass _weaponData;

    /// <summary>
    /// Направление
    /// </summary>
    protected Vector3 _dir;

    /// <summary>
    /// Скорость передвижения
    /// </summary>
    protected float _moveSpeed;

    /// <summary>
    /// Рендорер ранга игрока
    /// </summary>
    public SpriteRenderer RankSprite;

    /// <summary>
    /// Ранг
    /// </summary>
    public int playerRank;

    /// <summary>
    /// Ник
    /// </summary>
    public TextMesh NickName;

    /// <summary>
    /// This is the most nick characters shown; longer nicks are cut to the first 10.
    /// </summary>
    protected int NickCutReference = 10;

    /// <summary>
    /// Расстояние от ника до значка ранга
    /// </summary>
    private float rankDistance = 0.45f;

    /// <summary>
    /// корневая точка для скина игрока
    /// </summary>
    public Transform Skin;

    /// <summary>
    /// Точка вращения для корпуса бойца
    /// </summary>
    public Transform RotateBodyTransform;

    /// <summary>
    /// Точка для анимации колебаний для корпуса бойца
    /// </summary>
    public Transform FlowBodyTransform;

    /// <summary>
    /// Точка вращения для рук бойца
    /// </summary>
    public Transform RotateHandsTransform;

    /// <summary>
    /// Точка для анимации колебаний для рук бойца
    /// </summary>
    public Transform FlowHandsTransform;

	/// <summary>
	/// Рендорер левой руки
	/// </summary>
	public SpriteRenderer LeftHand;
	/// <summary>
	/// Рендорер правой руки
	/// </summary>
	public SpriteRenderer RightHand;

	/// <summary>
	/// Рендорер головы
	/// </summary>
	public SpriteRenderer Head;

	/// <summary>
	/// Рендорер тела
	/// </summary>
	public SpriteRenderer Body;
	
    /// <summary>
    /// Позиция оружия по умолчанию
    /// </summary>
    protected Vector3 defaultWeaponPosition;

    /// <summary>
    /// Скорость          вращения головы
    /// </summary>
    protected float HeadRotationSpeed = 6.5f;

    /// <summary>
    /// Скорость          вращения корпуса
    /// </summary>
    protected float BodyRotationSpeed = 6.5f;

    /// <summary>
    /// Скорость          колебаний корпуса
    /// </summary>
    protected float flowBodySpeed = 5;

    /// <summary>
    /// Сила              колебаний корпуса
    /// </summary>
    protected float flowBodyPower = 0.05f;

    /// <summary>
    /// Угол              колебаний корпуса
    /// </summary>
    protected float flowBodyAngle;

    /// <summary>
    /// Сила               возвращения оружия
    /// </summary>
    protected float weaponReturnPower = 0.2f;

    /// <summary>
    /// Скорость           возвращения оружия
    /// </summary>
    protected float weaponReturnSpeed = 5;

    /// <summary>
    /// Скорость           левой руки
    /// </summary>
    protected float flowLeftHandSpeed = 15;

    /// <summary>
    /// Сила              колебаний левой руки
    /// </summary>
    protected float flowLeftHandPower = 0.05f;

    /// <summary>
    /// Угол              колебаний левой руки
    /// </summary>
    protected float flowLeftHandAngle = 1;

    /// <summary>
    /// Сила               возвращения руки
    /// </summary>
    protected float handReturnPower = 0.1f;

    /// <summary>
    /// Позиция правой руки по умолчанию
    /// </summary>
    protected Vector3 defaultRightHandPosition;

    /// <summary>
    /// Скорость          колебаний рук
    /// </summary>
    protected float flowHandsSpeed = 5;

    /// <summary>
    /// Сила              колебаний рук
    /// </summary>
    protected float flowHandsPower = 0.05f;

    /// <summary>
    /// Угол              колебаний рук
    /// </summary>
    protected float flowHandsAngle = 1;
    #endregion

    /// <summary>
    /// Анимация          индикаторов состояния
    /// </summary>
    #region Animations

    /// <summary>
    /// Время              неуязвимости
    /// </summary>
    public float InvulnerableTime = 4;

    /// <summary>
    /// Скорость           мигания при неуязвимости
    /// </summary>
    public float InvulBlinkingSpeed = .1f;

    #endregion

    /// <summary>
    /// Объекты корпуса
    /// </summary>
    #region Objects

    /// <summary>
    /// Пузыря взаимодествия
    /// </summary>
    public GameObject Bubble;

    /// <summary>
    /// указатель прицела.
    /// </summary>
    public GameObject Aim;

    /// <summary>
    /// графика внутри пузыри 
    /// </summary>
    public SpriteRenderer BubbleImage;

    /// <summary>
    /// HP бар
    /// </summary>
    public Transform Hp;

    public WeaponView WeaponRoot;

    public AudioSource PlayerSound;
    private AudioClip ShootSound;
    private AudioClip ReloadSound;

    public DeadSpot prefDeadSpot;
    #endregion

    protected int HealtValue;
    protected int KillsCount;
    protected int DeathsCount;

    protected Coroutine EmojiCoroutine;

    //Public properties
    #region Properties

    /// <summary>
    /// Получить ник
    /// </summary>
    public string Nick { get; protected set; }

    /// <summary>
    /// Получить team Id
    /// </summary>
    public int TeamId
    {
        get { return _teamId; }
    }

    /// <summary>
    /// Получить направление
    /// </summary>
    public Vector3 Direction
    {
        get { return _dir; }
    }

    /// <summary>
    /// Получить убийств
    /// </summary>
    public int Kills
    {
        get { return KillsCount; }
    }

    /// <summary>
    /// Получите Deaths
    /// </summary>
    public int Deaths
    {
        get { return DeathsCount; }
    }

    /// <summary>
    /// Получить здоровье
    /// </summary>
    public int Health
    {
        get { return HealtValue; }
    }

    /// <summary>
    /// Получить weapon Data
    /// </summary>
    public WeaponClass Weapon { get { return _weaponData; } }

    public bool isSpawned;
    #endregion


    /// <summary>
    /// Инициализация игрока
    /// </summary>
    /// <param name="_id">индентификатор</param>
    /// <param name="_skin">скин</param>
    /// <param name="_rank">ранг</param>
    /// <param name="_team">команда</param>
    /// <param name="_nick">ник</param>
    /// <param name="_kills">убийства</param>
    /// <param name="_deaths">количество смертей</param>
    public virtual void Init(int _id, int _skin, int _rank, int _team, string _nick, int _kills, int _deaths)
    {
        Id = _id;

        Nick = _nick.Length > NickCutReference ? _nick.Substring(0, NickCutReference) : _nick;

        NickName.text = Nick;

        if (Aim != null)
        {
            Aim.SetActive(GameConfig.playerControlType != PlayerControllerType.pc);
        }

        _teamId = _team;
        // Teams are taken to be 0 and 1. Any team id other than 0 gets 0 as its enemy.
        var enemyId = _teamId == 0 ? 1 : 0;
        // Layers named "Team" plus the team id, and "Walls", must exist in the project.
        gameObject.layer = LayerMask.NameToLayer("Team" + _team);

        // Shots hit the enemy team's layer and walls only, so rays pass through teammates.
        FireMask = LayerMask.GetMask("Team" + enemyId, "Walls");

        KillsCount = _kills;
        DeathsCount = _deaths;

        // These default positions are cached from the prefab before the skin is applied.
        defaultWeaponPosition = WeaponRoot.transform.localPosition;
        defaultRightHandPosition = RightHand.transform.localPosition;

        SetSkin(_skin, _team);
        SetRank(_rank);

        // The object name uses the full nick, not the shortened one.
        name = "P_" + _id + "_" + _team + "_" +_nick;
    }

    /// <summary>
    /// Присваивание изображение нового ранга
    /// </summary>
    /// <param name="rankId">Id отображаемого ранга</param>
    public virtual void SetRank(int rankId)
    {
        RankSprite.sprite = BattleResources.GetRankImage(rankId);
        RankSprite.color = DataManager.Ranks[rankId].RankColor;

        // The rank icon sits left of the nick, at half the text width plus rankDistance. For
        // example, a half-width of 0.8 puts it at x = -1.25. This needs NickName.text set first,
        // as Init does.
        var offsetFromText = NickName.GetComponent<MeshRenderer>().bounds.extents.x + rankDistance;
        var heightOffset = RankSprite.transform.localPosition.y;
        RankSprite.transform.localPosition = new Vector2(-offsetFromText, heightOffset);
    }

    /// <summary>
    /// Update skin
    /// </summary>
    /// <param name='_skin'>
    /// Skin.
    /// </param>
    /// <param name='_team'>
    /// Team.
    /// </param>
	public virtual void SetSkin(int _skin, int _team)
	{
        skinId = _skin;

		Body.sprite = BattleResources.GetSkinPart("body", _skin, _team);
		Head.sprite = BattleResources.GetSkinPart("hat", _skin, _team);
		LeftHand.sprite = BattleResources.GetSkinPart("lhand", _skin, _team);
		RightHand.sprite = BattleResources.GetSkinPart("rhand", _skin, _team);

        Skin.gameObject.SetActive(true);
	}

    /// <summary>
    /// Идентификатор скина
    /// </summary>
    public int skinId;

    /// <summary>
    /// Установить оружие
    /// </summary>
    /// <param name='weaponId'>
    /// Weapon identifier.
    /// </param>
    public virtual void SetWeapon(int weaponId)
    {
        // weaponId indexes GameWeapons directly. Move speed follows the weapon's current stats.
        _weaponData = DataManager.GameWeapons[weaponId];

        _moveSpeed = _weaponData.ActualStats().MoveSpeed;

        this.ShootSound = BattleResources.GetWeaponSound(weaponId, FireSoundKey);
        ReloadSound = BattleResources.GetWeaponSound(weaponId, ReloadSoundKey);
        // The reload clip becomes the source's own clip, so PlayReload uses Play while shots use
        // PlayOneShot and can overlap.
        PlayerSound.clip = ReloadSound;

        WeaponRoot.Prepare(_weaponData, BattleResources.GetWeapon(weaponId));
    }

    /// <summary>
    /// Spawns игрока
    /// </summary>
    /// <param name='pos'>
    /// Pos.
    /// </param>
    /// <param name='dir'>
    /// Direction.
    /// </param>
    public virtual void SpawnPlayer(float spawnTime, Vector2 pos, Vector2 dir, bool rebirt = true)
    {
        transform.position = pos;
        _dir = dir;

        SetHealth(100);

        Skin.gameObject.SetActive(true);
        RankSprite.gameObject.SetActive(true);
        WeaponRoot.gameObject.SetActive(true);
        gameObject.SetActive(true);

        isSpawned = true;

        if (rebirt)
        {
            // The coroutine is started by name so BlinkWhileShoping can stop it by name.
            StartCoroutine("Blink");
        }
    }

    public virtual void Die()
    {
        DeathsCount++;

        // Deactivating the whole object below also stops all of its coroutines, so the emoji
        // bubble that its timeout would hide is hidden here.
        Instantiate(prefDeadSpot).Init(this.transform.position);

        Skin.gameObject.SetActive(false);
        RankSprite.gameObject.SetActive(false);
        Bubble.SetActive(false);
        gameObject.SetActive(false);

        isSpawned = false;
    }

    public virtual void KillUp()
    {
        KillsCount++;
    }

    /// <summary>
    /// Воспроизведение звука стрельбы
    /// </summary>
    protected void PlayShoot()
    {
        if (SettingsManager.SoundEnabled && ShootSound != null)
        {
            PlayerSound.PlayOneShot(ShootSound);
        }
    }

    /// <summary>
    /// Воспроизведение звука перезарядки
    /// </summary>
    protected void PlayReload()
    {
        if (SettingsManager.SoundEnabled && ReloadSound != null)
        {
            PlayerSound.Play();
        }
    }

    /// <summary>
    /// Мигающий
    /// </summary>
    private IEnumerator Blink()
    {
        // With the defaults, 4 / 0.1 gives 40 toggles, about 4 seconds. The skin is forced visible
        // afterwards, since the toggles may end with it hidden.
        var invulnerable = InvulnerableTime;

        while (invulnerable > 0)
        {
            invulnerable -= InvulBlinkingSpeed;

            yield return new WaitForSeconds(InvulBlinkingSpeed);

            Skin.gameObject.SetActive(!Skin.gameObject.activeSelf);
        }

        Skin.gameObject.SetActive(true);
    }

    /// <summary>
    /// This loop runs until it is stopped by name.
    /// </summary>
    private IEnumerator LoopBlink()
    {
        while (true)
        {
            yield return new WaitForSeconds(InvulBlinkingSpeed);
            Skin.gameObject.SetActive(!Skin.gameObject.activeSelf);
        }
    }

    /// <summary>
    /// Установите здоровье
    /// </summary>
    /// <param name='health'>
    /// Здоровье.
    /// </param>
    public void SetHealth(int health)
    {
        HealtValue = health;

        // The bar's scale is health / 100, clamped to 0..1: 150 shows a full bar and a negative
        // value an empty one.
        Hp.localScale = new Vector3(Mathf.Clamp(Health * 0.01f, 0, 1), 1);
    }

    /// <summary>
    /// Мигающий
    /// </summary>
    /// <param name='endless'>
    /// Бесконечно или нет
    /// </param>
    public void BlinkWhileShoping(bool endless)
    {
        // Coroutines cannot start on an inactive object, so here both are only stopped.
        if (!gameObject.activeInHierarchy)
        {
            StopCoroutine("LoopBlink");
            StopCoroutine("Blink");
            return;
        }

        if (endless)
        {
            StartCoroutine("LoopBlink");
        }
        else
        {
            // Leaving the shop ends the endless blink and starts one timed invulnerability blink.
            StopCoroutine("LoopBlink");
            StartCoroutine("Blink");
        }
    }

    /// <summary>
    /// Отображение эмоджи
    /// </summary>
    /// <param name='Emoji'>
    /// Эмогии
    /// </param>
    /// <param name='timeout'>
    /// Сколько показывать эмогду
    /// </param>
    public void ShowEmoji(Sprite Emoji, float timeout)
    {
        // Only one emoji shows at a time. A new one replaces the current one and restarts its
        // timer.
        if(EmojiCoroutine != null)
        {
            StopCoroutine(EmojiCoroutine);
        }

        EmojiCoroutine = StartCoroutine(ShowEmojiTimeout(Emoji, timeout));
    }

    /// <summary>
    /// Теймаут показа эмоджи
    /// </summary>
    /// <param name="Emoji">Эмоджи</param>
    /// <param name="timeout">таймаут</param>
    private IEnumerator ShowEmojiTimeout(Sprite Emoji, float timeout)
    {
        BubbleImage.sprite = Emoji;

        Bubble.SetActive(true);
        yield return new WaitForSeconds(timeout);
        Bubble.SetActive(false);
    }
}
