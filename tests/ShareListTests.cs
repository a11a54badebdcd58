/*
 * Tests the share table built from the string table: six entries, replacement by
 * UpdateShareParameters, no entry added for an unknown name, and a braced caption kept as written.
 * ShareList and StringManager are static, so one test's changes are visible to the others.
 */
using System.Collections.Generic;
using System.Reflection;
using Xunit;

public class ShareListTests
{
	[Fact]
	public void BuildsAnEntryForEveryShareNameFromTheStringTable()
	{
		Assert.Equal(6, ShareList.shares.Count);
		SocialMedia.Share levelUp = ShareList.shares[ShareList.ShareName.LevelUp];
		Assert.Equal("Level up", levelUp.linkName);
		Assert.Equal("New level", levelUp.caption);
		Assert.Equal("I have just reached level 99!", levelUp.description);
		Assert.Equal(0, levelUp.fuelReward);
		SocialMedia.Share decal = ShareList.shares[ShareList.ShareName.DecalBought];
		Assert.Equal("New decal for my CAR_NAME", decal.linkName);
		Assert.Equal("Look at my new decal: SOME_LINK", decal.description);
		Assert.Equal(1, decal.silverReward);
	}

	[Fact]
	public void UpdateShareParametersReplacesTheEntry()
	{
		// Overwrites RaceWon for every later test; the count checks elsewhere do not depend on it.
		ShareList.UpdateShareParameters(ShareList.ShareName.RaceWon, null, new[] { "Ann", "7", "SPRINT", "Tier 2" }, "5", "250");
		SocialMedia.Share raceWon = ShareList.shares[ShareList.ShareName.RaceWon];
		Assert.Equal("Ann won a SPRINT race at level 7 in Tier 2!", raceWon.description);
		Assert.Equal(5, raceWon.fuelReward);
		Assert.Equal(250, raceWon.silverReward);
	}

	[Fact]
	public void UpdatingANameNotInTheListChangesNothing()
	{
		// 99 is no declared ShareName; the count stays six and no key is added.
		ShareList.UpdateShareParameters((ShareList.ShareName)99, null, null, "5", "5");
		Assert.Equal(6, ShareList.shares.Count);
		Assert.False(ShareList.shares.ContainsKey((ShareList.ShareName)99));
	}

	[Fact]
	public void KeepsACaptionWithBracesAsItIs()
	{
		// Touching ShareList.shares builds the table from StringManager, so the private dictionary
		// read next is already loaded.
		Assert.Equal(6, ShareList.shares.Count);
		Dictionary<string, string> strings = (Dictionary<string, string>)typeof(StringManager).GetField("strings", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		strings["share_carPhoto_caption"] = "My car {new}";
		try
		{
			// The caption keeps its braces unchanged even though parameters are passed.
			Assert.Equal("My car {new}", ShareList.SetNewShare(ShareList.ShareName.CarPhoto, null, new[] { "SOME_LINK" }, "1", "1").caption);
		}
		finally
		{
			// Restored in finally so the other tests see the original caption.
			strings["share_carPhoto_caption"] = "My car";
		}
	}
}
