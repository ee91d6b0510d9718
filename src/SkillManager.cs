/*
 * Keeps combat stats for four monster slots (indices 0 to 3) in static arrays and applies skill
 * effects on top of them. UpdateMonsterData rebuilds a slot's hp, attack and speed from its level
 * and up to two evolution bonuses. Init registers each skill effect through AddAction and invokes
 * it at once, so skills that are already unlocked change the current stats. Each effect runs at
 * most once, recorded in actionState, until RestoreSp rebuilds the slot and clears the names
 * ending in that slot's digit. SetSpecSkill separately sets three flags from the current monster
 * and three private skill names.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class SkillManager : MonoBehaviour {
    //Use for level checking
    public const string Atk50 = "Atk Lv50";
    /// <summary>
    /// The final digit of each skill name is the slot it belongs to; RestoreSp relies on this when
    /// it clears applied skills. For example, "Dex Lv23" belongs to slot 3.
    /// </summary>
    public const string Dex20 = "Dex Lv20";
    public const string Dex23 = "Dex Lv23";
    public const string Def21 = "Def Lv21";
    public const string Def32 = "Def Lv32";
    public const string Vit10 = "Vit Lv10";
    public const string Vit20 = "Vit Lv20";
    public const string Vit30 = "Vit Lv30";
    public const string Vit31 = "Vit Lv31";
    public const string Def12 = "Def Lv12";
    public const string Def22 = "Def Lv22";
    public const string Def43 = "Def Lv43";
    public const string Def31 = "Def Lv31";
    public const string Def53 = "Def Lv53";
    public const string Def42 = "Def Lv42";
    public const string Def11 = "Def Lv11";
    public const string Def13 = "Def Lv13";
    public const string Vit21 = "Vit Lv21";
    public const string Atk22 = "Atk Lv22";
    public const string Atk43 = "Atk Lv43";
    public const string Dex32 = "Dex Lv32";
    public const string Dex43 = "Dex Lv43";
    public const string Atk23 = "Atk Lv23";
    public const string Dex42 = "Dex Lv42";
    public const string Dex52 = "Dex Lv52";
    public const string Dex53 = "Dex Lv53";
    public const string Def41 = "Def Lv41";
    public const string Atk41 = "Atk Lv41";

    //Use to detect special skill usage
    private const string Atk33 = "Atk Lv33";
    private const string Atk51 = "Atk Lv51";
    private const string Def23 = "Def Lv23";

    /// <summary>
    /// Shared scratch field that every UpdateMonsterData call overwrites, so it holds the data of
    /// the slot updated last.
    /// </summary>
    private static MonsterInfo monsterInfo;


    /// <summary>
    /// Maps a skill name to its guarded effect, filled by AddAction.
    /// </summary>
    public static Dictionary<string, Action> actionDict = new Dictionary<string, Action>();
    /// <summary>
    /// Names whose effect has already been applied; presence alone matters, since only true is ever
    /// stored.
    /// </summary>
    public static Dictionary<string, bool> actionState = new Dictionary<string, bool>();

    /// <summary>
    /// All per-slot arrays are indexed 0 to 3. The Percent and Extra arrays hold multipliers or
    /// increments read by the skill effects in Init; for example, attackExtraPercent[2] is 0.15 for
    /// "Atk Lv12".
    /// </summary>
    public static float[] hp = new float[] { 100, 100, 100, 100 };
    public static float[] hpExtra = new float[4];
    public static float[] hpExtraPercent = new float[] { 0, 0.05f, 0, 0 };
    public static float[] attack = new float[4];
    public static float[] attackExtra = new float[4];
    public static float[] attackExtraPercent = new float[] { 0.05f, 0.06f, 0.15f, 0.2f };
    public static float[] speed = new float[4];
    public static float[] speedExtra = new float[4];
    /// <summary>
    /// Multiplies every slot's speed at the end of UpdateMonsterData, after the evolution bonuses.
    /// </summary>
    public static float speedScaler = 1f;
    public static float[] speedExtraPercent = new float[] { 0.05f, 0, 0.08f, 0 };
    public static float[] furyBonus = new float[4];
    public static float[] furyBonusExtra = new float[] { 0.05f, 0.1f, 0f, 0f };
    public static float[] atkAnimSpeed = new float[] { 1f, 1f, 1f, 1f };
    public static float[] atkAnimSpeedExtra = new float[] { 0.05f, 0f, 0.1f, 0.2f };
    public static float[] furyAnimSpeed = new float[] { 1f, 1f, 1f, 1f };
    public static int[] atkOriginRange = new int[] { 40, 45, 35, 75 };
    public static int[] atkRange = new int[] { 40, 45, 35, 55 };
    /// <summary>
    /// Base values that critRange is reset to and that "Atk Lv40" scales from.
    /// </summary>
    private static readonly int[] critOriginRange = new int[] { 150, 150, 150, 150 };
    public static int[] critRange = new int[] { 150, 150, 150, 150 };
    public static float[] turnScaler = new float[] { 1f, 1f, 1f, 1f };    


    public static bool IsMonster3LivingSmashy { get; private set; }
    public static bool IsMonster1LivingSmashy { get; private set; }
    public static bool IsIgnoreArmyAtk { get; private set; }



    /// <summary>
    /// Level scaling is base + add * (level - 1); for example, hp 100 with hpAdd 10 at level 5
    /// gives 140. If the first evolution is at level 3 with bonus 0.1, it adds round((100 + 10*2) *
    /// 0.1) = 12, for 152. Bonuses at or below a small threshold are treated as none.
    /// </summary>
    public static void UpdateMonsterData(int index)
    {
        monsterInfo = DataManager.monsterDict[GameController.monsterName[index]];
        int currentLevel = GameData.level[index];
        hp[index] = monsterInfo.hp + monsterInfo.hpAdd * (currentLevel - 1);
        attack[index] = monsterInfo.attack + monsterInfo.attAdd * (currentLevel - 1);
        speed[index] = monsterInfo.speed + monsterInfo.spdAdd * (currentLevel - 1);
        furyBonus[index] = monsterInfo.furyBonus;

        int evoHpPlus = 0;
        int evoAtkPlus = 0;
        float evoSpeedPlus = 0;

        //First evolution
        int firstEvoLevel = GameController.evolutionLevel[index, 0];
        if (currentLevel >= firstEvoLevel)
        {
            float evoBonus = monsterInfo.evolutionBonus1;
            if (evoBonus > 0.0001f)
            {
                evoHpPlus = Mathf.RoundToInt((monsterInfo.hp + monsterInfo.hpAdd * (firstEvoLevel - 1)) * evoBonus);
                evoAtkPlus = Mathf.RoundToInt((monsterInfo.attack + monsterInfo.attAdd * (firstEvoLevel - 1)) * evoBonus);
                evoSpeedPlus = Mathf.Round((monsterInfo.speed + monsterInfo.spdAdd * (firstEvoLevel - 1)) * evoBonus);

                hp[index] += evoHpPlus;
                attack[index] += evoAtkPlus;
                speed[index] += evoSpeedPlus;
            }
        }

        //Second evolution
        //Based on first evolution bonus
        int secondEvoLevel = GameController.evolutionLevel[index, 1];
        if (currentLevel >= secondEvoLevel)
        {
            float evoBonus = monsterInfo.evolutionBonus2;
            if (evoBonus > 0.001f)
            {
                // The second bonus is taken from base stats at the second evolution level plus the
                // first bonus. Continuing the example with a second evolution at level 5 and bonus
                // 0.2: round((100 + 40 + 12) * 0.2) = 30, so hp is 182. If the first bonus was
                // skipped, evoHpPlus is still 0 here.
                int secondEvoHpPlus = Mathf.RoundToInt((monsterInfo.hp + monsterInfo.hpAdd * (secondEvoLevel - 1) + evoHpPlus) * evoBonus);
                int secondEvoAtkPlus = Mathf.RoundToInt((monsterInfo.attack + monsterInfo.attAdd * (secondEvoLevel - 1) + evoAtkPlus) * evoBonus);
                float secondEvoSpeedPlus = Mathf.Round((monsterInfo.speed + monsterInfo.spdAdd * (secondEvoLevel - 1) + evoSpeedPlus) * evoBonus);

                hp[index] += secondEvoHpPlus;
                attack[index] += secondEvoAtkPlus;
                speed[index] += secondEvoSpeedPlus;
            }
        }

        // Both ranges go back to their origins here, which removes the effects of "Atk Lv21" and
        // "Atk Lv40" until they are applied again.
        speed[index] *= speedScaler;
        atkRange[index] = atkOriginRange[index];
        critRange[index] = critOriginRange[index];
    }

    public static bool IsSkillUnlocked(string skillName)
    {
        // The Dictionary indexer throws KeyNotFoundException for a name that is not in
        // unlockedDict.
        if (DataManager.unlockedDict[skillName])
        {
            return true;
        }

        return false;
    }

    public static void AddAction(string skillName, Action action)
    {
        // Dictionary.Add throws on a duplicate name, so a second call to Init fails on its first
        // skill. The unlock and state checks run when the wrapper is invoked, not when it is
        // registered. A skill that is locked at that point records nothing, so a later call after
        // unlocking still applies it.
        actionDict.Add(skillName, () =>
        {
            if (IsSkillUnlocked(skillName) && actionState.ContainsKey(skillName) == false)
            {
                actionState.Add(skillName, true);
                action();
            }
        });
    }

    /// <summary>
    /// Percentage effects read attack[i] and speed[i] as they stand when invoked, so the stats
    /// should already be built by UpdateMonsterData. Names that are still locked can be applied
    /// later by calling actionDict[name]() again.
    /// </summary>
    public static void Init()
    {
        string name = "Atk Lv10";
        AddAction(name, () =>
        {
            // For example, attack 120 gives round(120 * 0.05) = 6, so attack becomes 126. The
            // increment is kept in attackExtra[0].
            attackExtra[0] = Mathf.RoundToInt(attack[0] * attackExtraPercent[0]);
            attack[0] += attackExtra[0];
        });
        actionDict[name]();
             

        name = "Dex Lv10";
        AddAction(name, () =>
        {
            // Speed rounds up; for example, speed 30 gives ceil(1.5) = 2.
            speedExtra[0] = Mathf.Ceil(speed[0] * speedExtraPercent[0]);
            speed[0] += speedExtra[0];
        });
        actionDict[name]();

        name = "Atk Lv20";
        AddAction(name, () =>
        {
            atkAnimSpeed[0] += atkAnimSpeedExtra[0];
        });
        actionDict[name]();

        name = "Atk Lv30";
        AddAction(name, () =>
        {
            // Additive, so it depends on actionState to keep it from stacking when invoked again.
            furyBonus[0] += furyBonusExtra[0];
        });
        actionDict[name]();

        name = "Atk Lv40";
        AddAction(name, () =>
        {
            // Scales the origin rather than the current value, so reapplying gives the same
            // result.
            critRange[0] = Mathf.CeilToInt(critOriginRange[0] * 1.1f);
        });
        actionDict[name]();

        name = "Dex Lv30";
        AddAction(name, () =>
        {
            // A plain assignment, which RestoreSp undoes by setting the value back to 1.
            turnScaler[0] = 1.5f;
        });
        actionDict[name]();

        name = "Vit Lv11";
        AddAction(name, () =>
        {
            turnScaler[1] = 1.5f;
        });
        actionDict[name]();
        
        name = "Atk Lv11";
        AddAction(name, () =>
        {
            attackExtra[1] = Mathf.RoundToInt(attack[1] * attackExtraPercent[1]);
            attack[1] += attackExtra[1];
        });
        actionDict[name]();

        name = "Atk Lv31";
        AddAction(name, () =>
        {
            furyBonus[1] += furyBonusExtra[1];
        });
        actionDict[name]();

        name = "Atk Lv21";
        AddAction(name, () =>
        {
            // For example, 45 * 1.25 = 56.25, which rounds up to 57.
            atkRange[1] = Mathf.CeilToInt(atkOriginRange[1] * 1.25f);
        });
        actionDict[name]();

        name = "Atk Lv12";
        AddAction(name, () =>
        {
            attackExtra[2] = Mathf.RoundToInt(attack[2] * attackExtraPercent[2]);
            attack[2] += attackExtra[2];
        });
        actionDict[name]();

        name = "Atk Lv32";
        AddAction(name, () =>
        {
            turnScaler[2] = 1.5f;
        });
        actionDict[name]();

        name = "Dex Lv22";
        AddAction(name, () =>
        {
            speedExtra[2] = Mathf.Ceil(speed[2] * speedExtraPercent[2]);
            speed[2] += speedExtra[2];
        });
        actionDict[name]();

        name = "Dex Lv12";
        AddAction(name, () =>
        {
            atkAnimSpeed[2] += atkAnimSpeedExtra[2];
        });
        actionDict[name]();

        // Uses the public constant, whose final digit 2 matches the slot it changes.
        name = Dex32;
        AddAction(name, () =>
        {
            furyAnimSpeed[2] = 1.2f;
        });
        actionDict[name]();

        name = "Atk Lv13";
        AddAction(name, () =>
        {
            attackExtra[3] = Mathf.RoundToInt(attack[3] * attackExtraPercent[3]);
            attack[3] += attackExtra[3];
        });
        actionDict[name]();

        name = "Dex Lv13";
        AddAction(name, () =>
        {
            speedExtra[3] = Mathf.Ceil(speed[3] * speedExtraPercent[3]);
            speed[3] += speedExtra[3];
        });
        actionDict[name]();

        name = "Dex Lv33";
        AddAction(name, () =>
        {
            atkAnimSpeed[3] += atkAnimSpeedExtra[3];
        });
        actionDict[name]();

        name = "Def Lv33";
        AddAction(name, () =>
        {
            turnScaler[3] = 1.5f;
        });
        actionDict[name]();
    }

    /// <summary>
    /// Rebuilds stats from level and evolution, then drops every skill effect for this monster.
    /// Its names leave actionState, so that its skills apply again when bought again.
    /// </summary>
    public static void RestoreSp(int index)
    {
        // Rebuilding first also resets furyBonus to the monster's base value, which drops the Atk
        // Lv30 and Atk Lv31 increments.
        UpdateMonsterData(index);

        atkAnimSpeed[index] = 1f;
        furyAnimSpeed[index] = 1f;
        turnScaler[index] = 1f;
        hpExtra[index] = 0f;
        attackExtra[index] = 0f;
        speedExtra[index] = 0f;
        atkRange[index] = atkOriginRange[index];
        critRange[index] = critOriginRange[index];
        // Iterates a copy of the keys because removing entries while enumerating the Dictionary
        // itself would throw. Subtracting '0' from the last character turns its digit into a slot
        // number; for example, "Atk Lv31" is removed for index 1.
        foreach (string name in new List<string>(actionState.Keys))
            if (name[name.Length - 1] - '0' == index)
                actionState.Remove(name);
    }

    private static void SetMonster3LivingSmashy()
    {
        // Reset first, so switching to another monster or relocking the skill clears the flag.
        IsMonster3LivingSmashy = false;
        if (GameController.current == 3 && IsSkillUnlocked(Atk33))
        {
            IsMonster3LivingSmashy = true;
        }
    }

    private static void SetMonster1LivingSmashy()
    {
        IsMonster1LivingSmashy = false;
        if (GameController.current == 1 && IsSkillUnlocked(Atk51))
        {
            IsMonster1LivingSmashy = true;
        }
    }

    public static void SetMonster3IgnoreArmyAtk()
    {
        IsIgnoreArmyAtk = false;
        if (GameController.current == 3 && IsSkillUnlocked(Def23))
        {
            IsIgnoreArmyAtk = true;
        }
    }

    /// <summary>
    /// Each flag is recomputed from GameController.current at call time, so this must run again
    /// after the current monster changes.
    /// </summary>
    public static void SetSpecSkill()
    {
        SetMonster1LivingSmashy();
        SetMonster3LivingSmashy();
        SetMonster3IgnoreArmyAtk();
    }
}
