/*
 * Radar rebuilds its neighbor list each time more than checkInterval seconds have passed. It fills
 * the list with the transforms of every collider on the vehicle layer within detectRadius, so
 * between checks the list holds the last snapshot.
 */
using System.Collections.Generic;
using UnityEngine;

public class Radar : MonoBehaviour {
	
	public float checkInterval = 0.3f;
	public float detectRadius = 10f;
	

	Collider[] mCollider;
	Transform mTrans;
	float timer;
	
	public List<Transform> neighbor;
	
	void Start() {
		mTrans = GetComponent<Transform>();
		neighbor = new List<Transform>();
	}
	
	void Update() {
		timer += Time.deltaTime;
		
		if (timer > checkInterval) {
			neighbor.Clear();
			mCollider = Physics.OverlapSphere(mTrans.position, detectRadius, Vehicle.vehicleLayerMask);
			for (int i = 0; i < mCollider.Length; i++) {
				neighbor.Add(mCollider[i].transform);
			}
			timer = 0;
		}
	}
}
