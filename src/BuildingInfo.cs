/*
 * Holds one building row from a table; DataReader fills its public fields by column position, and
 * Print logs them comma-joined.
 */
using UnityEngine;

public class BuildingInfo {
    public string name;

    public float hp;

    public float value;

    public float cashDrop;

    public int fury;

    public int wantedLv;

    public string special;

    public void Print()
    {
        Debug.Log(name + "," + hp + "," + value + "," + cashDrop + "," + fury + "," + wantedLv + "," + special);
    }
}
