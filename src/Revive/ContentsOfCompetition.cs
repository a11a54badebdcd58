/*
 * Holds the competition's display texts, button labels and three images. These come either from
 * the server answer or from data saved earlier on the device.
 */
using UnityEngine;

namespace Revive
{

//content of competition from the server or from PlayerPrefs
public class ContentsOfCompetition
{
	/// <summary>
	/// Tests see 1 for content loaded from the server and 13 for the default content.
	/// </summary>
	public int ID;

	//buttons
	public string main_competition_button;
	public string main_competition_button_off;
	public string main_competition_button_noInternet;

	//FC face
	public string fc_face_tagline;
	public string fc_face_rules_tagline;
	public string fc_face_rules_1;
	public string fc_face_rules_3;
	public string fc_face_btn_1;
	public string fc_face_btn_2;
	public string fc_face_ppup_key_received_1;
	public string fc_face_ppup_key_received_2;
	public string no_send_bottom_txt;

	//images
	public Texture2D free_car_image;
	public Texture2D competition_logo;
	public Texture2D no_send_bottom;
}

}
