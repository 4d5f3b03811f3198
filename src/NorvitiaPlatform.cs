/*
 * Chooses platform-specific setup from the static platformType when an instance is constructed.
 * The constructor's switch routes each store group to one init method, which instantiates the
 * matching prefab from Globals.TheSceneLoad and keeps its platform component in platformBehaviour.
 * Two Android branches also start the Chartboost and AppLovin SDKs. After setup the instance is
 * passed to NorvitiaIapSystem, and the purchase methods then forward calls to platformBehaviour,
 * so that field is the state every purchase path depends on.
 */
using UnityEngine;
using System;

public class NorvitiaPlatform
{    
	/// <summary>
	/// Values are set explicitly and skip 10 and 11; the code here switches on the named members,
	/// not on their numbers.
	/// </summary>
	public enum PlatformType
	{
		iOS				=	0,
		GooglePlay		=	1,				
		Amazon			=	2,
		Samsung			=	3,
		Nook			=	4,
		PC				=	5,
		MacAppStore		=	6,
		Kongregate		=	7,
		ChromeWebStore	=	8,
		Blackberry 		=   9,
	    Web             =   12,
	    CasualPortal    =   13,
	    Facebook        =  14,
	    Linux           =  15,
	    WindowsUniversal =  16,
		/// <summary>
		/// None is the only member that reaches no init method; the constructor just logs it.
		/// </summary>
		None			=	100,
	}

	/// <summary>
	/// This field is static and read by every init method, so it must hold the target store before
	/// the constructor runs; changing it later does not re-run setup.
	/// </summary>
	public static PlatformType platformType			=		PlatformType.GooglePlay;

	//---------------

	public NorvitiaPlatform()
	{
		// Each case group maps to one init method, which then branches on platformType again to
		// pick the store. A value outside the enum matches no case and only reaches the IAP setup
		// below.
		switch(platformType)
		{
		    case PlatformType.iOS:
				InitIOS();
			break;      
		    case PlatformType.GooglePlay:
		    case PlatformType.Amazon:
		    case PlatformType.Samsung:
		    case PlatformType.Nook:
				InitAndroid();
			break;			  
		    case PlatformType.PC:
		    case PlatformType.MacAppStore:
		    case PlatformType.Kongregate:
		    case PlatformType.ChromeWebStore:
            case PlatformType.Web:
		    case PlatformType.CasualPortal:
		    case PlatformType.Facebook:
            case PlatformType.Linux:
            case PlatformType.WindowsUniversal:
				InitPC();
			break;
		    // Blackberry is the only type routed to InitOther.
		    case PlatformType.Blackberry:

				InitOther();

			break;

		    case PlatformType.None:
				Globals.Log("Wrong NorvitiaPlatform type.");
			break;
		}

		// This runs after the platform init, so the IAP system receives an instance whose
		// platformBehaviour is already set. For iOS, None or a missing prefab it is still null.
		NorvitiaIapSystem.Instance.Setup(this);
	}	
	//---------------
	
	private NorvitiaPlatformMonobehaviour platformBehaviour;

	/// <summary>
	/// Creates no behaviour, so on iOS platformBehaviour stays null.
	/// </summary>
	private void InitIOS()
	{
	}

	//---------------

	private void InitAndroid()
	{
		if (platformType == PlatformType.Amazon)
		{
            GameObject go = null;
            // The as-cast yields null when the instantiated object is not a GameObject, so the
            // later go check covers both a missing prefab and a wrong prefab type.
            if (Globals.TheSceneLoad.PrefabPlatformAmazon != null)
            {
				go = MonoBehaviour.Instantiate(Globals.TheSceneLoad.PrefabPlatformAmazon) as GameObject;
            }

			if (go != null)
			{    
				// GetComponent returns null if the prefab lacks PlatformAmazonBehaviour, leaving
				// platformBehaviour null just as a missing prefab would.
				platformBehaviour = go.GetComponent<PlatformAmazonBehaviour>();
			} 

			// These calls sit outside the go check, so the ad SDKs start even when the prefab was
			// missing; the Samsung and Nook branches start neither.
			Prime31.Chartboost.init("YOUR_CHARTBOOST_APP_ID_AMAZON", "YOUR_CHARTBOOST_APP_SIGNATURE_AMAZON", string.Empty, string.Empty, true);
            
			AppLovin.InitializeSdk();
		}
		
		else if (platformType == PlatformType.GooglePlay)
		{
            GameObject go = null;
            if (Globals.TheSceneLoad.PrefabPlatformGooglePlay != null)
            {
                go = MonoBehaviour.Instantiate(Globals.TheSceneLoad.PrefabPlatformGooglePlay) as GameObject;
            }
            
            if (go != null)
            {    
                platformBehaviour = go.GetComponent<PlatformGooglePlayBehaviour>();
            }
            
            Prime31.Chartboost.init("YOUR_CHARTBOOST_APP_ID_GOOGLEPLAY", "YOUR_CHARTBOOST_APP_SIGNATURE_GOOGLEPLAY", string.Empty, string.Empty, true);
            
            AppLovin.InitializeSdk();
		}

		else if (platformType == PlatformType.Samsung)
		{
            GameObject go = null;
            if (Globals.TheSceneLoad.PrefabPlatformSamsung != null)
            {
                go = MonoBehaviour.Instantiate(Globals.TheSceneLoad.PrefabPlatformSamsung) as GameObject;
            }
            
            if (go != null)
            {    
                platformBehaviour = go.GetComponent<PlatformSamsungBehaviour>();
            }
		}

		else if (platformType == PlatformType.Nook)
		{
            
	        GameObject go = null;
            if (Globals.TheSceneLoad.PrefabPlatformNook != null)
            {
                go = MonoBehaviour.Instantiate(Globals.TheSceneLoad.PrefabPlatformNook) as GameObject;
            }
            
            if (go != null)
            {    
                platformBehaviour = go.GetComponent<PlatformNookBehaviour>();
            }
		}
	}

	//---------------
	
	private void InitPC()
	{
        // Each of the nine PC-group types in the constructor switch has its own branch here. All
        // follow the same instantiate-then-GetComponent pattern as InitAndroid.
        if (NorvitiaPlatform.platformType == PlatformType.MacAppStore)
		{
            GameObject go = null;
            if (Globals.TheSceneLoad.PrefabPlatformMacAppStore != null)
            {
                go = MonoBehaviour.Instantiate(Globals.TheSceneLoad.PrefabPlatformMacAppStore) as GameObject;
            }
            
            if (go != null)
            {    
                platformBehaviour = go.GetComponent<PlatformMacAppStoreBehaviour>();
            }
		}
		else if (NorvitiaPlatform.platformType == PlatformType.PC)
		{
            GameObject go = null;
            if (Globals.TheSceneLoad.PrefabPlatformPc != null)
            {
                go = MonoBehaviour.Instantiate(Globals.TheSceneLoad.PrefabPlatformPc) as GameObject;
            }
            
            if (go != null)
            {    
                platformBehaviour = go.GetComponent<PlatformPcBehaviour>();
            }
		}
        else if (NorvitiaPlatform.platformType == PlatformType.Linux)
		{
            GameObject go = null;
            if (Globals.TheSceneLoad.PrefabPlatformLinux != null)
            {
                go = MonoBehaviour.Instantiate(Globals.TheSceneLoad.PrefabPlatformLinux) as GameObject;
            }
            
            if (go != null)
            {    
                platformBehaviour = go.GetComponent<PlatformLinuxBehaviour>();
            }
		}
            
        else if (NorvitiaPlatform.platformType == PlatformType.Kongregate)
		{
            GameObject go = null;
            if (Globals.TheSceneLoad.PrefabPlatformKongregate != null)
            {
                go = MonoBehaviour.Instantiate(Globals.TheSceneLoad.PrefabPlatformKongregate) as GameObject;
            }
            
            if (go != null)
            {    
                platformBehaviour = go.GetComponent<PlatformKongregateBehaviour>();
            }
		}
            
        else if (NorvitiaPlatform.platformType == PlatformType.ChromeWebStore)
		{
            GameObject go = null;
            if (Globals.TheSceneLoad.PrefabPlatformChromeWebStore != null)
            {
                go = MonoBehaviour.Instantiate(Globals.TheSceneLoad.PrefabPlatformChromeWebStore) as GameObject;
            }
            
            if (go != null)
            {    
                platformBehaviour = go.GetComponent<PlatformChromeWebStoreBehaviour>();
            }
		}
            
        else if (NorvitiaPlatform.platformType == PlatformType.WindowsUniversal)
		{
            GameObject go = null;
            if (Globals.TheSceneLoad.PrefabPlatformWindowsUniversal != null)
            {
                go = MonoBehaviour.Instantiate(Globals.TheSceneLoad.PrefabPlatformWindowsUniversal) as GameObject;
            }
            
            if (go != null)
            {    
                platformBehaviour = go.GetComponent<PlatformWindowsUniversalBehaviour>();
            }
		}

	    else if (NorvitiaPlatform.platformType == PlatformType.Web)
	    {
	        GameObject go = null;
            if (Globals.TheSceneLoad.PrefabPlatformWeb != null)
            {
                go = MonoBehaviour.Instantiate(Globals.TheSceneLoad.PrefabPlatformWeb) as GameObject;
            }
            
            if (go != null)
            {    
                platformBehaviour = go.GetComponent<PlatformWebBehaviour>();
            }
	    }

	    else if (NorvitiaPlatform.platformType == PlatformType.CasualPortal)
	    {
	        GameObject go = null;
            if (Globals.TheSceneLoad.PrefabPlatformCasualPortal != null)
            {
                go = MonoBehaviour.Instantiate(Globals.TheSceneLoad.PrefabPlatformCasualPortal) as GameObject;
            }
            
            if (go != null)
            {    
                platformBehaviour = go.GetComponent<PlatformCasualPortalBehaviour>();
            }

	    }
	   else if (NorvitiaPlatform.platformType == PlatformType.Facebook)
       {
            GameObject go = null;
            if (Globals.TheSceneLoad.PrefabPlatformFacebook != null)
            {
                go = MonoBehaviour.Instantiate(Globals.TheSceneLoad.PrefabPlatformFacebook) as GameObject;
            }

            if (go != null)
            {
                platformBehaviour = go.GetComponent<PlatformFacebookBehaviour>();
            }

	    }
	}

	//-----------------------------------------------------------------------------

	private void InitOther()
	{
				
		// The type is checked again even though the constructor only calls this method for
		// Blackberry, so any other type reaching it creates nothing.
		if (platformType == PlatformType.Blackberry)
		{
            GameObject go = null;
            if (Globals.TheSceneLoad.PrefabPlatformBlackberry != null)
            {
                go = MonoBehaviour.Instantiate(Globals.TheSceneLoad.PrefabPlatformBlackberry) as GameObject;
            }
            
            if (go != null)
            {    
                platformBehaviour = go.GetComponent<PlatformBlackberryBehaviour>();
            }
		}	
	}	

	//---------------
       
    
    public void InitGameCenterIOS()
    {
          
    }


    public void InitGameCenterOSX()
    {

    }

	//---------------

	public void StartIAPurchase(string id)
	{
		// Assumes a behaviour was created at construction; with platformBehaviour null (iOS, None,
		// a missing prefab or a missing component) this throws NullReferenceException.
		platformBehaviour.StartIAPurchase(id);
	}

	//---------------

	public void EnablePaymentEvents()
	{        
		// Unlike the other forwarding methods, this one checks for null and swallows any exception
		// from the behaviour, so without a platform behaviour it simply does nothing.
		try
		{
			if (platformBehaviour != null)
			{
				platformBehaviour.EnableIAPEvents();
			}
		}
		catch (Exception)
		{
		}
	}
	
	
	public void DisablePaymentEvents()
	{
		// Same precondition as StartIAPurchase: platformBehaviour must be non-null.
		platformBehaviour.DisableIAPEvents();
	}

	public void RestorePurchases()
	{
		platformBehaviour.RestorePurchases();
	}

	/// <summary>
	/// Returns the base-typed behaviour, which may be null; callers needing store-specific members
	/// must cast it.
	/// </summary>
	public NorvitiaPlatformMonobehaviour GetPlatformBehaviour()
	{
		return platformBehaviour;
	}
}
