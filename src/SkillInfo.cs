/*
 * One skill row from a per-monster table; its seven public fields take the columns in order.
 */
using UnityEngine;

public class SkillInfo {
    public string skillClassify;

    public string skillName;

    public string skillDetail;

    public int pointCost;

    public string unlock1;

    public string unlock2;

    public int coinCost;

    public void Print()
    {
        Debug.Log(skillClassify + "," + skillName + "," + skillDetail + "," + pointCost + "," + unlock1 + "," + unlock2);
    }
}
