// Stand-in for 2D Toolkit: tk2dUIAudioManager (the kept object whose AudioSource plays UI sounds).
using UnityEngine;

public class tk2dUIAudioManager : MonoBehaviour
{
	private static tk2dUIAudioManager instance;

	public static tk2dUIAudioManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = (tk2dUIAudioManager)FindObjectOfType(typeof(tk2dUIAudioManager));
				if (instance == null)
				{
					GameObject go = new GameObject("tk2dUIAudioManager");
					DontDestroyOnLoad(go);
					instance = go.AddComponent<tk2dUIAudioManager>();
				}
			}
			return instance;
		}
	}

	public AudioSource audioSrc
	{
		get
		{
			AudioSource source = GetComponent<AudioSource>();
			if (source == null)
			{
				source = gameObject.AddComponent<AudioSource>();
			}
			return source;
		}
	}
}
