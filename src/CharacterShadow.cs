using UnityEngine;

// The monster's shadow, driven by CharacterShadowHelper's camera; nothing is drawn here.
public class CharacterShadow : MonoBehaviour
{
	public void OnPreCull()
	{
	}

	public void OnPostRender()
	{
	}
}
