//The host's part: starts CompetitionManager against a competition server, runs the frames until OnLoad or OnError, then prints the share list.
using System;
using Revive;
using UnityEngine;

/// <summary>
/// Handlers must be attached before CheckServerForCompetition, since StartCoroutine runs a routine
/// up to its first yield inside the call, so an event can fire before the frame loop starts.
/// </summary>
static class Program
{
	//Example <server address>
	static void Main(string[] args)
	{
		bool loaded = false;
		string error = null;
		CompetitionManager.Init();
		// args[0] is the server address; running with no argument throws here.
		CompetitionManager.instance.serverAdress = args[0];
		CompetitionManager.OnLoad += () => loaded = true;
		CompetitionManager.OnError += reason => error = reason;
		CompetitionManager.CheckServerForCompetition();
		// Each frame sleeps 16 ms and then resumes ready coroutines. The bool result is ignored
		// because the branch below tells a timeout apart by neither flag being set.
		FrameLoop.RunUntil(() => loaded || error != null, 30);

		// Error is tested first, so if both events fired the error is what gets printed.
		if (error != null)
			Console.WriteLine("Error: " + error);
		else if (loaded)
			PrintCompetition(CompetitionManager.instance);
		else
			Console.WriteLine("Neither OnLoad nor OnError within 30 s");

		// The share list is printed whatever the competition outcome was.
		foreach (var share in ShareList.shares)
			PrintShare(share.Key, share.Value);
		// The four strings fill the RaceWon description. Going by ShareListTests, this gives "Ann
		// won a SPRINT race at level 12 in Tier 2!", with fuel 3 and silver 150.
		ShareList.UpdateShareParameters(ShareList.ShareName.RaceWon, null, new[] { "Ann", "12", "SPRINT", "Tier 2" }, "3", "150");
		Console.WriteLine("Updated:");
		PrintShare(ShareList.ShareName.RaceWon, ShareList.shares[ShareList.ShareName.RaceWon]);
	}

	static void PrintCompetition(CompetitionManager manager)
	{
		Console.WriteLine("Loaded competition:");
		// Only public fields are listed, configuration first; null fields print as empty text.
		foreach (object values in new object[] { manager.configurationOfCompetition, manager.contentsOfCompetition })
			foreach (var field in values.GetType().GetFields())
			{
				object value = field.GetValue(values);
				Texture2D image = value as Texture2D;
				// Textures print as the length of their kept bytes.
				Console.WriteLine("  " + field.Name + ": " + (image != null ? image.EncodeToPNG().Length + " bytes" : value));
			}
	}

	static void PrintShare(ShareList.ShareName name, SocialMedia.Share share)
	{
		Console.WriteLine(name + ": " + share.linkName + " | " + share.caption + " | " + share.description + " | fuel " + share.fuelReward + ", silver " + share.silverReward);
	}
}
