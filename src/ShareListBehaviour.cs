/// <summary>
/// Main panel that offers outbound links. On show it swaps the top bar to the back menu, routes
/// back clicks to ButtonBack and clears the active swipe list. The button handlers open a web page
/// or a store page chosen by platform, and ButtonBack returns to the options panel.
/// </summary>
public class ShareListBehaviour : NorvitiaPanel
{
	public override UnityEngine.Transform GetPanelTransform()
	{
		return SceneMain.Instance.TransformPanelMainShare;
	}
	
	public override NorvitiaPanel.PANEL_TYPE GetPanelType()
	{
		return NorvitiaPanel.PANEL_TYPE.MAIN;
	}
	
	public override void OnShow()
	{
		SceneMain.Instance.TransformPanelBarBackMenu.gameObject.SetActive(true);
		SceneMain.Instance.TransformPanelBarGameMenu.gameObject.SetActive(false);
		// Reassigned on every show so that the shared back bar calls this panel's handler.
		SceneMain.Instance.OnPanelBarBackClicked = ButtonBack;
		
		tk2dUIScrollableArea.ActiveSwipeList = null;
	}
	
	private void ButtonWebsite()
	{
		UnityEngine.Application.OpenURL("http://www.puzzlestudio.example/");
	}
	
	private void ButtonMoreGames()
	{
		// When offline, only a message box is shown and no link is opened, but the analytics event
		// below is still logged.
		if (UnityEngine.Application.internetReachability == UnityEngine.NetworkReachability.NotReachable)
		{
			SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK,
					Globals.TextManager.GetText("internet unavailable"),
					Globals.TextManager.GetText("OK"));
		}
		else
		{
			// Each store platform gets its own deep link, and a platform that matches none of
			// these branches opens nothing.
			if (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.GooglePlay)
			{
				UnityEngine.Application.OpenURL("market://search?q=pub:\"Puzzle Studio Games\"");
			}
			else if (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Amazon)
			{
				UnityEngine.Application.OpenURL("amzn://apps/android?p=com.puzzlestudio.android.mahjongsolitaireepic&showAll=1");
			}
			else if (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Samsung)
			{
				UnityEngine.Application.OpenURL("samsungapps://SellerDetail/SELLER_ID");
			}
			else if (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Nook)
			{
				// Takes the current activity from the player class and hands it to a Java helper
				// that shows its page; the using blocks dispose the class and helper wrappers.
				UnityEngine.AndroidJavaObject unity;
				using (UnityEngine.AndroidJavaClass jc = new UnityEngine.AndroidJavaClass("com.unity3d.player.UnityPlayer"))
				{
					unity = jc.GetStatic<UnityEngine.AndroidJavaObject>("currentActivity");
				}
				
				using (UnityEngine.AndroidJavaObject moreGames = new UnityEngine.AndroidJavaObject("com.toystudio.moregames.MoreGames", unity))
				{
					moreGames.Call("showMoreGamesPage");
				}
			}
		}
		
		SceneMain.Instance.AnalyticsLogEvent("Tapped Share", "More Games");
	}
	
	private void ButtonFacebook()
	{
		UnityEngine.Application.OpenURL("http://www.facebook.com/puzzlestudiogames/");
	}
	
	private void ButtonNewsletter()
	{
		UnityEngine.Application.OpenURL("http://www.puzzlestudio.example/newsletter/");
	}
	
	public void ButtonBack()
	{
		// Leaves this panel by activating the options panel with an argument of -1.
		SceneMain.Instance.TheOptionsBehaviour.Activate(-1);
	}
}
