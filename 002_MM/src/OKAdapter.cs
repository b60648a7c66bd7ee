/*
 * Implements ISocialAdapter for OK. Invites, payments and wall posts go to page JavaScript through
 * Application.ExternalCall. Profiles, friend lists and notifications use signed HTTP GET requests
 * to the api_server given at startup. Init must run before anything else, since the getters and
 * InitRequest read currentParams. Replies carry a namespaced root element that the OK
 * serialization classes do not declare. Each coroutine therefore swaps that root for <users> by
 * plain text replacement before deserializing.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Xml.Serialization;
using System.IO;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using Integration.Serialization.OK;
using UnityEngine;

public class OKAdapter : ISocialAdapter
{
	
	private Dictionary<string, string> currentParams;
	
	public void Init (Dictionary<string, string> param)
	{
		currentParams = param;
	}
	
	/// <summary>
	/// Does nothing, because requests here are signed with session_secret_key from the startup
	/// parameters.
	/// </summary>
	public void SetAppKey(string key)
	{
	}
	
	public void InviteFriends (string msg)
	{
		Application.ExternalCall("FAPI.UI.showInvite", msg, string.Empty);
	}
	
	public void ShowPayment (int count, string productName, int productCode)
	{
		// productName fills both of the first two arguments, and the nulls and the "ok" and "true"
		// strings are fixed trailing arguments.
		Application.ExternalCall("FAPI.UI.showPayment", productName, productName, productCode, count,
                                             null, null, "ok", "true");
	}
	
	public string Me
	{
		get {return currentParams["logged_user_id"];}
	}
	
	public string GetAuthData
	{
		// Joins auth_sig and session_key with a slash, so "abc" and "s1" give "abc/s1". Either key
		// missing throws.
		get {return currentParams["auth_sig"] + "/" + currentParams["session_key"];}
	}
	
	public string GetReferalId
	{
		get {
			// The referer counts only when refplace is friend_invitation. The ContainsKey check
			// stops a missing refplace from throwing, but a missing referer still throws once
			// refplace matches.
			if (currentParams.ContainsKey("refplace") && currentParams["refplace"] == "friend_invitation")
			{
				return currentParams["referer"];
			}
			return string.Empty;
		}
	}
	
	public string GetAppId
	{
		get {return currentParams["application_key"];}
	}
	
	public IEnumerator GetProfiles (string uids, Action<SocialProfile[]> callback)
	{
		var param = new Dictionary<string, string>();
		param.Add("uids", uids);
		// These names choose which elements the reply carries. pic_1 to pic_3 feed the photo
		// properties, while gender, birthday and location arrive but are not mapped.
		param.Add("fields", "uid,first_name,last_name,url_profile,gender,pic_1,pic_2,pic_3,birthday,location");
		var www = InitRequest("users.getInfo", param);
		
		yield return www;
		// The whole opening tag, including its namespace declaration, must match exactly. If it
		// does not, the root keeps its old name and deserialization fails into the empty-array
		// path.
		string forParse = www.text.Replace("<ns2:users_getInfo_response xmlns:ns2=\"http://api.forticom.com/1.0/\">", "<users>");
		forParse = forParse.Replace("</ns2:users_getInfo_response>", "</users>");
		var ms = new MemoryStream(Encoding.UTF8.GetBytes(forParse));
		XmlSerializer xs = new XmlSerializer(typeof(ProfileResponse));
		ProfileResponse profileResponse = null;
		try 
		{
			profileResponse = (ProfileResponse)xs.Deserialize(ms);
		}
		catch (Exception e)
		{
			if (callback != null)
			{
				callback (new SocialProfile[0]);
			}
			UnityEngine.Debug.LogError (e.ToString());
			yield break;
		}
		
		var profs = profileResponse.content.Select(u => new SocialProfile 
		                                        {
		                                         	Uid = u.Uid,
		                                         	FirstName = u.FirstName,
		                                         	LastName = u.LastName,
		                                         	PicBig = u.PhotoBig,
		                                         	PicMedium = u.PhotoMedium,
                                                    PicSmall = u.PhotoSmall,
		                                         	UrlProfile = u.UrlProfile
		                                        }).ToArray();
		if (callback != null)
		{
			callback (profs);
		}
	}
	
	public IEnumerator GetAppFriends (Action<string[]> callback)
	{
		// A null dictionary makes InitRequest create one, so only the shared keys are sent and
		// signed.
		var www = InitRequest("friends.getAppUsers", null);
		yield return www;
		
		var forParse = www.text.Replace("<ns2:friends_getAppUsers_response xmlns:ns2=\"http://api.forticom.com/1.0/\">", "<users>");
		forParse = forParse.Replace("</ns2:friends_getAppUsers_response>", "</users>");
		var ms = new MemoryStream(Encoding.UTF8.GetBytes(forParse));

		var xs = new XmlSerializer(typeof(UidsResponse));
		UidsResponse uidsResponse = null;
		try
		{
			uidsResponse = xs.Deserialize(ms) as UidsResponse;
		}
		catch
		{
			// Unlike the profile path, a failure here is not logged, and the callback just
			// receives an empty array.
			if (callback != null)
			{
				callback (new string[0]);
			}
			yield break;
		}
		
		if (callback != null)
		{
			callback (uidsResponse.uids);
		}
	}
	
	public IEnumerator GetFirends (Action<string[]> callback)
	{
		var www = InitRequest("friends.get", null);
		yield return www;
		
		var forParse = www.text.Replace("<ns2:friends_get_response xmlns:ns2=\"http://api.forticom.com/1.0/\">", "<users>");
		forParse = forParse.Replace("</ns2:friends_get_response>", "</users>");
		var ms = new MemoryStream(Encoding.UTF8.GetBytes(forParse));
		var xs = new XmlSerializer(typeof(UidsResponse));
		UidsResponse uidsResponse = null;
		try
		{
			uidsResponse = xs.Deserialize(ms) as UidsResponse;
		}
		catch
		{
			if (callback != null)
			{
				callback (new string[0]);
			}
			yield break;
		}
		
		if (callback != null)
		{
			callback (uidsResponse.uids);
		}
	}
	
	public IEnumerator PostToWall (string msg, string pictureUrl, string link)
	{
		Application.ExternalCall("JALVIZO.PostToWall", msg);
		yield break;
	}

        public IEnumerator PostToWall(string msg, string link)
        {
                Application.ExternalCall("JALVIZO.PostToWall", msg);
                yield break;
        }
	
	public IEnumerator SendNotification(string message, string pictureUrl, string uid)
	{
		var param = new Dictionary<string, string>();
		param.Add("uid", uid);
		param.Add("text", message);
		// The coroutine only waits for the request to finish, and the reply is not parsed.
		var www = InitRequest("notifications.sendSimple", param);
		yield return www;
	}

        /// <summary>
        /// Changes the caller's dictionary. Add throws ArgumentException if application_key,
        /// session_key, method or format is already present.
        /// </summary>
        private WWW InitRequest(string method, Dictionary<string, string> param = null)
        {
                if (param == null)
                {
                        param = new Dictionary<string, string>();
                }
                param.Add("application_key", currentParams["application_key"]);
                param.Add("session_key", currentParams["session_key"]);
                param.Add("method", method);
                param.Add("format", "XML");

                // For example, application_key=K, session_key=S and method=friends.get sort to
                // "application_key=Kformat=XMLmethod=friends.getsession_key=S", and
                // session_secret_key is then appended.
                var params_s = param.OrderBy(x => x.Key).Select(x => x.Key + "=" + x.Value).Aggregate((x, y) => x + y);
                params_s = params_s + currentParams["session_secret_key"];
                var md5 = CalcMD5(params_s);
                param.Add("sig", md5);
                // Uri.EscapeDataString applies only to the URL, so the signature above covers the
                // raw values. api_server needs a trailing slash, since "fb.do?" is appended
                // directly.
                var url = currentParams["api_server"] + "fb.do?" + param.Select(x => x.Key + "=" + Uri.EscapeDataString(x.Value)).Aggregate((x, y) => x + "&" + y);
                return new WWW(url);
        }

	/// <summary>
	/// Uses the same digest routine as MMAdapter: 32 lowercase hex characters from the UTF-8 bytes.
	/// </summary>
	private string CalcMD5(string input)
	{
		MD5 md5 = System.Security.Cryptography.MD5.Create();
        byte[] inputBytes = System.Text.Encoding.UTF8.GetBytes(input);
		byte[] hash = md5.ComputeHash(inputBytes);
		StringBuilder sb = new StringBuilder ();
		for (int i = 0; i<hash.Length; i++)
		{
			sb.Append(hash[i].ToString("x2"));
		}
		return sb.ToString();
	}
}
