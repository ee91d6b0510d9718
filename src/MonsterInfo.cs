/*
 * One monster row from the Monster table. DataReader fills the ten public fields by column
 * position, so their order must follow the file's columns.
 */
using UnityEngine;

public class MonsterInfo {
    public string name;

    public float hp;

    public float hpAdd;

    public float attack;

    public float attAdd;

    public float speed;

    public float spdAdd;

    public float furyBonus;

    public float evolutionBonus1;

    public float evolutionBonus2;

    public void Print()
    {
        Debug.Log(name + "," + hp + "," + hpAdd + "," + attack + "," + attAdd + "," + speed + "," + spdAdd + "," +
            furyBonus + "," + evolutionBonus1 + "," + evolutionBonus2);
    }
}
