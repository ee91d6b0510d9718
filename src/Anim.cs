/*
 * Wraps the sibling Animation component: Awake makes looping the default and sets the idle-long
 * clip to play once on layer 1, above the other clips, for PlayIdleLong to cross-fade to.
 */
using UnityEngine;

public class Anim : MonoBehaviour
{
	protected Animation mAnim;
	
	private static string idleLongAnim = "yuandi2";

	public virtual void Awake()
	{
		this.Init();
	}
	
	private void Init()
	{
		this.mAnim = base.GetComponent<Animation>();
		this.mAnim.wrapMode = WrapMode.Loop;
		this.mAnim[idleLongAnim].layer = 1;
		this.mAnim[idleLongAnim].wrapMode = WrapMode.Once;
	}
	
	public void Play()
	{
		this.mAnim.Play();
	}
	
	public void Stop()
	{
		this.mAnim.Stop();
	}
	
	public void PlayIdleLong()
	{
		this.mAnim.CrossFade(idleLongAnim);
	}
}
