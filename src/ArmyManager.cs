/*
 * Coordinates one squad of Army units: it keeps their list, makes the first one master, stores the
 * direction and crossing the master chose so followers can copy them, and damages the player while
 * the squad is in range. Army.UpdateDirection writes and reads curDirection and curTile,
 * Army.Update calls SetInRange and Queue when a unit first enters range, and Update then takes
 * 0.25 HP per member every 5 seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ArmyManager : Singleton<ArmyManager> {
    public Tile curTile
	{
		get;
		private set;
	}
    
    public int curDirection
	{
		get;
		private set;
	}
    
    public AIState state {
        get;
        set;
    }
    
    private bool isInRange;
    private float countTime = 0.0f;
    private List<Army> army = new List<Army>();
    private float maxTime = 5.0f;

    private void Reset()
    {
		curTile = null;
    }
    
    public void UpdateTile(Tile curTile)
    {
		this.curTile = curTile;   
    }
    
    public void UpdateDirection(int curDirection)
    {
		this.curDirection = curDirection;
    }
    
    public void ResetData()
    {
        // Clears only the damage state; the member list is kept.
        isInRange = false;
        countTime = 0.0f;
    }

    private void Start() {
        // On low-end phones the manager removes itself at start.
        if (Performance.IsLowPhone) {
            Destroy(gameObject);
            return;
        }
    }

    private void Update() {
        // Pause or the IsIgnoreArmyAtk skill freezes the countdown without resetting it.
        if (GameController.IsPaused || SkillManager.IsIgnoreArmyAtk) {
            return;
        }
        if (isInRange && army.Count > 0) {
            countTime += Time.deltaTime;
            if (countTime > maxTime) {
                countTime = 0.0f;
                // e.g. 4 members cost the player 1 HP every 5 s.
                Singleton<CharacterStatus>.Instance.UpdateHp(-army.Count * 0.25f);
            }            
        }
    }

    public void Add(Army inst)
    {
        army.Add(inst);
    }

    private void UpdateMaster() {
        if (army.Count > 0) {
            // Promotes the first remaining unit, so list order decides who leads.
            army[0].isMaster = true;
        }
    }

    public void Remove(Army inst)
    {
        int index = army.IndexOf(inst);
        if (index >= 0) {
            army.RemoveAt(index);
            // An empty squad clears the shared crossing.
            if (army.Count == 0) {
                Reset();
                return;
            }
            if (inst.isMaster) {
                UpdateMaster();
            }
        } else {
            Debug.LogWarning("remove army error");
        }
    }

    public void Queue(float delta)
    {        
        // army[0] is the anchor and must exist. Each other unit i goes to the anchor's distance
        // from the player, rotated about the player with alternating sign: with delta 10, units 1
        // to 4 get -10, +10, -20, +20 degrees.
        Transform inst = army[0].mTrans;
        Vector3 playerPos = Singleton<PlayerController>.Instance.character.position;
        playerPos.y = 0.0f;
        Vector3 dirVec = inst.position - playerPos;       

        int sign = 1;
        for (int i = 1; i < army.Count; i++) {
            sign = -sign;
            Quaternion quat = Quaternion.Euler(0.0f, sign * delta * Mathf.Ceil(i / 2.0f), 0.0f);
            Vector3 targetPos = playerPos + quat * dirVec;            

            StartCoroutine(MoveToPosition(army[i].mTrans, targetPos));
        }
    }

    public void SetInRange()
    {
        isInRange = true;
        for (int i = 0; i < army.Count; i++) {
            // Flags every member, including units still outside range, so all take Army.Update's
            // chase branch.
            army[i].isInRange = true;
        }
    }

    private IEnumerator MoveToPosition(Transform inst, Vector3 targetPos)
    {
        Vector3 originPos = inst.position;
        float countTime = 0.0f;
        while (countTime < 1.0f) {
            // Reaches the target in about 0.2 s; Vector3.Lerp clamps, so the last frame lands
            // exactly on targetPos.
            countTime += Time.deltaTime * 5.0f;
            inst.position = Vector3.Lerp(originPos, targetPos, countTime);
            yield return null;    
        }        
    }
}
