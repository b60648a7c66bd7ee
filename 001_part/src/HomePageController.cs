/*
 * Backs the login and home screens. It returns localized labels and passes login, account
 * creation, guest login, logout and password reset requests to the MSConnectionClientSide server.
 * It checks email domains against a blocked list and reports daily reward and boot camp state.
 * init registers the ready and login callbacks with the server, and the static fields
 * consecutiveLogins and dailyBoxID hold the daily login state that the reward methods read.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Security.Cryptography;

[System.Serializable]
public class HomePageController : MonoBehaviour {
	[System.NonSerialized]
	public static int consecutiveLogins = 0;

	public MSConnectionClientSide server;
	/// <summary>
	/// Matched by exact string equality against the lowercased text after the @, so a subdomain of
	/// a listed domain does not match; an entry listed twice has no further effect.
	/// </summary>
	public string[] blockedDomainList = { "armyspy.com", "cuvox.de", "dayrep.com", "einrot.com", "fleckens.hu", "gustr.com", "jourrapide.com", "rhyta.com", "superrito.com", "teleworm.us", "mailinator.com", "tempinbox.com", "dingbone.com", "fudgerub.com", "lookugly.com", "smellfear.com", "trash-mail.com", "you-spam.com", "re-gister.com", "fake-box.com", "trash-me.com", "opentrashh.com", "maildrop.cc", "getairmail.com", "dispostable.com", "sharklasers.com", "guerillamail.info", "grr.la", "guerillamail.biz", "guerillamail.com", "guerillamail.net", "guerillamail.de", "guerillamail.org", "guerillamailblock.com", "pokemail.net", "spam4.me", "harakirimail.com", "yopmail.com", "yopmail.fr", "yopmail.net", "cool.fr.nf", "jetable.fr.nf", "nospam.ze.tc", "nomail.xl.cx", "mega.zk.dj", "speed.1s.fr", "courriel.fr.nf", "moncourrier.fr.nf", "monemail.fr.nf", "monmail.fr.nf", "mvrht.com", "bouncr.com", "7tags.com", "mailexpire.com", "0clickemail.com", "99experts.com", "ak.mintemail.com", "anonymbox.com", "beefmilk.com", "bloatbox.com", "bofthew.com", "broadbandninja.com", "bspamfree.org", "cellurl.com", "consumerriot.com", "cool.fr.nf", "dealja.com", "discardmail.com", "dontsendmespam.de", "eyepaste.com", "fakeinbox.com", "filzmail.com", "getonemail.com", "jetable.org", "klzlk.com", "kurzepost.de", "mailcatch.com", "maileater.com", "mailexpire.com", "mailinator.net", "mailinator2.com", "mailmetrash.com", "makemetheking.com", "meltmail.com", "moburl.com", "mytempemail.com", "nepwk.com", "noclickemail.com", "nomail.xl.cx", "nospam4.us", "nospamfor.us", "nowmymail.com", "objectmail.com", "proxymail.eu", "quickinbox.com", "rcpt.at", "rtrtr.com", "scatmail.com", "sogetthis.com", "spam.la", "spambog.com", "spambog.ru", "spamherelots.com", "spaml.de", "spamspot.com", "tagyourself.com", "tempemail.co.za", "tempemail.net", "temporaryemail.net", "thisisnotmyrealemail.com", "tormail.net", "tormail.org", "tradermail.info", "trash-mail.at", "trash2009.com", "trashmail.at", "trashmail.me", "trashmail.net", "trayna.com", "tyldd.com", "uggsrock.com", "vidchart.com", "wegwerfmail.de", "wegwerfmail.net", "wegwerfmail.org", "ypmail.webarnak.fr.eu.org", "cd.mintemail.com", "33mail.com", "moakt.ws", "tmail.ws", "bareed.ws", "spamgourmet.com", "discard.email", "discard.com", "discardmail.de", "0815.ru", "hulapla.de", "s0ny.net", "teewars.org", "yapped.net", "pfui.ru", "0815.su", "sweetxxx.de", "jobbikszimpatizans.hu", "zaktouni.fr", "freelance-france.eu", "webcontact-france.eu", "fast-mail.fr", "mail-easy.fr", "instantmail.fr", "skrx.tk", "sraka.xyz", "servermaps.net", "lovesea.gq", "btcmail.pw", "knol-power.nl", "everytg.ml", "freemail.gq", "info-radio.ml", "liveradio.tk", "resgedvgfed.tk", "susi.ml", "muehlacker.tk", "hartbot.de", "mailnesia.com", "mt2015.com", "hmamail.com", "throwam.com", "go.sivik.de", "arur1.tk", "vp.ycare.de", "dr.vankin.de", "k.kon42.com", "g.airsi.de", "mailfs.com", "itsme.edu.pl", "s.syac.ca", "hq.okzk.com", "po.bot.nu", "wr.moeri.org", "mytemp.email", "i.sppoc.com", "y.tao.vg", "c.kmm.ro", "z.isok.info", "i.remote.mx", "e.nchez.mx", "k.aelo.es", "c.cynaver.com", "wovz.cu.cc", "pagamenti.tk", "u.jdz.ro", "jr9fds46y97.com", "cartelera.org", "lackmail.ru", "stexsy.com", "polyfaust.com", "mohmal.tech", "dsiay.com", "10minutemail" };

	public virtual void init(Boo.Lang.ICallable readyCallback, Boo.Lang.ICallable loginCallback) {
		LogMgr.Log(LogCategory.Connection, "Attempting to start HomePageController...");

		// In portal mode the server holds the ready callback; otherwise it is called at once with
		// no arguments, and a null callback is skipped.
		if (IsPortal())
			server.setReadyCallback(readyCallback);
		else if (readyCallback != null)
			readyCallback.Call(new object[0]);

		// The login callback is registered on the server in both cases.
		server.setLoginCallback(loginCallback);
	}
	public virtual bool CheckEmailDomain(string email) {
        // An address with no @ has no domain to match against the list.
        string[] eSplit = email.Split("@"[0]);
        if (eSplit.Length < 2) { return true; }
        string domain = eSplit[1].ToLower();

        for (int i = 0; i < blockedDomainList.Length; i++) {
			if (blockedDomainList[i] == domain) { return false; }
		}
		
		return true;
	}
	public virtual string GetLoginTitle() {
		return Language.getText("Login", "Login");
	}
	public virtual string GetCreateAccountTitle() {
		return Language.getText("New Account", "Create Account");
	}
	public virtual string GetPassword() {
		return Language.getText("Login", "Password");
	}
	public virtual string GetLoginButton() {
		return Language.getText("Login", "Login");
	}
	public virtual string GetNewButton() {
		return Language.getText("Login", "New Account");
	}
	public virtual string GetCancel() {
		return Language.getText("Cancel");
	}
	public virtual string GetCreate() {
		return Language.getText("New Account", "Create Account");
	}
	public virtual string GetAgree() {
		return Language.getText("New Account", "I accept the Terms of Service");
	}
	public virtual string GetDisplay() {
		return Language.getText("New Account", "Display Name");
	}
	public virtual string GetEmail() {
		return Language.getText("New Account", "Email");
	}
	public virtual string GetForgot() {
		return Language.getText("Login", "Forgot Password?");
	}
	public virtual string GetGuest() {
		return Language.getText("Login", "Login as Guest");
	}
	public virtual string GetRequired() {
		return Language.getText("New Account", "All fields are required");
	}
	public virtual string GetPlay() {
		return Language.getText("Menu", "Play");
	}
	public virtual string GetSocial() {
		return Language.getText("Menu", "Social");
	}
	public virtual string GetSettings() {
		return Language.getText("Menu", "Settings");
	}
	public virtual string GetLogout() {
		return Language.getText("Login", "Logout");
	}
	public virtual string GetHelpdesk() {
		return Language.getText("Login", "Help Desk");
	}
	public virtual string GetTOS() {
		return Language.getText("Login", "Terms of Service");
	}
	public virtual string GetVersion() {
		return FeatureManager.versionString + " Build " + FeatureManager.build;
	}
	public virtual string GetCopyright() {
		return "© 2016 Contoso Interactive";
	}

	public virtual bool IsPortal() {
		return MSConnectionClientSide.isPortal();
	}
	public virtual void Login(string name, string pw) {
		server.doLogin(name, pw);
	}
	public virtual void Create(string name, string pw, string dname, string email, Boo.Lang.ICallable callback) {
		// With email as login, the login name is lowercased before it is sent; the other fields go
		// unchanged.
		if (FeatureManager.emailAsLogin)
			server.createAccount(name.ToLower(), pw, dname, email, callback);
		else
			server.createAccount(name, pw, dname, email, callback);
	}

	public virtual void OnGuestButton() {
		server.loginGuest();
	}
	/// <summary>
	/// TrimStart with the prefix's first character removes every leading copy of that one
	/// character, and the other characters of the prefix stay.
	/// </summary>
	public virtual void OnForgotButton(string loginID, string gamerID) {
		//Strip any prefix from the gamerID prior to submitting it.
		if (FeatureManager.gamerIDPrefix.Length > 0)
			gamerID = gamerID.TrimStart(FeatureManager.gamerIDPrefix[0]);
		// The request runs as a coroutine on this component, so Unity stops it if this object is
		// destroyed or deactivated.
		StartCoroutine(MSConnectionClientSide.theInstance.requestResetPassword(loginID, gamerID));
	}
	
	public virtual void OnPlayButton() { }
	public virtual void OnSocialButton() { }
	public virtual void OnSettingsButton() {
		LobbyController.theInstance.showSettings();
	}
	public virtual void OnLogoutButton() {
		server.logout();
	}
	public virtual void OnHelpdesk() {
		NavMenuViewController.ShowHelpdesk();
	}
	public virtual void OnTOS() { }

	[System.NonSerialized]
	public static int dailyBoxID = -1;

	/// <summary>
	/// A dailyBoxID of -1 means that no daily box is available.
	/// </summary>
	public virtual bool HasDailyReward() {
		return (dailyBoxID != -1);
	}
	public virtual string GetDayString() {
		// Uppercases first, then replaces ^0; for example, a text of "Day ^0" with 3 consecutive
		// logins gives "DAY 3".
		return Language.getText("Login", "Day ^0").ToUpper().Replace("^0", consecutiveLogins.ToString());
	}
	public virtual int GetDailyBoxID() {
		return dailyBoxID;
	}
	public virtual void PerformDailyRoll(int boxID) {
		// Opens the given box, passing 1 as the second argument.
		InventoryViewController.instance.OpenBox(boxID, 1);
	}

	public virtual bool ShowBootCampButton() {
        // The button shows only when reported XP is below 10 and the lobby's baseCamp flag is set;
        // for example, XP of 9 with baseCamp false hides it.
        var showBattleCamp = ClientScript.reportedxp < 10;
        if (showBattleCamp)
        {
            showBattleCamp = LobbyController.theInstance.baseCamp;
        }
        return showBattleCamp;
	}
	public virtual bool ShowPlatformLoginButtons() {
		// Platform login buttons appear whenever the lobby reports that it runs standalone.
		return LobbyController.isStandAlone();
	}
}
