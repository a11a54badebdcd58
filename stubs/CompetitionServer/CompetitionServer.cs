//Stand-in for the competition server (an ad server's delivery address): serves a folder over HTTP on 127.0.0.1.
//A form POST with zoneid=N answers with the file zoneN.txt, a GET with the file at its path; a file that is not there is a 404.
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

public class CompetitionServer : IDisposable
{
	readonly HttpListener listener = new HttpListener();
	readonly string folder;

	public CompetitionServer(int port, string folder)
	{
		this.folder = folder;
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		Task.Run(Serve);
	}

	async Task Serve()
	{
		while (true)
		{
			HttpListenerContext context;
			try
			{
				context = await listener.GetContextAsync();
			}
			catch (Exception)
			{
				return; //stopped
			}
			Answer(context);
		}
	}

	void Answer(HttpListenerContext context)
	{
		string file = context.Request.Url.AbsolutePath.TrimStart('/');
		if (context.Request.HttpMethod == "POST")
		{
			using (StreamReader form = new StreamReader(context.Request.InputStream))
				file = "zone" + HttpUtility.ParseQueryString(form.ReadToEnd())["zoneid"] + ".txt";
		}
		string path = Path.Combine(folder, file);
		if (File.Exists(path))
		{
			byte[] body = File.ReadAllBytes(path);
			context.Response.OutputStream.Write(body, 0, body.Length);
		}
		else
		{
			context.Response.StatusCode = 404;
		}
		context.Response.Close();
	}

	public void Dispose() { listener.Close(); }

	//CompetitionServer <port> <folder>
	static void Main(string[] args)
	{
		using (new CompetitionServer(int.Parse(args[0]), args[1]))
		{
			Console.WriteLine("Competition server stand-in on http://127.0.0.1:" + args[0] + "/ serving " + args[1]);
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
