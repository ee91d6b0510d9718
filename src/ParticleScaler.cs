/*
 * Scales the start and end widths of every TrailRenderer on this object and its children by a
 * factor, and runs in edit mode as well as play mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ParticleScaler : MonoBehaviour {
	public bool alsoScaleGameobject;
	public float particleScale = 1.0f;

	void Update() {
	}

	void ScaleShurikenSystems(float scaleFactor) {
	}

	void ScaleLegacySystems(float scaleFactor) {
	}

	void ScaleTrailRenderers(float scaleFactor) {
		TrailRenderer[] trailRenderers = GetComponentsInChildren<TrailRenderer>();

		foreach(TrailRenderer tr in trailRenderers) {
			tr.startWidth *= scaleFactor;
			tr.endWidth *= scaleFactor;
		}
	}
}
