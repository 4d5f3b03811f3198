// Stand-in for the Unity engine: UnityEngine.SocialPlatforms.ILocalUser (the signed-in player of a game service).
using System;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}
}
