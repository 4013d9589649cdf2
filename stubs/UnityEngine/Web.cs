// Stand-in for the Unity engine (UnityEngine): downloads and asset bundles. A WWW fetches its URL
// for real when it is made (file:// from disk, http:// through HttpClient, so that
// HttpClient.DefaultProxy applies) and is done from then on, which keeps frames deterministic.
using System;
using System.IO;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
	public class WWW : YieldInstruction
	{
		public readonly string url;
		public byte[] bytes { get; private set; }
		public string error { get; private set; }
		AssetBundle bundle;

		public WWW(string url)
		{
			this.url = url;
			try
			{
				Uri uri = new Uri(url);
				if (uri.IsFile)
				{
					bytes = File.ReadAllBytes(uri.LocalPath);
				}
				else
				{
					using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) })
					using (HttpResponseMessage response = client.GetAsync(uri).GetAwaiter().GetResult())
					{
						if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
						else bytes = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
					}
				}
			}
			catch (Exception e)
			{
				error = e.Message;
			}
		}

		WWW(string url, byte[] cached) { this.url = url; bytes = cached; }

		/// <summary>Takes the bytes from the cache when this url and version are there, else downloads them and caches them.</summary>
		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			byte[] cached = Caching.Get(url, version);
			if (cached != null) return new WWW(url, cached);
			var download = new WWW(url);
			if (download.error == null) Caching.Put(url, version, download.bytes);
			return download;
		}

		/// <summary>Lets go of the downloaded bytes; a bundle already taken stays usable.</summary>
		public void Dispose() { bytes = null; }

		public bool isDone { get { return true; } }
		public float progress { get { return 1; } }
		public string text { get { return bytes == null ? "" : Encoding.UTF8.GetString(bytes); } }

		public AssetBundle assetBundle
		{
			get
			{
				if (error != null) throw new InvalidOperationException("The download failed: " + error);
				return bundle ?? (bundle = new AssetBundle { name = Path.GetFileName(url) });
			}
		}
	}

	/// <summary>The tracks' bundles here are blank placeholders, so a bundle holds no assets.</summary>
	public class AssetBundle : Object
	{
		internal AssetBundle() { }

		public Object[] LoadAll() { return new Object[0]; }
	}
}
