/*
 * Drives the main puzzle-pack panel. It builds the in-memory catalogue of pack groups, lays out
 * pooled list widgets for either the root view or one opened group, and switches to a game-options
 * screen before handing a chosen puzzle to the loading panel. CreatePacks fills the available and
 * shop lists; the ProcessTextFile methods then mark, reorder and recommend shop packs from
 * downloaded text, and UpdateAvailablePacks moves bought packs across. ShowList rebuilds the whole
 * view on every call: it advances the daily puzzle, regenerates the progress group from the
 * InProgress option string, and places widgets row by row through the Add methods, which share
 * currentColumn, maxColumn and NumItems. Choosing a puzzle runs ShowPuzzle, then
 * DownloadTextureMain and ButtonPlay or StartGame, and OnCompleteDownloadPackItem passes the
 * downloaded texture to the puzzle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class PacksBehaviour : NorvitiaPanel {
	// categories
	public const string ID_CUSTOM = "custom";
	public const string ID_DAILY = "daily";
	public const string ID_TUTORIAL = "tutorial";
    /// <summary>
    /// Code IDs handed to the built-in groups declared below. They are separate from the code
    /// strings given to the catalogue packs in CreatePacks.
    /// </summary>
    public const string CODEID_CUSTOM = "10";
    public const string CODEID_DAILY = "20";
    public const string CODEID_PROGRESS = "30";
    public const string CODEID_SHOP = "40";
    public const string CODEID_MANAGE = "50";
    public const string CODEID_TUTORIAL = "60";
    /// <summary>
    /// NUM_RATE is the item count of the pack added by AddRatePack. NUM_DAILY is both the modulus
    /// of the daily rotation in GetTodaysDailyItem and the number of daily slots CleanDailyPuzzles
    /// walks.
    /// </summary>
    public const int NUM_RATE = 12;
	public const int NUM_DAILY = 999;
	/// <summary>
	/// Side lengths of a square puzzle, so the piece count is the square: index 4 gives 6, which is
	/// 36 pieces. The size slider maps onto an index into one of these tables, chosen by
	/// Globals.IsTablet(). Both tables hold the same values.
	/// </summary>
	public static int[] PUZZLE_SIZE = { 2, 3, 4, 5, 6, 8, 10, 13, 16, 20 };
	public static int[] PUZZLE_SIZE_PHONE = { 2, 3, 4, 5, 6, 8, 10, 13, 16, 20 };
	/// <summary>
	/// Sprite names used for the three star indicators on the game-options screen.
	/// </summary>
	public const string STAR_ON = "star-list-on";
	public const string STAR_OFF = "star-list-off";
	/// <summary>
	/// Caps how many entries of ListFeaturedPackData AddFeaturedBar spawns. Entries past the sixth
	/// are counted but never spawned.
	/// </summary>
	public const int MAX_FEATURES = 6;

	public Transform PrefabPackGroup = null;
	public Transform PrefabPackItem = null;
	public Transform PrefabPackGroupHeader = null;
	public Transform PrefabPackPremiumGroupHeader = null;
	public Transform PrefabPackHeader = null;
	public Transform PrefabPackManageHeader = null;
	public Transform PrefabPackFeatured = null;
	public Transform PrefabPackFeaturedGroup = null;
	public Transform PrefabPackProgressHeader = null;

	/// <summary>
	/// DailyPackDataItem starts with an empty ID. UpdateDailyItem gives it today's daily ID on
	/// every ShowList, so it is one object reused across days.
	/// </summary>
	public PackDataItem CustomPackDataItem = new PackDataItem(ID_CUSTOM);
	public PackDataItem DailyPackDataItem = new PackDataItem(string.Empty);
	public PackDataItem TutorialPackDataItem = new PackDataItem(ID_TUTORIAL);

	/// <summary>
	/// Built-in groups that are not in the catalogue lists. Their GroupType is set by the
	/// Update*Group methods when the root list is built, and ShowList uses that type to decide how
	/// to lay them out.
	/// </summary>
	public PackDataGroup CustomPhotoPackDataGroup = new PackDataGroup(ID_CUSTOM, CODEID_CUSTOM, -1, string.Empty, 0, false);
	public PackDataGroup DailyPackDataGroup = new PackDataGroup(ID_DAILY, CODEID_DAILY, -1, string.Empty, 0, false);
	public PackDataGroup ProgressPackDataGroup = new PackDataGroup("progress", CODEID_PROGRESS, -1, string.Empty, 0, false);
	public PackDataGroup ShopPackDataGroup = new PackDataGroup("shop", CODEID_SHOP, -1, string.Empty, 0, false);
	public PackDataGroup ManagePackDataGroup = new PackDataGroup("manage", CODEID_MANAGE, -1, string.Empty, 0, false);
	public PackDataGroup TutorialPackDataGroup = new PackDataGroup("tutorial", CODEID_TUTORIAL, -1, string.Empty, 0, false);

	public Transform TransformListParent = null;
	public Transform TransformWaiting = null;

	/// <summary>
	/// Layout sizes in list units, where a row or header advances the running content length
	/// downward by its height. The width fields are static rather than const because ShowList
	/// overwrites them on web builds and on 1.5 aspect screens, and the new values persist for the
	/// rest of the session.
	/// </summary>
	public const float PACK_ITEM_HEIGHT = 276;
	public static float PACK_ITEM_WIDTH = 138;
	public const float PACK_GROUP_HEIGHT = 314;
	public static float PACK_GROUP_WIDTH = 138;
    public static float BAR_WIDTH = 180;
    public const float PACK_GROUP_HEADER_HEIGHT = 100;
	public const float PACK_PREMIUM_GROUP_HEADER_HEIGHT = 360;
	public const float PACK_PROGRESS_HEADER_HEIGHT = 90;
	public const float PACK_MANAGE_HEADER_HEIGHT = 84;
	public const float PACK_HEADER_HEIGHT = 42;
    public const float PACK_FEATURED_HEIGHT = 272;
    public const float PACK_FEATURED_GROUP_WIDTH = 330;
    public const float PACK_UPGRADE_HEIGHT = 110;
    public const float PACK_GUI_HEIGHT = 60;
    public const float LIST_OFFSET = 40;
    public static string CODE_IDS = "";
    public static string NUM_IDS = "";

    /// <summary>
    /// Number of tracked preview textures at which LoadTexturePreview starts evicting. It is 30 on
    /// low-memory devices and 60 elsewhere.
    /// </summary>
    public int NUM_PREVIEW_LOAD
    {
        get
        {
            return Globals.IsLowMemoryDevice() ? 30 : 60;
        }
    }
    /// <summary>
    /// Number of LoadTexturePreview calls between restarts of the asset-unloading coroutine. It is
    /// 10 on low-memory devices and 30 elsewhere.
    /// </summary>
    public int NUM_UNLOAD_LIMIT
    {
        get
        {
            return Globals.IsLowMemoryDevice() ? 10 : 30;
        }
    }
    
    public tk2dUIScrollableArea ScrollableArea = null;
	public tk2dUIScrollableArea ScrollableAreaFeatured = null;
	public tk2dUIScrollbar Scrollbar = null;
    public GameObject GoGameOptions = null;
    
    public GameObject GoPacksList = null;

	public PackDataGroup CurrentPackDataGroup = null;
	public PackDataItem CurrentPackDataItem = null;

	public Transform PrefabPackProgress;

	public tk2dSprite[] SpriteStars;
	public tk2dUIScrollbar ScrollBarSize;
	public tk2dTextMesh LabelSize;
    public tk2dTextMesh LabelMessage;
    public GameObject GoButtonCustomPhoto;
	public GameObject GoButtonCustomCamera;
    public GameObject GoSpritePreview;
    public GameObject GoPreviewShadow;
    public GameObject GoLabelAllBought;

    public Material MaterialPreview;
    public Material MaterialPackPreview;
    public Material MaterialPackShadow;

    public tk2dTextMesh LabelButtonPlay;
	public tk2dTextMesh LabelDescription;

    public ScrollHelperBehavior ScrollHelper;
    public tk2dTextMesh Label2ndStar;
	public tk2dTextMesh Label3rdStar;

    public GameObject GoMenuNewIcon;
    public tk2dTextMesh LabelMenuNewIcon;

    /// <summary>
    /// Records whether the camera button or the album button opened the image picker last.
    /// </summary>
    public bool wasPreviousCamera = false;

    public tk2dUIItem ItemCheckboxRotate;
    public BoxCollider ColliderCheckboxRotate;
    public tk2dUIToggleControl ToggleRotate;

    [NonSerialized]
    public List<SpawnedItem> SpawnedItems = new List<SpawnedItem>();
    public List<PackDataGroup> ListShopPackData = new List<PackDataGroup>();
    public List<PackDataGroup> ListAvailablePackData = new List<PackDataGroup>();
    public List<PackDataGroup> ListFeaturedPackData = new List<PackDataGroup>();
    public List<PackDataGroup> ListRecommendedPackData = new List<PackDataGroup>();
    /// <summary>
    /// Daily items rebuilt by UpdateProgressGroup for past dailies still in progress. They are kept
    /// so their textures can be dropped the next time the progress group is regenerated.
    /// </summary>
    public List<PackDataItem> ListCreatedDailyProgress = new List<PackDataItem>();
    /// <summary>
    /// Ordered record of preview loads, oldest first. LoadTexturePreview evicts from it once its
    /// count reaches NUM_PREVIEW_LOAD.
    /// </summary>
    public List<TexturePreviewLoad> ListLoadedTexturePreview = new List<TexturePreviewLoad>();
    public List<DailyCustomItem> ListDailyCustom = new List<DailyCustomItem>();

    /// <summary>
    /// Time of the last full refresh in UpdateGameOptions. Non-forced refreshes within 0.05 seconds
    /// of it are skipped.
    /// </summary>
    private float lastGameOptionsUpdate = 0;
    [NonSerialized]
	public int NumItems = 0;
    [NonSerialized]
    public bool isLoadingGame = false;
    /// <summary>
    /// Set when the main download fails or is cancelled. StartGame reads it to retry the download
    /// or to refuse to start when offline.
    /// </summary>
    private bool downloadFailedTextureMain = false;
    [NonSerialized]
	public bool progressEditMode = false;
	[NonSerialized]
	public float lastScrollPosition = 0;
	private bool rotateWaiting = false;

	[NonSerialized]
	public int previousScrollbarPosition = -1;

	[NonSerialized]
	public List<Texture2D> LoadedShadowTextures = new List<Texture2D>();
	[NonSerialized]
	public List<string> LoadedShadowTexturesNames = new List<string>();

	/// <summary>
	/// The last puzzle size and piece set whose shadow was loaded. Starting them at -1 forces the
	/// first UpdateGameOptions call to load a shadow.
	/// </summary>
	private int lastPuzzleSize = -1;
	private int lastPuzzleSet = -1;

	/// <summary>
	/// currentSizeIndex indexes the size table. currentColumn counts slots used in the current row,
	/// and maxColumn is the number of slots per row, computed in ShowList.
	/// </summary>
	private int currentSizeIndex = 0;
	private int currentColumn = -1;
	private int maxColumn = -1;
    /// <summary>
    /// Counts LoadTexturePreview calls towards NUM_UNLOAD_LIMIT.
    /// </summary>
    private int unloadCounter = 0;
    /// <summary>
    /// True until the first featured bar has been built. The first bar snaps to its first item, and
    /// later bars snap to a random one.
    /// </summary>
    private bool firstFeatureBarCreation = true;

	public override Transform GetPanelTransform()
	{
		return SceneMain.Instance.TransformPanelMainPacks;
	}

	public override PANEL_TYPE GetPanelType()
	{
        return PANEL_TYPE.MAIN;
	}

    public override bool HasAds()
    {
        return false;
    }

	#region Load/Save
	public void Start()
	{
        // Starting slider positions: 0.35 × 10 truncates to index 3 (5×5, 25 pieces) on tablets,
        // and 0.48 × 10 truncates to index 4 (6×6, 36 pieces) elsewhere.
        ScrollBarSize.Value = Globals.IsTablet() ? 0.35f : 0.48f;
        ToggleRotate.IsOn = false;
		// Puts the last refresh a second in the past so the throttle in UpdateGameOptions cannot
		// hold back the first update.
		lastGameOptionsUpdate = Time.time - 1;
		UpdateGameOptions(true);
	}

	/// <summary>
	/// Restores saved state for every available group and its items. Shop groups are loaded too,
	/// but their items are loaded only when the group reports IsBought. The checkIcloud flag is
	/// passed straight through to each Load call.
	/// </summary>
	public void Load(bool checkIcloud)
	{
		// load data
		for (int i = 0; i < ListAvailablePackData.Count; i++)
		{
			PackDataGroup pdg = ListAvailablePackData[i];
			if (pdg != null)
			{
				pdg.Load(checkIcloud);
                LoadGroup(pdg, checkIcloud);
			}
		}
        for (int i = 0; i < ListShopPackData.Count; i++)
        {
            PackDataGroup pdg = ListShopPackData[i];
            if (pdg != null)
            {
                pdg.Load(checkIcloud);
                // Items of unbought shop packs keep their unloaded state.
                if (pdg.IsBought)
                {
                    LoadGroup(pdg, checkIcloud);
                }
            }
        }
	}

    /// <summary>
    /// Loads each PackDataItem child of a group. Null children and children that are subgroups are
    /// skipped.
    /// </summary>
    public void LoadGroup(PackDataGroup pdg, bool checkIcloud)
    {
        if (pdg != null)
        {
            for (int j = 0; j < pdg.ListChildren.Count; j++)
            {
                PackDataBase pdb = pdg.ListChildren[j];
                if (pdb != null && pdb is PackDataItem)
                {
                    (pdb as PackDataItem).Load(checkIcloud);
                }
            }
        }
    }

	/// <summary>
	/// Persists the daily item and every available group together with its items. Shop groups are
	/// saved at group level only.
	/// </summary>
	public void Save()
	{
		if (DailyPackDataItem != null)
			DailyPackDataItem.Save();

		for (int i = 0; i < ListAvailablePackData.Count; i++)
		{
			PackDataGroup pdg = ListAvailablePackData[i];
			if (pdg != null)
			{
				pdg.Save();
				for (int j = 0; j < pdg.ListChildren.Count; j++)
				{
					PackDataBase pdb = pdg.ListChildren[j];
					if (pdb != null && pdb is PackDataItem)
					{
						(pdb as PackDataItem).Save();
					}
				}
			}
		}
        for (int i = 0; i < ListShopPackData.Count; i++)
        {
            PackDataGroup pdg = ListShopPackData[i];
            if (pdg != null)
            {
                pdg.Save();
            }
        }
    }
	#endregion

	#region Show/Hide
	public override void OnShow()
	{
        // Clears the tk2d active swipe list before rebuilding, so no stale swipe state carries
        // into the new widgets.
        tk2dUIScrollableArea.ActiveSwipeList = null;
		ShowList(CurrentPackDataGroup);
	}

	private void OnScroll()
	{
        ScrollHelper.FadeInScrollbar(1.5f);
    }

	public override void OnHide()
	{
		// Keeps the scroll position so the next ShowList (through OnShow) returns the list to
		// where it was.
		lastScrollPosition = Scrollbar.Value;
        SceneMain.Instance.TheGameMenuBehaviour.CheckActiveButton(SceneMain.Instance.TheGameMenuBehaviour.SpriteButtonPuzzles, this);
        SceneMain.Instance.TheGameMenuBehaviour.CheckActiveButton(SceneMain.Instance.TheGameMenuBehaviour.SpriteButtonShop, this);
        SceneMain.Instance.TransformPanelBarBackMenu.gameObject.SetActive(false);
        GoGameOptions.SetActive(false);
    }

    public override void OnHideFinished()
    {
        base.OnHideFinished();
        // Pooled widgets are released only once the hide has finished, and asset unloading follows
        // so freed preview textures can be reclaimed. Stopping the coroutine by name first keeps a
        // single instance running.
        ClearSpawnedItems();
        StopCoroutine("ThreadUnloadResources");
        StartCoroutine("ThreadUnloadResources");
    }

	#endregion

    /// <summary>
    /// Rotates through daily puzzles by whole days elapsed since a fixed reference day. With 997
    /// days elapsed, (997 + 1) % 999 = 998. With 998 days the modulus gives 0, which is replaced by
    /// 499, so index 0 is never returned.
    /// </summary>
    private int GetTodaysDailyItem()
	{
		TimeSpan timeDiff = DateTime.Now - new DateTime(2014, 12, 27);
		int todaysItem = ((int)timeDiff.TotalDays + 1) % NUM_DAILY;
		todaysItem = Mathf.Clamp(todaysItem, 0, NUM_DAILY);
		if (todaysItem == 0)
			todaysItem = 499;
		return todaysItem;
	}

    /// <summary>
    /// Looks up a scheduled custom daily by an eight-digit key: a four-digit year followed by a
    /// two-digit month and day, all zero-padded. An empty argument builds that key from the local
    /// date; anything else is trimmed and matched exactly. Returns null when no entry matches.
    /// </summary>
    public DailyCustomItem FindDailyCustomItem(string dateString)
    {
        string nowString = string.Empty;
        if (string.IsNullOrEmpty(dateString))
            nowString = DateTime.Now.Year.ToString().PadLeft(4, '0') + DateTime.Now.Month.ToString().PadLeft(2, '0') + DateTime.Now.Day.ToString().PadLeft(2, '0');
        else
            nowString = dateString.Trim();

        for (int i = 0; i < ListDailyCustom.Count; i++)
        {
            if (ListDailyCustom[i].Date == nowString)
            {
                return ListDailyCustom[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Today's daily ID is "custom-daily-" plus the date key when ListDailyCustom has an entry for
    /// today, and otherwise "daily-" plus the rotation number padded to three digits, such as
    /// daily-007. This string is the key compared against InProgress and PreviousDaily.
    /// </summary>
    private string GetTodaysDailyItemString()
    {
        string todaysDailyString = GetTodaysDailyItem().ToString().PadLeft(3, '0');
        DailyCustomItem dci = FindDailyCustomItem(string.Empty);
        if (dci != null)
        {
            todaysDailyString = "custom-daily-" + dci.Date;
        }
        else
        {
            todaysDailyString = "daily-" + GetTodaysDailyItem().ToString().PadLeft(3, '0');
        }
        return todaysDailyString;
    }

    public void UpdateCustomPhotoGroup()
    {
        CustomPhotoPackDataGroup.GroupType = PackDataGroup.GROUP_TYPE.CUSTOM_PHOTO;
    }
    public void UpdateDailyGroup()
    {
        DailyPackDataGroup.GroupType = PackDataGroup.GROUP_TYPE.DAILY;
    }
    /// <summary>
    /// The manage group lists the same group objects as ListAvailablePackData, rebuilt on each
    /// call. Clicking one of them toggles its visibility instead of opening it (see
    /// ClickedPackBase).
    /// </summary>
    public void UpdateManageGroup()
    {
        ManagePackDataGroup.GroupType = PackDataGroup.GROUP_TYPE.MANAGE;
        ManagePackDataGroup.ListChildren.Clear();

        for (int i = 0; i < ListAvailablePackData.Count; i++)
        {
            ManagePackDataGroup.ListChildren.Add(ListAvailablePackData[i]);
        }
    }
    /// <summary>
    /// Setting each shop pack's Parent to the shop group is what lets ButtonBack return from an
    /// opened shop pack to the shop list rather than to the root.
    /// </summary>
    public void UpdateShopGroup()
    {
        ShopPackDataGroup.GroupType = PackDataGroup.GROUP_TYPE.SHOP;
        ShopPackDataGroup.ListChildren.Clear();

        for (int i = 0; i < ListShopPackData.Count; i++)
        {
            ListShopPackData[i].Parent = ShopPackDataGroup;
            ShopPackDataGroup.ListChildren.Add(ListShopPackData[i]);
        }
    }

    /// <summary>
    /// Exact, case-sensitive match. A null array counts as not found.
    /// </summary>
    public bool FindItemInStrings(string[] list, string item)
    {
        if (list == null)
            return false;
        for (int i = 0; i <= list.GetUpperBound(0); i++)
        {
            if (list[i] == item)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the index of the first match, or -1 if there is none or the array is null.
    /// SetPuzzleSizeIndex relies on that -1.
    /// </summary>
    public int FindItemInInts(int[] list, int item)
    {
        if (list == null)
            return -1;
        for (int i = 0; i <= list.GetUpperBound(0); i++)
        {
            if (list[i] == item)
                return i;
        }
        return -1;
    }

    public PackDataBase FindItemInPackDataBaseList(List<PackDataBase> list, string id)
    {
        if (list == null)
            return null;
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i] != null && list[i].ID == id)
                return list[i];
        }
        return null;
    }

    public PackDataGroup FindItemInPackDataGroupList(List<PackDataGroup> list, string id)
    {
        if (list == null)
            return null;
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i] != null && list[i].ID == id)
                return list[i];
        }
        return null;
    }

    /// <summary>
    /// The shop list is searched before the available list, so when an ID exists in both, the shop
    /// entry wins.
    /// </summary>
    public PackDataGroup FindItemInAnyPackDataGroupList(string id)
    {
        for (int i = 0; i < ListShopPackData.Count; i++)
        {
            if (ListShopPackData[i] != null && ListShopPackData[i].ID == id)
                return ListShopPackData[i];
        }
        for (int i = 0; i < ListAvailablePackData.Count; i++)
        {
            if (ListAvailablePackData[i] != null && ListAvailablePackData[i].ID == id)
                return ListAvailablePackData[i];
        }
        return null;
    }

    public PackDataGroup FindItemInAnyPackDataGroupListCode(string id)
    {
        for (int i = 0; i < ListShopPackData.Count; i++)
        {
            if (ListShopPackData[i] != null && ListShopPackData[i].CodeID == id)
                return ListShopPackData[i];
        }
        for (int i = 0; i < ListAvailablePackData.Count; i++)
        {
            if (ListAvailablePackData[i] != null && ListAvailablePackData[i].CodeID == id)
                return ListAvailablePackData[i];
        }
        return null;
    }
    public PackDataGroup FindItemInAnyPackDataGroupListNumCode(int numId)
    {
        for (int i = 0; i < ListShopPackData.Count; i++)
        {
            if (ListShopPackData[i] != null && ListShopPackData[i].NumID == numId)
                return ListShopPackData[i];
        }
        for (int i = 0; i < ListAvailablePackData.Count; i++)
        {
            if (ListAvailablePackData[i] != null && ListAvailablePackData[i].NumID == numId)
                return ListAvailablePackData[i];
        }
        return null;
    }

    /// <summary>
    /// Regenerates the progress group from the pipe-separated InProgress option string. The custom
    /// photo item comes first, then dailies in the order they appear in the string, then pack items
    /// in catalogue order. The group is cleared first, so the result depends only on the current
    /// option string.
    /// </summary>
    public void UpdateProgressGroup()
    {
        ProgressPackDataGroup.GroupType = PackDataGroup.GROUP_TYPE.PROGRESS;
        ProgressPackDataGroup.ListChildren.Clear();

        // RemoveEmptyEntries drops the blank entry left after the trailing pipe, so "a|b|" splits
        // into two IDs.
        string[] inProgressItems = Globals.TheOptions.InProgress.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);

        if (FindItemInStrings(inProgressItems, ID_CUSTOM))
        {
            ProgressPackDataGroup.ListChildren.Add(CustomPackDataItem);
        }
        // Daily items rebuilt on the previous call lose their texture references before the list
        // is cleared, so nothing held by them outlives the regeneration.
        for (int j = 0; j < ListCreatedDailyProgress.Count; j++)
        {
            PackDataItem pdi = ListCreatedDailyProgress[j];
            if (pdi != null)
            {
                pdi.TextureFeatured = null;
                pdi.TextureMain = null;
                pdi.TexturePreview = null;
                pdi.TextureRecommended = null;
                pdi.DownloadedTexture = false;
            }
        }
        ListCreatedDailyProgress.Clear();
        
        for (int i = 0; i < inProgressItems.Length; i++)
        {
            // Today's daily reuses the shared DailyPackDataItem instead of creating a duplicate.
            // This is also why ShowList updates that item's ID before calling here.
            if (inProgressItems[i] == GetTodaysDailyItemString())
            {
                ProgressPackDataGroup.ListChildren.Add(DailyPackDataItem);
            }
            else
            {
                // Any other entry containing "daily-", including custom-daily IDs from earlier
                // days, gets a fresh item parented to the daily group and loaded from its save.
                if (inProgressItems[i].Contains("daily-"))
                {
                    PackDataItem pdi = new PackDataItem(inProgressItems[i]);
                    pdi.Parent = DailyPackDataGroup;
                    pdi.Load(false);
                    ListCreatedDailyProgress.Add(pdi);
                    ProgressPackDataGroup.ListChildren.Add(pdi);
                }
            }
        }
        // Only direct PackDataItem children of available groups are matched against the
        // in-progress IDs. Items of shop packs never appear here.
        for (int i = 0; i < ListAvailablePackData.Count; i++)
        {
            PackDataGroup pdg = ListAvailablePackData[i];
            if (pdg != null)
            {
                for (int j = 0; j < pdg.ListChildren.Count; j++)
                {
                    PackDataBase pdb = pdg.ListChildren[j];
                    if (pdb != null && pdb is PackDataItem && FindItemInStrings(inProgressItems, pdb.ID))
                        ProgressPackDataGroup.ListChildren.Add(pdb as PackDataItem);
                }
            }
        }
    }

    /// <summary>
    /// Unloads unused assets and, after that completes, forces a garbage collection. Every caller
    /// stops the coroutine by name before starting it, so overlapping requests collapse into one.
    /// </summary>
    IEnumerator ThreadUnloadResources()
    {
        yield return Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    /// <summary>
    /// Points the shared daily item at today's ID and reloads its saved state. It also re-parents
    /// the item to the daily group, which ClickedPackBase checks.
    /// </summary>
    public void UpdateDailyItem()
    {
        string todaysDailyString = GetTodaysDailyItemString();
        if (DailyPackDataItem != null)
        {
            DailyPackDataItem.Parent = DailyPackDataGroup;
            DailyPackDataItem.ID = todaysDailyString;
            DailyPackDataItem.Load(false);
        }
    }

	/// <summary>
	/// Rebuilds the visible list for a group, or the root view when the group is null. The order
	/// matters: the daily item and progress group are refreshed before the group is validated,
	/// because an empty progress group falls back to the root. Widgets are then spawned top to
	/// bottom while yPosition accumulates the content length.
	/// </summary>
	public void ShowList(PackDataGroup thePackDataGroup)
	{
		CurrentPackDataGroup = thePackDataGroup;
        string todaysDailyString = GetTodaysDailyItemString();

		UpdateDailyItem();
		// resets the daily when day came
		if (Globals.TheOptions.PreviousDaily != todaysDailyString)
		{
			// When the day has changed, the saves of both the previous and the new daily are
			// wiped, and the shared item's state and textures are dropped. This keeps a fresh
			// daily from inheriting leftover progress.
			ClearPackDataItemSave(Globals.TheOptions.PreviousDaily);
			ClearPackDataItemSave(todaysDailyString);
			DailyPackDataItem.Clear();
            DailyPackDataItem.TextureFeatured = null;
            DailyPackDataItem.TextureMain = null;
            DailyPackDataItem.TexturePreview = null;
            DailyPackDataItem.TextureRecommended = null;
		}
        
		// Recording today's ID here means the reset above runs at most once per new daily.
		Globals.TheOptions.PreviousDaily = todaysDailyString;

		UpdateProgressGroup();

		// An empty progress group has nothing to list, so the view falls back to the root.
		if (CurrentPackDataGroup != null && CurrentPackDataGroup.GroupType == PackDataGroup.GROUP_TYPE.PROGRESS && CurrentPackDataGroup.ListChildren.Count == 0)
			CurrentPackDataGroup = null;

		// The daily group has no list view of its own; its single item is shown on the root, so
		// the view falls back there.
		if (CurrentPackDataGroup != null && CurrentPackDataGroup.GroupType == PackDataGroup.GROUP_TYPE.DAILY)
			CurrentPackDataGroup = null;

		GoButtonCustomPhoto.SetActive(false);
		GoButtonCustomCamera.SetActive(false);
        GoSpritePreview.SetActive(true);
        GoPreviewShadow.SetActive(true);
        GoGameOptions.SetActive(false);
		GoPacksList.SetActive(true);
        GoLabelAllBought.SetActive(false);
        LabelMessage.gameObject.SetActive(false);

        // The back bar shows inside any group except the shop. The game menu bar shows at the root
        // and in the shop, so exactly one of the two is visible.
        SceneMain.Instance.TransformPanelBarBackMenu.gameObject.SetActive(CurrentPackDataGroup != null && CurrentPackDataGroup.GroupType != PackDataGroup.GROUP_TYPE.SHOP);
        SceneMain.Instance.TransformPanelBarGameMenu.gameObject.SetActive(CurrentPackDataGroup == null || (CurrentPackDataGroup != null && CurrentPackDataGroup.GroupType == PackDataGroup.GROUP_TYPE.SHOP));
        // The back bar's handler is reset to ButtonBack here, because ShowGameOptions points it at
        // ButtonMenuBack.
        SceneMain.Instance.OnPanelBarBackClicked = ButtonBack;
        ScrollableArea.StopScrolling();
        
		StopCoroutine("ThreadUnloadResources");
		StartCoroutine("ThreadUnloadResources");

        // Web builds use wider slots and a narrower side bar. The static fields stay changed for
        // every later layout.
        if (Globals.IsWeb())
        {
            PACK_GROUP_WIDTH = 153;
            PACK_ITEM_WIDTH = 153;
            BAR_WIDTH = 162;
        }
        // A screen extent of 960 by 640 gives exactly 1.5, which selects 133-unit slots and a
        // 162-unit side bar.
        if ((SceneMain.Instance.tk2dCameraGame.ScreenExtents.width / SceneMain.Instance.tk2dCameraGame.ScreenExtents.height) == 1.5f)
        {
            PACK_GROUP_WIDTH = 133;
            PACK_ITEM_WIDTH = 133;
            BAR_WIDTH = 162;
        }
        // Slots per row = (screen width − side bar) / slot pitch, truncated. For example, (1024 −
        // 180) / (138 × 2) = 3.06 gives 3 columns, and (960 − 162) / 266 gives exactly 3.
        maxColumn = (int)((SceneMain.Instance.tk2dCameraGame.ScreenExtents.width - BAR_WIDTH) / (PACK_ITEM_WIDTH * 2));

		float yPosition = 0;
		PathologicalGames.SpawnPool poolMain = PathologicalGames.PoolManager.Pools["PoolMain"];

        // The previous widgets are despawned before new ones are placed, so pooled instances are
        // reused rather than stacked.
        ClearSpawnedItems();

        // The built-in groups are refreshed only when building the root view, which is the only
        // place all of them appear together.
        if (CurrentPackDataGroup == null)
        {
            UpdateDailyGroup();
            UpdateShopGroup();
            UpdateCustomPhotoGroup();
            UpdateManageGroup();
        }

        if (CurrentPackDataGroup == null)
        {
            SceneMain.Instance.TheGameMenuBehaviour.CheckActiveButton(SceneMain.Instance.TheGameMenuBehaviour.SpriteButtonPuzzles, SceneMain.Instance.ThePacksBehaviour);
            NumItems = 0;
            int added = 0;
            currentColumn = 0;

            // Root order: header, progress group (only when non-empty), today's daily, visible
            // available packs, shop (only when it has packs), custom photo (not on web, and only
            // when custom photos are supported), and manage.
            AddPackHeader(Globals.TextManager.GetText("MY COLLECTION"), poolMain, ref yPosition, ref added, null);
            if (ProgressPackDataGroup.ListChildren.Count > 0)
            {
                AddPackGroup(ProgressPackDataGroup, poolMain, ref yPosition, ref added);
            }
            AddPackItem(DailyPackDataGroup, DailyPackDataItem, poolMain, ref yPosition, ref added);
            foreach (PackDataGroup pdg in ListAvailablePackData)
            {
                if (pdg.IsShown)
                    AddPackGroup(pdg, poolMain, ref yPosition, ref added);
            }
            if (ShopPackDataGroup.ListChildren.Count > 0)
            {
                AddPackGroup(ShopPackDataGroup, poolMain, ref yPosition, ref added);
            }
            if (!Globals.IsWeb() && !Globals.HasNotCustomPhoto())
            {
                AddPackGroup(CustomPhotoPackDataGroup, poolMain, ref yPosition, ref added);
            }
            AddPackGroup(ManagePackDataGroup, poolMain, ref yPosition, ref added);
        }
		else
		{
			// Opening a group clears its "new" state, and with it a "new" banner. UpdateNewIcon
			// then recounts the badge on the menu.
			if (CurrentPackDataGroup != null && CurrentPackDataGroup.IsNew)
			{
				CurrentPackDataGroup.IsNew = false;
				if (CurrentPackDataGroup.MarkGroup == "new")
					CurrentPackDataGroup.MarkGroup = string.Empty;
				UpdateNewIcon();
			}

			// The custom photo group has no list. It goes straight to the game-options screen with
			// empty textures and the photo and camera buttons shown.
			if (CurrentPackDataGroup.GroupType == PackDataGroup.GROUP_TYPE.CUSTOM_PHOTO)
			{
				if (CustomPackDataItem != null)
				{
					CustomPackDataItem.TextureMain = null;
					CustomPackDataItem.TexturePreview = null;
					CustomPackDataItem.DownloadedTexture = false;
				}
			
				GoButtonCustomPhoto.SetActive(true);
				GoButtonCustomCamera.SetActive(true);

				// no preview for a custom photo, at first
				GoSpritePreview.SetActive(false);
                GoPreviewShadow.SetActive(false);
				LabelMessage.text = Globals.TextManager.GetText("CHOOSE PHOTO");
				LabelMessage.maxChars = LabelMessage.text.Length;
				LabelMessage.Commit();
				LabelMessage.gameObject.SetActive(true);

				CurrentPackDataItem = CustomPackDataItem;
				ShowGameOptions();

                SceneMain.Instance.OnPanelBarBackClicked = ButtonBack;
            }
			else
			{
                // Moves this group's ID to the end of the pipe-separated most-recently-opened
                // list. The "|" on both sides keeps an ID such as "animals" from matching
                // "babyanimals|".
                Globals.TheOptions.LastOpenedPacks = ("|" + Globals.TheOptions.LastOpenedPacks).Replace("|" + CurrentPackDataGroup.ID + "|", "|").Substring(1);
                Globals.TheOptions.LastOpenedPacks = Globals.TheOptions.LastOpenedPacks + CurrentPackDataGroup.ID + "|";
                // Keeps at most 21 IDs. countOpenedGroups is the highest index, one less than the
                // count; with 23 IDs it is 22, so the two oldest entries at the front are dropped.
                string[] lastOpenedGroups = Globals.TheOptions.LastOpenedPacks.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
                int countOpenedGroups = lastOpenedGroups.GetUpperBound(0);
                if (countOpenedGroups > 20)
                {
                    for (int l = 0; l < countOpenedGroups - 20; l++)
                    {
                        Globals.TheOptions.LastOpenedPacks = ("|" + Globals.TheOptions.LastOpenedPacks).Replace("|" + lastOpenedGroups[l] + "|", "|").Substring(1);
                        // Cached preview images are deleted only for dropped groups that are still
                        // unbought shop packs. Files are named by one-based item number, such as
                        // cats-001-preview.jpg and cats-001-preview-2x.jpg.
                        PackDataGroup theOldGroup = FindItemInPackDataGroupList(ListShopPackData, lastOpenedGroups[l]);
                        if (theOldGroup != null)
                        {
                            Globals.Log("Cleaning " + theOldGroup.ID);
                            for (int j = 0; j < theOldGroup.ListChildren.Count; j++)
                            {
                                PackDownloadManager.DeleteCachedFile(PackDownloadManager.GetCachedPath(string.Format("puzzles/" + theOldGroup.ID + "/" + theOldGroup.ID + "-{0:D3}-preview.jpg", j + 1)));
                                PackDownloadManager.DeleteCachedFile(PackDownloadManager.GetCachedPath(string.Format("puzzles/" + theOldGroup.ID + "/" + theOldGroup.ID + "-{0:D3}-preview-2x.jpg", j + 1)));
                            }
                        }
                    }
                }
                
				// NumItems is preset to the child count, so names produced from it in this branch
				// carry on from that number.
				PackProgressHeader theProgressHeader = null;
				NumItems = CurrentPackDataGroup.ListChildren.Count;
				int added = 0;
				currentColumn = 0;
                yPosition = 0;

                // Unbought shop packs get a header with a buy button, and premium outside web gets
                // the larger premium header. Packs the player already has get a plain header
                // showing completion.
                if (CurrentPackDataGroup.GroupType == PackDataGroup.GROUP_TYPE.NORMAL)
                {
                    if (ListShopPackData.Contains(CurrentPackDataGroup))
                    {
                        if (!Globals.IsWeb() && CurrentPackDataGroup.ID == "premium")
                        {
                            AddPackPremiumGroupHeader(CurrentPackDataGroup, true, poolMain, ref yPosition, ref added);
                        }
                        else
                        {
                            AddPackGroupHeader(CurrentPackDataGroup, true, poolMain, ref yPosition, ref added);
                        }
                    }
                    else
                    {
                        AddPackHeader(Globals.TextManager.GetText("PACK " + CurrentPackDataGroup.ID), poolMain, ref yPosition, ref added, CurrentPackDataGroup);
                    }
                }
                if (CurrentPackDataGroup.GroupType == PackDataGroup.GROUP_TYPE.PROGRESS)
                {
                    theProgressHeader = AddPackProgressHeader(Globals.TextManager.GetText("PACK PROGRESS"), poolMain, ref yPosition, ref added);
                }
                if (CurrentPackDataGroup.GroupType == PackDataGroup.GROUP_TYPE.MANAGE)
                {
                    AddPackManageHeader(Globals.TextManager.GetText("HEADER MANAGE"), poolMain, ref yPosition, ref added);
                }
                if (CurrentPackDataGroup.GroupType == PackDataGroup.GROUP_TYPE.SHOP)
                {
                    // The "all bought" label shows only when no shop packs remain.
                    GoLabelAllBought.SetActive(ListShopPackData.Count == 0);
                    SceneMain.Instance.TheGameMenuBehaviour.CheckActiveButton(SceneMain.Instance.TheGameMenuBehaviour.SpriteButtonShop, SceneMain.Instance.ThePacksBehaviour);

                    if (Globals.IsWeb())
                    {
                        AddPackPremiumGroupHeader(SceneMain.Instance.ThePacksBehaviour.FindItemInAnyPackDataGroupList("premium"), true, poolMain, ref yPosition, ref added);
                    }
                    // The featured bar goes between the headers and the shop's own pack list.
                    AddFeaturedBar(poolMain, ref yPosition, ref added);
                    if (Application.internetReachability == NetworkReachability.NotReachable && SceneMain.Instance.TheMessageBoxBehaviour.CurrentItem == null)
                    {
                        SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, Globals.TextManager.GetText("message no internet shop"), Globals.TextManager.GetText("OK"), string.Empty, string.Empty, null);
                    }
                }
				
				// Subgroups marked "hidden" by ProcessTextFilePacks are skipped. Items are always
				// added.
				for (int i = 0; i < CurrentPackDataGroup.ListChildren.Count; i++)
				{
					PackDataBase pdb = CurrentPackDataGroup.ListChildren[i];
					if (pdb != null)
					{
						if (pdb is PackDataGroup && (pdb as PackDataGroup).MarkGroup != "hidden")
						{
							AddPackGroup(pdb as PackDataGroup, poolMain, ref yPosition, ref added);
						}
						else if (pdb is PackDataItem)
						{
							AddPackItem(CurrentPackDataGroup, pdb as PackDataItem, poolMain, ref yPosition, ref added);
						}
					}
				}
				// Edit mode is applied only after all items exist, so the header can act on the
				// spawned items.
				if (theProgressHeader != null)
					theProgressHeader.SetEditMode();
			}
		}

        // Adds 20 units of padding at the bottom of the root and shop lists.
        if (CurrentPackDataGroup == null || (CurrentPackDataGroup != null && CurrentPackDataGroup.GroupType == PackDataGroup.GROUP_TYPE.SHOP))
        {            
            yPosition += 20;
        }

		// The visible length is half the screen height, which is consistent with the layout using
		// two units per screen point (slots are placed at twice their width).
		ScrollableArea.ContentLength = yPosition;
		ScrollableArea.VisibleAreaLength = SceneMain.Instance.tk2dCameraGame.ScreenExtents.height / 2;
		ScrollableArea.UpdateScrollbarPosition();

		// Sets the scroll-wheel step to 35 units of content; for content 3500 units long that is
		// 0.01 of the scrollbar.
		Scrollbar.WITHOUT_SCROLLBAR_FIXED_SCROLL_WHEEL_PERCENT = 35f / ScrollableArea.ContentLength;
		Scrollbar.Value = lastScrollPosition;
		ScrollHelper.FadeInScrollbar();
		
		StopCoroutine("ThreadUnloadResources");
		StartCoroutine("ThreadUnloadResources");
	}

    /// <summary>
    /// Detaches each preview texture from its material before despawning, so pooled instances hold
    /// no texture reference while idle.
    /// </summary>
    public void ClearSpawnedItems()
    {
        PathologicalGames.SpawnPool poolMain = PathologicalGames.PoolManager.Pools["PoolMain"];
        for (int i = 0; i < SpawnedItems.Count; i++)
        {
            SpawnedItem si = SpawnedItems[i];
            if (si.packBase != null && si.packBase.SpritePreview != null && si.packBase.SpritePreview.material != null)
            {
                si.packBase.SpritePreview.material.mainTexture = null;
            }
            si.packBase = null;
            poolMain.Despawn(si.trans);
        }
        SpawnedItems.Clear();
    }

    /// <summary>
    /// Spawns the horizontal featured strip and fills it with up to MAX_FEATURES groups. It resets
    /// currentlyAdded and currentColumn, so the shop items below start a fresh row. With no
    /// featured packs it spawns nothing and adds no height.
    /// </summary>
    public void AddFeaturedBar(PathologicalGames.SpawnPool pool, ref float contentLength, ref int currentlyAdded)
    {
        currentlyAdded = 0;
        currentColumn = 0;
        if (ListFeaturedPackData.Count == 0)
            return;
        Transform inst = pool.Spawn(PrefabPackFeatured);
        PackFeatured script = inst.GetComponent<PackFeatured>();
        SpawnedItems.Add(new SpawnedItem(inst, null));
        script.trans.parent = TransformListParent;
        script.trans.name = "Item-" + NumItems.ToString().PadLeft(3, '0');
        script.trans.localPosition = new Vector3(0, -contentLength, 0);
        script.trans.gameObject.SetActive(true);
        
        NumItems++;
        
        contentLength = contentLength + PACK_FEATURED_HEIGHT;

        int added = 0;

        int numFeatured = 0;
        // numFeatured keeps counting past the cap, but only the first six entries are spawned.
        foreach (PackDataGroup pdg in ListFeaturedPackData)
        {
            if (numFeatured < MAX_FEATURES)
            {
                AddFeaturedGroup(script, pdg, pool, ref added);
            }
            numFeatured++;
        }
        // The strip length is the pitch times the number added; six groups give 330 × 2 × 6 =
        // 3960.
        script.ScrollableArea.ContentLength = PACK_FEATURED_GROUP_WIDTH * 2 * added;
        script.ScrollableArea.VisibleAreaLength = SceneMain.Instance.tk2dCameraGame.ScreenExtents.width - SceneMain.BAR_MENU_WIDTH;
        script.ScrollableArea.SortChildrenList();
        ScrollableAreaFeatured = script.ScrollableArea;
        // SortChildrenList must run before this check so SortedChildren reflects the groups just
        // spawned.
        if (script.ScrollableArea.SortedChildren.Count >= 1)
        {
            if (firstFeatureBarCreation)
            {
                firstFeatureBarCreation = false;
                script.ScrollableArea.SnapScrollToFirstItem();
            }
            else
            {
                script.ScrollableArea.SnapScrollToItem(UnityEngine.Random.Range(0, script.ScrollableArea.SortedChildren.Count));
            }
        }
    }
    /// <summary>
    /// Places one featured group at the next horizontal slot of the strip and links the data and
    /// widget both ways, so a later texture download can find the widget through
    /// ThePackBaseFeatured.
    /// </summary>
    public void AddFeaturedGroup(PackFeatured pf, PackDataGroup pdg, PathologicalGames.SpawnPool pool, ref int currentlyAdded)
    {
        Transform inst = pool.Spawn(PrefabPackFeaturedGroup);
        PackFeaturedGroup scripts = inst.GetComponent<PackFeaturedGroup>();
        SpawnedItems.Add(new SpawnedItem(inst, scripts));

        pdg.ThePackBaseFeatured = scripts;
        scripts.ThePackDataBase = pdg;
        scripts.ResetWaiting();
        
        // The preview material is assigned only on the first use of a pooled instance.
        // hasSetMaterial keeps a reused instance from being assigned again.
        if (scripts.SpritePreview.material == null || scripts.hasSetMaterial == false)
        {
            scripts.SpritePreview.material = MaterialPreview;
            scripts.SpritePreview.material.name = "Material-Preview-" + UnityEngine.Random.Range(0, 1000);
            scripts.hasSetMaterial = true;
        }
        
        // The picture, title and price show only once a featured texture has arrived. Until then
        // only the empty slot is visible.
        bool theActive = pdg.TextureFeatured != null;
        scripts.SpritePreview.material.mainTexture = pdg.TextureFeatured;
        scripts.SpritePreview.gameObject.SetActive(theActive);

        scripts.trans.parent = pf.TransformItems;
        scripts.trans.name = "Item-" + currentlyAdded.ToString().PadLeft(3, '0');
        // x = index × 660, so the third group (index 2) sits at 1320.
        scripts.trans.localPosition = new Vector3(currentlyAdded * PACK_FEATURED_GROUP_WIDTH * 2, 0, 0);

        pdg.FeatureHeader = Globals.TextManager.GetText("PACK " + pdg.ID);
        scripts.LabelHeader.gameObject.SetActive(theActive);
        scripts.LabelPrice.gameObject.SetActive(theActive);
        
        scripts.OnSetTexturePreview();

        scripts.trans.gameObject.SetActive(true);

        currentlyAdded = currentlyAdded + 1;
    }

    /// <summary>
    /// Header for a shop pack. It resets the row state so the first item starts a new row, and
    /// shows the buy button only when isPaid is true.
    /// </summary>
    public void AddPackGroupHeader(PackDataGroup pdg, bool isPaid, PathologicalGames.SpawnPool pool, ref float contentLength, ref int currentlyAdded)
    {
        currentlyAdded = 0;
        currentColumn = 0;

        Transform inst = pool.Spawn(PrefabPackGroupHeader);
        PackGroupHeader script = inst.GetComponent<PackGroupHeader>();
        SpawnedItems.Add(new SpawnedItem(inst, null));

        script.ThePackDataGroup = pdg;
        script.trans.parent = TransformListParent;
        script.trans.name = "Item-" + currentlyAdded.ToString().PadLeft(3, '0');
        script.trans.localPosition = new Vector3(0, -contentLength, 0);
        script.trans.gameObject.SetActive(true);

        script.LabelHeader.text = Globals.TextManager.GetText("PACK " + pdg.ID);
        script.LabelHeader.maxChars = script.LabelHeader.text.Length;
        script.LabelHeader.Commit();
        
        if (isPaid)
        {
            if (pdg.ShowPrice)
            {
                // The "#" placeholder in the localized text is replaced with the pack's price
                // string. When ShowPrice is false, a label without a price is used instead.
                script.LabelButtonBuy.text = Globals.TextManager.GetText(Globals.IsWeb() ? "UPGRADE" : "BUTTON BUY PACK").Replace("#", pdg.Price);
            }
            else
            {
                script.LabelButtonBuy.text = Globals.TextManager.GetText(Globals.IsWeb() ? "UPGRADE" : "BUY PACK");
            }
            script.LabelButtonBuy.maxChars = script.LabelButtonBuy.text.Length;
            script.LabelButtonBuy.Commit();

            script.GoButtonBuy.SetActive(true);
        }
        else
        {
            script.GoButtonBuy.SetActive(false);
        }

        contentLength = contentLength + PACK_GROUP_HEADER_HEIGHT;
    }

    /// <summary>
    /// Larger header used for the premium pack. It adds a description and always shows the price on
    /// its buy button when isPaid is true.
    /// </summary>
    public void AddPackPremiumGroupHeader(PackDataGroup pdg, bool isPaid, PathologicalGames.SpawnPool pool, ref float contentLength, ref int currentlyAdded)
    {
        currentlyAdded = 0;
        currentColumn = 0;

        Transform inst = pool.Spawn(PrefabPackPremiumGroupHeader);
        PackGroupHeader script = inst.GetComponent<PackGroupHeader>();
        SpawnedItems.Add(new SpawnedItem(inst, null));

        script.ThePackDataGroup = pdg;
        script.trans.parent = TransformListParent;
        script.trans.name = "Item-" + currentlyAdded.ToString().PadLeft(3, '0');
        script.trans.localPosition = new Vector3(0, -contentLength, 0);
        script.trans.gameObject.SetActive(true);

        script.LabelHeader.text = Globals.TextManager.GetText("HEADER " + pdg.ID);
        script.LabelHeader.maxChars = script.LabelHeader.text.Length;
        script.LabelHeader.Commit();

        // The text key is built from parts, so premium on a web build without custom-photo support
        // looks up "DESCRIPTION premium NO PHOTO WEB".
        script.LabelDescription.text = Globals.TextManager.GetText("DESCRIPTION " + pdg.ID + (Globals.HasNotCustomPhoto() ? " NO PHOTO" : string.Empty) + (Globals.IsWeb() ? " WEB" : string.Empty));
        script.LabelDescription.maxChars = script.LabelDescription.text.Length;
        script.LabelDescription.Commit();

        if (isPaid)
        {
            script.LabelButtonBuy.text = Globals.TextManager.GetText(Globals.IsWeb() ? "UPGRADE" : "BUTTON BUY PACK").Replace("#", pdg.Price);
            script.LabelButtonBuy.maxChars = script.LabelButtonBuy.text.Length;
            script.LabelButtonBuy.Commit();

            script.GoButtonBuy.SetActive(true);
        }
        else
        {
            script.GoButtonBuy.SetActive(false);
        }

        contentLength = contentLength + PACK_PREMIUM_GROUP_HEADER_HEIGHT;
    }

    /// <summary>
    /// The progress header is returned so ShowList can switch it into edit mode after the items
    /// below it exist. The delete-all button starts hidden.
    /// </summary>
    public PackProgressHeader AddPackProgressHeader(string header, PathologicalGames.SpawnPool pool, ref float contentLength, ref int currentlyAdded)
	{
        currentlyAdded = 0;
        currentColumn = 0;

        Transform inst = pool.Spawn(PrefabPackProgressHeader);
		PackProgressHeader script = inst.GetComponent<PackProgressHeader>();
		SpawnedItems.Add(new SpawnedItem(inst, null));

		script.trans.parent = TransformListParent;
		script.trans.name = "Item-" + currentlyAdded.ToString().PadLeft(3, '0');
		script.trans.localPosition = new Vector3(0, -contentLength, 0);
		script.trans.gameObject.SetActive(true);

		script.LabelHeader.text = header;
		script.LabelHeader.maxChars = script.LabelHeader.text.Length;
		script.LabelHeader.Commit();
		script.LabelButtonEdit.text = Globals.TextManager.GetText("EDIT");
        script.GoButtonDeleteAll.SetActive(false);
		contentLength = contentLength + PACK_PROGRESS_HEADER_HEIGHT;

		return script;
	}

	/// <summary>
	/// Plain section header. When a group is given, its label shows the group's completion
	/// percentage. The header counts in NumItems and resets the row state so following slots start
	/// a new row.
	/// </summary>
	public void AddPackHeader(string text, PathologicalGames.SpawnPool pool, ref float contentLength, ref int currentlyAdded, PackDataGroup pdg)
	{
		currentlyAdded = 0;
		currentColumn = 0;

		Transform inst = pool.Spawn(PrefabPackHeader);
		PackHeader script = inst.GetComponent<PackHeader>();
        SpawnedItems.Add(new SpawnedItem(inst, null));

        script.trans.parent = TransformListParent;
		script.trans.name = "Item-" + NumItems.ToString().PadLeft(3, '0');
		script.trans.localPosition = new Vector3(0, -contentLength, 0);
		script.trans.gameObject.SetActive(true);

		script.LabelHeader.text = text;
		script.LabelHeader.maxChars = text.Length;
		script.LabelHeader.Commit();

		string progressText = string.Empty;
		// Only PackDataItem children earn stars, but the divisor counts every child, three stars
		// each.
		if (pdg != null)
		{
			int progress = 0;
			for (int i = 0; i < pdg.ListChildren.Count; i++)
			{
				if (pdg.ListChildren[i] != null)
				{
					PackDataItem item = pdg.ListChildren[i] as PackDataItem;
					if (item != null)
					{
						if (item.CompletedStars[0])
							progress++;
						if (item.CompletedStars[1])
							progress++;
						if (item.CompletedStars[2])
							progress++;
					}
				}
			}
			// The star ratio is scaled by 100 into a percentage. For example, 18 stars across 12
			// items gives 18 / 36 * 100 = 50. A result below 1 leaves the progress label empty.
			progress = (int)((float)progress / (float)(pdg.ListChildren.Count * 3) * 100f);
			if (progress >= 1)
				progressText = progress.ToString() + "%";
		}
		script.LabelProgress.text = progressText;
		script.LabelProgress.maxChars = progressText.Length;
		script.LabelProgress.Commit();

		NumItems++;

		contentLength = contentLength + PACK_HEADER_HEIGHT;
	}
    /// <summary>
    /// Same layout as AddPackHeader, but it uses the manage prefab and height and shows no
    /// progress.
    /// </summary>
    public void AddPackManageHeader(string text, PathologicalGames.SpawnPool pool, ref float contentLength, ref int currentlyAdded)
    {
        currentlyAdded = 0;
        currentColumn = 0;

        Transform inst = pool.Spawn(PrefabPackManageHeader);
        PackHeader script = inst.GetComponent<PackHeader>();
        SpawnedItems.Add(new SpawnedItem(inst, null));

        script.trans.parent = TransformListParent;
        script.trans.name = "Item-" + NumItems.ToString().PadLeft(3, '0');
        script.trans.localPosition = new Vector3(0, -contentLength, 0);
        script.trans.gameObject.SetActive(true);

        script.LabelHeader.text = text;
        script.LabelHeader.maxChars = text.Length;
        script.LabelHeader.Commit();

        NumItems++;

        contentLength = contentLength + PACK_MANAGE_HEADER_HEIGHT;
    }

    /// <summary>
    /// Places one item in the current row. Before placing, it wraps to a new row once the row is
    /// full. It then binds the pooled widget to the data item, so later texture loads can reach the
    /// widget through ThePackBase.
    /// </summary>
    public void AddPackItem(PackDataGroup pdg, PackDataItem pdi, PathologicalGames.SpawnPool pool, ref float contentLength, ref int currentlyAdded)
	{
		// if end of column, start new row
        if (currentColumn >= maxColumn)
        {
            // The row's height is added when a new row starts, so the item just placed sits at the
            // top of the new row.
            contentLength = contentLength + PACK_ITEM_HEIGHT;
            currentColumn = 0;
        }

		Transform inst = pool.Spawn(PrefabPackItem);
		// Centers the row: x = 276 × column − 276 × (maxColumn − 1) / 2. With three columns that
		// gives −276, 0 and 276; with four it gives −414, −138, 138 and 414.
		float addX = PACK_ITEM_WIDTH * 2 * currentColumn - (PACK_ITEM_WIDTH * 2 * (maxColumn - 1) / 2);
		PackItem scripts = inst.GetComponent<PackItem>();
		SpawnedItems.Add(new SpawnedItem(inst, scripts));

		pdi.ThePackBase = scripts;
		scripts.ThePackDataBase = pdi;
		scripts.ResetWaiting();

		if (scripts.SpritePreview.material == null || scripts.hasSetMaterial == false)
		{
            scripts.SpritePreview.material = MaterialPreview;
			scripts.SpritePreview.material.name = "Material-Preview-" + UnityEngine.Random.Range(0, 1000);
            scripts.hasSetMaterial = true;
		}
		scripts.SpritePreview.material.mainTexture = pdi.TexturePreview;
		scripts.SpritePreview.gameObject.SetActive(pdi.TexturePreview != null);

		// is completed
		if (pdi.Completed == false || pdi.ID == "custom")
		{
			scripts.SpriteStars.gameObject.SetActive(false);
		}
		else
		{
			// No star sprite is shown unless the first star was earned.
			if (pdi.CompletedStars[0] == false && pdi.CompletedStars[1] == false)
			{
				scripts.SpriteStars.gameObject.SetActive(false);
			}
			else if (pdi.CompletedStars[0] == false && pdi.CompletedStars[1] == true)
			{
				scripts.SpriteStars.gameObject.SetActive(false);
			}
			else
			{
                // The sprite name encodes the three stars as bits; first and second earned but not
                // third gives puzzle-stars-110.
                scripts.SpriteStars.SetSprite(string.Format("puzzle-stars-{0}{1}{2}", pdi.CompletedStars[0] ? 1 : 0, pdi.CompletedStars[1] ? 1 : 0, pdi.CompletedStars[2] ? 1 : 0));
				scripts.SpriteStars.gameObject.SetActive(true);
			}
		}

		// In the progress list, each item shows its saved completion percentage, read from the
		// "s.s.<id>.progress" key with 0 as the default. The shadow text is kept identical to the
		// main text.
		if (pdg.GroupType == PackDataGroup.GROUP_TYPE.PROGRESS)
		{
			string keySave = "s.s." + pdi.ID + ".";
			scripts.TextProgress.text = Globals.TheSavegame.save.GetInt(keySave + "progress", 0, false, false, false) + "%";
			scripts.TextProgress.maxChars = scripts.TextProgress.text.Length;
			scripts.TextProgress.Commit();
			scripts.TextProgressShadow.text = scripts.TextProgress.text;
			scripts.TextProgressShadow.maxChars = scripts.TextProgress.text.Length;
			scripts.TextProgressShadow.Commit();
			scripts.TextProgress.gameObject.SetActive(true);
		}
		else
		{
			scripts.TextProgress.gameObject.SetActive(false);
		}

		scripts.GoButtonDelete.SetActive(false);

		scripts.trans.parent = TransformListParent;
		scripts.trans.name = "Item-" + currentlyAdded.ToString().PadLeft(3, '0');
		scripts.trans.localPosition = new Vector3(addX, -contentLength, 0);
		scripts.trans.gameObject.SetActive(true);

		// Outside the progress list the shared daily item carries a generic daily title instead of
		// its per-puzzle description.
		if (pdi == DailyPackDataItem && pdg.GroupType != PackDataGroup.GROUP_TYPE.PROGRESS)
		{
			scripts.LabelHeader.text = Globals.TextManager.GetText("pack daily");
			scripts.LabelHeader.maxChars = scripts.LabelHeader.text.Length;
			scripts.LabelHeader.Commit();
			scripts.LabelHeader.gameObject.SetActive(true);
		}
		else
		{
            if (Globals.PUZZLE_SHOW_DESCRIPTIONS)
            {
                scripts.LabelHeader.text = Globals.TextPuzzleManager.GetText(pdi.ID);
                scripts.LabelHeader.maxChars = scripts.LabelHeader.text.Length;
                scripts.LabelHeader.Commit();
                scripts.LabelHeader.gameObject.SetActive(true);
            }
            else
            {
                scripts.LabelHeader.gameObject.SetActive(false);
            }
		}

		currentlyAdded = currentlyAdded + 1;
		currentColumn++;
	
	}

	/// <summary>
	/// Places a group tile in the current row. It fills the tile's title and banner, applies the
	/// hidden marker through ShowHidePack, and advances both NumItems and the column.
	/// </summary>
	public void AddPackGroup(PackDataGroup pdg, PathologicalGames.SpawnPool pool, ref float contentLength, ref int currentlyAdded)
	{
		// if end of column, start new row
		if (currentColumn >= maxColumn)
		{
			contentLength = contentLength + PACK_GROUP_HEIGHT;
			currentColumn = 0;
		}

		float addX = PACK_ITEM_WIDTH * 2 * currentColumn - (PACK_ITEM_WIDTH * 2 * (maxColumn - 1) / 2);
		Transform inst = pool.Spawn(PrefabPackGroup);
		PackGroup scripts = inst.GetComponent<PackGroup>();
		SpawnedItems.Add(new SpawnedItem(inst, scripts));

		pdg.ThePackBase = scripts;
		scripts.ThePackDataBase = pdg;
        scripts.ResetWaiting();

		if (scripts.SpritePreview.material == null || scripts.hasSetMaterial == false)
		{
			scripts.SpritePreview.material = MaterialPreview;
			scripts.SpritePreview.material.name = "Material-Preview-" + UnityEngine.Random.Range(0, 1000);
            scripts.hasSetMaterial = true;
		}
		scripts.SpritePreview.material.mainTexture = pdg.TexturePreview;
		scripts.SpritePreview.gameObject.SetActive(pdg.TexturePreview != null);

		scripts.trans.parent = TransformListParent;
		scripts.trans.name = "Item-" + NumItems.ToString().PadLeft(3, '0');
		scripts.trans.localPosition = new Vector3(addX, -contentLength, 0);
		scripts.trans.gameObject.SetActive(true);

		scripts.LabelHeader.text = Globals.TextManager.GetText("PACK " + pdg.ID);
		scripts.LabelHeader.maxChars = scripts.LabelHeader.text.Length;
		scripts.LabelHeader.Commit();

        // A new group without another mark shows the "new" banner. Opening the group in ShowList
        // clears it again.
        if (pdg.IsNew && string.IsNullOrEmpty(pdg.MarkGroup))
            pdg.MarkGroup = ("new");

        if (!string.IsNullOrEmpty(pdg.MarkGroup))
        {
            scripts.LabelBanner.text = Globals.TextManager.GetText("group " + pdg.MarkGroup);
            // A sale with a percentage appends it to the banner, so a sale of 30 reads as the
            // localized sale text followed by " -30%".
            if (pdg.MarkGroup == "sale" && !string.IsNullOrEmpty(pdg.SalePercentage))
                scripts.LabelBanner.text += " -" + pdg.SalePercentage + "%";
            scripts.LabelBanner.maxChars = scripts.LabelBanner.text.Length;
            scripts.LabelBanner.Commit();
            if (pdg.MarkGroup == "hot" || pdg.MarkGroup == "popular")
                scripts.SpriteBanner.color = Color.red;
            else if (pdg.MarkGroup == "sale")
                scripts.SpriteBanner.color = Color.blue;
            else if (pdg.MarkGroup == "new")
                scripts.SpriteBanner.color = new Color(0f, 215f, 0f);
            else if (pdg.MarkGroup == "free")
                scripts.SpriteBanner.color = Color.cyan;

            scripts.GoBanner.SetActive(true);
        }
        else
        {
            scripts.GoBanner.SetActive(false);
        }
        
        ShowHidePack(scripts, pdg);

        NumItems++;
        currentlyAdded = currentlyAdded + 1;
		currentColumn++;
	}

    /// <summary>
    /// Shows the hidden marker on groups the player has hidden. In the manage view the normal
    /// banner is replaced by a red "hide" banner on hidden groups, and removed on shown ones.
    /// </summary>
    public void ShowHidePack(PackGroup pg, PackDataGroup pdg)
    {
        pg.GoSpriteHidden.SetActive(!pdg.IsShown);
        if (CurrentPackDataGroup == ManagePackDataGroup)
        {
            pg.GoBanner.SetActive(false);
            if (!pdg.IsShown)
            {
                pg.LabelBanner.text = Globals.TextManager.GetText("hide");
                pg.LabelBanner.maxChars = pg.LabelBanner.text.Length;
                pg.LabelBanner.Commit();
                pg.SpriteBanner.color = Color.red;
                pg.GoBanner.SetActive(true);
            }
        }
    }

	/// <summary>
	/// Routes a tap on any list widget. Items open the options screen (or start directly from the
	/// progress list), featured tiles and group tiles open their group, and group tiles in the
	/// manage view toggle visibility instead.
	/// </summary>
	public void ClickedPackBase(PackBase pb)
	{
		if (pb is PackItem)
		{
			if (pb.ThePackDataBase.Parent != null)
			{
				if (pb.ThePackDataBase.Parent is PackDataGroup)
				{
					PackDataGroup pdg = (pb.ThePackDataBase.Parent as PackDataGroup);
					if (pdg != null)
					{
						// Items whose parent is neither an available group nor the daily group,
						// for example items of unbought shop packs, do nothing when tapped.
						if (ListAvailablePackData.Contains(pdg) || pdg == DailyPackDataGroup)
							ShowPuzzle(pb.ThePackDataBase as PackDataItem);
					}
				}
			}
			else
			{
                // it's the custom picture item
                if (pb.ThePackDataBase == CustomPackDataItem)
                {
					ShowPuzzle(pb.ThePackDataBase as PackDataItem);
                }
            }
		}
        else if (pb is PackFeaturedGroup)
        {
            // The scroll position is zeroed so the opened group starts at the top, then restored
            // afterwards so going back returns the parent list to where it was.
            float savedScrollPosition = Scrollbar.Value;
            lastScrollPosition = 0;
            ShowList(pb.ThePackDataBase as PackDataGroup);
            lastScrollPosition = savedScrollPosition;
        }
		else if (pb is PackGroup)
		{
            PackDataGroup pdg = (pb.ThePackDataBase as PackDataGroup);
            // In the manage view a tap only flips IsShown and refreshes the tile. The folders of
            // hidden packs are deleted later by ButtonBack.
            if (CurrentPackDataGroup == ManagePackDataGroup)
            {
                PackGroup theScript = (pb as PackGroup);
                pdg.IsShown = !pdg.IsShown;
                ShowHidePack(theScript, pdg);
            }
            else
            {
                float savedScrollPosition = Scrollbar.Value;
                lastScrollPosition = 0;
                ShowList(pdg);
                lastScrollPosition = savedScrollPosition;
            }
		}
	}

	/// <summary>
	/// Selects the puzzle and starts downloading its main texture. From the progress list it goes
	/// straight to ButtonPlay; elsewhere it shows the options screen first. The daily item switches
	/// the current group to the daily group so later checks treat it as a daily.
	/// </summary>
	public void ShowPuzzle(PackDataItem pdi)
	{
        isLoadingGame = false;
		CurrentPackDataItem = pdi;
		// Stored as a whole percentage: a scroll value of 0.456 is saved as 45 and restored as
		// 0.45.
		previousScrollbarPosition = (int)(Scrollbar.Value * 100f);
		
		if (CurrentPackDataGroup != null && CurrentPackDataGroup.GroupType == PackDataGroup.GROUP_TYPE.PROGRESS)
		{
			DownloadTextureMain();
			ButtonPlay();
			return;
		}
		else
		{
			if (pdi.Parent == DailyPackDataGroup)
			{
				CurrentPackDataGroup = DailyPackDataGroup;
			}
			ShowGameOptions();
			DownloadTextureMain();
		}
	}

	/// <summary>
	/// Clears the failure flag before each attempt. Success calls OnCompleteDownloadPackItem,
	/// failure calls OnFailedDownloadTextureMain, and progress is reported to the loading panel.
	/// </summary>
	public void DownloadTextureMain()
	{
		downloadFailedTextureMain = false;
		Globals.ThePackDownloadManager.DownloadItem(CurrentPackDataItem.GetDownloadUrl(false, false), CurrentPackDataItem, false, false, false, false, false, OnCompleteDownloadPackItem, OnFailedDownloadTextureMain, SceneMain.Instance.TheLoadingGameBehaviour.UpdateDownloadStatus);
	}

    /// <summary>
    /// Hides the large preview and shows it again only when the current item already has a preview
    /// texture. In that case it also stops the waiting spinner.
    /// </summary>
    public void SetPreviewTexture()
    {
        MaterialPackPreview.mainTexture = null;
        GoSpritePreview.SetActive(false);
        GoPreviewShadow.SetActive(false);

        if (CurrentPackDataItem != null)
        {
            if (CurrentPackDataItem.TexturePreview != null)
            {
                MaterialPackPreview.mainTexture = CurrentPackDataItem.TexturePreview;
                GoSpritePreview.SetActive(true);
                GoPreviewShadow.SetActive(true);

                TransformWaiting.gameObject.SetActive(false);
                rotateWaiting = false;
            }
        }
    }

	/// <summary>
	/// Switches from the pack list to the options screen for CurrentPackDataItem. Pooled list
	/// widgets and cached shadows are released before the forced UpdateGameOptions reloads the
	/// shadow for the current size. The back bar is pointed at ButtonMenuBack.
	/// </summary>
	public void ShowGameOptions()
	{
        ClearSpawnedItems();

		// unloads to free up the last used shadow
		LoadedShadowTextures.Clear();
		LoadedShadowTexturesNames.Clear();
        
		StopCoroutine("ThreadUnloadResources");
		StartCoroutine("ThreadUnloadResources");
        
        SetPreviewTexture();
        UpdateGameOptions(true);
        
        // The star hints follow the second-star thresholds in Get2ndStar: 10×10 = 100 pieces on
        // tablets and 8×8 = 64 elsewhere.
        Label2ndStar.text = Globals.IsTablet() ? "100+" : "64+";
		Label2ndStar.Commit();
		Label3rdStar.text = (Globals.IsTablet() ? "100+" : "64+") + " &\n" + Globals.TextManager.GetText("ROTATE");
		Label3rdStar.Commit();

		if (CurrentPackDataGroup != null && CurrentPackDataGroup.GroupType != PackDataGroup.GROUP_TYPE.CUSTOM_PHOTO && CurrentPackDataItem != null)
		{
			string label = string.Empty;
            // daily description
            if (CurrentPackDataItem.ID.StartsWith("custom-daily-"))
            {
                DailyCustomItem dci = FindDailyCustomItem(CurrentPackDataItem.ID.Replace("custom-daily-", string.Empty));
                if (dci != null)
                {
                    label = dci.Description;
                }
            }
            else
            {
                label = Globals.TextPuzzleManager.GetText(CurrentPackDataItem.ID);
            }
            if (string.IsNullOrEmpty(label) == false)
			{
				LabelDescription.text = label;
				LabelDescription.maxChars = label.Length;
				LabelDescription.Commit();
				LabelDescription.gameObject.SetActive(true);
			}
			else
			{
				LabelDescription.gameObject.SetActive(false);
			}
		}
		else
		{
			LabelDescription.gameObject.SetActive(false);
		}

		GoPacksList.SetActive(false);

		GoGameOptions.SetActive(true);

        SceneMain.Instance.TransformPanelBarBackMenu.gameObject.SetActive(true);
        SceneMain.Instance.TransformPanelBarGameMenu.gameObject.SetActive(false);
        SceneMain.Instance.OnPanelBarBackClicked = ButtonMenuBack;

        // Without a preview texture the spinner runs until SetPreviewTexture or one of the failure
        // handlers stops it.
        if (CurrentPackDataGroup != null && CurrentPackDataGroup.GroupType != PackDataGroup.GROUP_TYPE.CUSTOM_PHOTO)
		{
			if (CurrentPackDataItem.TexturePreview == null)
			{
				GoSpritePreview.SetActive(false);
                GoPreviewShadow.SetActive(false);
                TransformWaiting.gameObject.SetActive(true);
				rotateWaiting = true;
			}
			else
			{
                GoSpritePreview.SetActive(true);
                GoPreviewShadow.SetActive(true);
                TransformWaiting.gameObject.SetActive(false);
				rotateWaiting = false;
			}
		}

		// The play button reads "UPGRADE" when a custom photo is chosen without the KulKar option.
		// ButtonPlay then opens the premium pack instead of starting.
		LabelButtonPlay.text = Globals.TextManager.GetText(IsCustomAndNotUpgraded() ? "UPGRADE" : "PLAY PUZZLE");
		LabelButtonPlay.maxChars = LabelButtonPlay.text.Length;
		LabelButtonPlay.Commit();
    }

    /// <summary>
    /// True only in the custom photo group while Globals.TheOptions.KulKar is false.
    /// </summary>
    public bool IsCustomAndNotUpgraded()
    {
        return CurrentPackDataGroup != null &&
            CurrentPackDataGroup.GroupType == PackDataGroup.GROUP_TYPE.CUSTOM_PHOTO &&
            !Globals.TheOptions.KulKar;
    }

	/// <summary>
	/// The first star needs a side of at least 4 (16 pieces) on every device.
	/// </summary>
	public bool Get1stStar(int numSize)
	{
		if (Globals.IsTablet())
		{
			if (numSize >= 4)
				return true;
		}
		else
		{
			if (numSize >= 4)
				return true;
		}
		return false;
	}
	/// <summary>
	/// The second star needs a side of 10 (100 pieces) on tablets or 8 (64 pieces) elsewhere.
	/// </summary>
	public bool Get2ndStar(int numSize)
	{
		if (Globals.IsTablet())
		{
			if (numSize >= 10)
				return true;
		}
		else
		{
			if (numSize >= 8)
				return true;
		}
		return false;
	}
	/// <summary>
	/// The third star needs the second star's size plus rotation turned on.
	/// </summary>
	public bool Get3rdStar(int numSize, bool rotation)
	{
		return Get2ndStar(numSize) && rotation;
	}

	/// <summary>
	/// Refreshes the size index, the stars and the piece-count label from the slider and the
	/// rotation toggle. It reloads the shadow texture only when the size or piece set changed.
	/// Unforced calls coming from slider drags are throttled to one per 0.05 seconds.
	/// </summary>
	private void UpdateGameOptions(bool force)
	{
        if (force == false && Time.time - lastGameOptionsUpdate < 0.05f)
        {
            return;
        }
		// The return value is unused; the call is made for its side effect of updating
		// currentSizeIndex from the slider.
		GetPuzzleSizeIndex();

		SpriteStars[0].SetSprite(Get1stStar(GetPuzzleSize())? STAR_ON : STAR_OFF);
        SpriteStars[1].SetSprite(Get2ndStar(GetPuzzleSize()) ? STAR_ON : STAR_OFF);
		SpriteStars[2].SetSprite(Get3rdStar(GetPuzzleSize(), ToggleRotate.IsOn) ? STAR_ON : STAR_OFF);

		LabelSize.text = Globals.TextManager.GetText("NUMBER OF PIECES", ":") + " " + (GetPuzzleSize() * GetPuzzleSize()).ToString();
        LabelSize.maxChars = LabelSize.text.Length;
		LabelSize.Commit();

        lastGameOptionsUpdate = Time.time;
        
		int selectedPuzzleSize = GetPuzzleSize();
		// Shadow loading is keyed on the size and piece-set pair, so moving the slider within the
		// same size costs nothing.
		if (lastPuzzleSize != selectedPuzzleSize || lastPuzzleSet != Globals.TheOptions.PieceSet)
		{
			lastPuzzleSize = selectedPuzzleSize;
			lastPuzzleSet = Globals.TheOptions.PieceSet;

			// has this shadow been cached?
			Texture2D loadedTexture = null;
			string shadow = string.Format("shadows/{0}-{1}x{1}-shadow" + (Globals.Is2x ? "@2x" : string.Empty) + ".png", SceneMain.Instance.GetPieceSetString(lastPuzzleSet), selectedPuzzleSize);
			
			int foundIndex = LoadedShadowTexturesNames.IndexOf(shadow);
			if (foundIndex != -1)
			{
				loadedTexture = LoadedShadowTextures[foundIndex];
			}
			else
			{
				TextAsset shadowAsset = Resources.Load(shadow, typeof(TextAsset)) as TextAsset;
				if (shadowAsset != null)
				{
					loadedTexture = new Texture2D(1, 1, TextureFormat.RGB24, false);
					loadedTexture.LoadImage(shadowAsset.bytes);
                    // The image is stored as raw bytes in a TextAsset and decoded at runtime.
                    // Apply(false, true) uploads it without mipmaps and marks it no longer
                    // readable, so the CPU-side pixel copy can be released.
                    loadedTexture.Apply(false, true);
					shadowAsset = null;
				}
                // Low-memory devices skip the cache and unload unused assets immediately after
                // each switch.
                if (!Globals.IsLowMemoryDevice())
                {
                    LoadedShadowTexturesNames.Add(shadow);
                    LoadedShadowTextures.Add(loadedTexture);
                }
			}
			
			MaterialPackShadow.mainTexture = loadedTexture;
            if (Globals.IsLowMemoryDevice())
            {
                Resources.UnloadUnusedAssets();
                System.GC.Collect();
            }
		}
	}

    /// <summary>
    /// Completion handler for the main texture. It validates the item, its texture, the puzzle and
    /// the texture size, and logs a letter A to D for each check that fails. When all pass,
    /// ownership of the texture moves to the puzzle, isLoadingGame blocks repeat hand-offs, and the
    /// loading panel is told only if it is showing.
    /// </summary>
    void OnCompleteDownloadPackItem(PackDataBase pdb)
    {
        if (isLoadingGame == true)
            return;
        if (pdb != null && pdb is PackDataItem)
        {
            CurrentPackDataItem = pdb as PackDataItem;
        }
        bool hasErr = false;
		if (CurrentPackDataItem == null)
		{
            LogFailedDownloadTextureMain("A");
            OnFailedDownloadTextureMain();
            hasErr = true;
        }
		if (CurrentPackDataItem.TextureMain == null)
		{
            LogFailedDownloadTextureMain("B");
            OnFailedDownloadTextureMain();
            hasErr = true;
        }
		if (SceneMain.Instance.ThePuzzle == null)
		{
            LogFailedDownloadTextureMain("C");
            OnFailedDownloadTextureMain();
            hasErr = true;
        }
        if (!PackDownloadManager.CheckMainTextureSize(CurrentPackDataItem.TextureMain))
        {
            LogFailedDownloadTextureMain("D");
            OnFailedDownloadTextureMain();
            hasErr = true;
        }
        if (!hasErr)
        {
            // The item's reference is cleared right after the hand-off, so the puzzle holds the
            // only reference this panel sets.
            SceneMain.Instance.ThePuzzle.TexturePuzzle = CurrentPackDataItem.TextureMain;
            CurrentPackDataItem.TextureMain = null;
            CurrentPackDataItem.DownloadedTexture = true;

            Resources.UnloadUnusedAssets();
            System.GC.Collect();

            isLoadingGame = true;
            if (SceneMain.Instance.TheLoadingGameBehaviour.PanelState == PANEL_STATE.SHOWING)
            {
                SceneMain.Instance.TheLoadingGameBehaviour.DownloadFinished();
            }
        }
    }
    public void LogFailedDownloadTextureMain(string where)
    {
        string msg = "Failed Download Texture Main - " + where;
        Globals.Log(msg);
    }

    /// <summary>
    /// Installs the picked photo as both the main and preview texture of the custom item. StartGame
    /// can then pass it on without a download.
    /// </summary>
    public void SelectedCustomTexture(Texture2D texture)
    {
        CustomPackDataItem.TextureMain = texture;
        CustomPackDataItem.TexturePreview = texture;
        CustomPackDataItem.DownloadedTexture = true;

        GoSpritePreview.SetActive(true);
        GoPreviewShadow.SetActive(true);
        LabelMessage.gameObject.SetActive(false);

        SetPreviewTexture();
    }

    /// <summary>
    /// Marks the failure so the next StartGame retries. If the loading panel is already up, it
    /// returns to this panel's options screen before showing the failure message and stopping the
    /// spinner.
    /// </summary>
    public void OnFailedDownloadTextureMain()
	{
		downloadFailedTextureMain = true;
        if (SceneMain.Instance.TheLoadingGameBehaviour.PanelState == PANEL_STATE.SHOWING)
        {
            Activate();
            SceneMain.Instance.TransformPanelBarGameMenu.SetWithCurrentZ(SceneMain.POSITION_BAR_PANEL_SHOW);
            ShowGameOptions();
        }
        GoSpritePreview.SetActive(false);
        GoPreviewShadow.SetActive(false);
        LabelMessage.text = Globals.TextManager.GetText("FAILED DOWNLOAD PUZZLE");
		LabelMessage.maxChars = LabelMessage.text.Length;
		LabelMessage.Commit();
		LabelMessage.gameObject.SetActive(true);
		TransformWaiting.gameObject.SetActive(false);
		rotateWaiting = false;
	}

    /// <summary>
    /// Treated like a failure, so the next StartGame downloads again, but without the error
    /// message.
    /// </summary>
    public void CancelDownloadTextureMain()
    {
        downloadFailedTextureMain = true;
        if (SceneMain.Instance.TheLoadingGameBehaviour.PanelState == PANEL_STATE.SHOWING)
        {
            Activate();
            ShowGameOptions();
        }
    }
    
    /// <summary>
    /// Only stops the spinner; the options screen stays without a preview.
    /// </summary>
    public void OnFailedDownloadTexturePreview()
	{
		TransformWaiting.gameObject.SetActive(false);
		rotateWaiting = false;
	}

    /// <summary>
    /// Entry point of the play button. It redirects unupgraded custom photos to the premium pack,
    /// requires a photo in the custom group, and asks whether to continue when the chosen puzzle
    /// already appears in InProgress.
    /// </summary>
    public void ButtonPlay()
	{
        if (IsCustomAndNotUpgraded())
        {
            lastScrollPosition = 0;
            ShowList(FindItemInAnyPackDataGroupList("premium"));
        }
        else
        {
            if (CurrentPackDataGroup != null &&
                CurrentPackDataGroup.GroupType == PackDataGroup.GROUP_TYPE.CUSTOM_PHOTO)
            {
                if (CurrentPackDataItem == null || (CurrentPackDataItem != null && CurrentPackDataItem.TextureMain == null))
                {
                    SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, Globals.TextManager.GetText("message choose photo"), Globals.TextManager.GetText("OK"), string.Empty, string.Empty, null);
                    return;
                }
            }
            // Matching "id|" against the raw option string detects a saved game for this puzzle.
            // The progress and custom groups skip the question.
            if (CurrentPackDataGroup != null &&
                CurrentPackDataGroup.GroupType != PackDataGroup.GROUP_TYPE.PROGRESS &&
                CurrentPackDataGroup.GroupType != PackDataGroup.GROUP_TYPE.CUSTOM_PHOTO &&
                CurrentPackDataItem != null &&
                Globals.TheOptions.InProgress.Contains(CurrentPackDataItem.ID + "|"))
            {
                SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.YES_NO, Globals.TextManager.GetText("message in progress"), Globals.TextManager.GetText("continue"), Globals.TextManager.GetText("start new"), string.Empty, MessageBoxInProgressReply);
            }
            else
            {
                StartGame();
            }
        }
    }

	/// <summary>
	/// On CONFIRM the current group becomes the progress group before StartGame, so the loader
	/// receives that group. Any other result starts with the group unchanged.
	/// </summary>
	public void MessageBoxInProgressReply(MessageBoxBehaviour.MSGBOX_RESULT result)
	{
		if (result == MessageBoxBehaviour.MSGBOX_RESULT.CONFIRM)
		{
			CurrentPackDataGroup = ProgressPackDataGroup;
		}

		StartGame();
	}

	/// <summary>
	/// Starts the puzzle. Custom photos reset their save and hand over the picked texture directly.
	/// After a failed download it refuses when offline (except for custom photos) and otherwise
	/// retries; in every case except that refusal it then opens the loading panel.
	/// </summary>
	public void StartGame()
	{
		if (CurrentPackDataGroup != null &&
			CurrentPackDataGroup.GroupType == PackDataGroup.GROUP_TYPE.CUSTOM_PHOTO)
		{
            if (CurrentPackDataItem != null)
            {
                // SetSaveInt(-1) is applied to the custom item before its texture is handed over.
                CurrentPackDataItem.SetSaveInt(-1);
            }
			OnCompleteDownloadPackItem(CurrentPackDataItem);
		}
		if (downloadFailedTextureMain == true)
		{
            if (Application.internetReachability == NetworkReachability.NotReachable && CurrentPackDataGroup != null && CurrentPackDataGroup.GroupType != PackDataGroup.GROUP_TYPE.CUSTOM_PHOTO)
            {
                SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, Globals.TextManager.GetText("message no internet puzzle download v2"), Globals.TextManager.GetText("OK"), string.Empty, string.Empty, null);
                return;
            }
            else
            {
                DownloadTextureMain();
            }
		}
		// The loading panel opens even while a retry is still downloading. The download manager
		// was given TheLoadingGameBehaviour.UpdateDownloadStatus as its progress callback, and
		// OnCompleteDownloadPackItem calls DownloadFinished once the texture arrives while that
		// panel is showing.
		StartLoadingGame();
	}
    
	/// <summary>
	/// Drops the shadow cache, clears the group's "new" state, and passes the current group and
	/// item to the puzzle before activating the loading panel.
	/// </summary>
	public void StartLoadingGame()
	{
		// clear shadow textures
		LoadedShadowTextures.Clear();
		LoadedShadowTexturesNames.Clear();

        if (CurrentPackDataGroup != null && CurrentPackDataGroup.IsNew)
        {
            CurrentPackDataGroup.IsNew = false;

            if (CurrentPackDataGroup.MarkGroup == "new")
                CurrentPackDataGroup.MarkGroup = string.Empty;

            UpdateNewIcon();
        }

        SceneMain.Instance.ThePuzzle.CurrentPackDataGroup = CurrentPackDataGroup;
		SceneMain.Instance.ThePuzzle.CurrentPackDataItem = CurrentPackDataItem;
		SceneMain.Instance.TheLoadingGameBehaviour.Activate();
	}
    
	/// <summary>
	/// Returns from the options screen to the list. The saved percentage is applied after ShowList,
	/// so it overrides the lastScrollPosition that ShowList applied.
	/// </summary>
	public void ButtonMenuBack()
	{
		GoPacksList.SetActive(true);
        GoGameOptions.SetActive(false);
        SceneMain.Instance.OnPanelBarBackClicked = ButtonBack;
        ShowList(CurrentPackDataGroup);

		// reset the scroll
		if (previousScrollbarPosition != -1)
		{
			Scrollbar.Value = previousScrollbarPosition / 100f;
			previousScrollbarPosition = -1;
		}
	}

	/// <summary>
	/// Ignored outside the custom photo group. A null current group still passes, since the check
	/// only rejects other group types.
	/// </summary>
	public void ButtonCustomPhoto()
	{
        if (CurrentPackDataGroup != null && CurrentPackDataGroup.GroupType != PackDataGroup.GROUP_TYPE.CUSTOM_PHOTO)
            return;
		wasPreviousCamera = false;
		if (SceneMain.Instance.TheNorvitiaImagePicker != null)
		{
			SceneMain.Instance.TheNorvitiaImagePicker.SelectImageAlbum();
		}
	}

    /// <summary>
    /// Resamples with bilinear filtering. incX reduces to 1 / targetWidth, and each output index
    /// maps to a column and a row; for a 4×2 target, index 5 is column 1 and row 1, sampled at u =
    /// 0.25 and v = 0.5.
    /// </summary>
    Texture2D ScaleTexture(Texture2D source, int targetWidth, int targetHeight)
    {
        Texture2D result = new Texture2D(targetWidth, targetHeight, source.format, false);
        Color[] rpixels = result.GetPixels();
        float incX = (1.0f / (float)source.width) * ((float)source.width / targetWidth);
        float incY = (1.0f / (float)source.height) * ((float)source.height / targetHeight);
        for (int px = 0; px < rpixels.Length; px++)
        {
            rpixels[px] = source.GetPixelBilinear(incX * ((float)px % targetWidth),
                incY * Mathf.Floor(px / targetWidth));
        }
        result.SetPixels(rpixels);
        result.Apply();
        return result;
    }

	/// <summary>
	/// Same guard as ButtonCustomPhoto, but opens the camera instead of the album.
	/// </summary>
	public void ButtonCustomCamera()
	{
        if (CurrentPackDataGroup != null && CurrentPackDataGroup.GroupType != PackDataGroup.GROUP_TYPE.CUSTOM_PHOTO)
            return;
		wasPreviousCamera = true;
		if (SceneMain.Instance.TheNorvitiaImagePicker != null)
		{
			SceneMain.Instance.TheNorvitiaImagePicker.SelectImageCamera();
		}
	}

	/// <summary>
	/// General back action. The custom photo screen goes back to the parent list, other options
	/// screens return to their list, the shop returns to the root by reactivating the panel, a
	/// group goes to its parent, and the root just reactivates.
	/// </summary>
	public void ButtonGoBack()
	{
		if (GoGameOptions.activeInHierarchy && CurrentPackDataGroup != null &&
			CurrentPackDataGroup.GroupType == PackDataGroup.GROUP_TYPE.CUSTOM_PHOTO)
		{
            ButtonBack();
        }
		else if (GoGameOptions.activeInHierarchy)
		{
			ButtonMenuBack();
		}
        else if (CurrentPackDataGroup != null && CurrentPackDataGroup == ShopPackDataGroup)
        {
            CurrentPackDataGroup = null;
            CurrentPackDataItem = null;
            Activate();
        }
        else if (CurrentPackDataGroup != null)
        {
            ButtonBack();
        }
        else
        {
            Activate();
        }
	}

	/// <summary>
	/// Leaves the current group for its parent or the root. Leaving the manage view deletes the
	/// folders of packs the player hid, and the custom photo textures are always dropped.
	/// </summary>
	public void ButtonBack()
	{
		progressEditMode = false;
        SceneMain.Instance.TheBuyBehaviour.StopWaiting();
        if (CurrentPackDataGroup != null && CurrentPackDataGroup == ManagePackDataGroup)
            DeleteHiddenPuzzles();

        if (CustomPackDataItem != null)
        {
            CustomPackDataItem.TextureMain = null;
            CustomPackDataItem.TexturePreview = null;
            CustomPackDataItem.DownloadedTexture = false;
        }
        if (CurrentPackDataGroup != null && CurrentPackDataGroup.Parent != null && CurrentPackDataGroup.Parent is PackDataGroup)
		{
            ShowList(CurrentPackDataGroup.Parent as PackDataGroup);
            return;
		}
        else
        {
            ShowList(null);
            return;
		}
	}
    /// <summary>
    /// Calls DeleteFolder on every available group that has IsShown switched off.
    /// </summary>
    public void DeleteHiddenPuzzles()
    {
        for (int i = 0; i < ListAvailablePackData.Count; i++)
        {
            PackDataGroup pdg = ListAvailablePackData[i];
            if (pdg != null && !pdg.IsShown)
            {
                pdg.DeleteFolder();
            }
        }
    }

    public void OnToggleRotation()
    {
        UpdateGameOptions(true);
    }
	/// <summary>
	/// Slider drags refresh only while this panel is the current main panel, and only at the
	/// throttled rate.
	/// </summary>
	public void OnScrollSize()
	{
		if (SceneMain.Instance != null && SceneMain.Instance.CurrentMainPanel == this)
		{
			UpdateGameOptions(false);
		}
	}
    /// <summary>
    /// Releasing the slider forces a final refresh, so the last position is never lost to the
    /// throttle.
    /// </summary>
    public void OnScrollSizeRelease()
    {
        if (SceneMain.Instance != null && SceneMain.Instance.CurrentMainPanel == this)
        {
            UpdateGameOptions(true);
        }
    }

    /// <summary>
    /// Out-of-range indexes are corrected before use. An index past the end becomes the last one
    /// (side 20), and a negative one, which SetPuzzleSizeIndex produces for an unknown size,
    /// becomes 3 (side 5).
    /// </summary>
    public int GetPuzzleSize()
	{
        int[] theSizes = Globals.IsTablet() ? PUZZLE_SIZE : PUZZLE_SIZE_PHONE;
        if (currentSizeIndex >= theSizes.Length)
            currentSizeIndex = theSizes.Length - 1;
		if (currentSizeIndex < 0)
			currentSizeIndex = 3;
		return theSizes[currentSizeIndex];
	}
	/// <summary>
	/// Maps the slider value onto an index by truncation. At 0.65 with ten sizes this is 6 (side
	/// 10). A value of 1.0 gives 10, which GetPuzzleSize clamps to 9.
	/// </summary>
	public int GetPuzzleSizeIndex()
	{
        currentSizeIndex = (int)(ScrollBarSize.Value * ((Globals.IsTablet() ? PUZZLE_SIZE : PUZZLE_SIZE_PHONE).Length));
        return currentSizeIndex;
	}
	/// <summary>
	/// Takes a side length, not an index. A size missing from the table stores -1, which
	/// GetPuzzleSize turns into index 3.
	/// </summary>
	public void SetPuzzleSizeIndex(int puzzleSize)
	{
        currentSizeIndex = FindItemInInts(Globals.IsTablet() ? PUZZLE_SIZE : PUZZLE_SIZE_PHONE, puzzleSize);
    }

	/// <summary>
	/// Treats a widget as near the view when its y lies within the screen extents widened by three
	/// quarters of the screen height above and below.
	/// </summary>
	public bool CheckLoadTexturePosition(Vector3 pos)
	{
        return (pos.y >= SceneMain.Instance.tk2dCameraGame.ScreenExtents.yMin - SceneMain.Instance.tk2dCameraGame.ScreenExtents.height * 0.75f
        && pos.y <= SceneMain.Instance.tk2dCameraGame.ScreenExtents.yMax + SceneMain.Instance.tk2dCameraGame.ScreenExtents.height * 0.75f);
	}
	public TexturePreviewLoad FindTexturePreviewLoadItem(PackDataBase checkPdb)
	{
		for (int i = 0; i < ListLoadedTexturePreview.Count; i++)
		{
			TexturePreviewLoad tpl = ListLoadedTexturePreview[i];
			if (tpl != null && tpl.packDataBase != null && tpl.packDataBase == checkPdb)
			{
				return tpl;
			}
		}
		return null;
	}

	/// <summary>
	/// Detaches the preview from the widget, if one is bound, and drops both the preview and
	/// featured textures from the data. It is not removed from ListLoadedTexturePreview here; the
	/// caller does that.
	/// </summary>
	public void UnloadTexturePreviewLoad(TexturePreviewLoad theTpl)
	{
		if (theTpl == null)
			return;

        if (theTpl.packDataBase.ThePackBase != null)
        {
            theTpl.packDataBase.ThePackBase.SpritePreview.gameObject.SetActive(false);
            if (theTpl.packDataBase.ThePackBase.SpritePreview.material != null)
                theTpl.packDataBase.ThePackBase.SpritePreview.material.mainTexture = null;
        }

		theTpl.packDataBase.TexturePreview = null;
        theTpl.packDataBase.TextureFeatured = null;
	}

    /// <summary>
    /// Starts an on-demand preview download for a list or featured widget. When the tracked count
    /// has reached the cap, it removes entries whose data is gone, and also the first entry whose
    /// widget is missing, inactive or off-screen; that one is unloaded and the scan stops there. So
    /// each call evicts at most one texture.
    /// </summary>
    public void LoadTexturePreview(PackDataBase packDataBase, bool isFeatured, Action onFailed)
    {
        List<TexturePreviewLoad> removeList = new List<TexturePreviewLoad>();
        if (ListLoadedTexturePreview.Count >= NUM_PREVIEW_LOAD)
        {
            for (int i = 0; i < ListLoadedTexturePreview.Count; i++)
            {
                TexturePreviewLoad tpl = ListLoadedTexturePreview[i];
                if (tpl != null)
                {
                    if (tpl.packDataBase != null)
                    {
                        bool bad = false;
                        if (tpl.packDataBase.ThePackBase != null)
                        {
                            if (tpl.packDataBase.ThePackBase.gameObject.activeInHierarchy == false || CheckLoadTexturePosition(tpl.packDataBase.ThePackBase.trans.position) == false)
                            {
                                bad = true;
                            }
                        }
                        else
                        {
                            bad = true;
                        }
                        if (bad)
                        {
                            UnloadTexturePreviewLoad(tpl);
                            removeList.Add(tpl);
                            break;
                        }
                    }
                    else
                    {
                        removeList.Add(tpl);
                    }
                }
            }
        }

        for (int i = 0; i < removeList.Count; i++)
        {
            ListLoadedTexturePreview.Remove(removeList[i]);
        }

        // Every NUM_UNLOAD_LIMIT calls, for example every 30th on a normal device, the unload
        // coroutine restarts to reclaim memory from evicted previews.
        unloadCounter++;
        if (unloadCounter >= NUM_UNLOAD_LIMIT)
        {
            unloadCounter = 0;
            StopCoroutine("ThreadUnloadResources");
            StartCoroutine("ThreadUnloadResources");
        }
        TexturePreviewLoad ntpl = new TexturePreviewLoad();
        ntpl.packDataBase = packDataBase;
        ListLoadedTexturePreview.Add(ntpl);

        // The spinner starts on whichever widget the request is for. The caller must have bound
        // that widget through the Add methods first.
        if (isFeatured)
            packDataBase.ThePackBaseFeatured.StartWaitingForTexture();
        else
            packDataBase.ThePackBase.StartWaitingForTexture();

        Globals.ThePackDownloadManager.DownloadItem(packDataBase.GetDownloadUrl(true, isFeatured), packDataBase, true, isFeatured, false, false, false, null, onFailed);
    }

    /// <summary>
    /// Adds the rate pack only after the player has rated. It goes right after the sample pack when
    /// that is available, and at the end otherwise. A pack marked new skips loading its saved
    /// state.
    /// </summary>
    public void AddRatePack(bool setIsNew)
    {
        if (Globals.TheOptions.DidRate)
        {
            int index = -1;
            PackDataGroup checkPDG = FindItemInAnyPackDataGroupList("sample");
            if (checkPDG != null)
            {
                index = ListAvailablePackData.IndexOf(checkPDG);
            }

            PackDataGroup pdg = new PackDataGroup("rate", "sm", -1, "FREE", NUM_RATE, setIsNew);
            if (index != -1)
            {
                ListAvailablePackData.Insert(index + 1, pdg);
            }
            else
            {
                ListAvailablePackData.Add(pdg);
            }

            if (!setIsNew)
            {
                pdg.Load(false);
                LoadGroup(pdg, false);
            }
        }
    }
    
	/// <summary>
	/// Rebuilds both catalogue lists from scratch. The shop order here holds until
	/// ProcessTextFilePackOrder replaces it, and bought packs are moved out later by
	/// UpdateAvailablePacks.
	/// </summary>
	public void CreatePacks()
	{
		#region Packs Available for All
		ListAvailablePackData.Clear();
		ListAvailablePackData.Add(new PackDataGroup("sample", "sa", -1, "FREE", 12, false));
		ListAvailablePackData.Add(new PackDataGroup("greatnature", "gn", -1, "FREE", 12, false));
		ListAvailablePackData.Add(new PackDataGroup("inspiration", "in", -1, "FREE", 12, false));
		ListAvailablePackData.Add(new PackDataGroup("desert", "de", -1, "FREE", 12, false));
		ListAvailablePackData.Add(new PackDataGroup("variety", "vr", -1, "FREE", 18, false));
        ListAvailablePackData.Add(new PackDataGroup("urbancity", "uc", -1, "FREE", 12, false));

        ListAvailablePackData.Add(new PackDataGroup("airballoon", "ab", -1, "FREE", 6, false));
        ListAvailablePackData.Add(new PackDataGroup("lighthouses", "lh", -1, "FREE", 6, false));
        ListAvailablePackData.Add(new PackDataGroup("windmills", "wm", -1, "FREE", 6, false));
        ListAvailablePackData.Add(new PackDataGroup("wildwest", "ww", -1, "FREE", 6, false));

        ListAvailablePackData.Add(new PackDataGroup("flagsafrica", "ff", -1, "FREE", 54, false));
        ListAvailablePackData.Add(new PackDataGroup("flagsamericas", "fm", -1, "FREE", 35, false));
        ListAvailablePackData.Add(new PackDataGroup("flagsasia", "fs", -1, "FREE", 43, false));
        ListAvailablePackData.Add(new PackDataGroup("flagseurope", "fe", -1, "FREE", 49, false));
        ListAvailablePackData.Add(new PackDataGroup("flagsoceania", "fo", -1, "FREE", 14, false));
		#endregion

		#region Packs
		ListShopPackData.Clear();
        ListShopPackData.Add(new PackDataGroup("premium", "pm", 1, "$2.99", 42, false));
        
        ListShopPackData.Add(new PackDataGroup("fruit2", "ft", 92, "$2.99", 36, true));
        ListShopPackData.Add(new PackDataGroup("summer2", "sc", 91, "$2.99", 36, true));
        ListShopPackData.Add(new PackDataGroup("spring2", "sg", 90, "$2.99", 36, true));
        ListShopPackData.Add(new PackDataGroup("autumn2", "at", 89, "$2.99", 36, true));
        ListShopPackData.Add(new PackDataGroup("sweets2", "ss", 88, "$2.99", 36, true));
        ListShopPackData.Add(new PackDataGroup("winter2", "wn", 87, "$2.99", 36, true));
        ListShopPackData.Add(new PackDataGroup("paradise", "pr", 86, "$2.99", 36, true));
        ListShopPackData.Add(new PackDataGroup("mist", "mi", 85, "$2.99", 36, true));

        ListShopPackData.Add(new PackDataGroup("cats2", "ct", 84, "$2.99", 36, true));
        ListShopPackData.Add(new PackDataGroup("dogs2", "dg", 83, "$2.99", 36, true));
        ListShopPackData.Add(new PackDataGroup("birds2", "bd", 82, "$2.99", 36, true));
        ListShopPackData.Add(new PackDataGroup("flowers2", "fw", 81, "$2.99", 36, true));
        ListShopPackData.Add(new PackDataGroup("wildlife", "wl", 80, "$2.99", 36, true));

        ListShopPackData.Add(new PackDataGroup("norway", "nw", 79, "$2.99", 36, true));
        ListShopPackData.Add(new PackDataGroup("travel", "tv", 78, "$2.99", 36, true));
        ListShopPackData.Add(new PackDataGroup("jungle", "ju", 77, "$2.99", 36, true));
        ListShopPackData.Add(new PackDataGroup("lakes", "lk", 76, "$2.99", 36, true));
        ListShopPackData.Add(new PackDataGroup("mountains", "mn", 75, "$2.99", 36, true));

        ListShopPackData.Add(new PackDataGroup("india", "id", 74, "$2.99", 36, true));
        ListShopPackData.Add(new PackDataGroup("citylife", "cf", 73, "$2.99", 36, true));
        ListShopPackData.Add(new PackDataGroup("japan", "jp", 72, "$2.99", 36, true));
        ListShopPackData.Add(new PackDataGroup("china", "ci", 71, "$2.99", 36, true));
        ListShopPackData.Add(new PackDataGroup("stilllife", "sb", 70, "$2.99", 36, true));
        
        ListShopPackData.Add(new PackDataGroup("famouspaintings2", "fi", 69, "$2.99", 36, true));
        ListShopPackData.Add(new PackDataGroup("majestic2", "mt", 68, "$2.99", 36, true));
        ListShopPackData.Add(new PackDataGroup("usa3", "ua", 67, "$2.99", 36, true));
        ListShopPackData.Add(new PackDataGroup("gardening", "gd", 66, "$2.99", 36, true));
        ListShopPackData.Add(new PackDataGroup("brazil", "br", 65, "$2.99", 36, true));
        
        ListShopPackData.Add(new PackDataGroup("animals2", "ai", 64, "$2.99", 36, true));
        ListShopPackData.Add(new PackDataGroup("babyanimals", "ba", 63, "$2.99", 36, true));
        ListShopPackData.Add(new PackDataGroup("sunsets", "se", 62, "$2.99", 36, true));
        ListShopPackData.Add(new PackDataGroup("food", "fd", 61, "$2.99", 36, true));
        ListShopPackData.Add(new PackDataGroup("pets", "pe", 60, "$2.99", 36, true));

        ListShopPackData.Add(new PackDataGroup("horses", "ho", 59, "$2.99", 36, true));
        ListShopPackData.Add(new PackDataGroup("kids2", "kd", 58, "$2.99", 36, true));
        ListShopPackData.Add(new PackDataGroup("easter", "ea", 57, "$2.99", 36, true));
        ListShopPackData.Add(new PackDataGroup("colors2", "cl", 56, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("safari", "sf", 55, "$2.99", 36, false));
        
        ListShopPackData.Add(new PackDataGroup("technology", "tn", 54, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("sealife", "sl", 53, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("cuteanimals", "cu", 52, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("iceland", "ic", 51, "$2.99", 36, false));

        ListShopPackData.Add(new PackDataGroup("sports", "so", 50, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("worldheritagesites", "wh", 49, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("spring", "sr", 48, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("halloween", "hw", 47, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("majestic", "mj", 46, "$2.99", 36, false));
        
        ListShopPackData.Add(new PackDataGroup("adventure", "ad", 45, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("colors", "co", 44, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("cats", "ca", 43, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("dogs", "do", 42, "$2.99", 36, false));

        ListShopPackData.Add(new PackDataGroup("sweets", "sw", 41, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("animals", "an", 40, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("famouspaintings", "fp", 39, "$2.99", 36, false));

        ListShopPackData.Add(new PackDataGroup("birds", "bi", 38, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("flowers", "fl", 37, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("winter", "wi", 36, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("asia", "as", 35, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("usanorth", "un", 34, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("usasouth", "us", 33, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("tropical", "tp", 32, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("summer", "su", 31, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("farming", "fa", 30, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("alaska", "al", 29, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("autumn", "au", 28, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("vintage", "vt", 27, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("cathedrals", "cd", 26, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("powernature", "pn", 25, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("worldwonders", "wo", 24, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("fruit", "fu", 23, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("kids", "ki", 22, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("beaches", "be", 21, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("sailing", "si", 20, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("ancient", "ac", 19, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("music", "mu", 18, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("space", "sp", 17, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("trains", "tr", 16, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("france", "fr", 15, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("germany", "ge", 14, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("castles", "cs", 13, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("england", "el", 12, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("canada", "cn", 11, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("australia", "aa", 10, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("italy", "it", 9, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("russia", "ru", 8, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("spain", "sn", 7, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("greece", "gr", 6, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("africa", "af", 5, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("antiquities", "aq", 4, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("christmas", "ch", 3, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("paintings", "pa", 2, "$2.99", 36, false));
        #endregion
    }
    /// <summary>
    /// Deletes cached images for every daily slot from 1 to 999, except today's and any whose
    /// "daily-NNN|" token appears in InProgress. Each slot has four files: normal and 2x, full size
    /// and preview.
    /// </summary>
    public void CleanDailyPuzzles()
    {
        int todaysItemInt = GetTodaysDailyItem();
        for (int i = 0; i < NUM_DAILY; i++)
        {
            if (i + 1 == todaysItemInt)
                continue;
            string checkTerminate = "daily-" + (i + 1).ToString().PadLeft(3, '0') + "|";
            if (Globals.TheOptions.InProgress.Contains(checkTerminate))
            {
                continue;
            }
            PackDownloadManager.DeleteCachedFile(PackDownloadManager.GetCachedPath(string.Format("puzzles/daily/daily-{0:D3}.jpg", i + 1)));
            PackDownloadManager.DeleteCachedFile(PackDownloadManager.GetCachedPath(string.Format("puzzles/daily/daily-{0:D3}-preview.jpg", i + 1)));
            PackDownloadManager.DeleteCachedFile(PackDownloadManager.GetCachedPath(string.Format("puzzles/daily/daily-{0:D3}-2x.jpg", i + 1)));
            PackDownloadManager.DeleteCachedFile(PackDownloadManager.GetCachedPath(string.Format("puzzles/daily/daily-{0:D3}-preview-2x.jpg", i + 1)));
        }
    }

    /// <summary>
    /// Clears the puzzle and save of the daily item and of every item in available groups. Shop
    /// packs are left alone.
    /// </summary>
    public void ClearPuzzles()
	{
		if (DailyPackDataItem != null)
		{
            DailyPackDataItem.ClearPuzzle();
			DailyPackDataItem.ClearSave();
		}
		
		for (int i = 0; i < ListAvailablePackData.Count; i++)
		{
			PackDataGroup pdg = ListAvailablePackData[i];
			if (pdg != null)
			{
				for (int j = 0; j < pdg.ListChildren.Count; j++)
				{
					PackDataBase pdb = pdg.ListChildren[j];
					if (pdb != null && pdb is PackDataItem)
					{
						PackDataItem pdi = pdb as PackDataItem;
						if (pdi != null)
						{
							pdi.ClearPuzzle();
							pdi.ClearSave();
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Applies "id=tag" lines to shop packs. All marks and the featured list are reset first, so a
	/// pack not listed loses its banner. Tags are matched case-insensitively; IDs must match
	/// exactly, and packs no longer in the shop list are ignored.
	/// </summary>
	public void ProcessTextFilePacks(string text, bool isStartupCheck)
	{
		if (string.IsNullOrEmpty(text))
			return;
		string[] lines = text.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
        ListFeaturedPackData.Clear();
        RemoveShopMarkGroup();
		for (int i = 0; i <= lines.GetUpperBound(0); i++)
		{
			string[] parts = lines[i].Split(new string[] { "=" }, StringSplitOptions.RemoveEmptyEntries);

			if (parts.GetUpperBound(0) >= 1)
			{
				PackDataGroup pdg = FindItemInPackDataGroupList(ListShopPackData, parts[0]);
				if (pdg != null)
				{
                    // A featured tag also sets IsFeatured; the Contains check keeps a pack listed
                    // twice from appearing twice in the strip.
                    if (parts[1].ToLower() == "featured" || parts[1].ToLower() == "featured2")
                    {
                        pdg.IsFeatured = true;
                        if (!ListFeaturedPackData.Contains(pdg))
                        {
                            ListFeaturedPackData.Add(pdg);
                        }
                    }
                    if (parts[1].ToLower() == "hot" || parts[1].ToLower() == "popular")
                    {
                        pdg.MarkGroup = "hot";
                    }
                    if (parts[1].ToLower() == "sale")
                    {
                        pdg.MarkGroup = "sale";
                    }
                    if (parts[1].ToLower() == "new")
                    {
                        pdg.MarkGroup = "new";
                    }
                    if (parts[1].ToLower() == "hidden")
                    {
                        pdg.MarkGroup = "hidden";
                    }
                    // "sale2,30" gives a sale banner with percentage 30. When this is not the
                    // startup check and the pack had no percentage before, ShowPrice is turned
                    // off.
                    if (parts[1].ToLower().Contains("sale2"))
                    {
                        string[] parts2 = parts[1].Split(new string[] { "," }, StringSplitOptions.None);
                        pdg.MarkGroup = "sale";
                        if (parts2 != null && parts2.GetUpperBound(0) >= 1)
                        {
                            // are not doing initial check and sale does not already exist?
                            // then this is "new" sale pack!
                            if (!isStartupCheck && string.IsNullOrEmpty(pdg.SalePercentage))
                            {
                                pdg.ShowPrice = false;
                            }
                            pdg.SalePercentage = parts2[1];
                        }
                    }
                }
			}
		}

        // string was not specifying "sale" even though it's there, "old sale"
        RemoveOldShopMarkGroup();
    }

    /// <summary>
    /// Reorders the shop by a list of IDs, one per line, trimmed and lower-cased. Packs not listed
    /// keep their previous relative order after the listed ones: [a, b, c, d] with lines "c" and
    /// "a" becomes [c, a, b, d].
    /// </summary>
    public void ProcessTextFilePackOrder(string text)
    {
        if (string.IsNullOrEmpty(text))
            return;

        string[] lines = text.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
        List<PackDataGroup> newOrder = new List<PackDataGroup>();
        List<PackDataGroup> oldOrder = new List<PackDataGroup>(ListShopPackData);
        for (int i = 0; i <= lines.GetUpperBound(0); i++)
        {
            PackDataGroup findItem = FindItemInPackDataGroupList(ListShopPackData, lines[i].Trim().ToLower());
            if (findItem != null)
            {
                newOrder.Add(findItem);
                oldOrder.Remove(findItem);
            }
        }

        // if not found in new order list, put them after the other packs
        for (int i = 0; i < oldOrder.Count; i++)
        {
            if (!newOrder.Contains(oldOrder[i]))
                newOrder.Add(oldOrder[i]);
        }

        // The list is replaced only when the new order holds at least one pack.
        if (newOrder == null || newOrder.Count == 0)
            return;

        ListShopPackData = newOrder;
    }

    /// <summary>
    /// Collects unbought shop packs tagged "recommended" into ListRecommendedPackData, in the
    /// file's order, then lets the finished menu prepare its next recommendation.
    /// </summary>
    public void ProcessTextFileRecommended(string text)
    {
        if (string.IsNullOrEmpty(text))
            return;
        string[] lines = text.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);

        ListRecommendedPackData.Clear();
        for (int i = 0; i <= lines.GetUpperBound(0); i++)
        {
            string[] parts = lines[i].Split(new string[] { "=" }, StringSplitOptions.RemoveEmptyEntries);

            if (parts.GetUpperBound(0) >= 1)
            {
                PackDataGroup pdg = FindItemInPackDataGroupList(ListShopPackData, parts[0]);
                if (pdg != null && parts[1].ToLower() == "recommended" && !pdg.IsBought)
                {
                    pdg.IsRecommended = true;
                    ListRecommendedPackData.Add(pdg);
                }
            }
        }

        // With no tagged packs, it makes up to three random draws from the first three shop packs,
        // skipping repeats and bought ones, so fewer than three may be chosen.
        if (ListRecommendedPackData.Count == 0)
        {
            int limit = Mathf.Max(3, ListRecommendedPackData.Count);
            limit = Mathf.Clamp(limit, 0, 3);
            limit = Mathf.Clamp(limit, 0, ListShopPackData.Count);
            for (int i = 0; i < limit; i++)
            {
                PackDataGroup theItem = ListShopPackData[UnityEngine.Random.Range(0, limit)];
                if (!ListRecommendedPackData.Contains(theItem) && !theItem.IsBought)
                    ListRecommendedPackData.Add(theItem);
            }
        }
        
        SceneMain.Instance.TheFinishedMenuBehaviour.PrepareNextRecommended();
    }

    /// <summary>
    /// Replaces the custom daily schedule with "date=description" lines. The date key is
    /// lower-cased and trimmed. Because of the split, only the text between the first and second
    /// "=" becomes the description.
    /// </summary>
    public void ProcessTextFileDaily(string text)
    {
        if (string.IsNullOrEmpty(text))
            return;
        string[] lines = text.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
        ListDailyCustom.Clear();
        for (int i = 0; i <= lines.GetUpperBound(0); i++)
        {
            string[] parts = lines[i].Split(new string[] { "=" }, StringSplitOptions.RemoveEmptyEntries);

            if (parts.GetUpperBound(0) >= 1)
            {
                ListDailyCustom.Add(new DailyCustomItem(parts[0].ToLower().Trim(), parts[1].Trim()));
            }
        }
    }

    /// <summary>
    /// Moves bought shop packs to the end of the available list, then moves every pack named in
    /// BoughtPacks to the front. Each one is inserted at index 0, so "cats|dogs|" leaves dogs first
    /// and cats second. Finally it rebuilds the shop group and the new badge.
    /// </summary>
    public void UpdateAvailablePacks()
    {
        for (int i = 0; i < ListShopPackData.Count; i++)
        {
            if (ListShopPackData[i].IsBought)
                ListAvailablePackData.Add(ListShopPackData[i]);
        }

        for (int i = 0; i < ListAvailablePackData.Count; i++)
        {
            ListShopPackData.Remove(ListAvailablePackData[i]);
        }

        string[] bought = Globals.TheOptions.BoughtPacks.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i <= bought.GetUpperBound(0); i++)
        {
            PackDataGroup pdg = FindItemInAnyPackDataGroupList(bought[i]);
            if (pdg != null)
            {
                ListAvailablePackData.Remove(pdg);
                ListAvailablePackData.Insert(0, pdg);
            }
        }

        // Without recommendations, the first three shop packs that are not bought are used.
        if (ListRecommendedPackData.Count == 0)
        {
            if (ListShopPackData.Count >= 1 && !ListShopPackData[0].IsBought)
            {
                ListRecommendedPackData.Add(ListShopPackData[0]);
            }
            if (ListShopPackData.Count >= 2 && !ListShopPackData[1].IsBought)
            {
                ListRecommendedPackData.Add(ListShopPackData[1]);
            }
            if (ListShopPackData.Count >= 3 && !ListShopPackData[2].IsBought)
            {
                ListRecommendedPackData.Add(ListShopPackData[2]);
            }
        }

        UpdateShopGroup();
        UpdateNewIcon();
    }
    /// <summary>
    /// Sets IsNew to false on every non-null shop pack.
    /// </summary>
    public void RemoveShopNewMarks()
    {
        for (int i = 0; i < ListShopPackData.Count; i++)
        {
            if (ListShopPackData[i] != null)
            {
                ListShopPackData[i].IsNew = false;
            }
        }
    }
    /// <summary>
    /// Clears every shop banner before ProcessTextFilePacks applies fresh ones.
    /// </summary>
    public void RemoveShopMarkGroup()
    {
        for (int i = 0; i < ListShopPackData.Count; i++)
        {
            if (ListShopPackData[i] != null)
            {
                ListShopPackData[i].MarkGroup = string.Empty;
            }
        }
    }
    /// <summary>
    /// A pack that still has a sale percentage from an earlier file but no mark in the current one
    /// stops showing its price.
    /// </summary>
    public void RemoveOldShopMarkGroup()
    {
        for (int i = 0; i < ListShopPackData.Count; i++)
        {
            if (ListShopPackData[i] != null)
            {
                if (!string.IsNullOrEmpty(ListShopPackData[i].SalePercentage) && string.IsNullOrEmpty(ListShopPackData[i].MarkGroup))
                {
                    ListShopPackData[i].MarkGroup = string.Empty;
                    ListShopPackData[i].ShowPrice = false;
                }
            }
        }
    }
    /// <summary>
    /// The menu badge counts shop packs marked new, leaving out hidden ones, and is hidden when the
    /// count is zero.
    /// </summary>
    void UpdateNewIcon()
    {
        int numNew = 0;
        for (int i = 0; i < ListShopPackData.Count; i++)
        {
            if (ListShopPackData[i] != null)
            {
                if (ListShopPackData[i].IsNew && ListShopPackData[i].MarkGroup != "hidden")
                    numNew++;
            }
        }
        if (numNew >= 1)
        {
            GoMenuNewIcon.SetActive(true);
            LabelMenuNewIcon.text = numNew.ToString();
            LabelMenuNewIcon.maxChars = LabelMenuNewIcon.text.Length;
            LabelMenuNewIcon.Commit();
        }
        else
        {
            GoMenuNewIcon.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update()
	{
        // The spinner turns only while rotateWaiting is set, which ShowGameOptions sets when there
        // is no preview yet.
        if (rotateWaiting && TransformWaiting != null)
		{
            // Spins the waiting icon one full turn per second.
            TransformWaiting.Rotate(-Vector3.forward * 360f * Time.deltaTime);
		}
	}

	/// <summary>
	/// Save keys cannot contain "/", so an ID such as a/b is stored under "s.p.a-b".
	/// </summary>
	public void ClearPackDataItemSave(string theID)
	{
		string checkID = theID.Replace("/", "-");
        Globals.TheSavegame.save.DeleteKey("s.p." + checkID);
    }
	/// <summary>
	/// Deletes every saved-game key of a puzzle, then removes its "id|" token from InProgress so
	/// the progress list stops showing it. An empty ID does nothing.
	/// </summary>
	public void ClearPackDataItemSaveProgress(string theID)
	{
		if (string.IsNullOrEmpty(theID))
			return;
		string keySave = "s.s." + theID + ".";
        
		Globals.TheSavegame.save.DeleteKey(keySave + "state");
		Globals.TheSavegame.save.DeleteKey(keySave + "time");
		Globals.TheSavegame.save.DeleteKey(keySave + "size");
		Globals.TheSavegame.save.DeleteKey(keySave + "rotation");
		Globals.TheSavegame.save.DeleteKey(keySave + "progress");
		Globals.TheSavegame.save.DeleteKey(keySave + "pieces");
		Globals.TheSavegame.save.DeleteKey(keySave + "connections");
		Globals.TheSavegame.save.DeleteKey(keySave + "pieceset");

		Globals.TheOptions.InProgress = Globals.TheOptions.InProgress.Replace(theID + "|", string.Empty);
	}
}
