/*
 * Typed get and set access over the two item lists held by Globals.TheSavegame, each item an ID
 * with a boxed value. Every setter writes only to the local list and replaces any item with the
 * same ID. Getters read the local list and, when asked, also the cloud list filled by
 * Savegame.LoadItems(true), then merge the two. Vector3, Quaternion, Transform and DateTime values
 * are split into scalar entries keyed by the base key plus a suffix. Storage happens only when
 * Savegame.SaveItems serializes the local list.
 */
using UnityEngine;
using System;
using System.Linq;

public class NorvitiaSave
{
	
    /// <summary>
    /// Equals the start of the "c.save" PlayerPrefs key that Savegame.LoadItems reads for the cloud
    /// list.
    /// </summary>
    public const string CLOUD_PREFIX = "c.";
    
    public const int GAMESERVICES_CLOUD_KEY = 0;
    
	
    
    public NorvitiaSave()
	{
		
	}
	
    
    
	#region Set methods
	
	public void SetInt(string key, int value, bool saveToiCloud = true)
	{
		Globals.TheSavegame.AddSavegameItem(new SavegameItem(key, value), false);
	}
	
	public void SetFloat(string key, float value, bool saveToiCloud = true)
	{
		// The float is kept as its ToString text, so GetFloat reads it back through its string
		// branch. GetInt has no string branch and returns its default for such a key.
		Globals.TheSavegame.AddSavegameItem(new SavegameItem(key, value.ToString()), false);
	}
	
	
	public void SetString(string key, string value, bool saveToiCloud = true)
	{
		Globals.TheSavegame.AddSavegameItem(new SavegameItem(key, value), false);
	}
	
	public void SetVector3(string key, Vector3 value)
	{
		// Key "cam" becomes "cam_x", "cam_y" and "cam_z"; a Quaternion saved under the same key
		// shares these three entries.
		SetFloat(key + "_x", value.x);
		SetFloat(key + "_y", value.y);
		SetFloat(key + "_z", value.z);
	}
	
	public void SetBool(string key, bool value, bool saveToiCloud = true)
	{
		Globals.TheSavegame.AddSavegameItem(new SavegameItem(key, value), false);
	}
	
	public void SetQuaternion(string key, Quaternion value)
	{
		SetFloat(key + "_x", value.x);
		SetFloat(key + "_y", value.y);
		SetFloat(key + "_z", value.z);
		SetFloat(key + "_w", value.w);
	}
	
	public void SetTransform(string key, Transform trans)
	{
		SetVector3(key + "_pos", trans.position);
		SetVector3(key + "_lp", trans.localPosition);
		SetVector3(key + "_ls", trans.localScale);
	}
	
	public void SetDateTime(string key, DateTime value)
	{
		
		// Only these seven parts are kept, so ticks below a millisecond and the DateTimeKind are
		// lost on a round trip.
		SetInt(key + "_d", value.Day);
		SetInt(key + "_mo", value.Month);
		SetInt(key + "_y", value.Year);
		SetInt(key + "_mil", value.Millisecond);
		SetInt(key + "_s", value.Second);
		SetInt(key + "_min", value.Minute);
		SetInt(key + "_h", value.Hour);
	
	}
	#endregion
    
	
	#region Get Methods
	public int GetInt(string key, int defaultValue = 0, bool checkIcloud = false, bool onCheckUseHighest = true, bool alwaysReturniCloud = false)
	{
		if(checkIcloud)
		{
			// The recursive call with checkIcloud false gives the local value or defaultValue, so
			// the default joins the comparison. With default 0, no local item and cloud 3, the
			// lowest rule gives 0.
			int result = GetInt(key, defaultValue, false);
			
			SavegameItem item = Globals.TheSavegame.GetSavegameItem(key, true);
            if(item != null)
            {
				int currentValueiCloud = result;
                if(item.Value != null)
				{
					if(item.Value is System.Int64) currentValueiCloud = (int)(System.Int64)item.Value;
		            if(item.Value is System.Int32) currentValueiCloud = (int)item.Value;
		            if(item.Value is System.Double) currentValueiCloud = (int)(System.Double)item.Value;
		            if(item.Value is System.Single) currentValueiCloud = (int)(System.Single)item.Value;
				}
				
				if(alwaysReturniCloud)
					return currentValueiCloud;
				
				// Local 5 and cloud 8 give 8 with onCheckUseHighest and 5 without it;
				// alwaysReturniCloud returns 8 before either rule.
				if(onCheckUseHighest)
				{
					return currentValueiCloud > result ? currentValueiCloud : result;
				}
				else
				{
					return currentValueiCloud < result ? currentValueiCloud : result;
				}
			}
			else
			{
				return result;
			}
		}
		else
		{
			SavegameItem item = Globals.TheSavegame.GetSavegameItem(key, false);
			if(item != null && (item.Value != null))
			{
				if(item.Value is System.Int64) return (int)(System.Int64)item.Value;
				if(item.Value is System.Int32) return (int)item.Value;
				// Double and Single values are truncated toward zero, so 2.9 reads as 2; a stored
				// string or any other type falls through to defaultValue.
				if(item.Value is System.Double) return (int)(System.Double)item.Value;
				if(item.Value is System.Single) return (int)(System.Single)item.Value;
			}
			
			
			return defaultValue;
		}
		
		
	}
	
	public float GetFloat(string key, float defaultValue = 0.0f, bool checkIcloud = false, bool onCheckUseHighest = true, bool alwaysReturniCloud = false)
	{
        if(checkIcloud)
		{
			float result = GetFloat(key, defaultValue, false);
			
			SavegameItem item = Globals.TheSavegame.GetSavegameItem(key, true);
            if(item != null)
            {
				float currentValueiCloud = result;
                if(item.Value != null)
				{
					// The current value is passed to TryParseFloat as its fallback; this string
					// branch is the one that reads values written by SetFloat.
					if(item.Value is string) currentValueiCloud = Globals.TryParseFloat((string)item.Value, currentValueiCloud);
					if(item.Value is System.Int64) currentValueiCloud = (System.Int64)item.Value;
		            if(item.Value is System.Int32) currentValueiCloud = (int)item.Value;
		            if(item.Value is System.Double) currentValueiCloud = (float)((System.Double)item.Value);
		            if(item.Value is System.Single) currentValueiCloud = (float)item.Value;
				}
				if(alwaysReturniCloud)
					return currentValueiCloud;
				
				if(onCheckUseHighest)
				{
					return currentValueiCloud > result ? currentValueiCloud : result;
				}
				else
				{
					return currentValueiCloud < result ? currentValueiCloud : result;
				}
			}
			else
			{
				return result;
			}
		}
		else
		{
			SavegameItem item = Globals.TheSavegame.GetSavegameItem(key, false);
			if(item != null && (item.Value != null))
			{
                if(item.Value is string) return Globals.TryParseFloat((string)item.Value, defaultValue);
				if(item.Value is System.Int64) return (System.Int64)item.Value;
				if(item.Value is System.Int32) return (int)item.Value;
				if(item.Value is System.Double) return (float)((System.Double)item.Value);
				if(item.Value is System.Single) return (float)item.Value;
			}
			
			
			return defaultValue;
		}
	}
	
	public string GetString(string key, string defaultValue = "", bool checkIcloud = false, bool onCheckUseHighest = true, bool alwaysReturniCloud = false)
	{
		if(checkIcloud)
		{
			string result = GetString(key, defaultValue, false);
			
			SavegameItem item = Globals.TheSavegame.GetSavegameItem(key, true);
            if(item != null)
            {
                string currentValueiCloud = item.Value != null ? (string)item.Value : result;
				
				if(alwaysReturniCloud)
					return currentValueiCloud;
				
				// A non-empty local value wins and the cloud value is used only when the local one
				// is empty; no highest or lowest rule applies to strings.
				if(result != string.Empty)
					return result;
				else
				   return currentValueiCloud;
			}
			else
			{
				return result;
			}
		}
		else
		{
			SavegameItem item = Globals.TheSavegame.GetSavegameItem(key, false);
			return (item != null) ? (string)item.Value : defaultValue;
		}
		
	}
	
	
	public Vector3 GetVector3(string key)
	{
		// A missing component reads as 0, so a key that was never saved gives Vector3.zero.
		return new Vector3(
			GetFloat(key + "_x"), 
			GetFloat(key + "_y"),
			GetFloat(key + "_z")
		);
	}
	
	public bool GetBool(string key, bool defaultValue = false, bool checkIcloud = false, bool onCheckUseHighest = true, bool alwaysReturniCloud = false)
	{
		if(checkIcloud)
		{
			bool result = GetBool(key, defaultValue, false);
			
            SavegameItem item = Globals.TheSavegame.GetSavegameItem(key, true);
            if(item != null)
            {
				bool currentValueiCloud = item.Value != null ? (bool)item.Value : result;
				if(alwaysReturniCloud)
					return currentValueiCloud;
				
				// For booleans, highest means either side is true and lowest means both sides are
				// true.
				if(onCheckUseHighest)
				{
					return (currentValueiCloud || result) ? true : false;
				}
				else
				{
					return (!currentValueiCloud || !result) ? false : true;
				}
			}
			else
			{
				return result;
			}
		}
		else
		{
			SavegameItem item = Globals.TheSavegame.GetSavegameItem(key, false);
			return (item != null) ? (bool)item.Value : defaultValue;
		}
	}
	
	public Quaternion GetQuaternion(string key)
	{
		return new Quaternion(
			GetFloat(key + "_x"), 
			GetFloat(key + "_y"),
			GetFloat(key + "_z"),
			GetFloat(key + "_w")
		);
	}
	
	public Transform GetTransform(string key, Transform trans)
	{
		// The passed transform is changed in place and returned. localPosition is assigned after
		// position, so it decides the final placement under the current parent.
		trans.position = GetVector3(key + "_pos");
		trans.localPosition = GetVector3(key + "_lp");
		trans.localScale = GetVector3(key + "_ls");
		
		return trans;
	}
	
	/// <summary>
	/// Only the _y key is checked, in the local item list that SetDateTime writes.
	/// </summary>
	public DateTime GetDateTime(string key)
	{
		// A missing year gives DateTime(0L), the minimum DateTime. If the year exists but another
		// part is missing, that part reads as 0, and the constructor throws for a month or day of
		// 0.
		if(!HasKey(key + "_y"))
			return new DateTime(0L);
		
		return new DateTime(	
			year: GetInt(key + "_y"),
			month: GetInt(key + "_mo"),
			day: GetInt(key + "_d"),
			hour: GetInt(key + "_h"),				  
			minute: GetInt(key + "_min"),
			second: GetInt(key + "_s"),
			millisecond: GetInt(key + "_mil"));
		
	}
	
	public DateTime GetDateTime(string key, DateTime emptyValue)
	{
		if(!HasKey(key + "_y"))
			return emptyValue;
		
		return new DateTime(	
			year: GetInt(key + "_y"),
			month: GetInt(key + "_mo"),
			day: GetInt(key + "_d"),
			hour: GetInt(key + "_h"),				  
			minute: GetInt(key + "_min"),
			second: GetInt(key + "_s"),
			millisecond: GetInt(key + "_mil"));
		
	}
	#endregion
    
    public void DeleteKey(string key)
    {
        // The key is removed from PlayerPrefs and from both item lists. Composite values need each
        // suffixed key deleted, because DeleteKey("cam") leaves "cam_x" in place.
        if(PlayerPrefs.HasKey(key))
		   PlayerPrefs.DeleteKey(key);
		
		Globals.TheSavegame.DeleteSavegameItem(key, true);
		Globals.TheSavegame.DeleteSavegameItem(key, false);
    }
    
   #region HasKey Methods
	private bool HasKey(string key)
	{
		// Looks only in the local list, so a key present only in the cloud list counts as absent.
		return (Globals.TheSavegame.GetSavegameItem(key, false) != null);
	}
	
	private bool HasKeyiCloud(string key)
	{
		return (PlayerPrefs.HasKey(key));
	}
	#endregion
}
