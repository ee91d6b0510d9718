using UnityEngine;

/// <summary>
/// The highlight a tutorial step puts over its target. UIGuideTap activates it and calls Init when
/// the step starts, and ResetData, which hides it, when the step ends. Its collider, if any, is
/// switched off while the step must not be tapped through the highlight.
/// </summary>
public class UIGuide : MonoBehaviour
{
	public void Init()
	{
		NGUITools.SetActive(gameObject, true);
		EnableCollider(true);
	}

	public void EnableCollider(bool state)
	{
		Collider col = GetComponent<Collider>();
		if (col != null)
		{
			col.enabled = state;
		}
	}

	public void ResetData()
	{
		NGUITools.SetActive(gameObject, false);
	}
}
