// Stand-in for the Unity engine: AudioSource (no sound; a started clip plays, in simulated time, for its length unless it loops; each start is logged).
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		private bool started;
		private float startTime;

		public bool isPlaying
		{
			get
			{
				if (!started || clip == null)
				{
					return false;
				}
				return loop || Time.time < startTime + clip.length;
			}
		}

		public void Play()
		{
			PlayDelayed(0f);
		}

		// Counts as playing from now; the clip's time starts after the delay.
		public void PlayDelayed(float delay)
		{
			Debug.Log("AudioSource.Play: " + (clip == null ? "null" : clip.name) + " on " + name + (loop ? ", loop" : ""));
			started = true;
			startTime = Time.time + delay;
		}

		public void Stop()
		{
			started = false;
		}

		public void Pause()
		{
			started = false;
		}
	}
}
