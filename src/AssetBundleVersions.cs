/*
 * Keeps a static registry of named version entries and looks one up by name. ListItems starts
 * empty, and GetItem scans it in order, skipping null slots, and returns the first entry whose
 * Name compares equal, or null when nothing matches.
 */
using System;

public class AssetBundleVersions
{
    public static AssetBundleVersionsItem[] ListItems = new AssetBundleVersionsItem[ 0 ];

    public static AssetBundleVersionsItem GetItem( string theName )
    {
        for ( int i = 0; i < ListItems.Length; i++ )
        {
            if ( null != ListItems[ i ] && ListItems[ i ].Name.CompareTo( theName ) == 0 )
                return ListItems[ i ];
        }

        return null;
    }
}

public class AssetBundleVersionsItem
{
    public string Name = string.Empty;
    public int Version = 1;

    public AssetBundleVersionsItem( string theName, int theVersion )
    {
        this.Name = theName;
        this.Version = theVersion;
    }
}
