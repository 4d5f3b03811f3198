// Stand-in for the Unity engine: AndroidJavaClass (a Java class by name; static calls are logged, see AndroidJavaObject).
namespace UnityEngine
{
	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className, true)
		{
			Debug.Log("AndroidJavaClass: " + className);
		}
	}
}
