using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;
using System.Linq;

public class SceneLoad : MonoBehaviour
{
	private const string LOGO_PATH = "/Data/Logos/";
    private const string LOGO_PATH_PREFIX = "logo-";
	private const float FADE_PHASE_1 = 1.75f;
	private const float FADE_PHASE_2 = 0.75f;
	private const float FADE_PHASE_3 = 1.5f;
    public Camera CameraGame;
    public tk2dCamera tk2dCameraGame;
	public PackDownloadManager ThePackDownloadManager;

	public GameObject PrefabPlatformAmazon;
	public GameObject PrefabPlatformSamsung;
	public GameObject PrefabPlatformGooglePlay;
	public GameObject PrefabPlatformiOS;
	public GameObject PrefabPlatformNook;
	public GameObject PrefabPlatformMacAppStore;
	public GameObject PrefabPlatformKongregate;
	public GameObject PrefabPlatformChromeWebStore;
	public GameObject PrefabPlatformBlackberry;
	public GameObject PrefabPlatformWindowsUniversal;
	public GameObject PrefabPlatformWeb;
	public GameObject PrefabPlatformCasualPortal;
	public GameObject PrefabPlatformPc;
	public GameObject PrefabPlatformFacebook;
	public GameObject PrefabPlatformLinux;

    void Awake()
    {
        //	check if game is already running!
        if(Globals.HasRunInit || Application.loadedLevelName == "SceneMain")
        {
            dontStart = true;
            return;
        }

        Globals.TheSceneLoad = this;

        //	detect screen resolution
        string settingName = "1x";
        try
        {
            if (CameraGame.pixelHeight >= 1080 && SystemInfo.maxTextureSize >= 4096)
            {
                settingName = "2x";
                Globals.Is2x = true;
            }
        }
        catch (Exception)
        {
        }

		tk2dSystem.CurrentPlatform = settingName;	
	
        Globals.SetGameResolutionScale(CameraGame, tk2dCameraGame);

        //	set puzzle only build flag
        isPortalBuild = Globals.IsPortalBuild();
        if (isPortalBuild)
        {
            ScanForLogos();
        }

        Init();
    }

    public void Init()
	{
        if (Globals.HasRunInit)
        {
            return;
        }

        Globals.HasRunInit = true;

		Globals.ThePackDownloadManager = ThePackDownloadManager;

		//	create managers
        Globals.TextManager = new TextManager();
        Globals.TextManager.Refresh();

	    Globals.ReplacePcBuildText();

        Globals.TextPuzzleManager = new TextManager();

        if (Globals.TheOptions == null)
        {
            Globals.TheOptions = new Options();
        }

        Globals.CameraGame = CameraGame;

        if (Globals.TheGoalManager == null)
        {
            Globals.TheGoalManager = new GoalManager();
        }
		
		if (Globals.ThePlatform == null)
		{
			Globals.ThePlatform = new NorvitiaPlatform();
		}
	}
	
	void StartScene()
	{
        OnHdDownloadCompleted();
    }

	void OnHdDownloadCompleted()
	{
        if (!dontStart && !isPortalBuild)
        {
            Application.LoadLevelAsync("SceneMain");
        }
        else if(isPortalBuild)
        {
            Invoke("NextLogo", 0.5f);            
        }
    }

	void OnHdDownloadError(string error)
	{		
		OnHdDownloadCompleted();
	}
	
	void Start()
	{
		StartScene();
	}

    bool dontStart = false;

    private bool isPortalBuild = false;

    public Texture blackTexture;

    public void OnGUI()
    {
        if (!isPortalBuild)
        {
            return;
        }

        if (currentLogo != null)
        {
            float width = currentLogo.width * ((float)Screen.height / (float)currentLogo.height);
            GUI.DrawTexture(new Rect((Screen.width - width) / 2f, 0f, width, Screen.height), currentLogo);
        }

        if (fadeTimer != null)
        {
            var startingColor = GUI.color;
			if (fadeTimer.currentPhase == 0)
			{
				GUI.color = new Color(0.0f, 0.0f, 0.0f, fadeTimer.GetPercentageInv());
			}
			else if (fadeTimer.currentPhase == 1)
			{
				GUI.color = new Color(0.0f, 0.0f, 0.0f, 0f);
			}
			else if (fadeTimer.currentPhase == 2)
			{
				GUI.color = new Color(0.0f, 0.0f, 0.0f, fadeTimer.GetPercentage());
			}
			
            GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height) , blackTexture);

            GUI.color = startingColor;
        }
    }

	public void Update()
	{
        if(!isPortalBuild)
        {
            return;
        }

		if (!hasResetInput)
		{
			if (Input.GetMouseButtonDown(0))
			{
				Input.ResetInputAxes();
				hasResetInput = true;
			}
		}
			
		if (fadeTimer != null)
		{
			fadeTimer.Update();

			if (Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Return))
            {				
                NextLogo();
            }

			if (fadeTimer != null && fadeTimer.IsFinished())
			{
                NextLogo();
            }
		}
	}

    private void NextLogo()
    {
        if (currentLogo != null) Destroy(currentLogo);
        if(logoList.Count == 0 || logoIndex >= logoList.Count)
        {
            fadeTimer = null;
            currentLogo = null;

            Application.LoadLevelAsync("SceneMain");
        }
        else
        {
            LogoPart part = logoList[logoIndex];
            currentLogo = new Texture2D(2, 2);
            currentLogo.LoadImage(File.ReadAllBytes(part.imageFile));
			fadeTimer = new kTimer();
			fadeTimer.Start(new float[] { FADE_PHASE_1, FADE_PHASE_2, FADE_PHASE_3 });			
            logoIndex++;
        }
    }

    List<LogoPart> logoList = new List<LogoPart>();

    void ScanForLogos()
    {
        int curIndex = 0;
        bool stopScanning = false;

        while (!stopScanning)
        {
            LogoPart part = new LogoPart();
            stopScanning = true;
            string path = String.Empty;

#if UNITY_IPHONE
        path = "/Raw";
#endif

            string imageFileBase = Application.dataPath + path + LOGO_PATH + LOGO_PATH_PREFIX + curIndex.ToString();

            if (File.Exists(imageFileBase + ".png"))
            {
                stopScanning = false;
                part.imageFile = imageFileBase + ".png";
            }
            else if (File.Exists(imageFileBase + ".jpg"))
            {
                stopScanning = false;
                part.imageFile = imageFileBase + ".jpg";
            }

            if (part.imageFile != String.Empty)
            {
                logoList.Add(part);
            }
            curIndex++;
        }
    }


	private int logoIndex = 0;
	private Texture2D currentLogo = null;
	private kTimer fadeTimer = null;
	private bool hasResetInput = false;
}

public class LogoPart
{
    public string imageFile = String.Empty;
}
