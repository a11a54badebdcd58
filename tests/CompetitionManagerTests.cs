/*
 * Checks the loading paths of CompetitionManager: a fresh load from the server, reuse of saved
 * data when the version is not newer, and default content when nothing is saved. Each test uses
 * its own CompetitionCheck, so the server folder and device folder start new.
 */
using System.IO;
using Revive;
using UnityEngine;
using Xunit;

public class CompetitionManagerTests
{
	/// <summary>
	/// Image field names; after a load each is saved in the device folder as name plus "1.png".
	/// </summary>
	static readonly string[] images = { "free_car_image", "competition_logo", "no_send_bottom" };

	[Fact]
	public void LoadsANewCompetitionFromTheServer()
	{
		using (CompetitionCheck check = new CompetitionCheck())
		{
			check.Check();

			Assert.Empty(check.errors);
			Assert.Equal(1, check.loads);
			CompetitionManager manager = CompetitionManager.instance;
			Assert.Equal(29, manager.configurationOfCompetition.competition_zoneid);
			Assert.Equal(1801439999, manager.configurationOfCompetition.competition_end_unixTimeStamp);
			Assert.Equal("Win a free car", manager.contentsOfCompetition.fc_face_tagline);
			// Texture2D keeps raw bytes, so the loaded logo must equal the served file byte for
			// byte.
			Assert.Equal(File.ReadAllBytes(Path.Combine(check.folder, "images", "competition_logo.png")), manager.contentsOfCompetition.competition_logo.EncodeToPNG());
			foreach (string image in images)
				Assert.True(File.Exists(Path.Combine(check.imagePath, image + "1.png")), image);
			// The version is kept as a float pref and the raw content answer as a string pref.
			Assert.Equal(1f, PlayerPrefs.GetFloat("ReviveCompetitionVersion", 0));
			Assert.Equal(check.Read("zone29.txt"), PlayerPrefs.GetString("ReviveContentJson", null));
		}
	}

	[Fact]
	public void ReusesTheSavedCompetitionWhenTheServerVersionIsNotNewer()
	{
		using (CompetitionCheck check = new CompetitionCheck())
		{
			check.Check();
			// Removing the images and the content file from the server and blanking the in-memory
			// content leaves only the saved prefs and device image files to supply the second
			// load.
			Directory.Delete(Path.Combine(check.folder, "images"), true);
			File.Delete(Path.Combine(check.folder, "zone29.txt"));
			CompetitionManager.instance.contentsOfCompetition = new ContentsOfCompetition();

			check.Check();

			Assert.Empty(check.errors);
			Assert.Equal(2, check.loads);
			ContentsOfCompetition contents = CompetitionManager.instance.contentsOfCompetition;
			Assert.Equal("Win a free car", contents.fc_face_tagline);
			Assert.NotNull(contents.free_car_image);
			Assert.NotNull(contents.competition_logo);
			Assert.NotNull(contents.no_send_bottom);
		}
	}

	[Fact]
	public void UsesTheDefaultContentWhenNothingIsSaved()
	{
		using (CompetitionCheck check = new CompetitionCheck())
		{
			// With version 0 and nothing saved, the expected result is ID 13 and that raw button
			// text.
			check.Write("zone28.txt", check.Read("zone28.txt").Replace("\"competition_version\":1", "\"competition_version\":0"));
			Directory.CreateDirectory(check.imagePath);
			File.Copy(Path.Combine(check.folder, "images", "competition_logo.png"), Path.Combine(check.imagePath, "competition_logo0.png"));

			check.Check();

			Assert.Empty(check.errors);
			Assert.Equal(1, check.loads);
			Assert.Equal(13, CompetitionManager.instance.contentsOfCompetition.ID);
			Assert.Equal("maincompetitionbutton", CompetitionManager.instance.contentsOfCompetition.main_competition_button);
		}
	}
}
