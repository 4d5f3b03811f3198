/*
 * Start runs a page script that starts the Kongregate API, naming this object and its callback.
 * The callback stores the user id, name and token in static fields and marks the API ready. Star
 * stats are only submitted after that.
 */
using UnityEngine;

public class PlatformKongregateBehaviour : NorvitiaPlatformMonobehaviour {
	public static bool isKongregateReady = false;
	
	public static int userId = -1;
	public static string username = string.Empty;
	public static string gameAuthToken = string.Empty;
	
	public void Start() {
		Application.ExternalEval("if(typeof(kongregateUnitySupport) != 'undefined'){ kongregateUnitySupport.initAPI('"+gameObject.name+"','OnKongregateAPILoaded');};");
	}
	
	public void OnKongregateAPILoaded(string userInfoString) {
		isKongregateReady = true;
		// The user info is read as id|name|token; fewer parts or a non-numeric id throw here,
		// after the ready flag is already set.
		string[] userInfoParams = userInfoString.Split("|"[0]);

		userId = int.Parse(userInfoParams[0]);
		username = userInfoParams[1];
		gameAuthToken = userInfoParams[2];
	}
	
	public static void SubmitStatsStars(int theStars) {
		if (isKongregateReady) {
			Application.ExternalCall("kongregate.stats.submit", "Stars", theStars);
		}
	}
}
