/*
 * Parses URL-style parameters from the page, or from LocalVars outside the web player. It picks a
 * social adapter by which key is present and then raises OnIntegrationReady. The adapter and
 * network type are static, so every caller sees the last Init.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class IntegationProxy : MonoBehaviour
{
	private static string MyMailAppKey;

    public string AppPrivateKey;

    /// <summary>
    /// Raises OnPaymentSucces; the method takes no data.
    /// </summary>
    public void PaymentSucces()
    {
        if (OnPaymentSucces != null)
            OnPaymentSucces();
    }

    /// <summary>
    /// In the web player, Start only calls appReady, and the parameters arrive here afterwards.
    /// </summary>
    public void LoadUrlVars(string vars)
    {
        Init(vars);
        if (OnIntegrationReady != null)
            OnIntegrationReady();
    }

    public void Start()
    {
        if (!Application.isWebPlayer)
        {
            Init(LocalVars);
            if (OnIntegrationReady != null)
                OnIntegrationReady();
        }
        else
        {
            Application.ExternalCall("appReady");
        	// MyMailAppKey is set only in this branch, so in the web player the adapter chosen for
        	// "app_id" gets it only when LoadUrlVars runs after Start. Outside the web player it
        	// is still unset when Init runs.
        	MyMailAppKey = AppPrivateKey;
        }
    }

    public static event Action OnIntegrationReady;

    public static event Action OnPaymentSucces;

    public static void Init(string param)
    {
        var separators = new[] { '&' };
        var equalsign = new[] { '=' };
        // Unescaping happens before splitting, so an encoded '&' or '=' inside a value acts as a
        // separator.
        param = WWW.UnEscapeURL(param); 
        var argsArr = param.Split(separators, StringSplitOptions.RemoveEmptyEntries);
        var args = new Dictionary<string, string>();
        foreach (var entry in argsArr)
        {
            var kv = entry.Split(equalsign, StringSplitOptions.RemoveEmptyEntries);
            // Entries that do not split into exactly two non-empty parts are skipped, such as
            // "a=", "=b" or "a=b=c".
            if (kv.Length != 2) continue;
            // A key that repeats makes Dictionary.Add throw.
            args.Add(kv[0], kv[1]);
        }

        // The key checks run in this order, so "app_id" wins when several are present.
        if (args.ContainsKey("app_id"))
        {
            _network = SocialNetworkType.MY_WORLD;
            _adapter = new MMAdapter();
            _adapter.SetAppKey(MyMailAppKey);
        }
        else if (args.ContainsKey("api_id"))
        {
            _network = SocialNetworkType.VKONTAKTE;
            _adapter = new VKAdapter();
        }
        else if (args.ContainsKey("application_key"))
        {
            _network = SocialNetworkType.ODNOKLASSNIKI;
            _adapter = new OKAdapter();
        }
        _adapter.Init(args);
    }

    private static ISocialAdapter _adapter;

    private static SocialNetworkType _network;

    private static string LocalVars = "authorized=1&api_server=http%3A%2F%2Fapi.odnoklassniki.ru%2F&ip_geo_location=RU%2C13%2CChelyabinsk&apiconnection=YOUR_API_CONNECTION&first_start=0&session_secret_key=YOUR_SESSION_SECRET_KEY&clientLog=0&application_key=YOUR_APPLICATION_KEY&auth_sig=YOUR_AUTH_SIG&session_key=YOUR_SESSION_KEY&logged_user_id=1234567890&web_server=www.odnoklassniki.ru&sig=YOUR_SIG";

    public static ISocialAdapter Adapter { get { return _adapter; } }

    public static SocialNetworkType SocialNetwork { get { return _network; } }
}
