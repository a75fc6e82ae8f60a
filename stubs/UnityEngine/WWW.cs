// Stand-in for Unity's engine: WWW, for local files only (a path or a file:// URL), read at once. No network.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		public readonly byte[] bytes;
		public readonly string error;

		public WWW(string url)
		{
			string path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? Uri.UnescapeDataString(url.Substring(7)) : url;
			if (path.Contains("://")) { error = "No network in the stand-in: " + url; return; }
			try { bytes = File.ReadAllBytes(path); }
			catch (Exception e) { error = e.Message; }
		}

		public string text { get { return bytes != null ? Encoding.UTF8.GetString(bytes) : null; } }

		public void Dispose() { }
	}
}
