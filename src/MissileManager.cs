/*
 * Pools missile effect objects of five kinds, keeping an active and an inactive list per kind so
 * that fired missiles are reused rather than recreated. Kind index 0 to 4 selects rocket, rocket
 * tank, tank, fighter or turret; this order matches missileName and the Spawn and Despawn
 * switches. Spawn reactivates the last inactive entry or instantiates the prefab loaded in Start,
 * then places it under this object. Despawn deactivates an entry and moves it back to the inactive
 * list. Clear despawns every active missile, or only those near a point, through the Missile's own
 * despawn methods.
 */
using UnityEngine;
using System.Collections.Generic;

public class MissileManager : Singleton<MissileManager> {

	private Transform missileRoot;
	/// <summary>
	/// Filled by Start in missileName order, so slot i is the prefab for kind index i.
	/// </summary>
	private Missile[] missilePrefab = new Missile[5];
	/// <summary>
	/// Each name is loaded from the FX resources folder, and Start takes the Missile component from
	/// the loaded object.
	/// </summary>
	private string[] missileName = new string[] {
		"rocketTrailFX", 
		"rocketTankTrailFX", 
		"tankTrailFX",
		"fighterTrailFX",
		"turretTrailFX"
	};

	/// <summary>
	/// For each kind, a spawned missile moves from its inactive list to its active list, and moves
	/// back again when despawned.
	/// </summary>
	private List<Missile> activeRocket = new List<Missile>();
	private List<Missile> inactiveRocket = new List<Missile>();

	private List<Missile> activeRocketTank = new List<Missile>();
	private List<Missile> inactiveRocketTank = new List<Missile>();

	private List<Missile> activeTank = new List<Missile>();
	private List<Missile> inactiveTank = new List<Missile>();

	private List<Missile> activeTurret = new List<Missile>();
	private List<Missile> inactiveTurret = new List<Missile>();

	private List<Missile> activeFighter = new List<Missile>();
	private List<Missile> inactiveFighter = new List<Missile>();

	/// <summary>
	/// Limit used by Clear(Vector3) to decide which missiles near a point are removed.
	/// </summary>
	protected float removeDistance = 450f;

	void Start() {
		// On low phones the pool object is destroyed and no prefabs are loaded.
		if (Performance.IsLowPhone) {
			Destroy(gameObject);
			missilePrefab = null;
			return;
		}

		missileRoot = transform;

		for (int i = 0; i < missileName.Length; i++) {
			missilePrefab[i] = ((GameObject)Resources.Load("FX/" + missileName[i])).GetComponent<Missile>();
		}
	}

	public Missile Spawn(int index, Vector3 pos, Quaternion rot) {
		Missile newMissile = null;

		// An index outside 0 to 4 leaves newMissile null, so the caller receives null.
		switch (index) {
		case 0:	newMissile = SpawnRocket (pos, rot);		break;
		case 1: newMissile = SpawnRocketTank (pos, rot);	break;
		case 2:	newMissile = SpawnTank (pos, rot);			break;
		case 3: newMissile = SpawnFighter (pos, rot);		break;
		case 4:	newMissile = SpawnTurret (pos, rot);		break;
		default:break;
		}

		return newMissile;
	}

	public void Despawn(Missile missile, int mType)
	{
		// mType uses the same 0 to 4 kinds as Spawn; any other value does nothing.
		switch (mType) {
		case 0:	DespawnRocket (missile);		break;
		case 1: DespawnRocketTank (missile);	break;
		case 2:	DespawnTank (missile);			break;
		case 3: DespawnFighter (missile);		break;
		case 4:	DespawnTurret (missile);		break;
		default:break;
		}
	}

	public void Despawn(int index, int mType)
	{
		// Here index is a position in that kind's active list, while mType picks the kind.
		switch (mType) {
		case 0:	DespawnRocket (index);		break;
		case 1: DespawnRocketTank (index);	break;
		case 2:	DespawnTank (index);		break;
		case 3: DespawnFighter (index);		break;
		case 4:	DespawnTurret (index);		break;
		default:break;
		}
	}

	public Missile SpawnRocket(Vector3 pos, Quaternion rot)
	{
		Transform tempTran = null;
		Missile tempMissile = null;
		
		// Takes the last inactive entry, so RemoveAt has no later entries to shift.
		if (inactiveRocket.Count > 0)
		{
			int i = inactiveRocket.Count - 1;
			tempMissile = inactiveRocket[i];
			activeRocket.Add(tempMissile);
			
			// A reused missile is reached through its mTrans field; a new instance below uses
			// transform directly.
			tempTran = tempMissile.mTrans;
			tempTran.gameObject.SetActive(true);
			inactiveRocket.RemoveAt(i);
		}
		else
		{
			// No free missile, so a new copy of the rocket prefab is made and tracked as active
			// straight away.
			tempMissile = Instantiate(missilePrefab[0]) as Missile;
			activeRocket.Add(tempMissile);
			
			tempTran = tempMissile.transform;
		}
		
		// Both paths reparent under the manager and set the pose, so a reused missile starts at
		// the given pos and rot.
		tempTran.parent = missileRoot;
		tempTran.position = pos;
		tempTran.rotation = rot;
		
		return tempMissile;
	}

	/// <summary>
	/// Same pooling as SpawnRocket, for kind 1 with prefab slot 1.
	/// </summary>
	public Missile SpawnRocketTank(Vector3 pos, Quaternion rot)
	{
		Transform tempTran = null;
		Missile tempMissile = null;
		
		if (inactiveRocketTank.Count > 0)
		{
			int i = inactiveRocketTank.Count - 1;
			tempMissile = inactiveRocketTank[i];
			activeRocketTank.Add(tempMissile);
			
			tempTran = tempMissile.mTrans;
			tempTran.gameObject.SetActive(true);
			inactiveRocketTank.RemoveAt(i);
		}
		else
		{
			tempMissile = Instantiate(missilePrefab[1]) as Missile;
			activeRocketTank.Add(tempMissile);
			
			tempTran = tempMissile.transform;
		}
		
		tempTran.parent = missileRoot;
		tempTran.position = pos;
		tempTran.rotation = rot;
		
		return tempMissile;
	}

	/// <summary>
	/// Same pooling as SpawnRocket, for kind 2 with prefab slot 2.
	/// </summary>
	public Missile SpawnTank(Vector3 pos, Quaternion rot)
	{
		Transform tempTran = null;
		Missile tempMissile = null;
		
		if (inactiveTank.Count > 0)
		{
			int i = inactiveTank.Count - 1;
			tempMissile = inactiveTank[i];
			activeTank.Add(tempMissile);
			
			tempTran = tempMissile.mTrans;
			tempTran.gameObject.SetActive(true);
			inactiveTank.RemoveAt(i);
		}
		else
		{
			tempMissile = Instantiate(missilePrefab[2]) as Missile;
			activeTank.Add(tempMissile);
			
			tempTran = tempMissile.transform;
		}
		
		tempTran.parent = missileRoot;
		tempTran.position = pos;
		tempTran.rotation = rot;
		
		return tempMissile;
	}


	/// <summary>
	/// Same pooling as SpawnRocket, for kind 3 with prefab slot 3.
	/// </summary>
	public Missile SpawnFighter(Vector3 pos, Quaternion rot)
	{
		Transform tempTran = null;
		Missile tempMissile = null;
		
		if (inactiveFighter.Count > 0)
		{
			int i = inactiveFighter.Count - 1;
			tempMissile = inactiveFighter[i];
			activeFighter.Add(tempMissile);
			
			tempTran = tempMissile.mTrans;
			tempTran.gameObject.SetActive(true);
			inactiveFighter.RemoveAt(i);
		}
		else
		{
			tempMissile = Instantiate(missilePrefab[3]) as Missile;
			activeFighter.Add(tempMissile);
			
			tempTran = tempMissile.transform;
		}
		
		tempTran.parent = missileRoot;
		tempTran.position = pos;
		tempTran.rotation = rot;
		
		return tempMissile;
	}

	/// <summary>
	/// Same pooling as SpawnRocket, for kind 4 with prefab slot 4.
	/// </summary>
	public Missile SpawnTurret(Vector3 pos, Quaternion rot)
	{
		Transform tempTran = null;
		Missile tempMissile = null;
		
		if (inactiveTurret.Count > 0)
		{
			int i = inactiveTurret.Count - 1;
			tempMissile = inactiveTurret[i];
			activeTurret.Add(tempMissile);
			
			tempTran = tempMissile.mTrans;
			tempTran.gameObject.SetActive(true);
			inactiveTurret.RemoveAt(i);
		}
		else
		{
			tempMissile = Instantiate(missilePrefab[4]) as Missile;
			activeTurret.Add(tempMissile);
			
			tempTran = tempMissile.transform;
		}
		
		tempTran.parent = missileRoot;
		tempTran.position = pos;
		tempTran.rotation = rot;
		
		return tempMissile;
	}


	#region Despawn each missile
	public void DespawnRocket(Missile missile)
	{
		// IndexOf searches the active list linearly; a missile not in it, such as one already
		// despawned, gives -1, and then only a warning is logged.
		int index = activeRocket.IndexOf(missile);
		
		if (index >= 0)
		{
			missile.gameObject.SetActive(false);
			inactiveRocket.Add(missile);
			activeRocket.RemoveAt(index);
		}
		else
		{
			Debug.LogWarning(missile.name + " out of index = " + index);
		}
	}

	public void DespawnRocket(int index)
	{
		// Only negative indexes are ignored; any other index must be a valid position in
		// activeRocket.
		if (index >= 0)
		{
			// The entry is read before RemoveAt, because RemoveAt shifts later entries down by
			// one.
			Missile tempMissile = activeRocket[index];
			inactiveRocket.Add(tempMissile);
			activeRocket.RemoveAt(index);
			tempMissile.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Same as DespawnRocket(Missile), for the rocket tank lists.
	/// </summary>
	public void DespawnRocketTank(Missile missile)
	{
		int index = activeRocketTank.IndexOf(missile);
		
		if (index >= 0)
		{
			inactiveRocketTank.Add(missile);
			missile.gameObject.SetActive(false);
			activeRocketTank.RemoveAt(index);
		}
		else
		{
			Debug.LogWarning(missile.name + " out of index = " + index);
		}
	}

	/// <summary>
	/// Same as DespawnRocket(int), for the rocket tank lists.
	/// </summary>
	public void DespawnRocketTank(int index)
	{
		if (index >= 0) {
			Missile tempMissile = activeRocketTank[index];
			inactiveRocketTank.Add(tempMissile);
			tempMissile.gameObject.SetActive(false);
			activeRocketTank.RemoveAt(index);
		}
	}

	public void DespawnTank(Missile missile)
	{
		int index = activeTank.IndexOf(missile);
		
		if (index >= 0)
		{
			inactiveTank.Add(missile);
			missile.gameObject.SetActive(false);
			activeTank.RemoveAt(index);
		}
		else
		{
			Debug.LogWarning(missile.name + " out of index = " + index);
		}
	}

	public void DespawnTank(int index)
	{
		if (index >= 0) {
			Missile tempMissile = activeTank[index];
			inactiveTank.Add(tempMissile);
			tempMissile.gameObject.SetActive(false);
			activeTank.RemoveAt(index);
		}
	}

	public void DespawnFighter(Missile missile)
	{
		int index = activeFighter.IndexOf(missile);
		
		if (index >= 0)
		{
			inactiveFighter.Add(missile);
			missile.gameObject.SetActive(false);
			activeFighter.RemoveAt(index);
		}
		else
		{
			Debug.LogWarning(missile.name + " out of index = " + index);
		}
	}

	public void DespawnFighter(int index)
	{
		if (index >= 0) {
			Missile tempMissile = activeFighter[index];
			inactiveFighter.Add(tempMissile);
			tempMissile.gameObject.SetActive(false);
			activeFighter.RemoveAt(index);
		}
	}

	public void DespawnTurret(Missile missile)
	{
		int index = activeTurret.IndexOf(missile);
		
		if (index >= 0)
		{
			inactiveTurret.Add(missile);
			missile.gameObject.SetActive(false);
			activeTurret.RemoveAt(index);
		}
		else
		{
			Debug.LogWarning(missile.name + " out of index = " + index);
		}
	}

	public void DespawnTurret(int index)
	{
		if (index >= 0) {
			Missile tempMissile = activeTurret[index];
			inactiveTurret.Add(tempMissile);
			tempMissile.gameObject.SetActive(false);
			activeTurret.RemoveAt(index);
		}
	}
	#endregion

	/// <summary>
	/// Clear the specified pos.
	/// </summary>
	/// <param name="pos">Position.</param>
	public void Clear(Vector3 pos) {
		// Clear(pos) does nothing on low phones.
		if (!Performance.IsLowPhone) {
			// Each loop walks backward, so when entry i leaves the active list, the entries still
			// to visit keep their indexes.
			for (int i = activeRocket.Count - 1; i >= 0; i--) {
				// A missile is cleared when its Vector2xzManhattan distance to pos is at most
				// removeDistance (450).
				if (activeRocket[i].mTrans.position.Vector2xzManhattan(pos) <= removeDistance) {
					// Rockets and fighters pass their list index to DespawnWithFX; the other three
					// kinds pass it to Despawn(i).
					activeRocket[i].DespawnWithFX(i);
				}
			}

			for (int i = activeFighter.Count - 1; i >= 0; i--) {
				if (activeFighter[i].mTrans.position.Vector2xzManhattan(pos) <= removeDistance) {
					activeFighter[i].DespawnWithFX(i);
				}
			}

			for (int i = activeRocketTank.Count - 1; i >= 0; i--) {
				if (activeRocketTank[i].mTrans.position.Vector2xzManhattan(pos) <= removeDistance) {
					activeRocketTank[i].Despawn(i);
				}
			}

			for (int i = activeTank.Count - 1; i >= 0; i--) {
				if (activeTank[i].mTrans.position.Vector2xzManhattan(pos) <= removeDistance) {
					activeTank[i].Despawn(i);
				}
			}

			for (int i = activeTurret.Count - 1; i >= 0; i--) {
				if (activeTurret[i].mTrans.position.Vector2xzManhattan(pos) <= removeDistance) {
					activeTurret[i].Despawn(i);
				}
			}
		}
	}

	public void Clear() {
		// Clears all five kinds whatever their distance, each through Despawn with its list index,
		// walking backward for the same reason as in Clear(pos).
		for (int i = activeRocket.Count - 1; i >= 0; i--) {
			activeRocket[i].Despawn(i);
		}
		
		for (int i = activeRocketTank.Count - 1; i >= 0; i--) {
			activeRocketTank[i].Despawn(i);
		}
		
		for (int i = activeTank.Count - 1; i >= 0; i--) {
			activeTank[i].Despawn(i);
		}
		
		for (int i = activeFighter.Count - 1; i >= 0; i--) {
			activeFighter[i].Despawn(i);
		}
		
		for (int i = activeTurret.Count - 1; i >= 0; i--) {
			activeTurret[i].Despawn(i);
		}
	}
}
