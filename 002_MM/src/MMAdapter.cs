/*
 * Implements ISocialAdapter for MM over two channels. Invites, payments and wall posts go to page
 * JavaScript through Application.ExternalCall. Profiles and friend lists use signed HTTP GET
 * requests to API_URL. Init must run first, because every getter and InitRequest read
 * currentParams. The request methods are Unity coroutines: each builds a signed URL with
 * InitRequest, waits on the WWW, deserializes the XML with the MM classes and passes the result to
 * the callback. When parsing fails, the callback gets an empty array instead.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Xml.Serialization;
using System.IO;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;

using Integration.Serialization.MM;

public class MMAdapter : ISocialAdapter
{
	
	/// <summary>
	/// These are the startup parameters given to Init. A missing key such as vid or session_key
	/// makes the indexers throw KeyNotFoundException.
	/// </summary>
	private Dictionary<string, string> currentParams;
        private string privateKey = "PRIVATE_KEY_PLACEHOLDER";
	
	private const string API_URL = "http://www.appsmail.ru/platform/api";
    private const string POST_TITLE = @"App Title";
	
	public void Init (Dictionary<string, string> param)
	{
		currentParams = param;
                // The page script receives the key held at this moment, so a later SetAppKey
                // changes only the request signatures, not what the script got.
                Application.ExternalCall("MailRuInit", privateKey);
	}
	
	public void SetAppKey(string key)
	{
		privateKey = key;
	}
	
	public void InviteFriends (string msg)
	{
                // Doubled braces are literal braces in string.Format, so msg lands as the value of
                // "text".
                const string InviteTemplate = @"{{""text"": ""{0}""}}";
                string json = string.Format(InviteTemplate, msg);
		Application.ExternalCall("MailInviteFriends", json);
	}
	
	public void ShowPayment (int count, string productName, int productCode)
	{
                Application.ExternalCall("MailShowPayment", productName, productCode, count);
	}
	
	public string Me
	{
		get {return currentParams["vid"];}
	}
	
	public string GetAuthData
	{
		get {return currentParams["authentication_key"];}
	}
	
	public string GetReferalId
	{
		// Unlike the other getters, this one allows a missing key and returns an empty string.
		get {
			if (!currentParams.ContainsKey("referer_id"))
			{
				return string.Empty;
			}
                        return currentParams["referer_id"];
		}
	}
	
	public string GetAppId
	{
		get {return currentParams["app_id"];}
	}
	
	public IEnumerator GetProfiles (string uids, Action<SocialProfile[]> callback)
	{
		var param = new Dictionary<string, string>();
		param.Add("uids", uids);
		
		var www = InitRequest("users.getInfo", param);
		yield return www;
		
		var ms = new MemoryStream(Encoding.UTF8.GetBytes(www.text));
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
		
		// Copies each user into the shared SocialProfile type, so callers never see the MM element
		// names.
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
		var param = new Dictionary<string, string>();
		// ext=0 goes into the query and is also part of the signed string.
		param.Add("ext", "0");
		var www = InitRequest("friends.getAppUsers", param);
		yield return www;
		
		var ms = new MemoryStream(Encoding.UTF8.GetBytes(www.text));
		XmlSerializer xs = new XmlSerializer(typeof(AppFriendResponse));
		AppFriendResponse afr = null;
		try
		{
			afr = (AppFriendResponse)xs.Deserialize(ms);
		}
		catch (Exception e)
		{
			if (callback != null)
			{
				callback (new string[0]);
			}
			UnityEngine.Debug.LogError (e.ToString());
			yield break;
		}
		
		if (callback != null)
		{
			callback (afr.uids);
		}
	}
	
	public IEnumerator GetFirends (Action<string[]> callback)
	{
		var param = new Dictionary<string, string>();
		param.Add("ext", "0");
		var www = InitRequest("friends.get", param);
		yield return www;
		
		var ms = new MemoryStream(Encoding.UTF8.GetBytes(www.text));
		XmlSerializer xs = new XmlSerializer(typeof(FriendResponse));
		FriendResponse fr = null;
		try
		{
			fr = (FriendResponse)xs.Deserialize(ms);
		}
		catch (Exception e)
		{
			if (callback != null)
			{
				callback (new string[0]);
			}
			UnityEngine.Debug.LogError (e.ToString());
			yield break;
		}

		if (callback != null)
		{
			callback (fr.uids);
		}
	}
	
	public IEnumerator PostToWall (string msg, string pictureUrl, string link)
	{
                const string PostTemplate = @"{{""title"": ""{4}"",""text"": ""{0}"",""img_url"": ""{1}"",""action_links"": [{{""text"": "" "", ""href"": ""{2}""}}]}}";
                // {4} takes POST_TITLE as the post title, and the action link's own text is a
                // single space.
                string json = string.Format(PostTemplate, msg, pictureUrl, link, "", POST_TITLE);
                Debug.Log(json);
		// Nothing is requested or awaited here. The coroutine ends at once and the page script
		// does the posting.
		Application.ExternalCall("MailPostWall",json);
		yield break;
	}

        public IEnumerator PostToWall(string msg, string link)
        {
                const string PostTemplate = @"{{""title"": ""{3}"",""text"": ""{0}"",""action_links"": [{{""text"": "" "", ""href"": ""{1}""}}]}}";
                string json = string.Format(PostTemplate, msg, link, " ", POST_TITLE);
                Application.ExternalCall("MailPostWall", json);
                yield break;
        }
	
	public IEnumerator SendNotification(string message, string pictureUrl, string uid)
	{
		yield break;
	}

        /// <summary>
        /// Changes the caller's dictionary. Dictionary.Add throws ArgumentException if the caller
        /// already supplied app_id, session_key, method, format or secure.
        /// </summary>
        private WWW InitRequest(string method, Dictionary<string, string> param = null)
        {
                if (param == null)
                {
                        param = new Dictionary<string, string>();
                }
                param.Add("app_id", currentParams["app_id"]);
                param.Add("session_key", currentParams["session_key"]);
                param.Add("method", method);
                param.Add("format", "XML");
                param.Add("secure", "0");

                // Pairs are sorted by key and joined with no separator. For example, uids=5,
                // app_id=A and session_key=S give
                // "app_id=Aformat=XMLmethod=users.getInfosecure=0session_key=Suids=5".
                var params_s = param.OrderBy(x => x.Key).Select(x => x.Key + "=" + x.Value).Aggregate((x,y) => x + y);
                // The signed string is vid, then the sorted pairs, then privateKey.
                params_s = currentParams["vid"] + params_s + privateKey;
                var md5 = CalcMD5(params_s);
                param.Add("sig", md5);

                // The URL lists the pairs in dictionary order, with sig last, and values are
                // inserted as they are, without URL escaping.
                var url = string.Format("{0}?{1}", API_URL, param.Select(x => x.Key + "=" + x.Value).Aggregate((x, y) => x + "&" + y));
                return new WWW(url);
        }
	
	/// <summary>
	/// Returns the MD5 of the input's UTF-8 bytes as 32 lowercase hex digits, two per byte through
	/// the x2 format.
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
