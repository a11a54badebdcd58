using UnityEngine;
using System.Collections;
using System;
using System.IO;
using System.Text;
using System.Linq;
using System.Collections.Generic;
using System.Globalization;

namespace Revive
{

/// <summary>
/// Loads the competition configuration, then either fresh or cached content, then up to three
/// images. It ends by raising exactly one of OnLoad or OnError for each finished load.
/// </summary>
public class CompetitionManager : MonoBehaviour
{  
	// create instance
	public static CompetitionManager instance;

    // content of competition
    public ContentsOfCompetition contentsOfCompetition;
    public ConfigurationOfCompetition configurationOfCompetition;

    /// <summary>
    /// Static, so subscribers outlive any single instance. Raised only after the content and every
    /// non-empty image are in place.
    /// </summary>
    public static Action OnLoad;//delegate to call OnLoad
	/// <summary>
	/// Gets a short reason such as "No Internet", "TimeOutError", or the request's own error text.
	/// </summary>
	public static Action<string> OnError;//delegate to call OnError
	
	/// <summary>
	/// Sent as the "zoneid" field of the first request only. The content request uses
	/// competition_zoneid from the configuration instead.
	/// </summary>
	public string zoneIdForCompetition = "28";//id zone on rev3 server
	public string serverAdress = "http://competition-server.example/revive3/www/delivery/vbcvb";//competition server address

	private static bool DeviceIsConnected { get { return (Application.internetReachability != NetworkReachability.NotReachable); } }

	/// <summary>
	/// Guards against starting a second load while one is running. Error and LoadedCompetition
	/// reset it, so every path that ends a load must reach one of them or no further check will
	/// start.
	/// </summary>
	private bool loadingCompetition = false;//check is competition loading

    //init CompetitionManager
	public static void Init()
    {
		//create instance
		instance = CreationHelper.SpawnScriptInstance<CompetitionManager>(PersistentAnchor.Get());
		instance.name = "CompetitionManager";

		//init content
		instance.configurationOfCompetition = new ConfigurationOfCompetition();
        instance.contentsOfCompetition = new ContentsOfCompetition();
	}
    
    //when we check server for competition we call this func
	public static void CheckServerForCompetition()
	{
		// Init must have run first, otherwise instance is null here.
		instance.CheckServer();
	}

    //check server to find competition, or not
	void CheckServer()
	{
        //check internet connection
		if(DeviceIsConnected == false)
		{
			// Reported even while a load is in progress, which keeps loadingCompetition until it ends.
			bool loading = loadingCompetition;
			Error("No Internet");
			loadingCompetition = loading;
		}
		else
		{
			if(loadingCompetition == false)
			{
				loadingCompetition = true;
				// The flag is set before the coroutine starts, so a repeated call in the same
				// frame is ignored.
				StartCoroutine(GetConfiguration(CreateMessageToSend()));
			}
		}
	}

	//create messeg what we send on server for view content
	WWWForm CreateMessageToSend()
	{
		WWWForm resultMessage = new WWWForm();
		resultMessage.AddField("zoneid", zoneIdForCompetition);
		return resultMessage;
	}

    //work with server
	IEnumerator GetConfiguration(WWWForm messageToSend)
    {
		// wait a frame
		yield return null;
		
		//donwload the json from server
		int bytesDownloaded = 0;
		// Idle timeout, not a total timeout. Any new bytes reset it to 5 seconds, so a slow but
		// steady download never times out.
		float waitTime = 5;
		using (var request = new WWW(serverAdress, messageToSend))
        {
			// Polled every 0.1 s. For example, with no bytes arriving the loop exits after about
			// 50 polls.
			while(request.isDone == false && waitTime > 0)
			{
				waitTime -= 0.1f;
				if(bytesDownloaded < request.bytesDownloaded)
				{
					waitTime = 5;
					bytesDownloaded = request.bytesDownloaded;
				}
				yield return new WaitForSeconds(0.1f);
			}
			
			//if after 5 seconds request don't done - stop!!!
			if(waitTime < 0)
			{
				Error("TimeOutError");
				yield break;
			}
			
			if(string.IsNullOrEmpty(request.error))
            {
				//server get us json with configuration for competition
				GetConfigurationFromJson(request.text);
			}
			else
			{
				Error(request.error);
			}
		}
	}
		
    IEnumerator GetContent(WWWForm messageToSend)
	{
		// wait a frame
		yield return null;

		//donwload the json from server
		int bytesDownloaded = 0;
		// Same idle timeout rules as in GetConfiguration.
		float waitTime = 5; //check server during 5 seconds
		using (var request = new WWW(serverAdress, messageToSend))
        {	
			while(request.isDone == false && waitTime > 0)
			{
				waitTime -= 0.1f;
				if(bytesDownloaded < request.bytesDownloaded)
				{
					waitTime = 5;
					bytesDownloaded = request.bytesDownloaded;
				}
				yield return new WaitForSeconds(0.1f);
			}
			
			//if after 5 seconds request don't done - stop!!!
			if(waitTime < 0)
			{
				Error("TimeOutError");
				yield break;
			}
			
			if(string.IsNullOrEmpty(request.error))
            {
				SetCompetitionVersion(configurationOfCompetition.competition_version);//save new version of competition
				//server get us json with content for competition
				yield return StartCoroutine(GetContentFromJson(request.text));
			}
			else
			{
				Error(request.error);
				yield break;
			}
		}
	}

    //get config from json what we get from server
    void GetConfigurationFromJson(string configuration)
    {
        //if server get empty request we report an error
        if (configuration == string.Empty)
        {
            Error("No Configuration");
            return;
        }

		// The JSON must sit between the two markers with text on both sides. For example,
		// "a<Tag>{...}</Tag>b" splits into 3 parts and part 1 is the JSON. With nothing before or
		// after the markers, RemoveEmptyEntries leaves fewer than 3 parts, and that is reported as
		// "No Configuration".
		string[] parts = configuration.Split( new string[]{"<ObraTiaConfigurationOfCompetition>","</ObraTiaConfigurationOfCompetition>"}, StringSplitOptions.RemoveEmptyEntries );
		
		if(parts.Length == 3)
		{
			try
			{
				object objectOfConfiguration = Json.Deserialize( parts[1] );//parse json on object
				
				// Any missing key or failed cast in this block is caught below and reported as
				// "Configuration Parser Error".
				configurationOfCompetition.competition_on_off = System.Convert.ToBoolean (((IDictionary)objectOfConfiguration) ["competition_on_off"]); //competition is on or off
				
				//get competition version
				float.TryParse( ((IDictionary)objectOfConfiguration) ["competition_version"].ToString(),out configurationOfCompetition.competition_version );

                //get end competition
                string competition_end = (string)((IDictionary)objectOfConfiguration)["competition_end"];
                // Reset first so that a failed parse does not leave the previous end date in
                // place.
                configurationOfCompetition.competition_end = new System.DateTime();

                try
                {
                    // Expects exactly this layout, for example "2020-01-31 23:59:59". ParseExact
                    // yields an unspecified kind, and the subtraction from the UTC epoch treats it
                    // as UTC.
                    configurationOfCompetition.competition_end = System.DateTime.ParseExact(competition_end, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                    System.DateTime epochStart = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
                    // Whole seconds since 1970-01-01. For example, 1970-01-02 00:00:00 gives
                    // 86400.
                    configurationOfCompetition.competition_end_unixTimeStamp = (long)(configurationOfCompetition.competition_end - epochStart).TotalSeconds;
                }
                catch (System.FormatException)
                {
                    Error(competition_end + ": Bad Format");
                    return;
                }
                catch (System.OverflowException)
                {
                    Error(competition_end + ": Overflow");
                    return;
                }

                //get competition results on or off
                configurationOfCompetition.competition_results = System.Convert.ToBoolean (((IDictionary)objectOfConfiguration) ["competition_results"]);

                //get zoneid for content request
                int.TryParse(((IDictionary)objectOfConfiguration)["competition_zoneid"].ToString(), out configurationOfCompetition.competition_zoneid);
				
				//get rules races amount
				int.TryParse( ((IDictionary)objectOfConfiguration) ["rules_races_amount"].ToString(),out configurationOfCompetition.rules_races_amount );
				
				//get version App
				configurationOfCompetition.app_version_ios = ((IDictionary)objectOfConfiguration) ["app_version_ios"].ToString();
				// Every platform key must be present, since ToString on a missing value throws and
				// fails the whole configuration.
				configurationOfCompetition.app_version_and = ((IDictionary)objectOfConfiguration) ["app_version_and"].ToString();
				configurationOfCompetition.app_version_wp8 = ((IDictionary)objectOfConfiguration) ["app_version_wp8"].ToString();
				configurationOfCompetition.app_version_wp81 = ((IDictionary)objectOfConfiguration) ["app_version_wp81"].ToString();
				configurationOfCompetition.app_version_w = ((IDictionary)objectOfConfiguration) ["app_version_w"].ToString();
				configurationOfCompetition.app_version_osx = ((IDictionary)objectOfConfiguration) ["app_version_osx"].ToString();
				configurationOfCompetition.app_version_ama = ((IDictionary)objectOfConfiguration) ["app_version_ama"].ToString();
				configurationOfCompetition.app_version_bb = ((IDictionary)objectOfConfiguration) ["app_version_bb"].ToString();	
			}
			catch
			{
				Error("Configuration Parser Error");
				return;
			}
			
			//if get version is highter then save version then get new content
			if(configurationOfCompetition.competition_version > GetCompetitionVersion())
			{
                //delete old version of TextureFrom local device
                DeleteOldVersionTexture2D();

				WWWForm messageToSend = new WWWForm();
				// This uses the zone from the configuration, not zoneIdForCompetition.
				messageToSend.AddField("zoneid", configurationOfCompetition.competition_zoneid);
				StartCoroutine(GetContent(messageToSend));
			}
			else
			{
				// If the versions are equal or the server's is lower, content comes from
				// PlayerPrefs, or from defaultJsonContent when nothing has been saved.
				GetSavedContent();
			}
		}
		else
		{
			Error("No Configuration");
		}
	}

    //save json with content in PlayerPrefs not save image, only if it URL
    void SaveContent(string contentJsonToSave)
	{	
		// Only the JSON text is stored. Images are cached separately as PNG files by
		// SaveTexture2D.
		PlayerPrefs.SetString("ReviveContentJson",contentJsonToSave);
		PlayerPrefs.Save();
	}

    //get saved content
	void GetSavedContent()
	{
		string savedContent = PlayerPrefs.GetString("ReviveContentJson",defaultJsonContent);
		StartCoroutine(GetContentFromJson(savedContent));
	}

    //get content from json what we get from server or from playerPrefs
	IEnumerator GetContentFromJson(string content)
	{
		// wait a frame
		yield return null;
		
		//if server get empty request we report an error
		if(content == string.Empty)
		{
			Error("No Content");
		}
		else
		{
			// The same three-part marker rule as for the configuration.
			string[] parts = content.Split( new string[]{"<ObraTiaContentOfCompetition>","</ObraTiaContentOfCompetition>"}, StringSplitOptions.RemoveEmptyEntries );
			
			if(parts.Length == 3)
			{
                object objectOfcontent = Json.Deserialize(parts[1]); //parse json on object
                
                //init references
                string no_send_bottom = null;
                string competition_logo = null;
                string free_car_image = null;
                
                // A parse failure raises OnError and stops this method.
                try {
                    //get content for competition
                    //ID
                    int.TryParse(((IDictionary)objectOfcontent)["ID"].ToString(), out contentsOfCompetition.ID);

                    //buttons
                    contentsOfCompetition.main_competition_button = (string)((IDictionary)objectOfcontent)["main_competition_button"];
					contentsOfCompetition.main_competition_button_off = (string)((IDictionary)objectOfcontent)["main_competition_button_off"];
                    contentsOfCompetition.main_competition_button_noInternet = (string)((IDictionary)objectOfcontent)["main_competition_button_noInternet"];

					//FC face
					contentsOfCompetition.fc_face_tagline = (string)((IDictionary)objectOfcontent)["fc_face_tagline"];
					
					contentsOfCompetition.fc_face_rules_tagline = (string)((IDictionary)objectOfcontent)["fc_face_rules_tagline"];
					contentsOfCompetition.fc_face_rules_1 = (string)((IDictionary)objectOfcontent)["fc_face_rules_1"];
					contentsOfCompetition.fc_face_rules_3 = (string)((IDictionary)objectOfcontent)["fc_face_rules_3"];

					contentsOfCompetition.fc_face_btn_1 = (string)((IDictionary)objectOfcontent)["fc_face_btn_1"];
					contentsOfCompetition.fc_face_btn_2 = (string)((IDictionary)objectOfcontent)["fc_face_btn_2"];

					contentsOfCompetition.fc_face_ppup_key_received_1 = (string)((IDictionary)objectOfcontent)["fc_face_ppup_key_received_1"];
					contentsOfCompetition.fc_face_ppup_key_received_2 = (string)((IDictionary)objectOfcontent)["fc_face_ppup_key_received_2"];
					
                    contentsOfCompetition.no_send_bottom_txt = (string)((IDictionary)objectOfcontent)["no_send_bottom_txt"];

                    //images
                    no_send_bottom = (string)((IDictionary)objectOfcontent)["no_send_bottom"];
                    competition_logo = (string)((IDictionary)objectOfcontent)["competition_logo"];                    

                    //free car
                    free_car_image = (string)((IDictionary)objectOfcontent)["free_car_image"];
                }
                catch
                {
                    Error("Parse Exepction");
                    yield break;
                }

                //save content once it has parsed
                SaveContent(content);
           
                ////////////////////////
                //get image for content
                //////////////////////

                //IMAGE Free Car
                if(free_car_image != null && free_car_image != string.Empty)
                {
                    // Tries the file cached for the current version before downloading.
                    contentsOfCompetition.free_car_image = LoadTexture2D("free_car_image");
                    
                    if (contentsOfCompetition.free_car_image == null)
                    {
                        yield return StartCoroutine(GetFreeCarImage(free_car_image));
                    }
                    
                    if(contentsOfCompetition.free_car_image == null)
                    {
                        // The download coroutine has already called Error, so the method stops
                        // here without raising OnLoad.
                        yield break;
                    }
                    else
                    {
                        SaveTexture2D("free_car_image", contentsOfCompetition.free_car_image);
                    }
                }

                //IMAGE Competition Logo
                if (competition_logo != null && competition_logo != string.Empty)
                {
                    contentsOfCompetition.competition_logo = LoadTexture2D("competition_logo");
                    
                    if (contentsOfCompetition.competition_logo == null)
                    {
                        yield return StartCoroutine(GetCompetitionLogoImage(competition_logo));
                    }
                    
                    if (contentsOfCompetition.competition_logo == null)
                    {
                        yield break;
                    }
                    else
                    {
                        SaveTexture2D("competition_logo", contentsOfCompetition.competition_logo);
                    }
                }
           
                //IMAGE No Send Bottom
                if(no_send_bottom != null && no_send_bottom != string.Empty)
                {
                    contentsOfCompetition.no_send_bottom = LoadTexture2D("no_send_bottom");
                    
                    if (contentsOfCompetition.no_send_bottom == null)
                    {
                        yield return StartCoroutine(GetNoSendBottomImage(no_send_bottom));
                    }

                    if (contentsOfCompetition.no_send_bottom == null)
                    {
                        yield break;
                    }
                    else
                    {
                        SaveTexture2D("no_send_bottom", contentsOfCompetition.no_send_bottom);
                    }
                }

                //if content and img is load
                LoadedCompetition();
			}
			else
			{
				Error("No Content");
			}
		}
	}
		
	//if an error was happen
	void Error(string msg)
	{
		// Clearing the flag allows CheckServerForCompetition to retry.
		loadingCompetition = false;
		
		if(OnError != null)
		{
			OnError(msg);
		}
	}
	
	//if we recive competition
	void LoadedCompetition()
	{
		loadingCompetition = false;
		
		if(OnLoad != null)
		{
			OnLoad();
		}
	}

    //get free car image from server
    IEnumerator GetFreeCarImage(string imagelink)
    {
        // wait a frame
        yield return null;

        //get image from link
        int bytesDownloaded = 0;
        float waitTime = 5; //check server during 5 seconds
        // There is no form here, so this is a GET to the URL taken from the content JSON.
        using (var request = new WWW(imagelink))
        {
            waitTime = 5;
            bytesDownloaded = 0;

            while (request.isDone == false && waitTime > 0)
            {
                waitTime -= Time.deltaTime;
                if (bytesDownloaded < request.bytesDownloaded)
                {
                    waitTime = 5;
                    bytesDownloaded = request.bytesDownloaded;
                }
                // Unlike the JSON requests, this polls every frame, so the 5-second idle timeout
                // closely tracks real time.
                yield return null;
            }

            //if after 5 seconds request don't done - stop!!!
            if (waitTime < 0)
            {
				Error("TimeOutError");
                yield break;
            }

            if (string.IsNullOrEmpty(request.error))
            {
                //if we get content what we need save it in global variable
                if(request.texture != null)
                {
                   // Written straight into contentsOfCompetition, which the caller reads after the
                   // yield.
                   contentsOfCompetition.free_car_image = request.texture;
                }
                else
                {
                    Error("No Free Car Image");
                    yield break;
                }
            }
            else
            {
                Error(request.error);
                yield break;
            }
        }
    }
    
    //get Competition Logo Image from server
    IEnumerator GetCompetitionLogoImage(string imagelink)
    {
        // wait a frame
        yield return null;

        //get image from link
        int bytesDownloaded = 0;
        float waitTime = 5; //check server during 5 seconds
        using (var request = new WWW(imagelink))
        {
            waitTime = 5;
            bytesDownloaded = 0;

            while (request.isDone == false && waitTime > 0)
            {
                waitTime -= Time.deltaTime;
                if (bytesDownloaded < request.bytesDownloaded)
                {
                    waitTime = 5;
                    bytesDownloaded = request.bytesDownloaded;
                }
                yield return null;
            }

            //if after 5 seconds request don't done - stop!!!
            if (waitTime < 0)
            {
                Error("TimeOutError");
                yield break;
            }

            if (string.IsNullOrEmpty(request.error))
            {
                //if we get content what we need save it in global variable
                if (request.texture != null)
                {
                    contentsOfCompetition.competition_logo = request.texture;
                }
                else
                {
                    Error("No Competition Logo Image");
                    yield break;
                }
            }
            else
            {
                Error(request.error);
                yield break;
            }
        }
    }

    //get No Send Bottom Image from server
    IEnumerator GetNoSendBottomImage(string imagelink)
    {
        // wait a frame
        yield return null;
        
        //get image from link
        int bytesDownloaded = 0;
        float waitTime = 5; //check server during 5 seconds
        using (var request = new WWW(imagelink))
        {
            waitTime = 5;
            bytesDownloaded = 0;
            
            while (request.isDone == false && waitTime > 0)
            {
                waitTime -= Time.deltaTime;
                if (bytesDownloaded < request.bytesDownloaded)
                {
                    waitTime = 5;
                    bytesDownloaded = request.bytesDownloaded;
                }
                yield return null;
            }

            //if after 5 seconds request don't done - stop!!!
            if (waitTime < 0)
            {
                Error("TimeOutError");
                yield break;
            }

            if (string.IsNullOrEmpty(request.error))
            {
                //if we get content what we need save it in global variable
                if (request.texture != null)
                {
                    contentsOfCompetition.no_send_bottom = request.texture;
                }
                else
                {
                    Error("No Send Bottom Image");
                    yield break;
                }
            }
            else
            {
                Error(request.error);
                yield break;
            }
        }
    }

    //SaveTexture2D on local device
    void SaveTexture2D(string name, Texture2D texture)
    {
        // The file sits in the parent of persistentDataPath and is named after the key and the
        // saved version. For example, with version 2 it is "competition_logo2.png". An existing
        // file is never overwritten.
        string path = Application.persistentDataPath + "/../" + name + GetCompetitionVersion() + ".png";

        if (!File.Exists(path))
        {
            byte[] bytes = texture.EncodeToPNG();

            File.WriteAllBytes(path, bytes);
        }
    }

    //LoadTexture2D from local device
    Texture2D LoadTexture2D(string name)
    {
        Texture2D texture2D = null;

        if (File.Exists(Application.persistentDataPath + "/../" + name + GetCompetitionVersion() + ".png"))
        {
            byte[] bytes = File.ReadAllBytes(Application.persistentDataPath + "/../" + name + GetCompetitionVersion() + ".png");
            // The 2x2 size is only a placeholder. LoadImage resizes the texture to the PNG's own
            // size.
            texture2D = new Texture2D(2, 2);
            texture2D.LoadImage(bytes);
        }

        return texture2D;
    }

    //DeleteTexture2D from local device
    void DeleteTexture2D(string name)
    {
        File.Delete(Application.persistentDataPath + "/../" + name + GetCompetitionVersion() + ".png");
    }

    /// <summary>
    /// Must run before SetCompetitionVersion, because the file names use the currently saved
    /// version.
    /// </summary>
    void DeleteOldVersionTexture2D()
    {
        DeleteTexture2D("free_car_image");
        DeleteTexture2D("competition_logo");
        DeleteTexture2D("no_send_bottom");
    }

    //Get competition version - if it is null return 0
    float GetCompetitionVersion()
    {
        // Returns 0 when nothing is saved, so any server version above 0 triggers a download.
        return PlayerPrefs.GetFloat("ReviveCompetitionVersion", 0.0f);
    }

    //Set new version of competition
    void SetCompetitionVersion(float version)
    {
        PlayerPrefs.SetFloat("ReviveCompetitionVersion", version);
        PlayerPrefs.Save();
    }
	
    //default content when nothing is saved, with text around the markers like the server's answers
	static string defaultJsonContent = " <ObraTiaContentOfCompetition>{\"ID\": 13,\"main_competition_button\":\"maincompetitionbutton\",\"main_competition_button_off\":\"maincompetitionbuttonoff\",\"main_competition_button_noInternet\":\"maincompetitionbuttonnoInternet\",\"fc_face_tagline\":\"fcfacetagline\",\"fc_face_rules_1\":\"fcfacerules1\",\"fc_face_rules_3\":\"\",\"fc_face_btn_1\":\"\",\"fc_face_btn_2\":\"\",\"fc_face_ppup_key_received_1\":\"\",\"fc_face_ppup_key_received_2\":\"\",\"competition_logo\":\"http://game-studio.example/images/logo.png\",\"no_send_bottom\":\"\",\"no_send_bottom_txt\":\"\"}</ObraTiaContentOfCompetition> ";	
}

}
