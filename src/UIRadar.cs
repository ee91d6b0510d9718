using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The play screen's radar: the round's current target, the hospital and nuke notices and the
/// police warnings. Notices are kept by their tile corner on the ground plane (y 0), since
/// TileManager passes corners at y 0 and moved buildings at y 0.5. When the scene holds a
/// HospitalPool, its markers (fXPrefab 0 hospital, 1 nuke) follow the notices.
/// </summary>
public class UIRadar : Singleton<UIRadar>
{
	public GameObject targetMarker;
	public GameObject policeWarning;
	public UILabel radarLabel;

	public static bool IsInit { get; private set; }

	public bool IsThereTarget { get; private set; }

	/// <summary>
	/// Where the current stage target lay from the monster when it was first chosen. TileManager
	/// reads it once StageManager.IsFirstGenerated is false, that is when a target whose tile was
	/// unloaded is chosen again: the new one is sought within 30 degrees of it.
	/// </summary>
	public Vector2 initDirection = new Vector2(0f, 1f);

	private List<Vector3> hospitals = new List<Vector3>();
	private List<Vector3> nukes = new List<Vector3>();
	private List<Transform> police = new List<Transform>();

	/// <summary>
	/// Round start: forgets the last round and raises notices for the hospitals and nukes already
	/// built.
	/// </summary>
	public void Init()
	{
		Clear();
		IsInit = true;
		Singleton<TileManager>.Instance.InitHospitalAndNuke();
		Recover();
	}

	public static void ResetData()
	{
		IsInit = false;
		if (Instance)
		{
			Instance.Clear();
		}
	}

	void Clear()
	{
		IsThereTarget = false;
		HospitalPool pool = HospitalPool.Instance;
		if (pool != null)
		{
			for (int i = 0; i < hospitals.Count; i++) pool.Despawn(hospitals[i]);
			for (int i = 0; i < nukes.Count; i++) pool.Despawn(nukes[i]);
		}
		hospitals.Clear();
		nukes.Clear();
		police.Clear();
		Recover();
	}

	/// <summary>
	/// Shows the radar's state again, e.g. when the play screen comes back from the coin shop. The
	/// label stays blank between rounds.
	/// </summary>
	public void Recover()
	{
		NGUITools.SetActive(targetMarker, IsThereTarget);
		NGUITools.SetActive(policeWarning, police.Count > 0);
		if (radarLabel != null && !IsInit)
		{
			radarLabel.text = "";
		}
		else if (radarLabel != null)
		{
			string target = "No target";
			if (IsThereTarget)
			{
				Vector3 t = Singleton<TileManager>.Instance.curTargetPosition;
				target = "Target at (" + Mathf.RoundToInt(t.x) + ", " + Mathf.RoundToInt(t.z) + ")";
			}
			radarLabel.text = target + "  hospitals " + hospitals.Count + ", nukes " + nukes.Count + ", police " + police.Count;
		}
	}

	public void GenTarget()
	{
		TileManager tiles = Singleton<TileManager>.Instance;
		IsThereTarget = tiles.GenTarget();
		if (IsThereTarget && GameController.IsStageMode && StageManager.IsFirstGenerated)
		{
			StageManager.IsFirstGenerated = false;
			Vector2 dir = (tiles.curTargetPosition - Singleton<PlayerController>.Instance.character.position).ToVector2xz();
			if (dir.sqrMagnitude > 0.0001f)
			{
				initDirection = dir.normalized;
			}
		}
		Recover();
	}

	/// <summary>
	/// The current target is gone (smashed, unloaded or the round ended); TileManager asks for a
	/// new one while none is set.
	/// </summary>
	public void RemoveMissionFX()
	{
		IsThereTarget = false;
		Recover();
	}

	// Points the target marker from the monster to the target on the ground plane.
	void LateUpdate()
	{
		if (IsThereTarget && targetMarker != null && Singleton<PlayerController>.Instance != null)
		{
			Vector2 d = (Singleton<TileManager>.Instance.curTargetPosition - Singleton<PlayerController>.Instance.character.position).ToVector2xz();
			targetMarker.transform.localRotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(d.y, d.x) * Mathf.Rad2Deg - 90f);
		}
	}

	static Vector3 Ground(Vector3 pos)
	{
		return new Vector3(pos.x, 0f, pos.z);
	}

	static int IndexOf(List<Vector3> list, Vector3 pos)
	{
		for (int i = 0; i < list.Count; i++)
		{
			if (Mathf.Abs(list[i].x - pos.x) < 0.01f && Mathf.Abs(list[i].z - pos.z) < 0.01f)
			{
				return i;
			}
		}
		return -1;
	}

	void Activate(List<Vector3> list, int kind, Vector3 pos)
	{
		pos = Ground(pos);
		if (IndexOf(list, pos) < 0)
		{
			list.Add(pos);
			if (HospitalPool.Instance != null) HospitalPool.Instance.Spawn(kind, pos);
			Recover();
		}
	}

	void Deactivate(List<Vector3> list, Vector3 pos)
	{
		int i = IndexOf(list, pos);
		if (i >= 0)
		{
			if (HospitalPool.Instance != null) HospitalPool.Instance.Despawn(list[i]);
			list.RemoveAt(i);
			Recover();
		}
	}

	void Move(List<Vector3> list, Vector3 oldPos, Vector3 newPos)
	{
		int i = IndexOf(list, oldPos);
		if (i >= 0)
		{
			newPos = Ground(newPos);
			if (HospitalPool.Instance != null) HospitalPool.Instance.UpdatePosition(list[i], newPos);
			list[i] = newPos;
		}
	}

	public void ActivateHospitalNotice(Vector3 pos)
	{
		Activate(hospitals, 0, pos);
	}

	public void DeactivateHospitalNotice(Vector3 pos)
	{
		Deactivate(hospitals, pos);
	}

	public void ActivateNukeNotice(Vector3 pos)
	{
		Activate(nukes, 1, pos);
	}

	public void DeactivateNukeNotice(Vector3 pos)
	{
		Deactivate(nukes, pos);
	}

	public void UpdateHospitalPosition(Vector3 oldPos, Vector3 newPos)
	{
		Move(hospitals, oldPos, newPos);
	}

	public void UpdateNukePosition(Vector3 oldPos, Vector3 newPos)
	{
		Move(nukes, oldPos, newPos);
	}

	public void ActivatePoliceWarning(Transform car)
	{
		if (!police.Contains(car))
		{
			police.Add(car);
			Recover();
		}
	}

	public void DeactivatePoliceWarning(Transform car)
	{
		if (police.Remove(car))
		{
			Recover();
		}
	}
}
