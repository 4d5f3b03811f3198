using UnityEngine;
using System.Collections;

/// <summary>
/// Reads the online feed, plain text files under OnlineOptions.feedurl, and asks for a rating.
/// options.txt holds "key=value;" entries for OnlineOptions, packs.txt "packid=mark" lines,
/// packorder.txt one shop pack id a line, recommended.txt "packid=recommended" lines and daily.txt
/// "yyyymmdd=description" lines. A file that fails to download changes nothing.
/// </summary>
public class NorvitiaNetwork : MonoBehaviour
{
	public const string FEED_OPTIONS = "options.txt";
	public const string FEED_PACKS = "packs.txt";
	public const string FEED_PACKORDER = "packorder.txt";
	public const string FEED_RECOMMENDED = "recommended.txt";
	public const string FEED_DAILY = "daily.txt";
	
	/// <summary>
	/// Finished puzzles counted before the rate box is offered.
	/// </summary>
	private const int RATE_ASK_COUNT = 3;
	
	/// <summary>
	/// Found in the scene, or made on first use when the scene has none.
	/// </summary>
	static NorvitiaNetwork s_Instance = null;
	public static NorvitiaNetwork Instance
	{
		get
		{
			if (s_Instance == null)
			{
				s_Instance = FindObjectOfType(typeof(NorvitiaNetwork)) as NorvitiaNetwork;
				if (s_Instance == null)
				{
					GameObject go = new GameObject("NorvitiaNetwork");
					s_Instance = (NorvitiaNetwork)go.AddComponent(typeof(NorvitiaNetwork));
				}
			}
			return s_Instance;
		}
	}
	
	private bool isCheckingFeed;
	
	public void CheckFeed(bool resumed)
	{
		if (isCheckingFeed)
		{
			return;
		}
		StartCoroutine(ThreadCheckFeed(resumed, false));
	}
	
	/// <summary>
	/// Reads the feed again at once and tells the player whether it could be reached.
	/// </summary>
	public void CheckCode()
	{
		if (isCheckingFeed)
		{
			return;
		}
		StartCoroutine(ThreadCheckFeed(false, true));
	}
	
	private IEnumerator ThreadCheckFeed(bool resumed, bool showResult)
	{
		isCheckingFeed = true;
		
		string[] files = new string[] { FEED_OPTIONS, FEED_PACKS, FEED_PACKORDER, FEED_RECOMMENDED, FEED_DAILY };
		string[] texts = new string[files.Length];
		string url = OnlineOptions.feedurl;
		
		for (int i = 0; i < files.Length; i++)
		{
			WWW www = new WWW(url + files[i]);
			yield return www;
			
			if (string.IsNullOrEmpty(www.error) && !string.IsNullOrEmpty(www.text))
			{
				// The pack parsers split on "\n" only.
				texts[i] = www.text.Replace("\r", string.Empty);
			}
			else
			{
				Globals.Log("Feed " + files[i] + " failed: " + www.error);
			}
		}
		
		isCheckingFeed = false;
		
		PacksBehaviour packs = SceneMain.Instance.ThePacksBehaviour;
		if (texts[0] != null)
		{
			OnlineOptions.ProcessText(texts[0]);
		}
		if (texts[1] != null)
		{
			packs.ProcessTextFilePacks(texts[1], !resumed);
		}
		if (texts[2] != null)
		{
			packs.ProcessTextFilePackOrder(texts[2]);
		}
		if (texts[1] != null || texts[2] != null)
		{
			packs.UpdateAvailablePacks();
		}
		if (texts[3] != null)
		{
			packs.ProcessTextFileRecommended(texts[3]);
		}
		if (texts[4] != null)
		{
			packs.ProcessTextFileDaily(texts[4]);
		}
		
		if (texts[0] != null)
		{
			CheckMessages();
		}
		
		if (showResult)
		{
			string message = (texts[0] != null) ? "Updated!" : Globals.TextManager.GetText("internet unavailable");
			SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, message, Globals.TextManager.GetText("OK"));
		}
	}
	
	/// <summary>
	/// A newer version number than the last one offered asks to update, and a sale message is
	/// shown once per text.
	/// </summary>
	private void CheckMessages()
	{
		bool changed = false;
		
		if (OnlineOptions.updatecheck > Globals.TheOptions.LastUpdateCheck)
		{
			Globals.TheOptions.LastUpdateCheck = OnlineOptions.updatecheck;
			changed = true;
			
			SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.YES_NO,
					"A new version of " + Globals.GAMENAME + " is available.\n\nUpdate now?",
					Globals.TextManager.GetText("Yes"),
					Globals.TextManager.GetText("No"),
					string.Empty,
					MessageBoxUpdateReply);
		}
		
		string sale = OnlineOptions.salemessage.Trim();
		if (!string.IsNullOrEmpty(sale) && sale != Globals.TheOptions.LastSaleMessage)
		{
			Globals.TheOptions.LastSaleMessage = sale;
			changed = true;
			
			SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, sale, Globals.TextManager.GetText("OK"));
		}
		
		if (changed && Globals.TheSavegame != null)
		{
			Globals.TheSavegame.Save(false);
		}
	}
	
	private void MessageBoxUpdateReply(MessageBoxBehaviour.MSGBOX_RESULT result)
	{
		if (result == MessageBoxBehaviour.MSGBOX_RESULT.CONFIRM)
		{
			Application.OpenURL(GetUrlRateReview());
		}
	}
	
	/// <summary>
	/// Counts a finished puzzle while rating is switched on online and the player has neither
	/// rated nor declined; every RATE_ASK_COUNT puzzles the rate box follows after a short wait,
	/// unless showRate is false. The rate box's buttons reset the count.
	/// </summary>
	public void AskRate(bool showRate)
	{
		if (OnlineOptions.showrating == 0 || Globals.TheOptions.DidRate || !Globals.TheOptions.RateShow)
		{
			return;
		}
		
		Globals.TheOptions.RateAskCount++;
		
		if (showRate && Globals.TheOptions.RateAskCount >= RATE_ASK_COUNT)
		{
			Invoke("InvokeAskRate", MessageBoxBehaviour.RATE_WAIT_TIME);
		}
	}
	
	private void InvokeAskRate()
	{
		SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.RATE, string.Empty, string.Empty);
	}
	
	public string GetUrlRateReview()
	{
		return "https://play.google.com/store/apps/details?id=" + Globals.ANDROIDID;
	}
	
	/// <summary>
	/// Sets the online ad switches and keeps them in the save (an empty text only re-saves); 0 stops
	/// every ad check until the feed sets them again.
	/// </summary>
	public void SetAdCheckUsage(int usage)
	{
		OnlineOptions.showad1 = usage;
		OnlineOptions.showad2 = usage;
		OnlineOptions.showad3 = usage;
		OnlineOptions.showad4 = usage;
		OnlineOptions.ProcessText(string.Empty);
	}
}
