/*
 * Each frame while enabled, rotates its transform by speed in degrees per second; the default
 * spins at -100 around z.
 */
using UnityEngine;

public class UILoading : MonoBehaviour
{
	public Vector3 speed = new Vector3(0, 0, -100);
	private Transform mTrans;
	private bool isLoading;
	
	void Awake()
	{
		mTrans = transform;
	}
	
	void OnEnable()
	{
		isLoading = true;
	}
	
	void OnDisable()
	{
		isLoading = false;
	}
	
	void Update()
	{
		if (isLoading)
		{
			mTrans.Rotate(speed * Time.deltaTime);
		}
	}
}
