/*
 * Tracks three missions per run: it takes them from the stage's saved set or picks them at random,
 * shows their text, progress and stars, and rechecks them every ten seconds of unpaused play. The
 * mission number picks a row of missionRect and a description, and the mission type picks a pair
 * in that row: the first value is the target count and the second the reward. UpdateState reads
 * the CharacterStatus counters, CheckProgress records any rise, and UpdateUI rewrites labels only
 * for slots whose count went up. The panel unfolds and folds through a tween, pushing and popping
 * UIState.Mission on UIManager.
 */
using UnityEngine;

public class UIMission : Singleton<UIMission> {

    const int maxType = 3;
    const int maxNum = 21;
    public const int missionNum = 3;
    const float maxTime = 10f;

    public GameObject missionButton;
    public UILabel[] missionLabel;
    public UISprite[] starSprite;
    public UILabel[] pgLabel;

    bool isInit;
    public TweenPosition missionTween;
    public bool IsFolded { get; private set; }
    float countTime;
    bool isAllMissionFinished;
    string[] missionSpriteName = { "ui_renwu1", "ui_renwu2" };
    public UISprite missionSprite;

    protected override void Awake() {
        base.Awake();
        UIEventListener.Get(missionButton).onClick += OnClickMissionButton;
        // The panel starts folded, so the first button click unfolds it.
        IsFolded = true;
    }

    void Update() {
        // Skips all work while paused or once every mission is done; the flag is rebuilt each pass
        // as the AND of all three slot states.
        if (!GameController.IsPaused && !isAllMissionFinished) {
            countTime += Time.deltaTime;
            // countTime is reset here and in GetMission, so checks run at most once per maxTime
            // seconds of unpaused play.
            if (countTime > maxTime) {
                countTime = 0;
                isAllMissionFinished = true;
                for (int i = 0; i < missionNum; i++) {
                    UpdateState(i);
                    UpdateUI(i);
                    isAllMissionFinished &= missionState[i];
                }
                // Switches the panel icon to the second sprite once every slot is finished.
                if (isAllMissionFinished) {
                    missionSprite.spriteName = missionSpriteName[1];
                }
            }
        }
    }

    /// <summary>
    /// Indexed by mission number; GetDescription fills each {0} with that slot's target count.
    /// </summary>
    private static string[] missionDescription = { "Smash {0} skyscraper.",
                                                  "Smash {0} houses.",
                                                  "Smash {0} apartment buildings.",
                                                  "Smash {0} malls.",			
                                                  "Smash {0} hospitals.",		
                                                  "Smash {0} playgrounds.",		
                                                  "Smash {0} nuclear power stations",
                                                  "Destroy {0} trees.",
                                                  "Smash {0} target buildings.",
                                                  "Survive for {0} minutes.",
                                                  "Smash {0} vehicles.", 
                                                  "Kill {0} soldiers.",			
                                                  "Smash {0} army trucks.",		
                                                  "Smash {0} missile trucks.",
                                                  "Smash {0} motar trucks.",
                                                  "Smash {0} tanks.",			
                                                  "Smash {0} gunships.",		
                                                  "Execute Haste {0} times.",	
                                                  "Execute Critical Hit {0} times",
                                                  "Execute Rampage {0} times.",
                                                  "Obtain {0} million smash scores." };

    /// <summary>
    /// One row per mission number; within a row, index 2*type is the target and 2*type+1 the
    /// reward. Example: mission 7 with type 1 gives target missionRect[7,2] = 10 and reward
    /// missionRect[7,3] = 75.
    /// </summary>
    private static readonly int[,] missionRect = { { 2, 50,  5, 100,  8, 150, 12, 200, 15, 250 }, { 2, 50,  5, 100,  8, 150, 12, 200, 15, 250 }, { 2, 50,  5, 100,  8, 150, 12, 200, 15, 250 },
                                            { 1, 50,  2, 100,  3, 150,  4, 200,  5, 250 }, { 1, 50,  2, 100,  3, 150,  4, 200,  5, 250 }, { 1, 50,  2, 100,  3, 150,  4, 200,  5, 250 }, { 1, 50,  2, 100,  3, 150,  4, 200,  5, 250 },
                                            { 5, 50, 10,  75, 15, 100, 20, 125, 25, 150 },
                                            { 1, 50,  3, 100,  5, 150,  7, 200,  9, 250 },
                                            { 1,100,  2, 150,  3, 200,  4, 250,  5, 300 },
                                            {10, 50, 15, 100, 20, 200, 25, 250, 30, 300 }, {10, 50, 20, 100, 30, 225, 40, 300, 50, 400 },
                                            { 5, 50, 10, 100, 15, 150, 20, 200, 25, 250 },
                                            { 2, 50,  4, 100,  6, 150,  8, 200, 10, 250 },
                                            { 2, 60,  4, 110,  6, 160,  8, 200, 10, 250 },
                                            { 2, 70,  4, 120,  6, 170,  8, 230, 10, 280 },
                                            { 2,100,  4, 150,  6, 200,  8, 250, 10, 300 },
                                            { 1, 50,  2, 100,  3, 150,  4, 200,  5, 250 },
                                            { 1, 50,  2, 100,  3, 150,  4, 200,  5, 250 },
                                            { 1, 50,  2, 100,  3, 150,  4, 200,  5, 250 },
                                            {100,50, 400,100, 700,150,1000,200,1200,250 } };

    /// <summary>
    /// Per-slot arrays indexed 0 to missionNum-1; missionState marks a slot as finished and is
    /// public so other classes can read it.
    /// </summary>
    public static bool[] missionState = new bool[missionNum];
    static int[] missionNo = new int[missionNum];
    static int[] missionCondition = new int[missionNum];
    static int[] missionReward = new int[missionNum];
    static int[] missionProgress = new int[missionNum];
    /// <summary>
    /// Set by CheckProgress, and true only when the last check raised that slot's count, which lets
    /// UpdateUI skip labels that have not changed.
    /// </summary>
    static bool[] isNeedUpdateProgress = new bool[missionNum];
    static int[] missionType = new int[missionNum];

    public static readonly string[] starStr = { "ui_star_1", "ui_star_2" };
    public static bool canGuideStart = false;

    void GetMission() {
        countTime = 0;
        // Stage numbers start at 1, so this index is one lower and is used to read the saved
        // per-stage mission states.
        int stage = StageManager.Instance.Current - 1;
        // Stage mode takes mission numbers, types and rewards from StageManager and reads only the
        // targets from missionRect; otherwise numbers and types come from Algorithm.GetShuffle and
        // both target and reward come from the table.
        if (GameController.IsStageMode) {
            missionNo = StageManager.Instance.GetMissionNo();
            missionType = StageManager.Instance.GetMissionType();
            for (int i = 0; i < missionNum; i++) {
                missionCondition[i] = missionRect[missionNo[i], 2 * missionType[i]];
            }
            missionReward = StageManager.Instance.GetMissionReward();
        } else {
            missionNo = Algorithm.GetShuffle(missionNum, maxNum);
            missionType = Algorithm.GetShuffle(missionNum, maxType);
            for (int i = 0; i < missionNum; i++) {
                missionCondition[i] = missionRect[missionNo[i], 2 * missionType[i]];
                missionReward[i] = missionRect[missionNo[i], 2 * missionType[i] + 1];
            }
        }

        // Starts true and is ANDed with each slot below, so one unfinished slot leaves it false.
        isAllMissionFinished = true;
        for(int i = 0; i < missionNum; i++){
            missionProgress[i] = 0;
            if (GameController.IsStageMode) {
                missionState[i] = GameData.stageMissionState[stage, i];
                // A mission already finished in the saved stage data shows a full bar and pays no
                // reward again.
                if (missionState[i]) {
                    missionReward[i] = 0;
                    missionProgress[i] = missionCondition[i];
                }
            } else {
                missionState[i] = false;
            }

            missionLabel[i].text = GetDescription(i);
            pgLabel[i].text = missionProgress[i] + "/" + missionCondition[i];
            if(missionState[i]){
                starSprite[i].spriteName = starStr[1];
            } else {
                starSprite[i].spriteName = starStr[0];
            }

            isAllMissionFinished &= missionState[i];
        }
        // The icon shows whether every mission is already finished before play begins.
        if (isAllMissionFinished) {
            missionSprite.spriteName = missionSpriteName[1];
        } else {
            missionSprite.spriteName = missionSpriteName[0];
        }
    }

    /// <summary>
    /// The first call after ResetData builds and shows the missions; later calls only refresh
    /// progress from the current counters.
    /// </summary>
    void Init() {
        if (!isInit) {
            isInit = true;
            canGuideStart = false;
            GetMission();
        } else {
            for (int i = 0; i < missionNum; i++) {
                UpdateState(i);
                UpdateUI(i);
            }
        }
    }

    void UpdateUI(int i) {
        // Leaves a slot's labels untouched when its last check found no increase.
        if (isNeedUpdateProgress[i]) {
            pgLabel[i].text = missionProgress[i] + "/" + missionCondition[i];
            if (missionState[i]) {
                starSprite[i].spriteName = starStr[1];
            } else {
                starSprite[i].spriteName = starStr[0];
            }
        }
    }

    void ResetData() {
        // Makes the next Init pick and show the missions again.
        isInit = false;
    }

    /// <summary>
    /// Init runs first so the labels are current. From folded, it pushes UIState.Mission and opens
    /// the panel. From open, it pops the state and sets a finish callback that sets canGuideStart,
    /// or starts the fury notice guide on stage 10 while guide 15 is unfinished.
    /// </summary>
    void OnClickMissionButton(GameObject go) {
        Init();
        if (IsFolded) {
            UIManager.Push(UIState.Mission);
            // Clears the fold callback so opening the panel does not fire it.
            missionTween.onFinished.Clear();
            missionTween.ResetToBeginning();
        } else {
            UIManager.Pop();
            if (GameController.IsStageMode) {
                if (StageManager.Instance.Current == 10 && !GameData.GetGuideFinished (15)) {
                    missionTween.SetOnFinished (StartFuryNoticeGuide);
                } else {
                    missionTween.SetOnFinished (()=>canGuideStart = true);
                }
            } else {
                missionTween.SetOnFinished(()=>canGuideStart = true);
            }
        }
        // Plays forward while folded and in reverse while open; IsFolded flips only after the
        // tween has started.
        missionTween.Play(IsFolded);
        IsFolded = !IsFolded;
    }

    void StartFuryNoticeGuide() {
        canGuideStart = true;
        // Rechecks every condition because the callback runs when the tween ends, by which time
        // fury, game state or an active guide may have changed.
        if (GameController.IsStageMode &&
            StageManager.Instance.Current == 10 && !GameData.GetGuideFinished(15) &&
            !UIGuideManager.IsGuiding && GameController.CurState == GameState.Playing &&
            !CharacterStatus.Instance.IsFury && UIGuideManager.Instance) {
            UIGuideManager.Instance.StartNinthNodeGuide();
        }
    }

    /// <summary>
    /// Reloads the missions, unfolds the panel if it is folded, and folds it again after 1.4
    /// seconds unless it is already closed by then.
    /// </summary>
    public void OpenMission() {
        ResetData();
        if (IsFolded) {
            OnClickMissionButton(missionButton);
            MovementEffects.Timing.RunCoroutine(MyAction.PluginDelay(1.4f, () => {
                if (!IsFolded) {
                    OnClickMissionButton(missionButton);
                }
            }));
        }
    }

    public void CloseMission() {
        if (!IsFolded) {
            OnClickMissionButton(missionButton);
        }
    }

    static string GetDescription(int index) {
        return string.Format(missionDescription[missionNo[index]], missionCondition[index]);
    }

    static int GetCondition(int index) {
        return missionCondition[index];
    }

    public static int GetReward(int index) {
        return missionReward[index];
    }

    public static void UpdateState(int index) {
        // A finished slot is skipped, so its progress stays frozen. Mission numbers 0 to 7 index
        // destroyedMissionBuilding directly; higher numbers map to the counters below.
        if (!missionState[index]) {
            CharacterStatus cs = Singleton<CharacterStatus>.Instance;
            int missionID = missionNo[index];
            int condition = GetCondition(index);
            if (missionID < 8) {
                CheckProgress(index, cs.destroyedMissionBuilding[missionID], condition);
            } else
                switch (missionID) {
                    case 8:
                        CheckProgress(index, cs.destroyedTargetBuilding, condition);
                        break;
                    case 9:
                        UIStatus.RecordTimer();
                        // Whole minutes of play without paused time: 150 seconds elapsed with 30
                        // paused gives floor(120 / 60) = 2.
                        int time = Mathf.FloorToInt((UIStatus.ElapsedTime - PauseTimer.ElapsedTime) / 60f);
                        CheckProgress(index, time, condition);
                        break;
                    case 10:
                        int vehicleCount = cs.destroyedCar - cs.destroyedMilitary + cs.destroyedPolice;
                        CheckProgress(index, vehicleCount, condition);
                        break;
                    case 11:
                        CheckProgress(index, cs.destroyedArmy, condition);
                        break;
                    case 12:
                        CheckProgress(index, cs.destroyedMilitary, condition);
                        break;
                    case 13:
                    case 14:
                    case 15:
                        // Mission numbers 13, 14 and 15 read destroyedHostile entries 0, 1 and 2.
                        CheckProgress(index, cs.destroyedHostile[missionID - 13], condition);
                        break;
                    case 16:
                        CheckProgress(index, cs.destroyedHelicopter, condition);
                        break;
                    case 17:
                    case 18:
                    case 19:
                        // Mission numbers 17, 18 and 19 read skillNum entries 0, 1 and 2.
                        CheckProgress(index, cs.skillNum[missionID - 17], condition);
                        break;
                    case 20:
                        // Damage counted in whole millions and truncated, so 2,500,000 counts as
                        // 2.
                        CheckProgress(index, (int)(cs.Damage / 1000000), condition);
                        break;
                    default:
                        break;
                }
        }
    }

    /// <summary>
    /// Records only a rising count; reaching the target clamps progress to it and marks the slot
    /// finished. Example: with target 5 and progress 3, a count of 7 stores 5 and sets missionState
    /// true, while a count of 3 only clears isNeedUpdateProgress.
    /// </summary>
    static void CheckProgress(int index, int curNum, int condition) {
        if (curNum > missionProgress[index]) {
            isNeedUpdateProgress[index] = true;
            missionProgress[index] = curNum;
            if (missionProgress[index] >= condition) {
                missionProgress[index] = condition;
                missionState[index] = true;
            }
        } else {
            isNeedUpdateProgress[index] = false;
        }
    }
}
