// Stand-in for Unity's engine: TextAsset, the contents of a text or binary file under a Resources folder.
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] mBytes;

		public TextAsset(string text) { mBytes = Encoding.UTF8.GetBytes(text ?? string.Empty); }
		public TextAsset(byte[] bytes) { mBytes = bytes ?? new byte[0]; }

		public byte[] bytes { get { return mBytes; } }

		// The text as UTF-8, without a byte order mark.
		public string text
		{
			get
			{
				int bom = mBytes.Length >= 3 && mBytes[0] == 0xEF && mBytes[1] == 0xBB && mBytes[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(mBytes, bom, mBytes.Length - bom);
			}
		}
	}
}
