// Stand-in for the Unity engine: small enums (LogType, RuntimePlatform, NetworkReachability, SystemLanguage, SendMessageOptions, Space).
namespace UnityEngine
{
	public enum LogType
	{
		Error = 0,
		Assert = 1,
		Warning = 2,
		Log = 3,
		Exception = 4
	}

	/// <summary>
	/// Only three of Unity's platforms are defined, and SystemLanguage below also lists only some
	/// languages.
	/// </summary>
	public enum RuntimePlatform
	{
		OSXWebPlayer = 3,
		IPhonePlayer = 8,
		Android = 11
	}

	public enum NetworkReachability
	{
		NotReachable = 0,
		ReachableViaCarrierDataNetwork = 1,
		ReachableViaLocalAreaNetwork = 2
	}

	public enum SystemLanguage
	{
		Chinese = 6,
		Danish = 8,
		Dutch = 9,
		English = 10,
		Finnish = 13,
		French = 14,
		German = 15,
		Italian = 21,
		Japanese = 22,
		Korean = 23,
		Norwegian = 26,
		Portuguese = 28,
		Russian = 30,
		Spanish = 34,
		Swedish = 35
	}

	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}

	public enum Space
	{
		World = 0,
		Self = 1
	}
}
