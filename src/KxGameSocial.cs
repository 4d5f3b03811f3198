/*
 * Wraps Unity's Social API for sign-in, achievements and score reporting through a lazily created
 * shared instance. Setup requests authentication, ProcessAuthentication records success in
 * signedIn, and the reporting methods return early until that flag is set.
 */
using UnityEngine;
using System;
using System.Linq;

public class KxGameSocial
{
	public const string LEADERBOARDS_ID = "grp.jpe.stars";

	// Singleton
	// --------------------------------------------
	private static KxGameSocial s_Instance = null;
	public KxGameSocial()
	{
	}

	public static KxGameSocial Instance 
	{
		get 
		{
		if (s_Instance == null) 
			s_Instance = new KxGameSocial();
		return s_Instance; 
		}
	}
	// --------------------------------------------

	bool signedIn = false;

	// Indicator whether user is signed in or not.

	private int lastSubmittedScore = 0;
	// cached score that was lastly submitted. Can be different from actual score since it is updated lazily
	// 	
	public bool HasGameCenter() 
	{
		return false;
	}
	
	public void Setup()
	{
		// Authentication is only requested when HasGameCenter is true, social use is enabled in
		// options, and the user is not already signed in.
		if (HasGameCenter() && Globals.TheOptions.UseGameSocial && !signedIn)
		{
			Social.localUser.Authenticate(ProcessAuthentication);
		}
	}

	void ProcessAuthentication(bool success)
	{
		if (success) 
		{
			signedIn = true;
			UnityEngine.Debug.Log( "KxGameSocial: Authenticated" );
		}
		else
		{
			UnityEngine.Debug.Log( "KxGameSocial: Failed to authenticate" );
		}
	}
	
	public void ReportAchievement(Goal theGoal, int percentComplete)
	{        
        // The analytics event is sent only while the goal is not yet marked obtained, and it is
        // sent before the sign-in check.
        if (!theGoal.Obtained)
        {
            SceneMain.Instance.AnalyticsLogEvent("Got Achievement", theGoal.ID);
        }

        // Gamesocial stuff
		if (!signedIn)
		{
			return;
		}

	}

	public void ReportScore()
	{
		if (!signedIn)
		{
			return;
		}
		
		else 
		{

			int currScore = Globals.TheOptions.StarsCount;
			// Unchanged star counts are skipped; lastSubmittedScore starts at 0, so a count of 0
			// is never recorded.
			if (currScore == lastSubmittedScore)
			{
				return;
			}

			lastSubmittedScore = currScore;
		}
	}


	public void ShowLeaderboardUI()
	{
		if (!signedIn) 
		{
			// Asking for the leaderboard while signed out turns game social on and retries sign-in
			// instead of showing anything.
			Globals.TheOptions.UseGameSocial = true;
			Setup();
			return;
		}
		
	}

    public bool HasBelowMountainLion()
    {
        string version = SystemInfo.operatingSystem;
        return version.Contains("Mac OS X 10.4") || version.Contains("Mac OS X 10.5") || version.Contains("Mac OS X 10.6") || version.Contains("Mac OS X 10.7");
    }
}
