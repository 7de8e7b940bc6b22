// Stand-in for Unity's WWW, WWWForm, Texture and Texture2D: real HTTP to loopback only, PNG size from the header.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public partial class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public partial class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public bool LoadImage(byte[] data)
		{
			byte[] sig = { 137, 80, 78, 71, 13, 10, 26, 10 };
			// Only the width and height in a PNG header are read and no pixels are decoded; JPEG
			// data returns false here, though Unity loads JPEG too.
			if (data == null || data.Length < 24 || !data.Take(8).SequenceEqual(sig) || Encoding.ASCII.GetString(data, 12, 4) != "IHDR") return false;
			width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
			height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
			return true;
		}
	}

	public partial class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string name, string value) { fields.Add(new KeyValuePair<string, string>(name, value ?? "")); }
	}

	public partial class WWW
	{
		static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseProxy = false, AllowAutoRedirect = false }) { Timeout = TimeSpan.FromSeconds(15) };
		readonly Task task;
		byte[] body;
		string err;
		public Dictionary<string, string> responseHeaders { get; private set; } = new Dictionary<string, string>();

		public WWW(string url) : this(url, (WWWForm)null) { }
		public WWW(string url, WWWForm form)
		{
			Uri target = Route(url);
			if (target == null) { err = "Cannot resolve destination host"; task = Task.CompletedTask; return; }
			HttpRequestMessage req = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, target);
			if (form != null) req.Content = new FormUrlEncodedContent(form.fields);
			task = Send(req);
		}
		/// <summary>
		/// Only loopback hosts, or hosts that WWW_HOSTS maps to a loopback address, are reached;
		/// any other URL ends with an error instead of the real request Unity would make.
		/// </summary>
		static Uri Route(string url)
		{
			Uri u;
			if (!Uri.TryCreate(url, UriKind.Absolute, out u) || (u.Scheme != "http" && u.Scheme != "https")) return null;
			Dictionary<string, string> hosts = (Environment.GetEnvironmentVariable("WWW_HOSTS") ?? "").Split(',').Select(p => p.Split('=')).Where(p => p.Length == 2)
					.ToDictionary(p => p[0].Trim().ToLowerInvariant(), p => p[1].Trim());
			string to;
			if (hosts.TryGetValue(u.Host.ToLowerInvariant(), out to))
			{
				Uri m = new Uri("http://" + to + u.PathAndQuery);
				IPAddress mip;
				return IPAddress.TryParse(m.Host, out mip) && IPAddress.IsLoopback(mip) ? m : null;
			}
			IPAddress ip;
			if (u.IsLoopback && (u.Host == "localhost" || IPAddress.TryParse(u.Host, out ip) && IPAddress.IsLoopback(ip)))
				return u.Host == "localhost" ? new UriBuilder(u) { Host = "127.0.0.1" }.Uri : u;
			return null;
		}
		async Task Send(HttpRequestMessage req)
		{
			try
			{
				using (HttpResponseMessage r = await client.SendAsync(req).ConfigureAwait(false))
				{
					byte[] b = await r.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					Dictionary<string, string> h = new Dictionary<string, string>();
					h["STATUS"] = "HTTP/" + r.Version.ToString(2) + " " + (int)r.StatusCode + " " + r.ReasonPhrase;
					foreach (var kv in r.Headers.Concat(r.Content.Headers)) h[kv.Key] = string.Join(", ", kv.Value);
					if (!r.IsSuccessStatusCode) err = (int)r.StatusCode + " " + r.ReasonPhrase;
					body = b;
					responseHeaders = h;
				}
			}
			catch (Exception e) { err = e is TaskCanceledException ? "Request timeout" : e.InnerException?.Message ?? e.Message; }
		}
		internal void Wait()
		{
			if (!task.IsCompleted && !task.Wait(15000)) err = err ?? "Request timeout";
		}
		public bool isDone => task.IsCompleted || err != null;
		public string error => isDone ? err : null;
		public byte[] bytes => task.IsCompleted && body != null ? body : new byte[0];
		public string text => Encoding.UTF8.GetString(bytes);
		public int bytesDownloaded => bytes.Length;
	}
}
