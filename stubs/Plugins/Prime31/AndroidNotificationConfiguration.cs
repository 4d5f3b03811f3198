// Stand-in for Prime31 Etcetera: AndroidNotificationConfiguration, the settings of a local notification.
namespace Prime31
{
	public class AndroidNotificationConfiguration
	{
		public long secondsFromNow;
		public string title;
		public string subtitle;
		public string tickerText;
		public string extraData;
		public bool sound = true;
		public bool vibrate = true;

		public AndroidNotificationConfiguration(long secondsFromNow, string title, string subtitle, string tickerText)
		{
			this.secondsFromNow = secondsFromNow;
			this.title = title;
			this.subtitle = subtitle;
			this.tickerText = tickerText;
		}

		public override string ToString()
		{
			return "secondsFromNow=" + secondsFromNow + " title=" + title + " subtitle=" + subtitle + " tickerText=" + tickerText
				+ " extraData=" + extraData + " sound=" + sound + " vibrate=" + vibrate;
		}
	}
}
