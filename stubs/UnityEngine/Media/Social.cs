// Stand-in for the Unity engine: Social and its local user (no game service here: sign-in answers not signed in).
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class Social
	{
		private static readonly ILocalUser user = new StandInLocalUser();

		public static ILocalUser localUser
		{
			get { return user; }
		}

		private class StandInLocalUser : ILocalUser
		{
			public bool authenticated
			{
				get { return false; }
			}

			public void Authenticate(Action<bool> callback)
			{
				Debug.Log("Social.localUser.Authenticate: no game service, not signed in");
				if (callback != null)
				{
					callback(false);
				}
			}
		}
	}
}
