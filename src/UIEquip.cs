/*
 * Hides each equipment piece whose evolution level the monster at index has not yet reached;
 * pieces are never re-shown here.
 */
using UnityEngine;

public class UIEquip : MonoBehaviour
{
	public int index;
	public GameObject[] euip;
	
	public void Init()
	{
		for(int i=euip.Length-1; i>=0; --i)
		{
			if(GameData.level[index] < GameController.evolutionLevel[index, i])
			{
				NGUITools.SetActive(euip[i], false);
			}
		}
	}
}
