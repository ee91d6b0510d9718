/*
 * Breaks a fractured object apart by making every child rigidbody non-kinematic and applying an
 * impulse to each. ResetRigidbody makes them kinematic and still again so the object can be
 * reused.
 */
using UnityEngine;
using System.Collections;
using System;

public class FracturedExplosion : MonoBehaviour {
	Rigidbody[] rg;

	int length;

	public int force = 200;

	float radius = 15.0f;

	void Awake() {
		rg = GetComponentsInChildren<Rigidbody>();
		length = rg.Length;
	}

	public void Explosion() {
		// Random.Range with ints excludes the maximum, so a force of 200 gives 200 to 249, shared
		// by every piece.
		int explosionForce = UnityEngine.Random.Range(force, force + 50);
		for (int i = 0; i < length; i++) {
			rg[i].isKinematic = false;
		}
		for (int i = 0; i < length; i++) {
			rg[i].AddExplosionForce(explosionForce, rg[i].position, radius, 0.0f, ForceMode.Impulse);
		}
	}

	IEnumerator ExplosionCoroutine() {
		int explosionForce = UnityEngine.Random.Range(force, force + 50);
		// Spreads the work over frames, ten pieces per frame: with 25 pieces, the frames get 10,
		// 10 and then the last 5 right after the loop.
		int interval = length / 10;
		int sum = 0;
		int i = 0;
		int j = 0;

		while (j < interval) {
			sum = (j+1)*10;
			while (i < sum) {
				rg[i].isKinematic = false;
				rg[i].AddExplosionForce(explosionForce, rg[i].position, radius, 0.0f, ForceMode.Impulse);
				i++;
			}
			yield return null;
			j++;
		}

		while (i < rg.Length) {
			rg[i].isKinematic = false;
			rg[i].AddExplosionForce(explosionForce, rg[i].position, radius, 0.0f, ForceMode.Impulse);
			i ++;
		}
	}

	public void ResetRigidbody() {
		for (int i = 0; i < length; i++) {
			rg[i].velocity = Vector3.zero;
			rg[i].isKinematic = true;
		}
	}
}
