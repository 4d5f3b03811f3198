// Stand-in for the Unity engine: TextAsset (a resource file's bytes and its text as UTF-8).
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		private readonly byte[] data;

		public TextAsset(string text)
		{
			data = Encoding.UTF8.GetBytes(text ?? string.Empty);
		}

		// Stand-in only: an asset over raw bytes.
		public TextAsset(byte[] bytes)
		{
			data = bytes ?? new byte[0];
		}

		public byte[] bytes
		{
			get { return data; }
		}

		// UTF-8, a leading byte order mark dropped.
		public string text
		{
			get
			{
				using (StreamReader reader = new StreamReader(new MemoryStream(data), Encoding.UTF8, true))
				{
					return reader.ReadToEnd();
				}
			}
		}
	}
}
