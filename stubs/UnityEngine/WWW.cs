//Stand-in for the Unity engine's WWW, WWWForm and Texture2D: real HTTP requests, and textures that keep the image's bytes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }

		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
	}

	//a GET for a URL, a form POST for a URL with a WWWForm
	public class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient();

		readonly CancellationTokenSource cancel = new CancellationTokenSource();
		readonly MemoryStream body = new MemoryStream();
		int received;
		string failure;
		volatile bool done;

		public WWW(string url) : this(url, null) { }

		public WWW(string url, WWWForm form)
		{
			HttpRequestMessage message = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, url);
			if (form != null)
				message.Content = new FormUrlEncodedContent(form.fields);
			Task.Run(() => Fetch(message));
		}

		async Task Fetch(HttpRequestMessage message)
		{
			try
			{
				using (HttpResponseMessage response = await client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, cancel.Token))
				using (Stream stream = await response.Content.ReadAsStreamAsync(cancel.Token))
				{
					if (!response.IsSuccessStatusCode)
						failure = (int)response.StatusCode + " " + response.ReasonPhrase;
					byte[] buffer = new byte[8192];
					int read;
					while ((read = await stream.ReadAsync(buffer, 0, buffer.Length, cancel.Token)) > 0)
					{
						lock (body)
							body.Write(buffer, 0, read);
						Interlocked.Add(ref received, read);
					}
				}
			}
			catch (Exception e)
			{
				failure = e.Message;
			}
			done = true;
		}

		public bool isDone { get { return done; } }

		//grows as the body arrives
		public int bytesDownloaded { get { return received; } }

		//null on success
		public string error { get { return done ? failure : null; } }

		public string text { get { return Encoding.UTF8.GetString(Bytes()); } }

		//null when the body is not a PNG or JPEG image
		public Texture2D texture
		{
			get
			{
				Texture2D image = new Texture2D(2, 2);
				return image.LoadImage(Bytes()) ? image : null;
			}
		}

		byte[] Bytes()
		{
			lock (body)
				return body.ToArray();
		}

		public void Dispose() { cancel.Cancel(); }
	}

	//no renderer: keeps the image's bytes
	public class Texture2D : Object
	{
		byte[] image;

		public Texture2D(int width, int height) { }

		//false unless the data is a PNG or JPEG image
		public bool LoadImage(byte[] data)
		{
			bool png = data.Length > 8 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G';
			bool jpeg = data.Length > 3 && data[0] == 0xFF && data[1] == 0xD8 && data[2] == 0xFF;
			if (png || jpeg)
				image = data;
			return png || jpeg;
		}

		public byte[] EncodeToPNG() { return image; }
	}
}
