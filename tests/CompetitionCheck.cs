using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Revive;
using UnityEngine;

//a competition server stand-in on a free port serving a copy of the sample data, and a new CompetitionManager on a new device folder pointed at it
sealed class CompetitionCheck : IDisposable
{
	readonly string root = Directory.CreateTempSubdirectory().FullName;
	public readonly string folder;
	public readonly string imagePath;
	public int loads;
	public readonly List<string> errors = new List<string>();
	readonly CompetitionServer server;

	public CompetitionCheck()
	{
		folder = Path.Combine(root, "server");
		imagePath = Path.Combine(root, "device");
		string sample = Path.Combine(AppContext.BaseDirectory, "data");
		foreach (string file in Directory.GetFiles(sample, "*", SearchOption.AllDirectories))
		{
			string copy = Path.Combine(folder, Path.GetRelativePath(sample, file));
			Directory.CreateDirectory(Path.GetDirectoryName(copy));
			File.Copy(file, copy);
		}
		int port = FreePort();
		Write("zone29.txt", Read("zone29.txt").Replace("127.0.0.1:8428", "127.0.0.1:" + port));
		server = new CompetitionServer(port, folder);

		Application.persistentDataPath = Path.Combine(imagePath, "data");
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		CompetitionManager.Init();
		CompetitionManager.instance.serverAdress = "http://127.0.0.1:" + port + "/revive3/www/delivery/vbcvb";
		CompetitionManager.OnLoad = () => loads++;
		CompetitionManager.OnError = reason => errors.Add(reason);
	}

	public static int FreePort()
	{
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}

	//checks the server, runs the frames until OnLoad or OnError, then a few more so that a second event would show
	public void Check(float timeLimit = 10)
	{
		int events = loads + errors.Count;
		CompetitionManager.CheckServerForCompetition();
		FrameLoop.RunUntil(() => loads + errors.Count > events, timeLimit);
		FrameLoop.RunUntil(() => false, 0.2f);
	}

	public string Read(string file) { return File.ReadAllText(Path.Combine(folder, file)); }

	public void Write(string file, string text) { File.WriteAllText(Path.Combine(folder, file), text); }

	public void Dispose()
	{
		server.Dispose();
		Directory.Delete(root, true);
	}
}
