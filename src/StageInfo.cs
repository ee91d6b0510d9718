/*
 * One stage row with twenty integer fields, loaded by DataReader into a dictionary keyed by the
 * first column converted to int.
 */
using UnityEngine;

public class StageInfo {
    /// <summary>
    /// The first column fills stageID and also becomes the dictionary key, so the two match for
    /// every row loaded.
    /// </summary>
    public int stageID;

    public int unlockStar;

    public int stageReward;

    public int target1ID;

    public int target1HP;

    public int target2ID;

    public int target2HP;

    public int target3ID;

    public int target3HP;

    public int mission1ID;

    public int mission1Type;

    public int mission1Reward;

    public int mission2ID;

    public int mission2Type;

    public int mission2Reward;

    public int mission3ID;

    public int mission3Type;

    public int mission3Reward;

    public int initWantedValue;

    public int exp;

    public void Print()
    {
        Debug.Log(stageID + "," + unlockStar + "," + stageReward + "," + target1ID + "," + target1HP + "," +
            target2ID + "," + target2HP + "," + target3ID + "," + target3HP + "," + mission1ID + "," +
            mission1Type + "," + mission1Reward + "," + mission2ID + "," + mission2Type + "," +
            mission2Reward + "," + mission3ID + "," + mission3Type + "," + mission3Reward + "," +
            initWantedValue + "," + exp);
    }
}
