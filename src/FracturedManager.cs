/*
 * Pools the destructible building variants listed in prefabName, loaded from the FracturedObject
 * resources folder. Start pools one instance of each prefab that exists and skips missing ones, or
 * on low-end phones destroys the pool and itself. Spawn places an instance and triggers its
 * FracturedExplosion. After 2.3 seconds it resets the instance's rigidbodies and returns it to the
 * pool.
 */
using UnityEngine;
using System.Collections.Generic;

public class FracturedManager : ObjectSpawnPool {
	int preloadAmount = 1;

	string[] prefabName = new string [] { 
		"bieshu1", "bieshu2", "bieshu3", "bieshu4",
		"gaolou1", "gaolou2", "gaolou3", "gaolou4", "gaolou5", "gaolou6",
		"gongyu1", "gongyu2", "gongyu3", "gongyu4", "gongyu5", "gongyu6", "gongyu7", "gongyu8",
		"yiyuan1", "yiyuan2", "yiyuan3",
		"shangchang1", "shangchang2", "shangchang3", "shangchang4",
		"ziyounvshen",
		"hedianzhan",
		"fadianzhan",
		"jingchaju",
		"jinianbei",
		"dibaita"
	};

	//singleton
	static FracturedManager _instance = null;

	public static FracturedManager Instance {
		get {
			return _instance;
		}
	}

	Dictionary<string, Transform> fracturedDict = new Dictionary<string, Transform>();

	public override void Awake() {
		poolName = "FracturedObject";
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
		if (_instance == this) _instance = null;
	}

	void Start() {
		if (Performance.IsLowPhone) {
			DestroyPool();
			Destroy(gameObject);
			return;
		}

		GameObject fracturedResource;
		Transform fracturedObject;
		for (int i = 0; i < prefabName.Length; i++) {
			fracturedResource = Resources.Load("FracturedObject/" + prefabName[i]) as GameObject;
			if (fracturedResource != null) {
				fracturedObject = fracturedResource.transform;
				fracturedDict.Add(prefabName[i], fracturedObject);
				CreatePrefabPool(fracturedObject, preloadAmount);
			}
		}
	}

	/// <summary>
	/// Callers can check this first, because Spawn returns null for names that were not loaded in
	/// Start.
	/// </summary>
	public bool Contains(string prefabName) {
		return fracturedDict.ContainsKey(prefabName);
	}

	public Transform Spawn(string prefabName, Vector3 position, Quaternion rot) {
		if (!fracturedDict.ContainsKey(prefabName)) {
			return null;
		}
		// Creates the pool again if the base pool has no entry under this name.
		if (!pool.prefabs.ContainsKey(prefabName)) {
			CreatePrefabPool(fracturedDict[prefabName], preloadAmount);
		}
		// Identity again means the prefab's own rotation is used.
		if (rot == Quaternion.identity) {
			rot = fracturedDict[prefabName].rotation;
		}
		Transform inst = Spawn(fracturedDict[prefabName], position, rot);
		var fracturedExplosion = inst.GetComponent<FracturedExplosion>();
		if (fracturedExplosion != null) {
			fracturedExplosion.Explosion();
		}
		// The reset runs before Despawn so the instance goes back with kinematic, motionless
		// pieces; the captured inst and fracturedExplosion belong to this spawn only.
		MovementEffects.Timing.RunCoroutine(MyAction.PluginDelay(2.3f, () => {
			if (fracturedExplosion != null) {
				fracturedExplosion.ResetRigidbody();
			}
			Despawn(inst);
		}));
		return inst;
	}

	public Transform Spawn(string prefabName, Vector3 position) {
		return Spawn(prefabName, position, Quaternion.identity);
	}
}
