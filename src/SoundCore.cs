using UnityEngine;

/// <summary>
/// Keeps a fixed pool of audio sources alive across scene loads and hands them out round-robin,
/// skipping looping sources that are still playing. It plays a given source at the saved sound
/// volume.
/// </summary>
public class SoundCore : MonoBehaviour
{
	public AudioClip SoundGotStar;
	public AudioClip SoundStar;
	public AudioClip SoundPlacedPiece;
	public AudioClip SoundPlacedPiece2;
	public AudioClip SoundFinishedPuzzle;
	
	public AudioSource[] AudioSources;
	private int PreviousAudioSource = -1;
	
	private void Awake()
	{
		DontDestroyOnLoad(this.gameObject);
	}
	
	/// <summary>
	/// Resumes after the last slot handed out. With three sources that are all looping and playing
	/// and a last pick of 0, it checks 1, 2 and 0, then falls back to slot 0. A null slot is
	/// returned as null, and an empty array throws.
	/// </summary>
	public AudioSource GetNextAudioSource()
	{
		AudioSource result = null;
		int loopCount = 0;
		while( loopCount <= AudioSources.GetUpperBound(0) )
		{
			PreviousAudioSource++;
			if ( PreviousAudioSource > AudioSources.GetUpperBound(0) )
			{
				PreviousAudioSource = 0;
			}
			
			result = AudioSources[PreviousAudioSource];
			if ( result != null && result.loop && result.isPlaying )
			{
				result = null;
				loopCount++;
			}
			else
			{
				break;
			}
		}
		
		if ( result == null )
		{
			result = AudioSources[PreviousAudioSource];
		}
		return result;
	}
	
	public void PlaySound(AudioSource theSound)
	{
		if ( theSound != null )
		{
			theSound.volume = Globals.TheOptions.SoundVolume;
			theSound.Play();
		}
	}

	public void PlaySoundDelayed(AudioSource theSound, float delay)
	{
		if ( theSound != null )
		{
			theSound.volume = Globals.TheOptions.SoundVolume;
			theSound.PlayDelayed(delay);
		}
	}

}
