using UnityEngine;

public class NorvitiaMonoBehaviour : MonoBehaviour
{
	private Transform _trans;

	/// <summary>
	/// Caches transform on first access; later calls return the stored reference.
	/// </summary>
	public Transform trans { get { return _trans == null ? _trans = transform : _trans; } }

	// Apps needs to stop doing sensitive things
	public virtual void OnGamePaused()
	{
	}

	// Apps can do tis things after being unpaused
	public virtual void OnGameUnpaused()
	{
	}
}
