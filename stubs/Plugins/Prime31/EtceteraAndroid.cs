// Stand-in for Prime31 EtceteraAndroid (notifications, e-mail, share, save to gallery): logs each call as one line and does nothing else.
using UnityEngine;

namespace Prime31
{
	public static class EtceteraAndroid
	{
		private static int lastNotificationId;

		internal static void LogCall(string className, string method, params object[] args)
		{
			string[] parts = new string[args.Length];
			for (int i = 0; i < args.Length; i++)
			{
				parts[i] = args[i] == null ? "null" : args[i].ToString().Replace("\r", "\\r").Replace("\n", "\\n");
			}
			Debug.Log(className + "." + method + ": " + string.Join(", ", parts));
		}

		public static void showEmailComposer(string toAddress, string subject, string text, bool isHTML)
		{
			LogCall("EtceteraAndroid", "showEmailComposer", toAddress, subject, text, isHTML);
		}

		// Returns the id by which the notification can be cancelled.
		public static int scheduleNotification(AndroidNotificationConfiguration config)
		{
			lastNotificationId++;
			LogCall("EtceteraAndroid", "scheduleNotification", config, "id=" + lastNotificationId);
			return lastNotificationId;
		}

		public static void cancelNotification(int notificationId)
		{
			LogCall("EtceteraAndroid", "cancelNotification", notificationId);
		}

		public static void cancelAllNotifications()
		{
			LogCall("EtceteraAndroid", "cancelAllNotifications");
		}

		public static void checkForNotifications()
		{
			LogCall("EtceteraAndroid", "checkForNotifications");
		}

		public static void shareWithNativeShareIntent(string body, string subject, string chooserTitle, string pathToImage)
		{
			LogCall("EtceteraAndroid", "shareWithNativeShareIntent", body, subject, chooserTitle, pathToImage);
		}

		public static void saveImageToGallery(string pathToPhoto, string title)
		{
			LogCall("EtceteraAndroid", "saveImageToGallery", pathToPhoto, title);
		}
	}
}
