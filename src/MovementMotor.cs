using UnityEngine;

/// <summary>
/// Movement motor. Takes movement input and convertsit into motion for the rigidbody.
/// Also takes a facing direction separate to the movement direction.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class MovementMotor : MonoBehaviour {
	
	// movement stuff
	[HideInInspector] public Vector3 movementDirection = Vector3.zero;
	[HideInInspector] public Vector3 facingDirection = Vector3.zero;

	public float deltaAngle = 10.0f; // 单次偏角 目前不在代码中使用，做实验时保留读写

	public float walkingSpeed = 30.0f;
	public float walkingSnappyness = 60.0f;
	public float turningSmoothing = 0.3f;

	float rotationAngle;
	Vector3 faceDir = Vector3.zero;
	Transform mTrans;
	Rigidbody mRigidbody;

	void Start() {
		mTrans = transform;
		mRigidbody = GetComponent<Rigidbody>();
	}

	void FixedUpdate() {
		
		// find target velocity
		Vector3 velocity = movementDirection * walkingSpeed;
		// The force only closes the gap to the target velocity; a larger snappyness closes it
		// faster.
		Vector3 deltaVelocity = velocity - mRigidbody.velocity;
		// With gravity on, vertical speed is left to gravity so falling is not cancelled.
		if (mRigidbody.useGravity)
			deltaVelocity.y = 0;
        mRigidbody.AddForce(deltaVelocity * walkingSnappyness, ForceMode.Acceleration);

		// update face direction
		faceDir = facingDirection;
		
		// Without a facing direction the body turns toward where it moves.
		if (faceDir == Vector3.zero) {
			faceDir = movementDirection;
		}
		// no movement and no facing direction - the object isn't going anywhere.
		if (faceDir == Vector3.zero) {
			mRigidbody.angularVelocity = Vector3.zero;
		} else {
			rotationAngle = AngleAroundUpAxis(mTrans.forward, faceDir);
			// Turn rate follows the signed angle, so it slows as the body lines up; e.g. 90
			// degrees times 0.3 gives 27.
			mRigidbody.angularVelocity = Vector3.up * rotationAngle * turningSmoothing;
		}
	}
	// group运行的时候调用 正常人类跑步的速度 留着了 
	public void RunNormalSpeed() {
		walkingSpeed = 45;
		walkingSnappyness = 60f;
	}
	
	// 不是正常人类跑步的速度    留着了
	public void RunFastSpeed() {
		walkingSpeed = 80;
		walkingSnappyness = 100f;
	}
	
	public void Stop() {
		mRigidbody.velocity = new Vector3(0f, 0f, 0f);
	}
	
    //绕世界向上坐标轴的绝对偏转角度
	public float AngleAroundUpAxis( float currentAngle, float targetAngle)
	{
		float angle = targetAngle - currentAngle;
		// Wraps the difference into -180..180, e.g. 350 - 10 = 340 becomes -20, the shorter way
		// round.
		if ( angle > 180 ) angle -= 360;
		if ( angle < -180 ) angle += 360;
	
		return angle;
	}
	
    //绕世界向上坐标轴的相对偏转角度（主要决定顺时针还是逆时针偏转）
	public static float AngleAroundUpAxis(Vector3	dirA, Vector3	dirB)
	{
		float angle = Vector3.Angle(dirA, dirB);
		// The sign of the cross product with up picks the turn side; angle alone is always 0 to
		// 180.
		return angle * ( Vector3.Dot( Vector3.up, Vector3.Cross(dirA, dirB) ) < 0 ? -1 : 1 );
	}
	
    public static float AngleAroundAxis(Vector3	dirA, Vector3 dirB, Vector3 axis)
	{
		// Both directions are flattened onto the plane normal to axis before measuring, so tilt
		// along axis is ignored.
		dirA -= Vector3.Project(dirA, axis);
		dirB -= Vector3.Project(dirB, axis);		
		float angle = Vector3.Angle(dirA, dirB);
		return angle * ( Vector3.Dot( axis, Vector3.Cross(dirA, dirB) ) < 0 ? -1 : 1 );
	}
}
