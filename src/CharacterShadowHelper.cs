/*
 * Relays this camera's pre-cull and post-render events to the CharacterShadow on the parent, after
 * one forced render at Start.
 */
using UnityEngine;

public class CharacterShadowHelper : MonoBehaviour {

	CharacterShadow shadow;

	void Start() {
		shadow = transform.parent.GetComponent<CharacterShadow>();
		camera.Render();	
	}

	void OnPreCull() {
		shadow.OnPreCull();
	}

	void OnPostRender() {
		shadow.OnPostRender();
	}


}
