/*
 * Social-network adapter: Init takes string parameters, and properties give Me, auth data,
 * referral and app IDs. The IEnumerator methods fetch profiles and friends, or post to a wall and
 * send notifications; fetched results reach the caller through Action callbacks rather than return
 * values.
 */
using System.Runtime.CompilerServices;
using System;
using System.Collections;
using System.Collections.Generic;

public interface ISocialAdapter
{
	string Me { get; }

	string GetAuthData { get; }

	string GetReferalId { get; }

	string GetAppId { get; }

	void Init(Dictionary<string, string> param);

	void SetAppKey(string str);

	IEnumerator GetProfiles(string uids, Action<SocialProfile[]> callback);

	IEnumerator GetAppFriends(Action<string[]> callback);

	IEnumerator GetFirends(Action<string[]> callback);

	void InviteFriends(string msg);

	IEnumerator PostToWall(string message, string link);

	IEnumerator PostToWall(string message, string pictureUrl, string link);

	IEnumerator SendNotification(string message, string pictureUrl, string uid);

	void ShowPayment(int count, string productName, int productCode);
}
