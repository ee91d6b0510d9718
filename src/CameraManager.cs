/*
 * Positions the main camera relative to the player's character in one of two views: an
 * orthographic overhead view with a fixed offset and angle, or a perspective view parented to the
 * character. Start caches the camera and calls Init, which reads the view choice from
 * GameController and applies it through SetView; SetView writes the choice back to GameController
 * and GameData. LateUpdate then eases the camera toward its offset from the character on each
 * unpaused frame. Two MovementEffects coroutines temporarily change the zoom or orbit a point,
 * then put the camera back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MovementEffects;

public class CameraManager : Singleton<CameraManager> {

	public const float ScreenMovementSpace = 225f;

	public bool IsTps { get; private set; }
	
	public Transform character;
	
	public Vector3 initTpsOffset = new Vector3(130f, 200f, -120f);
	private Quaternion tpsRotation = Quaternion.Euler(45f, 225f, 0f);
	public Vector3 initFpsOffset = new Vector3(0f, 60f, -30f);
	public float initFpsXRotation = 22f;
	
	/// <summary>
	/// Approximate time in seconds SmoothDamp takes to reach the target; mVelocity carries
	/// SmoothDamp's state from one frame to the next.
	/// </summary>
	public float smoothTime = 0.3f;
	private Vector3 mVelocity = Vector3.zero;

	private Transform mTrans;
	private Vector3 targetPosition;
	private Quaternion initFpsRotation;
	private bool isInit;

	private Camera mCamera;
	private Skybox skybox;

	void Start ()
	{
		mCamera = Camera.main;
		mTrans = mCamera.transform;

		initFpsRotation = Quaternion.Euler(initFpsXRotation, 0f, 0f);

		// The Skybox is fetched only when IsSkyboxSpec is false, and SetView touches it only under
		// that same condition.
		if (!Performance.IsSkyboxSpec) {
			skybox = mCamera.GetComponent<Skybox>();
		}

		// On low phones fog is switched off here, and SetView never turns it back on for them.
		if(Performance.IsLowPhone)
		{
			RenderSettings.fog = false;
		}

        Init();
	}

	#region Initialization
	/// <summary>
	/// Init tps or fps
	/// </summary>
	public void Init() {
        if (character == null)
        {
            character = PlayerController.Instance.character;
        }
		IsTps = GameController.isTps;
		
		SetView(IsTps);
	}
	
	/// <summary>
	/// Set camera view 
	/// </summary>
	/// <param name="tps">If set to <c>true</c> tps.</param>
	private void SetView(bool tps) {
		// Runs on the first call even if the view already matches, so the camera is always set up
		// once; later calls with the current view do nothing.
		if (IsTps != tps || !isInit) {
			if (!isInit)
			isInit = true;
			
			IsTps = tps;
			GameController.isTps = IsTps;

			GameData.SetCameraView(IsTps);
			
			if (IsTps) {
				mCamera.orthographic = true;
				mCamera.orthographicSize = 70;
				
				mTrans.parent = null;
				mTrans.position = character.position + initTpsOffset;
				mTrans.localRotation = tpsRotation;
				mTrans.localScale = Vector3.one;
				
				if(!Performance.IsLowPhone) {
					RenderSettings.fog = false;
				}

				if (!Performance.IsSkyboxSpec) {
					skybox.enabled = false;
				}
			} else {
				mCamera.orthographic = false;
				mCamera.fieldOfView = 70f;
				
				mTrans.parent = PlayerController.Instance.character;
				mTrans.localScale = Vector3.one;
				mTrans.localRotation = initFpsRotation;
				// The offset is rotated by the camera's world rotation after parenting, so it
				// follows the character's heading as well as the 22 degree downward tilt.
				mTrans.position = character.position + mTrans.rotation * initFpsOffset;

				if(!Performance.IsLowPhone) {
					RenderSettings.fog = true;
				}

				if (!Performance.IsSkyboxSpec) {
					skybox.enabled = true;
				}
			}
		}
	}

	#endregion
	
	
	void LateUpdate () {
		if (!GameController.IsPaused) {
			if (IsTps) {
				targetPosition = character.position + initTpsOffset;
			} else {
				targetPosition = character.position + mTrans.rotation * initFpsOffset;
			}
			
			// Both views ease toward the target instead of snapping, so a jump in the character's
			// position is followed over roughly smoothTime seconds.
			mTrans.position = Vector3.SmoothDamp(mTrans.position, targetPosition, ref mVelocity, smoothTime);
		}
	}

	/// <summary>
	/// Anims the camera farly.
	/// </summary>
	/// <returns>The camera farly.</returns>
	public IEnumerator<float> AnimCameraFarly() {
		float originSize = 70f;
		float targetSize = 165f;
		float countTime = 0f;
		// Each step lerps from the current size by a growing fraction, so the size eases toward
		// 165 over about 3.3 s (1 / 0.3) and back toward 70 over about 2 s; the final assignment
		// then sets exactly 70.
		while (countTime < 1) {
			countTime += Time.deltaTime * 0.3f;

			mCamera.orthographicSize = Mathf.Lerp (mCamera.orthographicSize, targetSize, countTime);
			yield return Timing.WaitForOneFrame;
		}

		countTime = 0f;
		while (countTime < 1) {
			countTime += Time.deltaTime * 0.5f;
			
			mCamera.orthographicSize = Mathf.Lerp (mCamera.orthographicSize, originSize, countTime);
			yield return Timing.WaitForOneFrame;
		}

		mCamera.orthographicSize = originSize;
	}

	/// <summary>
	/// Anims the camera nearly.
	/// </summary>
	/// <returns>The camera nearly.</returns>
	/// <param name="centerPos">Center position.</param>
	public IEnumerator<float> AnimCameraNearly(Vector3 centerPos) {
		GameController.SetTimeScale(1f);
		
		// Record origin status
		Vector3 originCameraPos = mTrans.position;
		Quaternion originCameraRot = mTrans.rotation;
		
		float originSize = 70f;
		float targetSize = 40f;
		float height = 100;
		float radius = 80f;
		float speed = 0.3f;
		
		Vector3 basePos = centerPos + new Vector3(0, height, 0);
		
		Singleton<UIView>.Instance.TransitionView();
		// GameController.isTps, kept equal to IsTps by SetView, decides whether 40 is applied as
		// an orthographic size or as a field of view.
		if (GameController.isTps) {
			mCamera.orthographicSize = targetSize;
		} else {
			mCamera.fieldOfView = targetSize;
		}
		mTrans.position = basePos + GetCirclePoint(radius, 0f);
		mTrans.LookAt(centerPos);

		// Waits until 0.2 s before the UI transition's duration has passed, then starts orbiting.
		yield return Timing.WaitForSeconds(Singleton<UIView>.Instance.GetDuration() - 0.2f);

		Singleton<UIGuideManager>.Instance.StartFourthNodeGuide();
		float delta = 0f;
		float countTime = 0f;
		// countTime rises by 0.3 per second, so one full 360 degree orbit of radius 80 at height
		// 100 takes about 3.3 s.
		while(countTime < 1f) {
			countTime += Time.deltaTime * speed;
			delta = countTime * 360;
			
			mTrans.position = basePos + GetCirclePoint(radius, delta);
			mTrans.LookAt(centerPos);
			yield return Timing.WaitForOneFrame;
		}
		
		UIGuideTap guideTap = Singleton<UIGuideManager>.Instance.GetUIGuideTap(10);
		// The camera is restored only when guide tap 10 exists and later finishes; otherwise it
		// stays where the orbit ended.
		if (guideTap != null) {
			guideTap.onFinished += delegate {
				
				Singleton<UIView>.Instance.TransitionView(delegate {
					Singleton<InputManager>.Instance.EnableControl();
					GameController.SetState(GameState.Playing);
					GameController.EnableEscape(true);
					
					Singleton<VehicleManager>.Instance.IsCloseUpGuideNow = false;
				});
				
				if (GameController.isTps) {
					mCamera.orthographicSize = originSize;
				} else {
					mCamera.fieldOfView = originSize;
				}
				mTrans.position = originCameraPos;
				mTrans.rotation = originCameraRot;
			};
			guideTap.RegisterEvent();
		}
	}
	
	/// <summary>
	/// Get the position of the point which it's x-axis and z-axis in the circle border
	/// </summary>
	/// <param name="radius">circle radius</param>
	/// <param name="deltaInDeg">the point and center's angle in degree</param>
	/// <returns>Point in circle border</returns>
	private Vector3 GetCirclePoint(float radius, float deltaInDeg) {
		// Example: radius 80 and 90 degrees give roughly (0, 0, 80); 0 degrees gives (80, 0, 0).
		float deltaInRad = deltaInDeg * Mathf.Deg2Rad;
		return new Vector3(radius * Mathf.Cos(deltaInRad), 0, radius * Mathf.Sin(deltaInRad));
	}
	
	/// <summary>
	/// Reparents the camera.
	/// </summary>
	public void ReparentCamera() {
		// In the overhead view the camera already has no parent.
		if (!IsTps) {
			mTrans.parent = null;
		}
	}
	
	public void AlterView() {
		SetView(!IsTps);
	}

	public void ResetCamera() {
		if (IsTps) {
			mTrans.position = character.position + initTpsOffset;
		} else {
			mTrans.position = character.position + mTrans.rotation * initFpsOffset;
		}
	}

	/// <summary>
	/// Unlike ResetCamera, this also updates targetPosition, and it acts only in the overhead view.
	/// </summary>
	public void ResetData() {
		if(IsTps) {
			targetPosition = character.position + initTpsOffset;
			mTrans.position = targetPosition;
		}
	}
}
