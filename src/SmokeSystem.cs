/*
 * Clears all live particles of the ParticleEmitter on this object whenever it is disabled.
 */
using UnityEngine;

//Version that uses particle emitters
public class SmokeSystem : MonoBehaviour {
	private ParticleEmitter particle;

	void Awake () {
		if (particle == null) {
			particle = GetComponent<ParticleEmitter>();
		}
	}

	void OnDisable () {
		particle.ClearParticles();
	}
}
