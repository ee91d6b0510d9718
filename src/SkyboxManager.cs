/*
 * Keeps one skybox instance, created on first need and never again, that is visible only in the
 * non-TPS view. While the game is unpaused in that view, LateUpdate eases it toward the character
 * each frame, and ResetData snaps it there. Init must run before LateUpdate or ResetData, because
 * only Init assigns character.
 */
using UnityEngine;

public class SkyboxManager : Singleton<SkyboxManager>
{
	Transform character;
	
	Vector3 targetPosition;
	
	public float speed = 20.0f;
	
	public Vector3 initSkyboxOffset = new Vector3( 0.0f, 100.0f, 180.0f );
	
	Transform mSkyboxTrans;

	GameObject mSkyboxGo;
	
	bool isInitSkybox = false;
	
	public void Init()
	{
		character = Singleton<PlayerController>.Instance.character;

		InitSkybox();
	}
	
	void InitSkybox()
	{
		if (isInitSkybox)	// initiated, don't do it again
			return;

		isInitSkybox = true;
		mSkyboxGo = Instantiate( Resources.Load( "Skybox" ) ) as GameObject;
		mSkyboxTrans = mSkyboxGo.transform;
	}

	void SetView(bool tps)
	{
		InitSkybox();

		if (tps)
		{
			mSkyboxGo.SetActive(false);		// disable TPS skybox
		}
		else
		{
			mSkyboxGo.SetActive(true);		// enable FPS skybox
		}
	}

	public void AlterView()
	{
		SetView(GameController.isTps);
	}
		
	void LateUpdate()
	{
		if( !GameController.IsPaused && !GameController.isTps )
		{
			targetPosition = character.position;
			// Lerp moves this fraction of the remaining gap per frame: at speed 20 and a 0.016 s
			// frame, about 32 percent; a t above 1 is clamped, so the skybox lands on the
			// character.
			mSkyboxTrans.position = Vector3.Lerp( mSkyboxTrans.position, targetPosition, speed * Time.deltaTime );
		}
	}

	public void ResetData()
	{
		if( !GameController.isTps )
		{
			// restart reset
			targetPosition = character.position;
			mSkyboxTrans.position = targetPosition;
		}
	}
}
