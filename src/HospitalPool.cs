/*
 * Spawns effects from the fXPrefab array by index and finds them again by position. Despawn and
 * UpdatePosition act on the first pooled transform whose position equals the given one, using
 * Unity's approximate Vector3 equality, so two effects at the same spot cannot be told apart.
 */
using UnityEngine;

public class HospitalPool : ObjectSpawnPool
{
	public Transform[] fXPrefab;

	//singleton
	static HospitalPool _instance = null;

	public static HospitalPool Instance {
		get {
			return _instance;
		}
	}

	public override void Awake() {
		base.Awake();
		if (_instance == null) {
			_instance = this;
		} else {
			Destroy(gameObject);
			return;
		}
	}

	void OnDestroy()
	{
		_instance = null;
	}

	public void Spawn(int index, Vector3 pos)
	{
		Spawn(fXPrefab[index], pos);
		Debug.Log("spawn fx at pos " + pos);
	}

	public void Despawn(Vector3 pos)
	{
		for (int i = 0; i < pool.Count; i++)
		{
			if (pool[i].position == pos)
			{
				Debug.Log("despawn fx at pos " + pos);
				Despawn(pool[i]);
				break;
			}
		}
	}

	public void UpdatePosition(Vector3 pos, Vector3 newPos)
	{
		for (int i = 0; i < pool.Count; i++)
		{
			if (pool[i].position == pos)
			{
				pool[i].position = newPos;
				break;
			}
		}
	}
}
