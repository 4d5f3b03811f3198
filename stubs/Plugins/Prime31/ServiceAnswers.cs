// Stand-in helper for the plug-in services (Prime31 ads, AppLovin, Unibill): runs their answers on the next frame, as a remote service would answer.
using System;
using System.Collections.Generic;
using UnityEngine;

public class ServiceAnswers : MonoBehaviour
{
	private static ServiceAnswers instance;
	private static readonly List<Action> pending = new List<Action>();

	internal static void Later(Action answer)
	{
		if (instance == null)
		{
			pending.Clear();
			GameObject runner = new GameObject("ServiceAnswers");
			DontDestroyOnLoad(runner);
			instance = runner.AddComponent<ServiceAnswers>();
		}
		pending.Add(answer);
	}

	private void Update()
	{
		Action[] due = pending.ToArray();
		pending.Clear();
		foreach (Action answer in due)
		{
			answer();
		}
	}

	private void OnDestroy()
	{
		if (instance == this)
		{
			pending.Clear();
			instance = null;
		}
	}
}
