// Stand-in for the Unity engine: Behaviour (a component that can be enabled and disabled).
namespace UnityEngine
{
	public class Behaviour : Component
	{
		internal bool enabledFlag = true;

		public bool enabled
		{
			get { return enabledFlag; }
			set
			{
				if (value != enabledFlag)
				{
					enabledFlag = value;
					if (this is MonoBehaviour mb && go != null)
					{
						EngineHost.RefreshEnabled(mb);
					}
				}
			}
		}
	}
}
