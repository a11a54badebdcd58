/*
 * Holds the competition settings the server sends: on/off, version, end time both as DateTime and
 * Unix seconds, results flag, zone id, race count and one app version string per platform.
 */
using System;

namespace Revive
{

//configuration of competition from the server
public class ConfigurationOfCompetition
{
	public bool competition_on_off;
	public float competition_version;
	public DateTime competition_end;
	/// <summary>
	/// For the sample server data the tests expect 1801439999 here.
	/// </summary>
	public long competition_end_unixTimeStamp;
	public bool competition_results;
	public int competition_zoneid;
	public int rules_races_amount;

	//version App
	public string app_version_ios;
	public string app_version_and;
	public string app_version_wp8;
	public string app_version_wp81;
	public string app_version_w;
	public string app_version_osx;
	public string app_version_ama;
	public string app_version_bb;
}

}
