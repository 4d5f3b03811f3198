using UnityEngine;

/// <summary>
/// Counts down one or more phases in turn, advanced by Time.deltaTime on each Update.
/// </summary>
public class kTimer
{
	public int currentPhase;
	
	private float[] phases = new float[] { 0f };
	private float elapsed;
	private bool finished;
	
	public void Start(float time)
	{
		Start(new float[] { time });
	}
	
	public void Start(float[] thePhases)
	{
		phases = thePhases;
		Restart();
	}
	
	public void Restart()
	{
		currentPhase = 0;
		elapsed = 0f;
		finished = false;
	}
	
	/// <summary>
	/// Time left over at the end of a phase carries into the next; the last phase ends the timer.
	/// </summary>
	public void Update()
	{
		if (finished)
		{
			return;
		}
		
		elapsed += Time.deltaTime;
		while (!finished && elapsed >= phases[currentPhase])
		{
			if (currentPhase >= phases.Length - 1)
			{
				elapsed = phases[currentPhase];
				finished = true;
			}
			else
			{
				elapsed -= phases[currentPhase];
				currentPhase++;
			}
		}
	}
	
	public bool IsFinished()
	{
		return finished;
	}
	
	public float GetPercentage()
	{
		if (finished || phases[currentPhase] <= 0f)
		{
			return 1f;
		}
		return Mathf.Clamp(elapsed / phases[currentPhase], 0f, 1f);
	}
	
	public float GetPercentageInv()
	{
		return 1f - GetPercentage();
	}
}
