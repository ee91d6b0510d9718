/*
 * Loads the game's data tables once in Awake into static dictionaries that any code can read:
 * buildings, monsters, four per-monster skill tables and stages. Each skill table is named after
 * the matching GameController.monsterName entry. The MiniStage table is used when
 * Performance.IsLowPhone is true. While reading skills, Awake also fills unlockedDict from stored
 * preferences.
 */
using UnityEngine;
using System.Collections.Generic;

public class DataManager : MonoBehaviour {

    public static Dictionary<string, BuildingInfo> buildingDict;

    public static Dictionary<string, MonsterInfo> monsterDict;

    public static Dictionary<string, SkillInfo>[] skillDict = new Dictionary<string, SkillInfo>[4];

    public static Dictionary<int, StageInfo> stageDict;

    public static Dictionary<string, bool> unlockedDict = new Dictionary<string, bool>();
    
    // Use this for initialization
    void Awake ()
    {
        buildingDict = DataReader.LoadTable<BuildingInfo>("Data/Building");
        monsterDict = DataReader.LoadTable<MonsterInfo>("Data/Monster");

        string skillName = string.Empty;
        for (int i = 0; i < 4; i++)
        {
            skillDict[i] = DataReader.LoadTable<SkillInfo>("Data/" + GameController.monsterName[i]);
            foreach (var skill in skillDict[i])
            {
                // Unlock keys are the skill key followed by the monster index, so key A in table 2
                // becomes A2. Add throws if a name repeats, and unlockedDict is static and never
                // cleared, so Awake must run only once per process.
                skillName = skill.Key + i;
                unlockedDict.Add(skillName, PreviewLabs.PlayerPrefs.GetBool(skillName));
            }
        }

        if (Performance.IsLowPhone)
        {
            stageDict = DataReader.LoadTable<int, StageInfo>("Data/MiniStage");
        }
        else
        {
            stageDict = DataReader.LoadTable<int, StageInfo>("Data/Stage");
        }
    }

    public static bool GetLockState(string skillName)
    {
        // Null, empty or unknown skill names all report false.
        if (!string.IsNullOrEmpty(skillName) && unlockedDict.ContainsKey(skillName))
        {
            return unlockedDict[skillName];
        }

        return false;
    }
}
