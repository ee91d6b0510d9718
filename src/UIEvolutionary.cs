/*
 * Shows the current monster while this panel is active. On enable it loads the "UI/<monster name>"
 * resource under parent at unit scale, and on disable it hides the root and destroys the copy.
 */
using UnityEngine;

public class UIEvolutionary : MonoBehaviour
{
	public GameObject monsterRoot;
	public Transform parent;
	private GameObject monster;
	
	void OnEnable()
	{
		Init();
	}
	
	void OnDisable()
	{
		NGUITools.SetActive(monsterRoot, false);
		ReleaseResource();
	}
	
	private void Init()
	{
		NGUITools.SetActive(monsterRoot, true);
		LoadMonster();
	}
	
	private void LoadMonster()
	{
		monster = GameObject.Instantiate(Resources.Load("UI/" + GameController.monsterName[GameController.current])) as GameObject;
		Transform t = monster.transform;
		t.parent = parent;
		t.localScale = Vector3.one;
	}
	
	private void ReleaseResource()
	{
		// The null reset means a repeated disable does not destroy the same object twice.
		if(monster != null)
		{
			GameObject.Destroy(monster);
			monster = null;
		}
	}
}
