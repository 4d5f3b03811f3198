/*
 * One savegame entry: a string ID with a boxed value of any type.
 */
using UnityEngine;

public class SavegameItem
{

    public string ID;
    public object Value;

    public SavegameItem(string theID, object theValue)
    {
        this.ID = theID;
        this.Value = theValue;
    }
}
