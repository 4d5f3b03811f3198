/*
 * Describes a pack group that owns child entries and builds its image URL. It persists its bought,
 * new and shown flags as a semicolon string under a key derived from its ID. The main constructor
 * creates numbered child items and adopts any passed children. It also records CodeID and NumID in
 * the shared PacksBehaviour.CODE_IDS and NUM_IDS strings so repeats get logged. Load reads the
 * stored string and applies it through SetSaveString, and Save writes GetSaveString back under the
 * same key.
 */
using UnityEngine;
using System.Collections.Generic;

public class PackDataGroup : PackDataBase {
	public enum GROUP_TYPE {
		NORMAL,
		SHOP,
		DAILY,
		PROGRESS,
		CUSTOM_PHOTO,
		MANAGE
	}
	
	public GROUP_TYPE GroupType = GROUP_TYPE.NORMAL;

	public bool IsFeatured = false;
	public bool IsRecommended = false;
	
	public bool IsBought = false;
	public bool IsNew = false;
	
	public string Price = string.Empty;
	
	public List<PackDataBase> ListChildren = new List<PackDataBase>();
	
	public const string MARK_FREE = "free";
	public const string MARK_NEW = "new";
	public const string MARK_SALE = "sale";
	public const string MARK_HOT = "hot";
	public const string MARK_HIDDEN = "hidden";
	
	public string MarkGroup = string.Empty;
	
	public string CodeID = string.Empty;
	public int NumID = -1;
	
	public string SalePercentage = string.Empty;
	
	public bool ShowPrice = true;
	public bool IsShown = true;
	
	public PackDataGroup() {
	}
	
	/// <summary>
	/// Generated children come first, then the passed ones, and each gets this group as Parent. For
	/// ID "animals" and addNumItems 2, the generated children get IDs "animals-001" and
	/// "animals-002".
	/// </summary>
	public PackDataGroup(string theID, string theCodeID, int theNumID, string thePrice, int addNumItems, bool setIsNew, params PackDataBase[] theListChildren) {
		ID = theID;
		CodeID = theCodeID;
		NumID = theNumID;
		
		Price = thePrice;
		IsNew = setIsNew;

		if (addNumItems > 0) {
			for (int i = 0; i < addNumItems; i++) {
				PackDataItem newPack = new PackDataItem(theID + string.Format("-{0:000}", (i + 1)));
				newPack.Parent = this;
				ListChildren.Add(newPack);
			}
		}
		if (theListChildren != null && theListChildren.Length > 0) {
			for (int i = 0; i < theListChildren.Length; i++) {
				theListChildren[i].Parent = this;
				ListChildren.Add(theListChildren[i]);
			}
		}

		if (!string.IsNullOrEmpty(theCodeID)) {
			// Logs when the code ID contains any digit, except for the six listed two-digit codes.
			// Those codes also skip both duplicate logs below.
			if (theCodeID.IndexOfAny(new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' }) != -1 && theCodeID != "10" && theCodeID != "20" && theCodeID != "50" && theCodeID != "30" && theCodeID != "40" && theCodeID != "60") {
				Globals.Log("ERROR: ID can't contain number: " + theCodeID + " (" + theID + ")");
			}
			// Each new code is appended after a "|", so groups built later are checked against it.
			if (PacksBehaviour.CODE_IDS.Contains("|" + theCodeID)) {
				if (theCodeID != "10" && theCodeID != "20" && theCodeID != "50" && theCodeID != "30" && theCodeID != "40" && theCodeID != "60") {
					Globals.Log("ERROR: Duplicate Code ID: " + theCodeID + " (" + theID + ")");
				}
			} else {
				PacksBehaviour.CODE_IDS += "|" + theCodeID;
			}
		}
		if (theNumID != -1) {
			// NUM_IDS starts as "|" so each number sits between two bars. After 3 and 12 it reads
			// "|3|12|", and the test for "|1|" does not match 12.
			if (string.IsNullOrEmpty(PacksBehaviour.NUM_IDS)) {
				PacksBehaviour.NUM_IDS = "|";
			}
			if (PacksBehaviour.NUM_IDS.Contains("|" + theNumID + "|")) {
				// The exemption here is decided by the code ID, not by the number.
				if (theCodeID != "10" && theCodeID != "20" && theCodeID != "50" && theCodeID != "30" && theCodeID != "40" && theCodeID != "60") {
					Globals.Log("ERROR: Duplicate Num ID: " + theNumID + " (" + theID + ")");
				}
			} else {
				PacksBehaviour.NUM_IDS += theNumID + "|";
			}
		}
	}
	
	public override string GetDownloadUrl(bool isPreview, bool isFeatured) {
		string previewOrFeatured = isFeatured ? "featured" : "preview";
		// Daily groups ignore their own ID and both flags, and point at the image of the current
		// daily item held by PacksBehaviour. Other groups choose featured or preview by isFeatured
		// alone, so isPreview has no effect here.
		if (GroupType == GROUP_TYPE.DAILY) {
			return Globals.GetAssetBundleUrlConst() + "puzzles/daily/" + SceneMain.Instance.ThePacksBehaviour.DailyPackDataItem.ID + (Globals.Is2x ? "-2x" : string.Empty) + ".jpg";
		} else {
			return Globals.GetAssetBundleUrlConst() + "puzzles/" + ID + "/" + previewOrFeatured + (Globals.Is2x ? "-2x" : string.Empty) + ".jpg";
		}
	}

	public void Load(bool checkIcloud) {
		// Slashes become dashes in the key, so ID "a/b" is stored under "s.g.a-b".
		string cleanID = ID.Replace("/", "-");
		
		string saveGameString = Globals.TheSavegame.save.GetString("s.g." + cleanID, string.Empty, checkIcloud, true, true);
		
		bool wasBoughthBefore = false;
		// The string read with checkIcloud set is applied first and its bought flag is remembered.
		// Then the string read with checkIcloud false is applied over it. A purchase found in
		// either string therefore survives, while new and shown come from the second string when
		// it has them.
		if (checkIcloud) {
			SetSaveString(saveGameString);
			wasBoughthBefore = IsBought;

			string localSaveGameString = Globals.TheSavegame.save.GetString("s.g." + cleanID, string.Empty, false, true, false);
			SetSaveString(localSaveGameString);
			if (wasBoughthBefore) {
				IsBought = true;
			}
		} else {
			SetSaveString(saveGameString);
		}
	}

	public void Save() {
		string cleanID = ID.Replace("/", "-");
		Globals.TheSavegame.save.SetString("s.g." + cleanID, GetSaveString(), true);
	}
	
	public string GetSaveString() {
		// Flags are written as 1 or 0 in the order bought;new;shown, so bought and shown but not
		// new gives "1;0;1".
		return string.Format("{0};{1};{2}", IsBought ? 1 : 0, IsNew ? 1 : 0, IsShown ? 1 : 0);
	}

	public void SetSaveString(string theValue) {
		// Empty or null input only clears IsBought; IsNew and IsShown keep their current values.
		if (string.IsNullOrEmpty(theValue)) {
			IsBought = false;
			return;
		}
		
		string[] values = theValue.Split(new string[] { ";" }, System.StringSplitOptions.None);

		// A shorter string leaves the later flags untouched. The fallback for an unparsable shown
		// field is 1, while bought and new fall back to 0.
		if (values.GetUpperBound(0) >= 0) {
			IsBought = Globals.TryParseInt(values[0], 0) == 1;
		}
		if (values.GetUpperBound(0) >= 1) {
			IsNew = Globals.TryParseInt(values[1], 0) == 1;
		}
		if (values.GetUpperBound(0) >= 2) {
			IsShown = Globals.TryParseInt(values[2], 1) == 1;
		}
	}
	
	public void DeleteFolder() {
		// Removes the whole cached folder under puzzles/ID/ for this group.
		PackDownloadManager.DeleteCachedFolder(PackDownloadManager.GetCachedPath(string.Format("puzzles/{0}/", ID)));
	}
}
