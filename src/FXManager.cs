/*
 * Pools the common effects named by the constants below, loaded from the FX resources folder and
 * spawned by name through one static instance. Awake names and sets up the base pool, then keeps
 * the first instance and destroys duplicates. Start preloads a fixed set of pools with counts and
 * limits, or on low-end phones destroys the pool and itself. Spawn loads unknown names into the
 * dictionary on demand, so any resource under FX can be requested.
 */
using UnityEngine;
using System.Collections.Generic;

public class FXManager : ObjectSpawnPool {
	// Static FX
	// Attack
	public const string dustFX = "dustFX";
	public const string buildingExplosionFX = "buildingExplosionFX";
	public const string coinFX = "coinFX";
	public const string carExplosionFX = "carExplosionFX";
	public const string fountainFX = "fountainFX";
	public const string lightningFX = "lightningFX";
	public const string nukeFX = "nukeFX";
	public const string woundFX = "woundFX";
	public const string atkFX = "atkFX";
	public const string addHpFX = "jiaxueFX";
	public const string buildingSmokeFX = "buildingSmokeFX";
	public const string buildingFireFX = "buildingFireFX";

	Dictionary<string, Transform> fxDict = new Dictionary<string, Transform>();

	/// <summary>
	/// Default preload count, used by the one-argument PreloadFX and passed for the building
	/// explosion pool in Start.
	/// </summary>
	int preloadAmount = 1;

	//singleton
	static FXManager _instance = null;

	public static FXManager Instance {
		get {
			return _instance;
		}
	}

	public override void Awake() {
		poolName = "FXSystem";
		// base.Awake runs before the singleton check, so a duplicate still sets up its pool before
		// it is destroyed.
		base.Awake();
		if (_instance == null) {
			_instance = this;
		} else {
			Destroy(gameObject);
			return;
		}
	}

	void OnDestroy() {
		if (_instance == this) _instance = null;
	}

	void Start() {
		if (!Performance.IsLowPhone) {
			PreloadFX(dustFX, 2, 4);
			PreloadFX(buildingExplosionFX, preloadAmount, 3);
			PreloadFX(buildingFireFX, 2, 3);
			PreloadFX(buildingSmokeFX, 2, 3);
			PreloadFX(carExplosionFX, 2);
			PreloadFX(atkFX, 2, 4);
			PreloadFX(woundFX, 2, 3);
		} else {
			DestroyPool();
			Destroy(gameObject);
			return;
		}
	}

	/// <summary>
	/// Each name can be preloaded only once, because Dictionary.Add throws when the same key is
	/// added again.
	/// </summary>
	void PreloadFX(string fxName) {    
		GameObject commonFX = Resources.Load("FX/" + fxName) as GameObject;
		fxDict.Add(fxName, commonFX.transform);
		CreatePrefabPool(fxDict[fxName], preloadAmount);
	}

	void PreloadFX(string fxName, int preloadAmount) {
		GameObject commonFX = Resources.Load("FX/" + fxName) as GameObject;
		fxDict.Add(fxName, commonFX.transform);
		CreatePrefabPool(fxDict[fxName], preloadAmount);
	}

	void PreloadFX(string fxName, int preloadAmount, int limitAmount) {
		GameObject commonFX = Resources.Load("FX/" + fxName) as GameObject;
		fxDict.Add(fxName, commonFX.transform);
		CreatePrefabPool(fxDict[fxName], preloadAmount, limitAmount);
	}

	bool LoadFX(string fxName) {
		if (!fxDict.ContainsKey(fxName)) {
			GameObject commonFX = Resources.Load("FX/" + fxName) as GameObject;
			if (commonFX != null) {
				fxDict.Add(fxName, commonFX.transform);
				return true;
			} else {
				Debug.LogWarning("error!!! " + fxName + " not found!!!");
				return false;
			}
		}
		return true;
	}

	public Transform Spawn(string fxName, Vector3 position, Quaternion rot) {
		if (!LoadFX(fxName)) {
			return null;
		}
		// Passing identity means the prefab's own rotation is used, so an explicit identity
		// rotation cannot be requested for a rotated prefab.
		if (rot == Quaternion.identity) {
			rot = fxDict[fxName].rotation;
		}
		return Spawn(fxDict[fxName], position, rot);
	}

	public Transform Spawn(string prefabName, Vector3 position) {
		return Spawn(prefabName, position, Quaternion.identity);
	}

	public Transform Spawn(string prefabName) {
		return Spawn(prefabName, Vector3.zero, Quaternion.identity);
	}
}
