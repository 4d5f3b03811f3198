// Stand-in for the Unity engine: AudioClip (a name and a length in seconds; no samples).
namespace UnityEngine
{
	public class AudioClip : Object
	{
		private float clipLength;

		public float length
		{
			get { return clipLength; }
		}

		// Stand-in only: a silent clip of the given length.
		public static AudioClip Create(string name, float lengthSeconds)
		{
			AudioClip clip = new AudioClip();
			clip.name = name;
			clip.clipLength = lengthSeconds;
			return clip;
		}
	}
}
