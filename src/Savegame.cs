/*
 * Keeps two in-memory lists of ID/value items, one local and one for cloud data, and moves the
 * local list to and from PlayerPrefs as encrypted JSON. Save first lets the packs, puzzle, goal
 * manager and options write into the local list, then stores it. Load parses the stored string
 * into a list first, then lets those objects read from it. Items are found by linear search on ID,
 * and AddSavegameItem keeps each ID once per list.
 */
using UnityEngine;
using System.Collections.Generic;

public class Savegame
{
    
    public const char ENCRYPT_KEY = '!';
    
    public const string SAVE_KEY = "save";
    
    public NorvitiaSave save;
    
    public List<SavegameItem> ListSaveItems = new List<SavegameItem>();
    public List<SavegameItem> ListCloudSaveItems = new List<SavegameItem>();


    public Savegame()
	{
		save = new NorvitiaSave();
	}
	
	
	#region Saving methods
	public void Save(bool saveCloud = true)
	{
		// These calls fill the list before SaveItems encodes it; calling SaveItems first would
		// store the previous state.
		SceneMain.Instance.ThePacksBehaviour.Save();
        SceneMain.Instance.ThePuzzle.Save();
		Globals.TheGoalManager.Save();
		Globals.TheOptions.Save();
		
		this.SaveItems(saveCloud);
	}
	
	public void Load(bool checkCloud)
	{
		// Parsing comes first because the Load calls below read from the lists it fills; existing
		// entries with other IDs are kept, not cleared.
		LoadItems(checkCloud);
		
		Globals.TheOptions.Load(checkCloud);
		Globals.TheGoalManager.Load(checkCloud);
		SceneMain.Instance.ThePacksBehaviour.Load(checkCloud);
		
		OnlineOptions.Load();
	}
	
	
	
	
	
	public void LoadItems(bool checkCloud)
	{
		// checkCloud picks the "c.save" key and fills the cloud list; otherwise "save" fills the
		// local list.
		string theString = kEncryption.Decrypt(PlayerPrefs.GetString(checkCloud?"c.save":SAVE_KEY, string.Empty), ENCRYPT_KEY);
		ParseJson(theString, checkCloud);
	}
	
	public string GetSaveAsString()
    {
        return kEncryption.Encrypt(Prime31.Json.encode(ListSaveItems), ENCRYPT_KEY);
    }
	
	public void SaveItems(bool saveCloud)
	{
		// Only the local list is written, under "save"; GetSaveAsString returns the same text
		// without storing it.
		string theString = kEncryption.Encrypt(Prime31.Json.encode(ListSaveItems), ENCRYPT_KEY);
		
		PlayerPrefs.SetString(SAVE_KEY, theString);
	}
	
	// Parsing load string
	
	public void ParseJson(string theString, bool checkCloud)
	{
		if(string.IsNullOrEmpty(theString)) return;
		
		var decodedJson = Prime31.Json.decode(theString);
		
        // Only a top-level JSON array is read. Each element's "ID" and "Value" entries become an
        // item, with an empty ID when "ID" is absent.
        List<object> outerList = decodedJson as List<object>;
        if (outerList != null)
        {
            foreach (object obj in outerList)
            {
				Dictionary<string, object> dict = obj as Dictionary<string, object>;
                
                string theID = string.Empty;
                object theValue = null;
				
				foreach (KeyValuePair<string, object> kvp in dict)
				{
					if(kvp.Key == "ID")
					{
						theID = kvp.Value as string;
					}
					
					if(kvp.Key == "Value")
					{
						theValue = kvp.Value;
					}
                }
                
				
                
				this.AddSavegameItem(new SavegameItem(theID, theValue), checkCloud);
			}
            
            
        }
	}
    
    public void AddSavegameItem(SavegameItem newItem, bool checkCloud)
	{
		if(newItem == null)
			return;
		
		// An existing item keeps its object and list position and only takes the new Value.
		SavegameItem theItem = GetSavegameItem(newItem.ID, checkCloud);
		if(theItem != null)
		{
			theItem.Value = newItem.Value;
		}
		else
		{
            if(checkCloud)
				this.ListCloudSaveItems.Add(newItem);
			else
				this.ListSaveItems.Add(newItem);
		}
		
	}
	
	public SavegameItem GetSavegameItem(string key, bool checkCloud)
	{
		List<SavegameItem> list = (checkCloud) ? this.ListCloudSaveItems : this.ListSaveItems;
		
		for(int i = 0; i < list.Count; i++)
		{
			SavegameItem item = list[i];
			if(item.ID == key)
			{
				return item;
			}
		}
		
		return null;
	}
	
	public void DeleteSavegameItem(string key, bool checkCloud)
	{
		List<SavegameItem> list = (checkCloud) ? this.ListCloudSaveItems : this.ListSaveItems;
		
		for(int i = 0; i < list.Count; i++)
		{
			SavegameItem item = list[i];
			if(item.ID == key)
			{
				list.Remove(item);
				break;
			}
		}
	}
	
	public void ClearSavegameItems()
	{
		this.ListCloudSaveItems.Clear();
		this.ListSaveItems.Clear();
	}
	#endregion
	
}
