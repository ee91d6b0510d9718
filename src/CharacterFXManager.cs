/*
 * Pools character-specific particle effects loaded from the FX resources folder, keyed by name,
 * and spawns them by name through one static instance. Awake keeps the first instance and destroys
 * later copies. Start then preloads pools for the current character index. On low-end phones it
 * instead tears down the pool and itself, leaving Instance null. Spawn loads a missing prefab into
 * the dictionary on demand before handing it to the base pool.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterFXManager : ObjectSpawnPool {
	// Character FX
	public const string gsAtkFX = "gsAtkFX";

	public const string maCritHeadFX = "maCritHeadFX";

	/// <summary>
	/// The three arrays are indexed by GameController.current, so their order must match the
	/// character indices; the string.Empty entry in furyFX is skipped by PreloadFX.
	/// </summary>
	public static readonly string[] critFX = { "jgCritFX", "gsCritFX", "maCritFX", "blCritFX" };
	public static readonly string[] eyeFX = { "jgEyeFX", "gsEyeFX", "maEyeFX", "blEyeFX" };
	public static readonly string[] furyFX = { string.Empty, "gsFuryFX", "maFuryFX", "blFuryFX" };

	Dictionary<string, Transform> fxDict = new Dictionary<string, Transform>();

	//singleton
	static CharacterFXManager _instance = null;

	public static CharacterFXManager Instance {
		get {
			return _instance;
		}
	}

	public override void Awake() {
		if (_instance == null) {
			_instance = this;
		} else {
			Destroy(gameObject);
			return;
		}
		// The instance ID gives each manager object its own pool name.
		poolName = "CharacterFXSystem" + gameObject.GetInstanceID();
		base.Awake();
	}

	void OnDestroy() {
		if (_instance == this) _instance = null;
	}

	public void Destroy() {
		fxDict.Clear();
		DestroyPool();
	}
	
	void Start() {
		if (!Performance.IsLowPhone) {
            // By default load crit, furyFX and eyeFX of current character
            var currentPlayer = GameController.current; 

            PreloadFX(critFX[currentPlayer]);
            PreloadFX(furyFX[currentPlayer]);
            PreloadFX(eyeFX[currentPlayer]);

			// Load the frequrently used but not critFX
			if (currentPlayer == 1) {
				PreloadFX(gsAtkFX);
            }
            else if (currentPlayer == 2)
            {
                PreloadFX(maCritHeadFX);   
            }

		} else {
			DestroyPool();
			Destroy(gameObject);
			_instance = null;
		}
	}

	/// <summary>
	/// Unlike LoadFX, this also creates a pool, and it skips names already in the dictionary, so
	/// calling it twice adds nothing.
	/// </summary>
	void PreloadFX(string fxName) {
		if (string.IsNullOrEmpty(fxName)) {
			return;
		}
		if (!fxDict.ContainsKey(fxName)) {
			GameObject charFX = Resources.Load("FX/" + fxName) as GameObject;
			fxDict.Add(fxName, charFX.transform);
			CreatePrefabPool(fxDict[fxName]);
		}
	}

	bool LoadFX(string fxName) {
		if (!fxDict.ContainsKey(fxName)) {
			GameObject charFX = Resources.Load("FX/" + fxName) as GameObject;
			if (charFX != null) {
				fxDict.Add(fxName, charFX.transform);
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
		// Identity stands for "no rotation given", so the prefab's own rotation is used instead.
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
