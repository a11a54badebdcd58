/*
 * Builds one localized social-media share entry for each ShareName when the class is first used,
 * and lets callers rebuild an entry with new format parameters. SetNewShare maps the enum value to
 * a category string and composes text ids such as "share_raceWon_caption". It fetches each text
 * through StringManager, formats it, and parses the fuel and silver rewards as integers.
 * UpdateShareParameters replaces only entries already in the dictionary.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public static class ShareList
{
	public enum ShareName
	{
		ShareForFuel,
		LevelUp,
		RaceWon,
		CarBought,
		DecalBought,
		CarPhoto
	}
	
	/// <summary>
	/// Filled by the static constructor with one entry per ShareName value; UpdateShareParameters
	/// replaces values but never adds keys.
	/// </summary>
	public static Dictionary<ShareName, SocialMedia.Share > shares;
	
	static ShareList()
	{
		// Each block below builds one entry with its own fixed parameters. Dictionary.Add throws
		// on a duplicate key, so each ShareName may be added only once.
		shares = new Dictionary<ShareName, SocialMedia.Share >();
		{
			string[] linkNameParams = {"INIT_GAME_NAME"};
			string[] descriptionParams = null;
			string fuelRewParams = "0";
			string silverRewParams = "0";
			shares.Add(ShareName.ShareForFuel, SetNewShare(ShareName.ShareForFuel, linkNameParams, descriptionParams, fuelRewParams, silverRewParams ));
		}		
		{
			string[] linkNameParams = null;
			string[] descriptionParams = {"99"};
			string fuelRewParams = "0";
			string silverRewParams = "0";
			shares.Add(ShareName.LevelUp, SetNewShare(ShareName.LevelUp, linkNameParams , descriptionParams, fuelRewParams, silverRewParams ));
		}		
		{
			string[] linkNameParams = null;
			string[] descriptionParams = {"INIT_RACER_NAME", "99", "DUEL", "Tier 1"};
			string fuelRewParams = "1";
			string silverRewParams = "1";
			shares.Add(ShareName.RaceWon, SetNewShare(ShareName.RaceWon, linkNameParams, descriptionParams, fuelRewParams, silverRewParams ));
		}		
		{
			string[] linkNameParams = null;
			string[] descriptionParams = {"CAR_NAME", "SOME_LINK"};
			string fuelRewParams = "1";
			string silverRewParams = "1";
			shares.Add(ShareName.CarBought, SetNewShare(ShareName.CarBought, linkNameParams, descriptionParams, fuelRewParams, silverRewParams ));
		}		
		{
			string[] linkNameParams = {"CAR_NAME"};
			string[] descriptionParams = {"SOME_LINK"};
			string fuelRewParams = "1";
			string silverRewParams = "1";
			shares.Add(ShareName.DecalBought, SetNewShare(ShareName.DecalBought,linkNameParams, descriptionParams, fuelRewParams, silverRewParams ));
		}		
		{
			string[] linkNameParams = null;
			string[] descriptionParams = {"SOME_LINK"};
			string fuelRewParams = "1";
			string silverRewParams = "1";
			shares.Add(ShareName.CarPhoto, SetNewShare(ShareName.CarPhoto, linkNameParams, descriptionParams, fuelRewParams, silverRewParams ));
		}
	}
	
	public static SocialMedia.Share SetNewShare(ShareName shareName, string[] linkNameParams, string[] descriptionParams, string fuelRewParams, string silverRewParams)
	{
		// An enum value not matched below leaves the category empty, giving ids such as
		// "share__caption".
		string category = string.Empty;
		if(shareName == ShareName.ShareForFuel)
		{
			category = "sff";			
		}
		else if(shareName == ShareName.LevelUp)
		{
			category = "levelUp";			
		}
		else if(shareName == ShareName.RaceWon)
		{
			category = "raceWon";			
		}
		else if(shareName == ShareName.CarBought)
		{
			category = "carBought";			
		}
		else if(shareName == ShareName.DecalBought)
		{
			category = "decalBought";			
		}
		else if(shareName == ShareName.CarPhoto)
		{
			category = "carPhoto";			
		}
		// The caption is fetched with no parameters. Each reward text is formatted with its single
		// reward string and then passed to Convert.ToInt32, which throws if the result is not an
		// integer. For RaceWon, "1" is applied to "share_raceWon_fuelReward".
		return new SocialMedia.Share(SetText("share_"+category+"_linkName", linkNameParams), SetText("share_"+category+"_caption"), 
		                             SetText("share_"+category+"_description", descriptionParams), Convert.ToInt32(SetText("share_"+category+"_fuelReward", fuelRewParams)), 
		                             Convert.ToInt32(SetText("share_"+category+"_silverReward", silverRewParams)));
	}
	
	/// <summary>
	/// Keys not already in the dictionary are ignored rather than added.
	/// </summary>
	public static void UpdateShareParameters(ShareName shareName, string[] linkNameParams, string[] descriptionParams, string fuelRewParams, string silverRewParams)
	{
		if(shares.ContainsKey(shareName))
		{
			shares[shareName] = SetNewShare(shareName, linkNameParams, descriptionParams, fuelRewParams, silverRewParams );
		}
		else
		{
			return;
		}
	}
	
	/// <summary>
	/// The params array lets callers pass a single string, as the rewards do, or a whole array. A
	/// null array arrives here as null.
	/// </summary>
	static string SetText(string id, params string[] parameters)
	{
		string result = StringManager.Get(id);
		if(parameters != null && parameters.Length > 0)
		{
			// Only formatted when parameters are given. With null or none the localized text is
			// returned raw, so a text that contains braces is not passed to string.Format.
			result = string.Format(result, parameters);
		}
		return result;
	}
}
