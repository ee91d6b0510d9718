/*
 * Tracks the player monster's combat state for one run (health, fury, damage score, wanted value
 * and level, experience and mission counters) and pushes each change to the UI. Init must run
 * first: it resets the counters and copies the active monster index and its stats from
 * SkillManager and GameData. Many methods branch on that index to apply unlocked skill effects.
 * Damage enters through UpdateHp, which may absorb, shrink or cancel a hit before changing Hp, and
 * calls GameOver at zero. Fury builds through UpdateFp, starts in Fury and ends in
 * ResetFuryStatus, while wanted value drives WantedLevel, vehicle caps and HostileNum.
 */
using UnityEngine;
using MovementEffects;
using System;

public class CharacterStatus : Singleton<CharacterStatus>
{
    //交给UI的成员
    public const int maxFp = 100;
    private const int maxWantedValue = 500;
    public const int maxWantedLevel = 5;

    /// <summary>
    /// Index of the active monster, taken from GameController.current in Init; it selects the stat
    /// table entries and which skill branch each method takes.
    /// </summary>
    private int current;
    //怒气的加成
    private float furyBonus;

    // 任务需求判断私有成员变量
    //破坏物品数量（egg）
    [HideInInspector]
    public int[] destroyedMissionBuilding;
    //破坏敌人数量
    [HideInInspector]
    public int[] destroyedHostile;
    //使用技能次数
    [HideInInspector]
    public int[] skillNum; //[0]:在空中使用技能次数；[1]:受到攻击使用盾次数,[2]:在海中次数

    //是否无敌（交给UI使用）
    [HideInInspector]
    public bool isInvincible; //息壤无敌状态属性(会被特殊关卡的其他技能修改)

    /// <summary>
    /// Grants one survival of a lethal hit: UpdateHp clears it instead of letting Hp reach zero,
    /// and Init sets it back to true.
    /// </summary>
    private bool isUnyielding = true;

    /// <summary>
    /// Seconds since the lethal-hit survival was used; Update restores it after unyieldingMaxTime,
    /// but only for the Land monster with Vit Lv21 unlocked.
    /// </summary>
    private float unyieldingCountTime;
    private float unyieldingMaxTime = 180.0f;

    /// <summary>
    /// Frame time gathered for the Floor monster's passive regeneration of 1 Hp every
    /// autoRecoverHpMaxTime seconds.
    /// </summary>
    private float autoRecoverHpCountTime;
    private float autoRecoverHpMaxTime = 15.0f;

    //速度等级，单位5%
    private int speedLevel;

    //刑天20%攻速
    private bool isSpeedUpForAtk;

    public int AtkRange {
        get;
        private set;
    }

    public int CritRange {
        get;
        private set;
    }

    //攻击力
    private float attack = 1.0f;
    /// <summary>
    /// The random chance is rolled on every read, so two reads in one frame can differ. For Floor
    /// with Atk Lv50, about one read in ten returns 1.25 times the base. For Land with Def Lv41 the
    /// value grows with current Hp, e.g. base 10 and Hp 200 give 30.
    /// </summary>
    public float Attack {
        get {
            if (current == (int)ConstDefine.Monster.Floor) {
                if (SkillManager.IsSkillUnlocked("Atk Lv50") && UnityEngine.Random.value <= 0.1f) {
                    return attack * 1.25f;
                }
            }
            else if (current == (int)ConstDefine.Monster.Land) {
                if (SkillManager.IsSkillUnlocked("Def Lv41")) {
                    return attack + Hp * 0.1f;
                }
            }
            return attack;
        }
        set {
            attack = value;
        }
    }
    //最大生命值
    public float MaxHp {
        get;
        private set;
    }
    //生命值
    public float Hp {
        get;
        private set;
    }
    //技能值
    private int Sp {
        get;
        set;
    }
    //等级
    public int Level {
        get;
        private set;
    }
    //经验值
    public int Exp {
        get;
        private set;
    }
    //怒气值
    public int Fp {
        get;
        private set;
    }
    //怒气激活
    public bool IsFury {
        get;
        private set;
    }
    //龙王2满怒气不可以增加怒气值
    private bool isIgnoreFp {
        get;
        set;
    }
    //造成的总伤害值
    public ulong Damage {
        get;
        private set;
    }
    //犯罪积分
    public int WantedValue {
        get;
        private set;
    }
    //通缉等级
    public int WantedLevel {
        get;
        private set;
    }
    //破坏建筑数（算到伤害值评分里）
    public int destroyedBuilding {
        get;
        set;
    }
    //破坏目标建筑
    public int destroyedTargetBuilding {
        get;
        set;
    }
    //破坏军事数（算到伤害值评分里）
    public int destroyedArmy {
        get;
        set;
    }
    //破坏车数
    public int destroyedCar {
        get;
        set;
    }
    //破坏军车数
    public int destroyedMilitary {
        get;
        set;
    }
    //破坏警车数
    public int destroyedPolice {
        get;
        set;
    }
    //破坏坦克数
    public int destroyedChariot {
        get;
        set;
    }
    //破坏战机数
    public int destroyedAirplane {
        get;
        set;
    }
    //破坏直升机数
    public int destroyedHelicopter {
        get;
        set;
    }
    //得到的金币
    public int coinGain {
        get;
        set;
    }

    // 敌人数
    public int HostileNum
    {
        get;
        private set;
    }

    //关卡模式出怪通缉值阈值
    private int[] wantedThres = { 50, 200, 500, 800, 1000 };
    /// <summary>
    /// Divisors for HostileNum: outside stage mode the wanted value is divided by 40, in stage mode
    /// by 70 minus the stage's hostile level.
    /// </summary>
    private int minHostileNumThres = 40;
    private int maxHostileNumThres = 70;

    //紫罗距离追踪导弹数量阈值
    private int[] missileThres = { 0, 0, 1, 2, 3};

    /// <summary>
    /// Must run before any other method in a run, because it rebuilds all counters and arrays and
    /// reloads stats for GameController.current.
    /// </summary>
    public void Init()
    {
        IsFury = false;
        Fp = 0;
        WantedLevel = 0;
        WantedValue = 0;
        Damage = 0;

        // Stage mode starts from the stage's initial wanted value and takes the first threshold it
        // is below as the level, e.g. 300 stops at index 2 (300 < 500), giving level 2.
        if (GameController.IsStageMode)
        {
            WantedValue = StageManager.Instance.CurStageData.initWantedValue;
            int i = 0;
            for(; i < maxWantedLevel; i++)
            {
                if(WantedValue < wantedThres[i])
                {
                    WantedLevel = i;
                    break;
                }
            }
            // If the loop ends without a break, the value has reached the last threshold (1000),
            // so the top level and the largest helicopter and fighter caps apply. Level 4 gets
            // smaller caps, and lower levels leave the caps as they are.
            if (i >= maxWantedLevel)
            {
                WantedLevel = maxWantedLevel;
                VehicleManager.Instance.SetMaxHelicopter(3);
                VehicleManager.Instance.SetMaxFighter(2);
            }
            if (WantedLevel == 4)
            {
                VehicleManager.Instance.SetMaxHelicopter(1);
                VehicleManager.Instance.SetMaxFighter(1);
            }
            UpdateHostileNum();
        }

        coinGain = 0;

        destroyedBuilding = 0;
        destroyedTargetBuilding = 0;
        destroyedMissionBuilding = new int[8];
        for (int i = 0; i < 8; i++)
        {
            destroyedMissionBuilding[i] = 0;
        }
        destroyedArmy = 0;
        destroyedCar = 0;
        destroyedMilitary = 0;
        destroyedPolice = 0;
        destroyedChariot = 0;
        destroyedHostile = new int[3];
        int j = 0;
        for (; j < 3; j++)
        {
            destroyedHostile[j] = 0;
        }
        destroyedAirplane = 0;
        destroyedHelicopter = 0;

        skillNum = new int[3];
        for (int k = 0; k < 3; k++)
        {
            skillNum[k] = 0;
        }

        isInvincible = false;

        isUnyielding = true;
        isSpeedUpForAtk = false;

        isIgnoreFp = false;

        speedLevel = 0;

        unyieldingCountTime = 0;
        autoRecoverHpCountTime = 0;

        PlayerController.Instance.SetTurnSpeed();

        SkillManager.SetSpecSkill();

        // current is assigned here, after the stage block, and every following stat read uses it
        // to index the SkillManager and GameData tables.
        current = GameController.current;
        AtkRange = SkillManager.atkRange[current];
        CritRange = SkillManager.critRange[current];
        MaxHp = SkillManager.hp[current];
        Hp = MaxHp;
        attack = SkillManager.attack[current];
        furyBonus = SkillManager.furyBonus[current];
        Level = GameData.level[current];
        Sp = GameData.sp[current];
        Exp = GameData.exp[current];
    }


    private void Update()
    {
        // Both timers freeze while paused, since deltaTime is only added inside this check.
        if(!GameController.IsPaused) {
            if (current == (int)ConstDefine.Monster.Land && SkillManager.IsSkillUnlocked("Vit Lv21") && !isUnyielding) {
                unyieldingCountTime += Time.deltaTime;
                if (unyieldingCountTime > unyieldingMaxTime) {
                    isUnyielding = true;
                    unyieldingCountTime = 0;
                }
            }
            if (current == (int)ConstDefine.Monster.Floor && SkillManager.IsSkillUnlocked("Vit Lv10")) {
                autoRecoverHpCountTime += Time.deltaTime;
                if (autoRecoverHpCountTime > autoRecoverHpMaxTime) {
                    autoRecoverHpCountTime = 0;
                    // UpdateHp ignores the heal when Hp is full or zero, but the timer still
                    // restarts.
                    UpdateHp(1.0f);
                }
            }
        }
    }

    /// <summary>
    /// UI的怒气值增加
    /// </summary>>
    public void UpdateFp(int furyPoint)
    {
        // No fury is gained while fury is active, and isIgnoreFp keeps it blocked for 2 seconds
        // after ResetFuryStatus.
        if (IsFury || isIgnoreFp)
        {
            return;
        }
        if (Fp < maxFp && furyPoint > 0)
        {
            int fury;
            // Example: Fp 90, furyPoint 10 and furyBonus 0.25 give 90 + 10 + floor(2.5) = 102
            // before monster bonuses, which the cap below cuts to 100.
            if (furyBonus > 0)
            {
                fury = Fp + furyPoint + Mathf.FloorToInt(furyPoint * furyBonus);
            }
            else
            {
                fury = Fp + furyPoint;
            }

            // Fly adds half the raw points, rounded down, on a 10% roll; Robort adds a flat 1
            // point to every gain.
            if (current == (int)ConstDefine.Monster.Fly) {
                if (SkillManager.IsSkillUnlocked("Atk Lv22") && UnityEngine.Random.value <= 0.1f) {
                    fury += Mathf.FloorToInt(furyPoint * 0.5f);
                }
            }
            else if (current == (int)ConstDefine.Monster.Robort) {
                if (SkillManager.IsSkillUnlocked("Atk Lv23")) {
                    fury++;
                }
            }

            if (fury > maxFp)
            {
                fury = maxFp;
            }
            // The UI animates from the old value, so it must be called before Fp is overwritten.
            UIFury.Instance.Play(Fp, fury);
            Fp = fury;
        }
    }

    /// <summary>
    /// UI的伤害值增加
    /// </summary>
    public void UpdateDamage(float damageForExp)
    {
        if (!GameData.IsFifthNodeGuideFinished() && !GameController.IsStageMode &&
            GameController.CurState == GameState.Playing && UIMission.Instance.IsFolded
            && !IsFury)
        {
            UIGuideManager.Instance.StartFifthNodeGuide();
        }

        // The score is scaled by one million and then cut by 1 to 4 percent, because integer
        // Random.Range excludes its upper bound. For example, 0.5 becomes 500000 and then between
        // 480000 and 495000. GetIncreasedExp divides by the same million.
        float damageDelta = damageForExp * (1000000.0f);
        damageDelta = damageDelta *(1 - UnityEngine.Random.Range(1, 5) / 100.0f);

        ulong damage = Damage + (ulong)damageDelta;
        // Old and new totals go to the UI before Damage is replaced.
        UIStatus.Instance.UpdateDamage(Damage, damage);
        Damage = damage;
    }

    /// <summary>
    /// UI通缉新增（通缉数是>=（一阶段的通缉值））
    /// </summary>
    /// <param name="wantedVal">Wanted value.</param>
    public void UpdateWantedValue(int wantedVal)
    {
        // Once the value reaches the last threshold (1000), further gains are ignored, and any sum
        // is capped there.
        if (WantedValue >= wantedThres[4])
        {
            return;
        }
        // Example: level 0, value 40 and a gain of 200 give 240, and the loop below raises the
        // level to 1 and then 2, telling the UI at each step.
        WantedValue += wantedVal;
        if (WantedValue > wantedThres[4])
        {
            WantedValue = wantedThres[4];
        }
        // A large value passing several thresholds gains each of their levels in turn.
        while (WantedLevel < maxWantedLevel && WantedValue >= wantedThres[WantedLevel])
        {
            WantedLevel++;
            UIStatus.Instance.UpdateWantedLevel(WantedLevel);
            // Caps change only on reaching level 4 or 5, matching Init.
            if(WantedLevel == 4)
            {
                VehicleManager.Instance.SetMaxHelicopter(1);
                VehicleManager.Instance.SetMaxFighter(1);
            }
            else if(WantedLevel == 5)
            {
                VehicleManager.Instance.SetMaxHelicopter(3);
                VehicleManager.Instance.SetMaxFighter(2);
            }
        }

        // HostileNum is recalculated after every gain, including gains that do not change the
        // level.
        UpdateHostileNum();
    }

    /// <summary>
    /// At WantedLevel 0 HostileNum keeps its previous value. Otherwise a value of 240 outside stage
    /// mode gives 240 / 40 = 6, and a quotient of 0 is raised to 1.
    /// </summary>
    private void UpdateHostileNum()
    {
        if (WantedLevel > 0)
        {
            if (GameController.IsStageMode)
            {
                HostileNum = WantedValue / (maxHostileNumThres - StageManager.Instance.hostileLevel);
            }
            else
            {
                HostileNum = WantedValue / minHostileNumThres;
            }
            if (HostileNum == 0)
            {
                HostileNum = 1;
            }
        }
    }

    //刑天血量降到一定程度攻速和移速都增加
    private void SpeedUpForHpDecrease() {
        // 降低25%血量时移速增加5%，再降低25%时再增加5%
        if ( SkillManager.IsSkillUnlocked("Dex Lv42") && 4 - Mathf.CeilToInt(4 * Hp / MaxHp) > speedLevel) {
            // At most one step is added per call, and it uses Hp from before the current hit. For
            // example, Hp at 70% of MaxHp gives 4 - ceil(2.8) = 1, so speedLevel goes from 0 to 1
            // and max speed becomes base times 1.05.
            speedLevel++;
            PlayerController.Instance.SetMaxSpeed( SkillManager.speed[GameController.current] * (1 + speedLevel * 0.05f));
        }
    }

    /// <summary>
    /// UI血量变化
    /// </summary>
    public void UpdateHp(float hpd)
    {
        // A character at zero Hp neither heals nor takes further damage.
        if (Hp <= 0)
        {
            return;
        }
        //无敌时不受伤害
        if (isInvincible && hpd < 0)
        {
            return;
        }
        if (hpd < 0)
        {
            //怒气飞弹被怒气时为无伤害状态
            if (IsFury)
            {
                return;
            }
            // The skill effects below apply only to damage (negative hpd); positive values go
            // straight to the full-Hp check.
            switch (current) {
                case (int)ConstDefine.Monster.Floor: {
                        // 誓言永远
                        if (SkillManager.IsSkillUnlocked("Vit Lv20") && UnityEngine.Random.value < 0.01f) {
                            // Adding 10 to a negative hpd shrinks the hit, e.g. -25 becomes -15,
                            // and a hit under 10 becomes a small heal.
                            hpd += 10.0f;
                        }
                    }
                    break;
                case (int)ConstDefine.Monster.Land: {
                        if (SkillManager.IsSkillUnlocked("Vit Lv31") && UnityEngine.Random.value <= 0.1f) {
                            // Reduces the hit by 2% of current Hp, e.g. by 4 at Hp 200. The dodge
                            // and the 20% cut below are tried only when this roll fails.
                            hpd += Hp * 0.02f;
                        }
                        else {
                            if (SkillManager.IsSkillUnlocked("Def Lv21") && UnityEngine.Random.value < 0.08f) {
                                return;
                            }
                            if (SkillManager.IsSkillUnlocked("Def Lv11")) {
                                hpd *= 0.8f;
                            }
                        }
                    } break;
                case (int)ConstDefine.Monster.Fly: {
                        if (SkillManager.IsSkillUnlocked("Def Lv12") && UnityEngine.Random.value < 0.01f) {
                            hpd += 10.0f;
                        }
                        else {
                            if (SkillManager.IsSkillUnlocked("Def Lv32") && UnityEngine.Random.value < 0.25f) {
                                return;
                            }
                            if (SkillManager.IsSkillUnlocked("Def Lv42")) {
                                hpd *= 0.8f;
                            }
                        }
                        // Runs for Fly hits that were not dodged, before Hp changes.
                        SpeedUpForHpDecrease();
                    } break;
                case (int)ConstDefine.Monster.Robort: {
                        if (SkillManager.IsSkillUnlocked("Def Lv53") && UnityEngine.Random.value <= 0.1f) {
                            // On this 10% roll the current hit still lands, but later hits are
                            // blocked for 3 seconds until the delayed reset. Otherwise Def Lv13
                            // cuts the hit by 5%.
                            isInvincible = true; //设置主角无敌状态
                            Timing.RunCoroutine(MyAction.PluginDelay(3.0f, () =>
                            {
                                isInvincible = false;
                            }));
                        }
                        else if (SkillManager.IsSkillUnlocked("Def Lv13")) {
                            hpd *= 0.95f;
                        }

                        // The 5% speed boost is set once per 2 second window and restored at its
                        // end.
                        if (SkillManager.IsSkillUnlocked("Dex Lv43") && !isSpeedUpForAtk) {
                            isSpeedUpForAtk = true;
                            PlayerController.Instance.SetMaxSpeed(SkillManager.speed[GameController.current] * 1.05f);
                            Timing.RunCoroutine(MyAction.PluginDelay(2f, () =>
                            {
                                isSpeedUpForAtk = false;
                                PlayerController.Instance.SetMaxSpeed(SkillManager.speed[GameController.current]);

                            }));
                        }
                    }
                    break;
            }
        }
        else if (Hp >= MaxHp)
        {
            return;
        }
        // Healing is capped at MaxHp, e.g. Hp 95, MaxHp 100 and hpd 10 give 100.
        float hp = Hp + hpd;
        if (hp > MaxHp)
        {
            hp = MaxHp;
        }
        // While isUnyielding holds, a lethal hit is dropped and Hp stays unchanged; the flag is
        // then cleared, so the next lethal hit kills.
        if(hp <= 0 && isUnyielding)
        {
            isUnyielding = false;
            return;
        }
        if (hpd < 0)
        {
            UIStatus.Instance.PlayDropHpFx();
            if (!GameController.isTps)
            {
                ShakeCamera.Instance.Shake(4.0f, 0.6f);
            }
        }
        // The Hp bar is updated only while alive. On death Hp is still stored, so
        // GetHealthProgress reads zero or below before GameOver runs.
        if (hp > 0)
        {
            UIStatus.Instance.UpdateHp(Hp, hp);
        }
        Hp = hp;
        if (Hp <= 0)
        {
            //触发游戏失败
            GameOver();
            return;
        }
    }

    /// <summary>
    /// Shuts down input, guides, the pause button and fury state, then plays the death animation
    /// and hands off to UIMain; turrets are despawned except on low-end phones.
    /// </summary>
    private void GameOver()
    {

        UIGuideManager.EnableGuide(false);
        InputManager.Instance.DisableControl();
        InputManager.Instance.DisableJoystick();
        InputManager.Instance.ResetNGUIJoystick();
        GameController.SetState(GameState.Paused);
        PlayerController.Instance.ResetFuryStatus();
        if (!Performance.IsLowPhone)
        {
            TileManager.Instance.DespawnTurret();
        }
        GameController.EnablePause(false); // 去掉暂停按钮
        if (UIGuideManager.Instance)
        {
            UIGuideManager.Instance.StopAllGuides(); //暂停所有新手引导
        }
        PlayerAnimation.Instance.Dead(); //游戏结束，播放死亡动画
        UIMain.Instance.GameOver(); // 调用 UIMain gameover
    }

    /// <summary>
    /// Converts the damage score back into experience at one point per million, truncating, e.g.
    /// 2,450,000 gives 2.
    /// </summary>
    public int GetIncreasedExp(){
        return (int)(Damage / 1000000uL);
    }

    /// <summary>
    /// 经验值增加
    /// </summary>
    /// <param name="expInc">Value.</param>
    public void UpdateExp(int expInc)
    {
        // The new total is saved to GameData at once; levelling is left to LevelUp.
        Exp += expInc;
        GameData.SetExp(Exp);
    }

    /// <summary>
    /// 是否升级（最高级后，经验值满了也不会升级）
    /// </summary>
    public bool LevelUp()
    {
        // Raises at most one level per call. The cost is levelExp at the old level and is
        // subtracted only while the new level is below the cap, so the top level keeps its
        // leftover experience. Example: Level 3, levelExp[3] 100 and Exp 130 give Level 4, Exp 30
        // and one more skill point.
        int maxLevel = GameController.maxLevel[current];
        if (Level < maxLevel && Exp >= GameController.levelExp[Level])
        {
            Level++;
            Sp++;

            if (Level < maxLevel) {
                Exp -= GameController.levelExp[Level - 1];
            }

            GameData.SetLevel(Level);
            GameData.SetExp(Exp);
            GameData.SetSP(current, Sp);


            SkillManager.UpdateMonsterData(GameController.current);

            Platform.FlurrySend("Level", GameController.monsterName[GameController.current], Level.ToString());
            return true;
        }
        return false;
    }

    /// <summary>
    /// UI怒气条进度
    /// </summary>
    /// <returns>The fury progress.</returns>
    public float GetFuryProgress()
    {
        return Fp / (float)maxFp;
    }

    /// <summary>
    /// UI血条进度
    /// </summary>
    /// <returns>The health progress.</returns>
    public float GetHealthProgress()
    {
        return Hp / MaxHp;
    }

    //重置怒气相关设置
    public void ResetFuryStatus() {
        // Land with Def Lv31 gets 3 seconds of invincibility when fury ends, and fury gain stays
        // blocked for 2 more seconds until isIgnoreFp is cleared.
        IsFury = false;
        //恢复为主角设置无敌状态
        if (current == (int)ConstDefine.Monster.Land) {
            if (SkillManager.IsSkillUnlocked("Def Lv31")) {
                isInvincible = true;

                Timing.RunCoroutine(MyAction.PluginDelay(3.0f, () =>
                {
                    isInvincible = false;
                }));
            }
        }


        Timing.RunCoroutine(MyAction.PluginDelay(2.0f, () =>
        {
            isIgnoreFp = false;
        }));

    }

    /// <summary>
    /// 判断获得距离追踪导弹数量的阈值
    /// </summary>
    public int GetMissileThres()
    {
        // Indexed by WantedLevel - 1, so level 1 maps to the first entry and level 5 to the last,
        // e.g. level 4 gives 2.
        return missileThres[WantedLevel - 1];
    }

    //怒气值溢出判定
    public bool Fury() {
        // Fires only from a full bar; Fp is emptied, and gain stays locked until 2 seconds after
        // ResetFuryStatus.
        if (!IsFury && Fp >= maxFp) {
            IsFury = true;
            Fp = 0;
            isIgnoreFp = true;
            PlayerController.Instance.Fury();
            return true;
        }
        return false;
    }
}
