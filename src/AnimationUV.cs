/*
 * Flips the material's main texture offset between x 1.0 and 0.5 on each unpaused frame, starting
 * at 1.0, so the texture alternates every frame.
 */
using UnityEngine;

public class AnimationUV : MonoBehaviour {

    Material mat;

    bool isOffset;

    Vector2 offset = Vector2.zero;

	// Use this for initialization
	void Start ()
    {
        // Reading renderer.material gives this object its own material instance.
        mat = renderer.material;
	}
	
	// Update is called once per frame
	void Update ()
    {
        if (!GameController.IsPaused)
        {
            if (isOffset)
            {
                offset.x = 0.5f;
            }
            else
            {
                offset.x = 1.0f;
            }

            isOffset = !isOffset;
            mat.mainTextureOffset = offset;
        }
	}
}
