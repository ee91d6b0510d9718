/*
 * Works out device capability flags once, from screen size, device model and system memory.
 * Whichever comes first, Awake or the first property read, runs the work, and the static isInit
 * guard stops it from running again. IsLowPhone combines the small-screen, low-CPU and low-memory
 * flags.
 */
using UnityEngine;
using System;

public class Performance : MonoBehaviour
{
	public static MemLevel memLevel
	{
		get;
		private set;
	}
	
	static bool isSmallPhone = false;
	static bool isLowCpu = false;
	static bool isShadowSpec = false;
	static bool isSkyboxSpec = false;
	static bool isLowMem = false;
	
	public static bool IsSmallPhone
	{
		get
		{
			Init();
			return isSmallPhone;
		}
	}

	public static bool IsLowPhone
	{
		get
		{
			Init();
			return isSmallPhone || isLowCpu || isLowMem;
		}
	}

	public static bool IsShadowSpec
	{
		get
		{
			Init();
			return isShadowSpec;
		}
	}
	
	public static bool IsSkyboxSpec
	{
		get
		{
			Init();
			return isSkyboxSpec;
		}
	}

	static bool isInit = false;

	void Awake()
	{
		Init();
	}
	
	static void Init()
	{
		if ( isInit )
		{
			return;
		}
		
		isInit = true;
		
		int x = Screen.width;
		int y = Screen.height;
		
		// Either dimension alone is enough; for example, a 480 by 800 screen counts as small
		// because its width is under 500.
		if( x < 500 || y < 330 )
		{
			isSmallPhone = true;
		}
		
		string deviceModel = SystemInfo.deviceModel;
		if ( !string.IsNullOrEmpty( deviceModel ) )
		{
			if ( deviceModel.Contains( "DROID X2" ) || deviceModel.Contains( "DROIDX" ) )
			{
				isLowCpu = true;
			}
			
			if ( deviceModel.Contains( "SM-T210" ) )
			{
				isSkyboxSpec = true;
			}

			if ( deviceModel.Contains( "HTC One X" ) || deviceModel.Contains( "TF700T" ))
			{
				isShadowSpec = true;
			}
		}
		
		int sysMem = SystemInfo.systemMemorySize;
		
		// Unity reports systemMemorySize in megabytes. The three tiers are under 400 (Low, which
		// also sets isLowMem), under 1000 (Media) and under 2000 (High).
		if ( sysMem < 400 )
		{
			isLowMem = true;
			memLevel = MemLevel.Low;
		}
		else if ( sysMem < 1000 )
		{
			memLevel = MemLevel.Media;
		}
		else if ( sysMem < 2000 )
		{
			memLevel = MemLevel.High;
		}
	}
}
