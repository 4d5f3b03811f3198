using UnityEngine;

/// <summary>
/// Shortcuts on local positions. Each setter changes one axis and keeps the others.
/// </summary>
public static class Extensions
{
	public static void SetX(this Transform trans, float x)
	{
		Vector3 position = trans.localPosition;
		position.x = x;
		trans.localPosition = position;
	}
	
	public static void SetY(this Transform trans, float y)
	{
		Vector3 position = trans.localPosition;
		position.y = y;
		trans.localPosition = position;
	}
	
	public static void SetZ(this Transform trans, float z)
	{
		Vector3 position = trans.localPosition;
		position.z = z;
		trans.localPosition = position;
	}
	
	/// <summary>
	/// Takes x and y from the given position and keeps the transform's own z.
	/// </summary>
	public static void SetWithCurrentZ(this Transform trans, Vector3 position)
	{
		trans.localPosition = new Vector3(position.x, position.y, trans.localPosition.z);
	}
	
	public static Vector3 RoundToIntVector3(this Vector3 v)
	{
		return new Vector3((float)System.Math.Round(v.x), (float)System.Math.Round(v.y), (float)System.Math.Round(v.z));
	}
}
