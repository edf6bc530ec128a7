// Stand-in for the Unity engine's WWW: real HTTP for http and https addresses, file reads for file and jar:file addresses; a bundle address gives an empty placeholder bundle.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWWForm
	{
		internal byte[] data = new byte[0];
	}

	public sealed class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient();
		volatile bool _done;
		AssetBundle _bundle;

		public string url { get; private set; }
		public string error { get; private set; }
		public byte[] bytes { get; private set; }
		public string text { get { return bytes == null ? "" : System.Text.Encoding.UTF8.GetString(bytes); } }
		public Dictionary<string, string> responseHeaders { get; private set; }
		public bool isDone { get { return _done; } }

		public WWW(string url) : this(url, (byte[])null, null)
		{
		}

		public WWW(string url, byte[] postData) : this(url, postData ?? new byte[0], null)
		{
		}

		public WWW(string url, WWWForm form) : this(url, form.data, null)
		{
		}

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			responseHeaders = new Dictionary<string, string>();
			if (url.StartsWith("http://") || url.StartsWith("https://"))
				Send(postData, headers);
			else
				ReadFile();
		}

		void ReadFile()
		{
			string path = url.Replace("jar:file://", "").Replace("file://", "");
			int inPackage = path.IndexOf("!/");
			if (inPackage >= 0)
				path = path.Substring(0, inPackage) + "/" + path.Substring(inPackage + 2);
			if (File.Exists(path))
				bytes = File.ReadAllBytes(path);
			else if (!path.EndsWith(".unity3d"))
				error = "Couldn't open file " + path;
			_done = true;
		}

		async void Send(byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
				if (postData != null)
				{
					request.Content = new ByteArrayContent(postData);
					request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
				}
				if (headers != null)
					foreach (KeyValuePair<string, string> h in headers)
						request.Headers.TryAddWithoutValidation(h.Key, h.Value);
				HttpResponseMessage response = await client.SendAsync(request).ConfigureAwait(false);
				bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
				responseHeaders["STATUS"] = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
				foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers)
					responseHeaders[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
				if ((int)response.StatusCode >= 400)
					error = (int)response.StatusCode + " " + response.ReasonPhrase;
			}
			catch (Exception e)
			{
				error = e.Message;
			}
			_done = true;
		}

		public AssetBundle assetBundle
		{
			get
			{
				if (_bundle == null && url.EndsWith(".unity3d"))
					_bundle = AssetBundle.CreateFromFile(url);
				return _bundle;
			}
		}

		public void Dispose()
		{
		}
	}
}
