/*
 * Points a CompetitionManager at a local competition server, breaks that server's data or
 * connection, and checks which reasons reach OnError. Each case expects exactly one error per
 * failed check.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using Revive;
using UnityEngine;
using Xunit;

public class CompetitionErrorTests
{
	[Theory]
	[InlineData("zone28.txt", "<ObraTiaConfigurationOfCompetition>", "", "No Configuration")]
	[InlineData("zone28.txt", ",\"app_version_bb\":\"1.0\"", "", "Configuration Parser Error")]
	[InlineData("zone28.txt", "2027-01-31 23:59:59", "31.01.2027", "31.01.2027: Bad Format")]
	[InlineData("zone29.txt", "<ObraTiaContentOfCompetition>", "", "No Content")]
	[InlineData("zone29.txt", "\"ID\":1,", "", "Parse Exepction")]
	[InlineData("zone29.txt", "/images/free_car_image.png", "/zone28.txt", "No Free Car Image")]
	public void ReportsABadAnswerOnceThroughOnErrorAlone(string file, string oldText, string newText, string reason)
	{
		// Each row edits one served file by text replacement and expects its reason once and no
		// load. For example, the last row points the free car image at a text file, which
		// LoadImage rejects.
		using (CompetitionCheck check = new CompetitionCheck())
		{
			check.Write(file, check.Read(file).Replace(oldText, newText));

			check.Check();

			Assert.Equal(new[] { reason }, check.errors);
			Assert.Equal(0, check.loads);
		}
	}

	[Fact]
	public void ReportsFailedRequestsAndTheNextCheckStartsAgain()
	{
		using (CompetitionCheck check = new CompetitionCheck())
		{
			// Unreachable network gives "No Internet". A deleted zone file makes CompetitionServer
			// answer 404, which WWW reports as "404 Not Found".
			Application.internetReachability = NetworkReachability.NotReachable;
			check.Check();
			Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			string configuration = check.Read("zone28.txt");
			File.Delete(Path.Combine(check.folder, "zone28.txt"));
			check.Check();
			check.Write("zone28.txt", configuration);
			string content = check.Read("zone29.txt");
			File.Delete(Path.Combine(check.folder, "zone29.txt"));
			check.Check();
			check.Write("zone29.txt", content);
			// After every failure the next check starts over, so once both files are restored it
			// loads once, with ID 1.
			check.Check();

			Assert.Equal(new[] { "No Internet", "404 Not Found", "404 Not Found" }, check.errors);
			Assert.Equal(1, check.loads);
			Assert.Equal(1, CompetitionManager.instance.contentsOfCompetition.ID);
		}
	}

	[Fact]
	public void ReportsATimeOutWhenTheServerNeverAnswers()
	{
		using (CompetitionCheck check = new CompetitionCheck())
		{
			// This listener accepts connections but never answers, so the request just waits. It
			// passes only if "TimeOutError" arrives within the 10 s given to Check.
			TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
			silent.Start();
			CompetitionManager.instance.serverAdress = "http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port + "/";

			check.Check(10);

			// Stopped only after Check, so the port stays held while the request waits.
			silent.Stop();
			Assert.Equal(new[] { "TimeOutError" }, check.errors);
		}
	}
}
