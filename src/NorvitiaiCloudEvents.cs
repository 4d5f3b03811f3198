/*
 * Reacts to cloud key-value store changes only while SceneMain is loaded. The first change while
 * FirstCloudSync is set just clears that flag; later changes show a synced popup and refresh the
 * available packs. The two other handlers only log.
 */
using UnityEngine;
using System.Collections.Generic;

public class NorvitiaiCloudEvents : MonoBehaviour
{
	private void keyValueStoreDidChangeEvent( List<object> keys )
	{
	    if (Application.loadedLevelName == "SceneMain" && SceneMain.Instance != null)
	    {
	        if (Globals.TheOptions != null && Globals.TheOptions.FirstCloudSync)
	        {
                Globals.TheOptions.FirstCloudSync = false;
	        }
	        else
	        {
	            SceneMain.Instance.ThePopupMessageBehaviour.Show(Globals.TextManager.GetText("CLOUD SYNCED", string.Empty), "check", false, false, null, 3f);
	            SceneMain.Instance.ThePacksBehaviour.UpdateAvailablePacks();
	        }
	    }
	}



	private void ubiquityIdentityDidChangeEvent()
	{		
        UnityEngine.Debug.Log( "ubiquityIdentityDidChangeEvent" );
	}
	
	
	private void entitlementsMissingEvent()
	{		
        UnityEngine.Debug.Log( "entitlementsMissingEvent" );
	}
}
