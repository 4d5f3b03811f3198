/*
 * Plays the clips in Songs one after another on a single AudioSource. Clips go either in array
 * order or at random, with no repeats until every non-null clip has played. Start picks a random
 * starting index and plays it. Unless Songs has a single entry, which loops, a coroutine polls
 * every 0.5 seconds and starts the next clip once the source stops. StartFadeOut lowers the volume
 * over a given time using a timer read each frame.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class MusicPlayer : MonoBehaviour 
{
	public AudioSource TheAudioSource;
	public AudioClip[] Songs;
	public bool PickRandomSong;
	
	public List<int> PreviousSongs = new List<int>();
	public int CurrentIndex;
	
	private bool isLooping;
	
	// Variables
	private kTimer FadeOut;
	
	private void Start()
	{
		// An empty Songs array has upper bound -1; nothing plays and no polling starts.
		if(Songs.GetUpperBound(0) == -1)
		{
			return;	
		}
		
		CurrentIndex = GetRandomIndex();
		
		PlayNextSong();
		
		if(!isLooping)
		{
			StartCoroutine(CheckSongFinished());
		}
	}
	
	private int GetRandomIndex()
	{
		// Unity's integer Random.Range excludes its maximum, so with 4 songs this returns 0 to 3.
		return Random.Range(0, Songs.GetUpperBound(0)+1);
	}
	
	private void PlayNextSong()
	{
		if(PickRandomSong)
		{
			if(Songs.GetUpperBound(0) != 0)
			{
				CurrentIndex = GetRandomIndex();
				while(PreviousSongs.Contains(CurrentIndex) || Songs[CurrentIndex] == null)
				{
					CurrentIndex = GetRandomIndex();
				}
			}
			else
			{
				CurrentIndex = 0;
			}
			
			PlaySong(Songs[CurrentIndex]);
		}
		else
		{
			while(Songs[CurrentIndex] == null)
			{
				CurrentIndex++;
				if(CurrentIndex > Songs.GetUpperBound(0))
				{
					CurrentIndex = 0;
				}
			}
			
			PlaySong(Songs[CurrentIndex]);
		}
		
		PreviousSongs.Add(CurrentIndex);
		// The history is cleared once it holds as many entries as Songs has clips, so with 4 songs it
		// resets after the 4th.
		if(PreviousSongs.Count >= System.Array.FindAll(Songs, song => song != null).Length)
		{
			PreviousSongs = new List<int>();
		}
		
		// Advancing after each play makes sequential mode resume at the following entry; with 4
		// songs, index 3 wraps to 0.
		CurrentIndex++;
		if(CurrentIndex > Songs.GetUpperBound(0))
		{
			CurrentIndex = 0;
		}
	}
	
	private void PlaySong(AudioClip theClip)
	{
		// If only one clip, then loop it, so it won't stutter.
		isLooping = Songs.GetUpperBound(0) == 0 ? true : false;
		TheAudioSource.loop = isLooping;
		
		TheAudioSource.clip = theClip;
		TheAudioSource.volume = Globals.TheOptions.MusicVolume;
		TheAudioSource.Play();
	}
	
	public void UpdateVolume()
	{
		if(TheAudioSource != null)
		{
			TheAudioSource.volume = Globals.TheOptions.MusicVolume;
		}
	}
	
	public void StartFadeOut(float theTime)
	{
		FadeOut = new kTimer();
		FadeOut.Start(new float[]{theTime});
		StartCoroutine(FadeOutUpdate());
	}
	
	private IEnumerator CheckSongFinished()
	{
		while(true)
		{
			yield return new WaitForSeconds(0.5f);
			
			// Because of the 0.5 second poll, up to half a second can pass between songs.
			if(!isLooping && !TheAudioSource.isPlaying)
			{
				PlayNextSong();
			}
		}
	}
	
	private IEnumerator FadeOutUpdate()
	{
		while(FadeOut != null)
		{
			yield return null;
			
			FadeOut.Update();
			
			TheAudioSource.volume = Globals.TheOptions.MusicVolume * FadeOut.GetPercentageInv();
			
			if(FadeOut.IsFinished())
			{
				FadeOut = null;
			}
		}
	}
}
