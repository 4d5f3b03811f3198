/*
 * Represents one puzzle in a group. It builds its image URL from its parent's ID and stores its
 * three star flags as a packed integer under a key derived from its ID. Load and SetSaveInt turn
 * that integer back into stars and Completed, and the delete methods remove the cached image
 * files.
 */
using UnityEngine;
public class PackDataItem : PackDataBase {
	public bool DownloadedTexture = false;
	
	public bool Completed = false;
	public bool[] CompletedStars = new bool[3];

	public PackDataItem(string theID) {
		ID = theID;
	}

	public override string GetDownloadUrl(bool isPreview, bool isFeatured) {
		// The "custom" ID returns a fixed relative path with no base URL. Any other item needs a
		// Parent, because its image sits in the parent's folder, and returns an empty string
		// without one.
		if (ID == "custom") {
			return "puzzles/custom.bin";
		} else {
			if (Parent == null) {
				return string.Empty;
			}
			// isFeatured is not used. For ID "x-001" in group "x", with isPreview set and 2x
			// active, the URL ends in puzzles/x/x-001-preview-2x.jpg.
			return Globals.GetAssetBundleUrlConst() + "puzzles/" + Parent.ID + "/" + ID + (isPreview ? "-preview" : string.Empty) + (Globals.Is2x ? "-2x" : string.Empty) + ".jpg";
		}
	}
	
	public void Load(bool checkIcloud) {
		string cleanID = ID.Replace("/", "-");
		int value = Globals.TheSavegame.save.GetInt("s.p." + cleanID, -1, checkIcloud, true, false);
		SetSaveInt(value);
	}

	public void Save() {
		// Nothing is written for an incomplete puzzle, so clearing progress in memory leaves the
		// stored value as it was; ClearSave removes the key.
		if (Completed) {
			string cleanID = ID.Replace("/", "-");
			Globals.TheSavegame.save.SetInt("s.p." + cleanID, GetSaveInt(), true);
		}
	}
	
	/// <summary>
	/// Star 0 is the hundreds digit, star 1 the tens and star 2 the ones, so stars 0 and 2 give
	/// 101.
	/// </summary>
	public int GetSaveInt() {
		return ((CompletedStars[2] ? 1 : 0) * 1) +
			((CompletedStars[1] ? 1 : 0) * 10) + 
			((CompletedStars[0] ? 1 : 0) * 100);
	}
	
	/// <summary>
	/// -1 means no save and clears all progress. Other values are read digit by digit from the left
	/// after left-padding to three digits, as GetSaveInt packs them.
	/// </summary>
	public void SetSaveInt(int theValue) {
		if (theValue == -1) {
			CompletedStars[2] = false;
			CompletedStars[1] = false;
			CompletedStars[0] = false;
			Completed = false;
			
			return;
		}

		// Stars 1 and 2 alone save as 11 and 1, which load back as "011" and "001".
		string value = theValue.ToString().PadLeft(3, '0');
		// A non-digit character, as from a negative value other than -1 padded to "0-5", throws
		// here. Completed is then left as it was, along with any stars already set in this call.
		try {
			CompletedStars[2] = int.Parse(value[2].ToString()) == 1;
			CompletedStars[1] = int.Parse(value[1].ToString()) == 1;
			CompletedStars[0] = int.Parse(value[0].ToString()) == 1;
			
			Completed = true;
		} catch (System.Exception) {
		}
	}
	
	public void Clear() {
		DownloadedTexture = false;
		ClearPuzzle();
	}
	
	public void ClearPuzzle() {
		SetSaveInt(-1);
	}
	
	public void ClearSave() {
		string cleanID = ID.Replace("/", "-");
		Globals.TheSavegame.save.DeleteKey("s.p." + cleanID);
	}
	
	public void DeletePuzzle() {
		if (Parent == null) {
			return;
		}
		// Deletes all four cached variants, full and preview, each at normal and 2x size, matching
		// the names GetDownloadUrl builds.
		PackDownloadManager.DeleteCachedFile(PackDownloadManager.GetCachedPath(string.Format("puzzles/{0}/{1}.jpg", Parent.ID, ID)));
		PackDownloadManager.DeleteCachedFile(PackDownloadManager.GetCachedPath(string.Format("puzzles/{0}/{1}-preview.jpg", Parent.ID, ID)));
		PackDownloadManager.DeleteCachedFile(PackDownloadManager.GetCachedPath(string.Format("puzzles/{0}/{1}-2x.jpg", Parent.ID, ID)));
		PackDownloadManager.DeleteCachedFile(PackDownloadManager.GetCachedPath(string.Format("puzzles/{0}/{1}-preview-2x.jpg", Parent.ID, ID)));
	}
}
