using UnityEngine;

public class ShadowManager : MonoBehaviour
{
	public Transform character;
	
	Vector3 targetPosition;
	
	Vector3 offset;
	
	Transform mTrans;
	
	/// <summary>
	/// The velocity is being modified by the function, you can reset it from time to time if you like.
	/// </summary>
	Vector3 mVelocity = Vector3.zero;
	
	/// <summary>
	/// Approximately the amount of time it will take for the end to reach the target.
	/// </summary>
	public float smoothTime = 0.2f;

	void Start()
	{
		mTrans = transform;
		
		// The offset is captured once, so character must be assigned before Start. The shadow
		// keeps its starting distance from the character.
		offset = mTrans.position - character.position;
	}
	
	void LateUpdate()
	{
		// While paused, the shadow freezes. mVelocity keeps its value, so damping resumes from
		// where it stopped.
		if( !GameController.IsPaused )
		{
			targetPosition = character.position + offset;
			mTrans.position = Vector3.SmoothDamp( mTrans.position, targetPosition, ref mVelocity, smoothTime );
		}
	}
}
