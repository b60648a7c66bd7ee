/*
 * Runs the social-network sign-in and payment hooks when the lobby's default login mode is EVA,
 * and otherwise destroys itself and the proxy in Awake. Start subscribes to the proxy's ready and
 * payment events. The ready event fetches the current user's profile. That result stores the user,
 * downloads its avatar, requests the friend list and starts the game-server login. The friend
 * result fills up to five static friend slots. The static fields share the user, friends and
 * portal id with other code.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class EvaIntegration : MonoBehaviour
{
	[NonSerialized]
	public static SocialProfile user;

	[NonSerialized]
	public static SocialProfile friend1;

	[NonSerialized]
	public static SocialProfile friend2;

	[NonSerialized]
	public static SocialProfile friend3;

	[NonSerialized]
	public static SocialProfile friend4;

	[NonSerialized]
	public static SocialProfile friend5;

	[NonSerialized]
	public static int portalID;

	public IntegationProxy proxy;

	public LobbyController lobby;

	public virtual void Awake()
	{
		if (lobby.defaultLoginMode != LoginMode.EVA)
		{
			UnityEngine.Object.Destroy((UnityEngine.Object)(object)proxy);
			UnityEngine.Object.Destroy((UnityEngine.Object)(object)this);
		}
	}

	public virtual void Start()
	{
		// The ready event is what starts the chain that ends in DoEVALogin.
		IntegationProxy.OnIntegrationReady += OnIntegrationReady;
		IntegationProxy.OnPaymentSucces += OnPaymentSuccess;
	}

	public virtual void OnPaymentSuccess()
	{
		LogMgr.Log("Handle OnPaymentSuccess Event");
		StoreManager.theInstance.closePurchaseCoins();
	}

	public virtual void OnIntegrationReady()
	{
		LogMgr.Log("Handle OnIntegrationReady Event");
		StartCoroutine(IntegationProxy.Adapter.GetProfiles(IntegationProxy.Adapter.Me, OnGetProfile));
	}

	public virtual void OnGetProfile(SocialProfile[] prof)
	{
		// An empty result does nothing: no user is stored, no friends are requested and no login
		// starts.
		if (prof.Length != 0)
		{
			user = prof[0];
			StartCoroutine(LoadAvatar(prof[0].PicBig, user));
			// user is assigned above before DoEVALogin runs, because the login reads user.Uid and
			// user.FirstName.
			StartCoroutine(IntegationProxy.Adapter.GetFirends(OnGetFriends));
			// VK, OK and My World map to portal ids 0, 1 and 2. Any other network gets no login.
			if (IntegationProxy.SocialNetwork == SocialNetworkType.VKONTAKTE)
			{
				DoEVALogin(0);
			}
			else if (IntegationProxy.SocialNetwork == SocialNetworkType.ODNOKLASSNIKI)
			{
				DoEVALogin(1);
			}
			else if (IntegationProxy.SocialNetwork == SocialNetworkType.MY_WORLD)
			{
				DoEVALogin(2);
			}
		}
	}

	public virtual IEnumerator LoadAvatar(string url, SocialProfile profile)
	{
		WWW www = new WWW(url);
		yield return www;
		// The texture goes onto the profile object that was passed in, so the same object held in
		// the static field gets the image once the download finishes.
		profile.image = www.texture;
	}

	public virtual void OnGetFriends(string[] uids)
	{
		string[] array = null;
		// At most 100 ids are sent. For example, 250 friends gives the first 100, joined with
		// commas into one request.
		array = ((uids.Length <= 100) ? uids : uids.Take(100).ToArray());
		StartCoroutine(IntegationProxy.Adapter.GetProfiles(string.Join(",", array), OnGetFriendsProfiles));
	}

	public virtual void OnGetFriendsProfiles(SocialProfile[] profs)
	{
		// Only the first five profiles are kept. With fewer results, the remaining slots keep
		// whatever they held before.
		if (profs.Length > 0)
		{
			friend1 = profs[0];
			StartCoroutine(LoadAvatar(friend1.PicMedium, friend1));
		}
		if (profs.Length > 1)
		{
			friend2 = profs[1];
			StartCoroutine(LoadAvatar(friend2.PicMedium, friend2));
		}
		if (profs.Length > 2)
		{
			friend3 = profs[2];
			StartCoroutine(LoadAvatar(friend3.PicMedium, friend3));
		}
		if (profs.Length > 3)
		{
			friend4 = profs[3];
			StartCoroutine(LoadAvatar(friend4.PicMedium, friend4));
		}
		if (profs.Length > 4)
		{
			friend5 = profs[4];
			StartCoroutine(LoadAvatar(friend5.PicMedium, friend5));
		}
	}

	public static void openInvites()
	{
		IntegationProxy.Adapter.InviteFriends("qwerty");
	}

	public static void openPayment(int coins, int price)
	{
		// The price comes first and the coin count last, with the label built from the count, for
		// example "500 монет".
		IntegationProxy.Adapter.ShowPayment(price, coins + " монет", coins);
	}

	public virtual void DoEVALogin(int portal)
	{
		// portalID is stored statically before the login coroutine starts, and the same value is
		// passed to it.
		portalID = portal;
		DynamicAssetController.isWebPlayer = true;
		LobbyController.loginMode = LoginMode.EVA;
		StartCoroutine(MSConnectionClientSide.theInstance.doEVALogin(user.Uid, user.FirstName, IntegationProxy.Adapter.GetAuthData, IntegationProxy.Adapter.GetReferalId, portalID));
	}
}
