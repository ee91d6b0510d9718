/*
 * Bridges Unity to the Android activity through AndroidJavaClass, wrapping each Java method in a
 * static or instance call. Every wrapper checks currentActivity for null and returns a fixed
 * fallback when it is missing: false, an empty string, -1, 0 or 5. Awake fetches the activity once
 * and opens billing. Start sends a one-time CPU and API-level report. OnPurchaseSuccess maps a
 * purchased SKU to coins or to a monster unlock, then refreshes every label that shows these
 * values.
 */
using UnityEngine;

public class Platform : Singleton<Platform>
{
	public static readonly int[] intervalDay = new int[6] { 0, 1, 2, 3, 6, 13 };

	private static readonly string[] coinSku = new string[] { 
		"money_199",
		"money_499",
		"money_999",
		"money_1999",
		"money_4999",
		"money_9999",
		"sale_499",
		"sale_999",
		"sale_1999"
	};
	
	/// <summary>
	/// Runs parallel to coinSku. Entries 0 to 5 are coins added to the balance; entries 6 to 8 are
	/// amounts added to a monster's sp in OnPurchaseSuccess.
	/// </summary>
	public static readonly int[] coinNum = new int[9] { 
		5000, 13000, 30000, 65000, 170000, 350000, 8, 12, 16 
	};
	
	public static AndroidJavaClass jc;
	public static AndroidJavaObject currentActivity;
	
	protected override void Awake()
	{
		base.Awake ();

		Init();
	}

	void Init()
	{
		// The activity handles are static and fetched only once, but CreateBilling runs on every
		// Init.
		if( null == currentActivity )
		{
			jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			currentActivity = jc.GetStatic<AndroidJavaObject>( "currentActivity" );
			
			Debug.Log( "init>>><><>  " + Debug.isDebugBuild );	
		}

		CreateBilling();
	}

	void Start()
	{
		// get CPU info and data to Flurry
		if (!GameData.IsArchitectureCollected)
		{
			string cpuInfo = GetCpuType();
			int apiLevel = GetApiLevel();
			

			if (cpuInfo.Contains("armv7"))
			{
				FlurrySend("CPUT_TYPE", "ARM", "v7");

				if (cpuInfo.Contains("neon"))
					FlurrySend("CPU_TYPE", "ARMv7", "NEON");
				else
					FlurrySend("CPU_TYPE", "ARMv7", "non-NEON");

				if (apiLevel >= 9)
					FlurrySend("API_LEVEL", "ARMv7", "GE9");
				else FlurrySend("API_LEVEL", "ARMv7", "LT9");
			}
			else if (cpuInfo.Contains("armv6"))
			{
				FlurrySend("CPUT_TYPE", "ARM", "v6");

				if (apiLevel >= 9)
					FlurrySend("API_LEVEL", "ARMv6", "GE9");
				else FlurrySend("API_LEVEL", "ARMv6", "LT9");
			}
			GameData.SetArchitectureInfo();
		}
	}

	public void OnPurchaseSuccess( string id )
	{
		if( string.IsNullOrEmpty( id ) )
		{
			return;
		}
		
		// There is no break, but the SKUs are distinct, so at most one index matches.
		for (int i=0; i<coinSku.Length; ++i)
		{
			if( id.Equals( coinSku[ i ] ) )
			{
				// Indices 0 to 5 add coins. The rest map index i to monster i - 5: for example, i
				// = 7 unlocks monster 2 and adds coinNum[7] = 12 to its sp.
				if( i < 6 )
				{
					GameData.SetCoin( GameData.coinNum + coinNum[ i ] );
					Singleton<UINotifyManager>.Instance.Notify( GameData.msg[ 2 ], 22);
					
					FlurrySend("Store", "Cash", coinSku[i]);
					UpdateUI();
				}
				else
				{
					GameData.SetLock( i - 5, false );
					GameData.SetSP( i - 5, GameData.sp[ i - 5 ] + coinNum[ i ] );

					UISale.SetFinished();
					Singleton<UINotifyManager>.Instance.Notify( GameData.msg[ 2 ], 22);
					UpdateUI();

					Singleton<UIMain>.Instance.CloseSaleWindow();
					FlurrySend("LTO", "LTOSuccess", coinSku[i]);
					FlurrySend("LTO", "LTOLevel", GameData.level[ 0 ].ToString());
				}
			}
		}
	}
		
	public void UpdateUI()
	{
		// Every UIUpdateLabel in the scene is found on each call, so labels added later are
		// refreshed too.
		UIUpdateLabel[] uiLabels = FindObjectsOfType( typeof( UIUpdateLabel ) ) as UIUpdateLabel[];
		for( int i = 0; i < uiLabels.Length; ++i )
		{
			uiLabels[ i ].UpdateUI();
		}
	}
	
	public void Billing( int id )
	{
		if( null != currentActivity )
		{
			currentActivity.Call( "internalBilling", id );
		}
	}

	public static void CreateBilling()
	{
		if( null != currentActivity )
		{
			currentActivity.Call( "internalCreateBilling" );
		}
	}
	
	public static void HideFakeLoading()
	{
		if( null != currentActivity )
		{
			currentActivity.Call( "internalHideFakeLoading" );
		}
	}
	
	public static void IsFakeLoadingShowing()
	{
		if ( null != currentActivity )
		{
			bool status = currentActivity.Call<bool>("isFakeLoadingShowing");
			Debug.LogWarning("isFakeLoadingShowing= " + status);
		}
	}

	public static void ShowFeatureView()
	{
		if( null != currentActivity )
		{
			currentActivity.Call( "internalShowFeatureView" );
		}
	}
	
	public static void HideFeatureView()
	{
		if( null != currentActivity )
		{
			currentActivity.Call( "internalHideFeatureView" );
		}
	}
	
	public static void ShowMoreGames()
	{
		if( null != currentActivity )
		{
			currentActivity.Call( "internalMoreGames" );
		}
	}
	
	public static void Rating()
	{
		if( null != currentActivity )
		{
			currentActivity.Call( "internalRating" );
		}
	}
	
	public static void ShowFullScreenSmall()
	{
		if( null != currentActivity )
		{
			currentActivity.Call( "internalShowFullScreenSmall" );
		}
	}
	
	public static void ShowFullScreenExitSmall()
	{
		if( null != currentActivity )
		{
			currentActivity.Call( "internalShowFullScreenExitSmall" );
		}
	}
	
	public static void HideFullScreenSmall()
	{
		if( null != currentActivity )
		{
			currentActivity.Call( "internalHideFullScreenSmall" );
		}
	}
	
	public static bool IsFullScreenSmallShowing()
	{
		if( null != currentActivity )
		{
			return currentActivity.Call<bool>( "internalIsFullScreenSmallShowing" );
		}
		
		return false;
	}
	
	public static bool IsFullScreenSmallReady()
	{
		if( null != currentActivity )
		{
			return currentActivity.Call<bool>( "internalIsFullScreenSmallReady" );
		}
		
		return false;
	}

	public static bool IsAdFree()
	{
		if( null != currentActivity )
		{
			return currentActivity.Call<bool>( "internalIsAdFree" );
		}
		
		return false;
	}

	public static string GetModel()
	{
		if( null != currentActivity )
		{
			return currentActivity.Call<string>( "getModel" );
		}

		return string.Empty;
	}

	public static int GetApiLevel()
	{
		if( null != currentActivity )
		{
			return currentActivity.Call<int>( "getApiLevel" );
		}
		
		return 5;   // minimum for unity
	}
	
	public static string GetCpuType()
	{
		if( null != currentActivity )
		{
			return currentActivity.Call<string>( "getCpuType" );
		}
		
		return string.Empty;
	}

	/// <summary>
	/// The time and bonus-day getters return -1 when no activity is available, so callers must
	/// treat -1 as "unknown" rather than as a real value.
	/// </summary>
	public static long GetTimeLeft()
	{
		if( null != currentActivity )
		{
			return currentActivity.Call<long>( "internalGetTimeLeft" );
		}
		
		return -1;
	}

	public static long GetServerTime()
    {
        if( null != currentActivity )
        {
            return currentActivity.Call<long>( "internalGetServerTime" );
        }
        
        return -1;
    }

	public static long GetTestServerTime()
	{
		if( null != currentActivity )
		{
			return currentActivity.Call<long>( "internalGetTestServerTime" );
		}
		
		return -1;
	}

	public static int GetBonusDayCount()
	{
		if( null != currentActivity )
		{
			return currentActivity.Call<int>( "internalGetBonusDayCount" );
		}
		
		return -1;
	}

	public static int GetBonusAlreadyGet()
	{
		if( null != currentActivity )
		{
			return currentActivity.Call<int>( "internalGetBonusAlreadyGet" );
		}
		
		return 0;
	}

	public static void SetBonusDay()
	{
		if( null != currentActivity )
		{
			currentActivity.Call( "internalSetBonusDay" );
		}
	}
	
	public static void FlurrySend(string s)
	{
		if( null != currentActivity )
		{
			currentActivity.Call( "flurrySend", new object[1] { s } );
		}
	}
	
	/// <summary>
	/// Sends a three-part event (category, key, value) through flurrySendMap; the one-argument
	/// overload above sends a single string through flurrySend.
	/// </summary>
	public static void FlurrySend(string title, string name, string value)
	{
		if( null != currentActivity )
    	{
			currentActivity.Call("flurrySendMap", new object[3] { title, name, value } );
    	}
	}

	public static void ShowShortToast(string msg)
	{
		if (null != currentActivity)
		{
			currentActivity.Call("showShortToast", new object[1] { msg });
		}
	}
	
	public static void ShowLongToast(string msg)
	{
		if (null != currentActivity)
		{
			currentActivity.Call("showLongToast", new object[1] { msg });
		}
	}
	
    public static void SetNotification()
	{
		if (null != currentActivity)
	    {
			currentActivity.Call("setNotification");
	    }
	}
	public static void CancelNotification()
	{
		if (null != currentActivity)
	    {
			currentActivity.Call("cancelNotification");
		}
	}
}
