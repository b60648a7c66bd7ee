/*
 * Supplies the help desk window's fixed labels, subject list and prefilled user details, and
 * handles its cancel and send actions. Sending runs a support-message coroutine whose error text
 * decides whether the window closes or an error dialog appears.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

[System.Serializable]
public class HelpdeskController : MonoBehaviour {
	public HelpdeskController() : base() { }

	public virtual string GetWindowTitle() {
		return "HELP DESK";
	}
	public virtual string GetID() {
		return "ID";
	}
	public virtual string GetGamerID() {
		return "GAMER ID";
	}
	public virtual string GetEmail() {
		return "EMAIL";
	}
	public virtual string GetHelpString() {
		return "How may we help you?";
	}
	public virtual string GetCancel() {
		return "CANCEL";
	}
	public virtual string GetSend() {
		return "SEND";
	}
	public virtual string[] GetSubjects() {
		return new string[] { "Feedback", "I Want Coins", "Report Abuse", "Bug Report", "Account Issues", "Didn't Receive Coins Purchased" };
	}
	public virtual string[] GetInfo() {
		// With a user ID set, returns name, prefixed gamer ID and email, in that order;
		// HelpdeskWindow.Show reads them by index. The ID format turns 1234567 into 123-4567 and
		// 42 into 000-0042.
		return (ClientScript.userID != -1) ? new string[] { ClientScript.userName, FeatureManager.gamerIDPrefix + ClientScript.userID.ToString("#000-0000"), MSConnectionClientSide.userEmail } : new string[] { string.Empty, string.Empty, string.Empty };
	}

	public virtual void OnCancel() {
		NavMenuViewController.HideHelpdesk();
	}
	public virtual void OnSend(int option, string gamerID, string loginID, string userEmail, string emailMessage) {
		StartCoroutine(MSConnectionClientSide.theInstance.sendMessagetoSupport(option, gamerID, loginID, userEmail, emailMessage, new WindowManager.Callable(new Action<string>(OnSendComplete))));
	}
	public virtual void OnSendComplete(string errorMsg) {
		// An empty error string means success and closes the help desk; any other text, including
		// null, is shown in a dialog.
		if (errorMsg == string.Empty) {
			NavMenuViewController.HideHelpdesk();
		} else {
			GameControllerScript.displayMessageDialog(errorMsg);
		}
	}
}
