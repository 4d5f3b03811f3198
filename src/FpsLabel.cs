using UnityEngine;
using System.Collections;

public class FpsLabel : MonoBehaviour {
	public tk2dTextMesh TextFps;

	float accum = 0; 
	int frames = 0;
	public string sFPS = "";

	private float frequency = 0.1f;     // The update frequency of the fps
	private int nbDecimal = 1;          // How many decimal do you want to display
	public float theFrameRate = 0.0f;
	
	void Start()
	{
		StartCoroutine( FPS() );
	}

	void Update()
	{
		// Sums instantaneous fps scaled by timeScale; at deltaTime 0.02 and timeScale 1 this adds
		// 50.
		accum += Time.timeScale/Time.deltaTime  ;
		++frames;
	}
	
	IEnumerator FPS()
	{
		while(true)
        {
			// Averages over the frames since the last sample; with frames at 0 the result is NaN
			// or infinity.
			float fps = accum/frames;
		
			theFrameRate = fps;
			// Format "f1" gives one decimal, e.g. 59.7.
			sFPS = fps.ToString("f" + Mathf.Clamp(nbDecimal, 0, 10));

			accum = 0.0F;
			frames = 0;
			
		 	yield return new WaitForSeconds( frequency );
		}
    }
}
