// Stand-in for Unity's web requests. No web call is made: a request is done at once and fails as it does offline.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class WWWForm
	{
		readonly Dictionary<string, object> m_Fields = new Dictionary<string, object>();

		public void AddField(string fieldName, string value) { m_Fields[fieldName] = value; }
		public void AddBinaryData(string fieldName, byte[] contents) { m_Fields[fieldName] = contents; }
	}

	public sealed class WWW
	{
		public readonly string url;

		public WWW(string url) { this.url = url; Debug.Log("[WWW] a web request failed: offline"); }
		public WWW(string url, WWWForm form) : this(url) { }

		public string error { get { return "Cannot connect to destination host"; } }
		public string text { get { return ""; } }
		/// <summary>Nothing is downloaded: the image is a blank texture, and loading it leaves a texture as it was.</summary>
		public Texture2D textureNonReadable { get { return new Texture2D(); } }
		public void LoadImageIntoTexture(Texture2D tex) { }
		public void Dispose() { }
	}
}
