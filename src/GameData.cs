/*
 * Keeps the player's saved state in static fields and mirrors it to PreviewLabs.PlayerPrefs. This
 * covers audio and notification settings, coins, per-monster level, experience, skill points and
 * lock state for four monsters, sixteen guide flags, and a ten-slot achievement grid per monster.
 * It also holds running statistics and progress over sixty stages with three missions each.
 * LoadData reads every group once per process; each setter then changes the field and writes its
 * key at once. Only some setters flush to storage themselves; the rest rely on a later SaveData
 * call. Indexed entries get their own keys, such as lv_2 for the third monster's level or
 * acheNo_1_3 for one achievement slot.
 */
using PreviewLabs;

public class GameData
{
    public const string flurryStore = "Store";

    public const string flurryStoreCash = "Cash";

    public const string flurryStoreMonster = "Monster";

    public const string flurryLevel = "Level";

    public const string flurryLevelAchieve = "Achieve";

    public const string flurryLevelDeath = "DeathTime";

    public const string flurryLevelStart = "LevelStart";

    public const string flurryLevelEnter = "LevelEnter";

    public const string flurryLevelPass = "LevelPass";

    public const string flurryLevelWin = "LevelWin";

    public const string flurryLevelFail = "LevelFail";

    public const string flurryLTO = "LTO";

    public const string flurryLTOLevel = "LTOLevel";

    public const string flurryLTOPurchase = "LTOBuy";

    public const string flurryLTOSuccess = "LTOSuccess";

    public const string flurryMoreGames = "MoreGames";

    public const string flurryDailyBonus = "DailyBonus";

    public const string flurryAdShow = "AdShow";

    public const string flurryCamera = "Camera";

    public const string flurryTutorial = "Tutorial";

    public const string flurrySkill = "Skill";

    private const string SOUND_VAL = "Sound";

    private const string MUSIC_VAL = "Music";

    private const string IS_NOTIFICATION_ON = "Notification";

    private const string IS_RATED = "rate";

    private const string IS_MORE_GAMES_CLICKED = "mgcd";

    public static readonly string[] msg =
    {
        "Not Support!",
        "You should be connected to the Internet!",
        "Purchase successfully!"
    };

    /// <summary>
    /// The value of sound volume
    /// </summary>
    private static float soundSlider;

    /// <summary>
    /// The value of music volume.
    /// </summary>
    private static float musicSlider;

    /// <summary>
	/// If set to <c>true</c> is notification on.
	/// </summary>
	private static bool isNotificationOn;

    /// <summary>
    /// If set to <c>true</c> is rated.
    /// </summary>
    private static bool isRated;

    private static bool isInit = false;

    /// <summary>
    /// Index of the monster that the one-argument SetLevel and SetExp write to; it must be 0 to 3.
    /// </summary>
    public static int current = 0;

    private static string IS_FIRST_LOGIN = "ftLn";

    private static bool isFirstLogin;

    public static bool IsRated
    {
        get { return isRated; }
    }

    public static bool IsFirstLogin
    {
        get { return isFirstLogin; }
    }

    /// <summary>
    /// If set to <c>true</c> is more games clicked.
    /// </summary>
    private static bool isMoreGamesClicked;

    public static bool IsMoreGamesClicked
    {
        get { return isMoreGamesClicked; }
    }

    private static string COIN_NUM = "cNN";
    
    public static int coinNum
    {
        get;
        private set;
    }

    public static void LoadData()
    {
        // if we are already initialized with key values no need to load the saved values
        // since we are persisting between instances.
        if (isInit)
        {
            return;
        }

        isInit = true;

        GetArchitectureInfo();

        GetCameraView();

        GetSaleState();

        GetGuideState();

        GetSetting();

        GetRate();

        GetCoin();

        GetMonsterData();

        GetStageData();

        GetStatistic();

        GetFirstLogin();

        GetMoreGamesState();

        GetGuideSkillName();
        
        GetAchievement();
    }

    /// <summary>
    /// Saves the data.
    /// </summary>
    public static void SaveData()
    {
        // Setters that do not flush themselves, such as SetLevel or SetStatistic, only reach
        // storage through this call.
        PlayerPrefs.Flush();
    }

    /// <summary>
    /// Clears the data.
    /// </summary>
    public static void ClearData()
    {
        // Erases every stored key, but the static fields keep their values and isInit stays set,
        // so LoadData will not re-read defaults in this process.
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Flush();
    }

    /// <summary>
    /// Deletes the file.
    /// </summary>
    public static void DeleteFile()
    {
        PlayerPrefs.DeleteFile();
    }

    private static void GetSetting()
    {
        // First-run defaults are half volume for both sliders, with notifications on.
        soundSlider = PlayerPrefs.GetFloat(SOUND_VAL, 0.5f);
        musicSlider = PlayerPrefs.GetFloat(MUSIC_VAL, 0.5f);
        isNotificationOn = PlayerPrefs.GetBool(IS_NOTIFICATION_ON, true);
    }

    public static bool GetSound()
    {
        // Any volume above 0.01 counts as on; for example 0.005 reads as muted, while
        // GetSoundVolume still returns 0.005.
        return soundSlider > 0.01f;
    }

    public static float GetSoundVolume()
    {
        return soundSlider;
    }

    public static void SetSound(float val)
    {
        soundSlider = val;
        // Sound and music changes are flushed at once, unlike most other setters here.
        PlayerPrefs.SetFloat(SOUND_VAL, val);
        PlayerPrefs.Flush();
    }

    public static bool GetMusic()
    {
        return musicSlider > 0.01f;
    }

    public static float GetMusicVolume()
    {
        return musicSlider;
    }

    public static void SetMusic(float val)
    {
        musicSlider = val;
        PlayerPrefs.SetFloat(MUSIC_VAL, val);
        PlayerPrefs.Flush();
    }

    public static bool GetNotification()
    {
        return isNotificationOn;
    }

    public static void SetNotification(bool state)
    {
        isNotificationOn = state;
        // Written without a flush; it persists only after SaveData or another flushing setter.
        PlayerPrefs.SetBool(IS_NOTIFICATION_ON, isNotificationOn);
    }

    public static void SetRate()
    {
        isRated = true;
        PlayerPrefs.SetBool(IS_RATED, isRated);
    }

    private static void GetRate()
    {
        isRated = PlayerPrefs.GetBool(IS_RATED, false);
    }

    public static void SetFirstLogin()
    {
        // Only the stored flag changes; IsFirstLogin keeps the value read at load until the next
        // process start.
        PlayerPrefs.SetBool(IS_FIRST_LOGIN, false);
    }

    private static void GetFirstLogin()
    {
        isFirstLogin = PlayerPrefs.GetBool(IS_FIRST_LOGIN, true);
    }

    public static void SetMoreGamesState()
    {
        // Once set, the flag never goes back to false, so repeat clicks skip the write and the
        // flush.
        if (!isMoreGamesClicked)
        {
            isMoreGamesClicked = true;
            PlayerPrefs.SetBool(IS_MORE_GAMES_CLICKED, isMoreGamesClicked);
            PlayerPrefs.Flush();
        }
    }

    private static void GetMoreGamesState()
    {
        isMoreGamesClicked = PlayerPrefs.GetBool(IS_MORE_GAMES_CLICKED, false);
    }

    private static void GetCoin()
    {
        // A new player starts with 100 coins.
        coinNum = PlayerPrefs.GetInt(COIN_NUM, 100);
    }

    public static void SetCoin(int num)
    {
        coinNum = num;
        PlayerPrefs.SetInt(COIN_NUM, coinNum);
        PlayerPrefs.Flush();
    }

    /// <summary>
    /// Lock flags per monster; by default only the first is unlocked.
    /// </summary>
    private static bool[] isLocked = new bool[] { false, true, true, true };
    private static string IS_LOCKED = "isMSLK";

    /// <summary>
    /// The level.
    /// </summary>
    public static int[] level = new int[] { 1, 1, 1, 1 };

    private static string LEVEL = "lv";

    /// <summary>
    /// The exp.
    /// </summary>
    public static int[] exp = new int[4];

    private static string EXP = "exp";

    /// <summary>
    /// The sp.
    /// </summary>
    public static int[] sp = new int[4] { 0, 1, 1, 1 };

    private static string SP = "skp";

    /// <summary>
    /// The sp purchased time.
    /// </summary>
    public static int[] spTimePurchased = new int[4];

    private static string SP_TIME_PURCHASED = "spPucd";

    public static float[] lastDailyOnlineProgress = new float[4];

    private static void GetMonsterData()
    {
        // Levels are read with a fallback of 1; the other two arrays are read without an explicit
        // fallback.
        Prefs.GetIntArray(LEVEL, level, 1);
        Prefs.GetIntArray(EXP, exp);
        Prefs.GetIntArray(SP_TIME_PURCHASED, spTimePurchased);

        // Skill points default to 0 for the first monster and 1 for the other three, read under
        // keys skp_0 to skp_3.
        sp[0] = PlayerPrefs.GetInt(SP + "_" + 0, 0);
        for (int i = 1; i < 4; ++i)
        {
            sp[i] = PlayerPrefs.GetInt(SP + "_" + i, 1);
        }

        // If the stored state marks the first monster locked, it is unlocked again and written
        // back, so monster 0 is always unlocked after loading.
        Prefs.GetBoolArray(IS_LOCKED, isLocked, true);
        if (isLocked[0])
        {
            SetLock(0, false);
        }
    }

    public static bool GetLock(int index)
    {
        return isLocked[index];
    }

    public static void SetLock(int index, bool state)
    {
        isLocked[index] = state;
        // Lock state is kept under keys isMSLK_0 to isMSLK_3 and is not flushed here.
        PlayerPrefs.SetBool(IS_LOCKED + "_" + index, state);
    }

    public static void SetLevel(int lv)
    {
        // Uses current, not an argument, to pick the monster slot.
        level[current] = lv;
        PlayerPrefs.SetInt(LEVEL + "_" + current, level[current]);
    }

    public static void SetExp(int ep)
    {
        exp[current] = ep;
        // Experience for the current monster; the two-argument overload below writes any slot.
        PlayerPrefs.SetInt(EXP + "_" + current, exp[current]);
    }

    public static void SetExp(int index, int ep)
    {
        exp[index] = ep;
        PlayerPrefs.SetInt(EXP + "_" + index, ep);
    }

    public static void SetSP(int index, int skp)
    {
        sp[index] = skp;
        // Written under skp_ plus the index, the same keys GetMonsterData reads back.
        PlayerPrefs.SetInt(SP + "_" + index, skp);
    }

    public static void SetSpTimePurchased(int index, int st)
    {
        spTimePurchased[index] = st;
        PlayerPrefs.SetInt(SP_TIME_PURCHASED + "_" + index, st);
    }

    /// <summary>
    /// Sixteen tutorial step flags, all false on a fresh install; the node accessors below read
    /// fixed slots 4, 5, 9, 10, 11 and 12.
    /// </summary>
    private static bool[] isGuideFinished = new bool[16];

    private static string IS_GUIDE_FINISHED = "gdfd_";

    private static bool isSaleEnd = false;

    private static void GetGuideState()
    {
        for (int i = 0; i < 16; ++i)
        {
            isGuideFinished[i] = PlayerPrefs.GetBool(IS_GUIDE_FINISHED + i);
        }
    }

    public static bool IsFirstNodeGuideFinished()
    {
        return isGuideFinished[4];
    }

    public static bool IsSecondNodeGuideFinished()
    {
        return isGuideFinished[5];
    }

    public static bool IsThirdNodeGuideFinished()
    {
        return isGuideFinished[9];
    }

    public static bool IsFourthNodeGuideFinished()
    {
        return isGuideFinished[10];
    }

    public static bool IsFifthNodeGuideFinished()
    {
        return isGuideFinished[11];
    }

    public static bool IsSixthNodeGuideFinished()
    {
        return isGuideFinished[12];
    }

    public static bool IsAllGuideFinished()
    {
        // Logical AND over all sixteen flags, stopping at the first unfinished one; it is true
        // only when every step is done.
        bool isEnd = true;
        for (int i = 0; i < 16; ++i)
        {
            isEnd &= isGuideFinished[i];
            if (!isEnd)
            {
                break;
            }
        }

        return isEnd;
    }

    public static void SetGuideFinished(int i)
    {
        // A step that is already finished is skipped, so its key is written at most once per
        // process.
        if (!isGuideFinished[i])
        {
            isGuideFinished[i] = true;
            PlayerPrefs.SetBool(IS_GUIDE_FINISHED + i, true);
        }
    }

    public static bool GetGuideFinished(int i)
    {
        return isGuideFinished[i];
    }

    public static bool IsSaleEnd
    {
        get
        {
            return isSaleEnd;
        }
    }

    /// <summary>
    /// Gets or sets the guide skill name.
    /// </summary>
    /// <value>The name of the guide skill.</value>
    private static string GUIDE_SKILL_NAME = "gdsknm";
    public static string guideSkillName
    {
        get;
        private set;
    }

    /// <summary>
    /// Gets the guide skill name.
    /// </summary>
    private static void GetGuideSkillName()
    {
        guideSkillName = PlayerPrefs.GetString(GUIDE_SKILL_NAME);
    }

    /// <summary>
    /// Sets the name of the guide skill.
    /// </summary>
    /// <param name="name">Name.</param>
    public static void SetGuideSkillName(string name)
    {
        guideSkillName = name;
        PlayerPrefs.SetString(GUIDE_SKILL_NAME, name);
    }

    /// <summary>
    /// The achievement progress.
    /// </summary>
    public static AchievementProgress[][] achievementProgress = new AchievementProgress[4][];

    /// <summary>
    /// The name of the achievement no.
    /// </summary>
    private static string ACHIEVEMENT_NO = "acheNo_";

    /// <summary>
    /// The name of the achievement progress.
    /// </summary>
    private static string ACHIEVEMENT_PROGRESS = "achePg_";

    /// <summary>
    /// The name of the achievement claimed.
    /// </summary>
    private static string ACHIEVEMENT_CLAIMED = "acheClam_";

    /// <summary>
    /// Gets the achievement info.
    /// </summary>
    private static void GetAchievement()
    {
        // The notify flag is cleared first and then raised if any loaded achievement is complete
        // but unclaimed.
        UIAchievementNotify.IsNotify = false;

        for (int i = 0; i < 4; ++i)
        {
            achievementProgress[i] = new AchievementProgress[10];
            for (int j = 0; j < 10; ++j)
            {
                // Each slot's number defaults to its position j, progress to 0 and claimed to
                // false.
                achievementProgress[i][j] = new AchievementProgress()
                {
                    No = PlayerPrefs.GetInt(ACHIEVEMENT_NO + i + "_" + j, j),
                    Progress = PlayerPrefs.GetFloat(ACHIEVEMENT_PROGRESS + i + "_" + j, 0f),
                    Claimed = PlayerPrefs.GetBool(ACHIEVEMENT_CLAIMED + i + "_" + j, false)
                };

                // Progress of 1 or more with no claim marks a reward waiting; once one is found,
                // later slots are not checked for this.
                if (!UIAchievementNotify.IsNotify && achievementProgress[i][j].Progress >= 1f && !achievementProgress[i][j].Claimed)
                {
                    UIAchievementNotify.IsNotify = true;
                }
            }
        }
    }

    /// <summary>
    /// Writes all ten slots of monster i from memory, so GetAchievement must have filled the arrays
    /// first.
    /// </summary>
    public static void SetAchievement(int i)
    {
        for (int j = 0; j < 10; ++j)
        {
            PlayerPrefs.SetInt(ACHIEVEMENT_NO + i + "_" + j, achievementProgress[i][j].No);
            PlayerPrefs.SetFloat(ACHIEVEMENT_PROGRESS + i + "_" + j, achievementProgress[i][j].Progress);
            PlayerPrefs.SetBool(ACHIEVEMENT_CLAIMED + i + "_" + j, achievementProgress[i][j].Claimed);
        }
    }

    public static void SetAchievementClaim(int i, int j, bool state)
    {
        // Only the claim state is written; the slot's progress and number are left as they are.
        achievementProgress[i][j].Claimed = state;
        PlayerPrefs.SetBool(ACHIEVEMENT_CLAIMED + i + "_" + j, state);
    }

    public static void SetAchievementProgress(int i, int j, float progress)
    {
        // Progress is capped at 1, so 1.0 means complete; for example 1.3 is stored as 1. Values
        // below 0 pass through unchanged.
        if (progress > 1)
        {
            progress = 1f;
        }

        achievementProgress[i][j].Progress = progress;
        PlayerPrefs.SetFloat(ACHIEVEMENT_PROGRESS + i + "_" + j, progress);
    }

    /// <summary>
    /// Kept as an unsigned 64-bit total and saved with SetULong.
    /// </summary>
    public static ulong damage = 0;

    public static int destroyedBuilding = 0;
    
    public static int destroyedCar = 0;
    
    public static int destroyedChariot = 0;
    
    public static int destroyedAirplane = 0;
    
    public static int collectedCoin = 0;

    public static int deathCount = 0;

    private const string DAMAGE = "dagRcd";

    private const string DESTROYED_BUILDING = "desBld";

    private const string DESTROYED_CAR = "desCar";

    private const string DESTROYED_CHARIOT = "desCrt";

    private const string DESTROYED_AIRPLANE = "desAir";

    private const string COLLECTED_COIN = "colldcn";

    private const string DEATH_COUNT = "deathCNT";

    private static void GetStatistic()
    {
        damage = PlayerPrefs.GetULong(DAMAGE);
        destroyedBuilding = PlayerPrefs.GetInt(DESTROYED_BUILDING);
        destroyedCar = PlayerPrefs.GetInt(DESTROYED_CAR);
        destroyedChariot = PlayerPrefs.GetInt(DESTROYED_CHARIOT);
        destroyedAirplane = PlayerPrefs.GetInt(DESTROYED_AIRPLANE);
        collectedCoin = PlayerPrefs.GetInt(COLLECTED_COIN);
        deathCount = PlayerPrefs.GetInt(DEATH_COUNT);
    }

    /// <summary>
    /// Writes every counter from memory in one pass without flushing. The counters are public
    /// fields, so callers change them and then call this to store them.
    /// </summary>
    public static void SetStatistic()
    {
        PlayerPrefs.SetULong(DAMAGE, damage);
        PlayerPrefs.SetInt(DESTROYED_BUILDING, destroyedBuilding);
        PlayerPrefs.SetInt(DESTROYED_CAR, destroyedCar);
        PlayerPrefs.SetInt(DESTROYED_CHARIOT, destroyedChariot);
        PlayerPrefs.SetInt(DESTROYED_AIRPLANE, destroyedAirplane);
        PlayerPrefs.SetInt(COLLECTED_COIN, collectedCoin);
        PlayerPrefs.SetInt(DEATH_COUNT, deathCount);
    }

    private static string IS_SALE_END = "sled";

    private static void GetSaleState()
    {
        isSaleEnd = PlayerPrefs.GetBool(IS_SALE_END);
    }

    public static void SetSaleState()
    {
        // The sale end flag only moves from false to true and is not flushed here.
        isSaleEnd = true;
        PlayerPrefs.SetBool(IS_SALE_END, isSaleEnd);
    }

    private static string CAMERA_VIEW = "tps";

    public static bool isTps
    {
        get;
        private set;
    }

    private static void GetCameraView()
    {
        // isTps defaults to true when nothing is stored.
        isTps = PlayerPrefs.GetBool(CAMERA_VIEW, true);
    }

    public static void SetCameraView(bool tps)
    {
        isTps = tps;
        PlayerPrefs.SetBool(CAMERA_VIEW, isTps);
    }

    private static string CUR_STAGE = "curStg";
    public static int curStage
    {
        get;
        private set;
    }

    private static string STAGE_STAR = "stgSta";
    public static int stageStar
    {
        get;
        private set;
    }

    /// <summary>
    /// Sixty stages, indexed from 0; stageMissionState holds three mission flags per stage.
    /// </summary>
    public static bool[] stageState = new bool[60];

    private static string STAGE_STATE = "stgStt_";

    public static bool[] stageEnter = new bool[60];

    private static string STAGE_ENTER = "stgEtr_";

    public static bool[,] stageMissionState = new bool[60, 3];

    private static string STAGE_MISSION = "stgMsn_";

    private static void GetCurStage()
    {
        // The current stage defaults to 1 on a fresh install.
        curStage = PlayerPrefs.GetInt(CUR_STAGE, 1);
    }

    public static void SetCurStage(int index)
    {
        curStage = index;
        PlayerPrefs.SetInt(CUR_STAGE, index);
    }
    
    private static void GetStageStar()
    {
        stageStar = PlayerPrefs.GetInt(STAGE_STAR);
    }

    public static void SetStageStar()
    {
        // Each call adds exactly one star to the stored total, so stars are added one at a time.
        ++stageStar;
        PlayerPrefs.SetInt(STAGE_STAR, stageStar);
    }

    public static void SetStageMission(int i, int j)
    {
        // Mission flags are only ever set to true, under keys like stgMsn_12_2.
        stageMissionState[i, j] = true;
        PlayerPrefs.SetBool(STAGE_MISSION + i + "_" + j, true);
    }

    public static void GetStageMission()
    {
        // Reads 60 times 3, or 180, keys.
        for (int i = 0; i < 60; ++i)
        {
            for (int j = 0; j < 3; ++j)
            {
                stageMissionState[i, j] = PlayerPrefs.GetBool(STAGE_MISSION + i + "_" + j);
            }
        }
    }

	private static void GetStageState()
    {
        // Reads both the cleared flag and the entered flag for every stage in one loop.
        for (int i = 0; i < 60; ++i)
        {
            stageState[i] = PlayerPrefs.GetBool(STAGE_STATE + i);
            stageEnter[i] = PlayerPrefs.GetBool(STAGE_ENTER + i);
        }
    }

    public static void SetStageState(int index)
    {
        stageState[index] = true;
        PlayerPrefs.SetBool(STAGE_STATE + index, true);
    }

    public static void SetStageEnter(int index)
    {
        stageEnter[index] = true;
        PlayerPrefs.SetBool(STAGE_ENTER + index, true);
    }

    private static void GetStageData()
    {
        GetStageState();
        GetCurStage();
        GetStageStar();
        GetStageMission();
    }

    private static string IS_ARCHITECTURE_COLLECTED = "armCcd";
    /// <summary>
    /// Gets a value indicating whether this instance is architecture collected.
    /// </summary>
    /// <value><c>true</c> if this instance is architecture collected; otherwise, <c>false</c>.</value>
    public static bool IsArchitectureCollected
    {
        get;
        private set;
    }

    public static void GetArchitectureInfo()
    {
        IsArchitectureCollected = PlayerPrefs.GetBool(IS_ARCHITECTURE_COLLECTED);
    }

    public static void SetArchitectureInfo()
    {
        IsArchitectureCollected = true;
        PlayerPrefs.SetBool(IS_ARCHITECTURE_COLLECTED, IsArchitectureCollected);
		// Unlike most setters, this one flushes through SaveData straight away.
		GameData.SaveData ();
    }
}
