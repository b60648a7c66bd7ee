/*
 * Draws the support form and an overlaid FAQ reader with immediate-mode GUI. Init builds the
 * control tree, routes every button to OnButton and starts downloading the FAQ text; Show fills
 * the fields from the controller and fades in. The inherited alpha drives whichever layer is
 * active: normally the form, or the FAQ window while isFaqWindowOpen, with the form then held
 * fully opaque. Clicks outside the active window, or Escape, close only the top layer, and only
 * once its fade has finished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

[System.Serializable]
public class HelpdeskWindow : INavigable {
	public HelpdeskController controller;
	/// <summary>
	/// Relative file name; OnStart prepends FeatureManager.textURL to it.
	/// </summary>
	public string faqURL = "faq_eng.txt";

	public Window window;
	public Label infoIcon;
	public TextField idField;
	public TextField gamerIdField;
	public Label orLabel;
	public TextField email;
	public Dropdown subject;
	public TextField scrollableOutline;
	public Button cancel;
	public Button send;
	public Label faqLabel;
	public Button faqButton;
	public Window faqWindow;
	public Button faqBack;
	public Label faqPos;

	protected bool isInit = false;
	protected bool isFaqWindowOpen = false;
	protected string faqText = string.Empty;
	protected Vector2 faqScroll;

	public override void OnStart() {
		faqURL = FeatureManager.textURL + faqURL;
		SetupLocalization();
	}
	public override void OnUpdate() {
		if (isFaqWindowOpen) {
			faqWindow.Alpha(alpha);
			window.Alpha(1);
		} else {
			faqWindow.Alpha(0);
			window.Alpha(alpha);
		}
	}
	public override void OnDraw() {
		// Nothing is drawn until Init has run or while the skin is missing.
		if (!showGUI || !isInit || !GUIControl.TheSkin) return;

		// The label is widened to end just after its text, and the FAQ button is sized to its own
		// text.
		faqLabel.position.width = faqLabel.GetContentSize().x + faqLabel.GetAlignedPos().x;
		faqButton.position.width = faqButton.GetContentSize().x;

		if (isFaqWindowOpen) GUI.backgroundColor = new Color(.7f, .7f, .7f, .5f);
		else GUI.backgroundColor = new Color(.7f, .7f, .7f, .5f * alpha);
		// Full-screen dimming box that fades with alpha, except while the FAQ layer is open.
		GUI.Box(new Rect(0, 0, Screen.width, Screen.height + 150), string.Empty, GUIControl.TheSkin.customStyles[14]);

		if (Event.current.type == EventType.MouseDown) {
			if (isFaqWindowOpen) {
				// A click outside the active window is consumed even mid-fade, but closes it only
				// at alpha 1, so a running fade is never cut short.
				if (!faqWindow.containsMouse && alpha == 1) {
					StartCoroutine(HideFaq());
					GUIControl.UseCurrentEvent();
				}
			} else {
				if (!window.containsMouse) {
					if (alpha == 1) Hide();
					GUIControl.UseCurrentEvent();
				}
			}
		} else if (Event.current.type == EventType.KeyUp && Event.current.keyCode == KeyCode.Escape) {
			if (isFaqWindowOpen) {
				if (alpha == 1) StartCoroutine(HideFaq());
			} else {
				if (alpha == 1) Hide();
			}
		}

		GUI.backgroundColor = Color.white;
		window.Draw();

		if (isFaqWindowOpen) {
			GUI.backgroundColor = new Color(.7f, .7f, .7f, .5f * alpha);
			// Dims the form behind the FAQ window.
			GUI.Box(window.GetAlignedPos(), string.Empty, GUIControl.TheSkin.customStyles[14]);

			faqWindow.Draw();
			GUI.backgroundColor = Color.white;
			Rect r = faqWindow.GetContentContainer();
			Rect p = faqPos.GetAlignedPos();

			// The label style belongs to the shared skin, so its font size and word wrap are saved
			// here and restored after the FAQ text is drawn.
			int oldFS = GUIControl.TheSkin.label.fontSize;
			bool oldWW = GUIControl.TheSkin.label.wordWrap;
			GUIControl.TheSkin.label.wordWrap = true;
			GUIControl.TheSkin.label.fontSize = faqPos.fontSize;

			r.size = p.size;
			GUILayout.BeginArea(r);
			faqScroll = GUILayout.BeginScrollView(faqScroll, false, true);
			// The height is measured at the same narrowed width, so the scroll view gets the full
			// wrapped length of the text.
			GUILayout.Label(faqText, GUILayout.Width(r.width - 20), GUILayout.Height(GUIControl.TheSkin.label.CalcHeight(new GUIContent(faqText), r.width - 20)));
			GUILayout.EndScrollView();
			GUILayout.EndArea();

			GUIControl.TheSkin.label.fontSize = oldFS;
			GUIControl.TheSkin.label.wordWrap = oldWW;
		}
	}
	private void SetupLocalization() {
		window.title.text = Language.getText("Login", "Help desk").ToUpper();
		cancel.text = Language.getText("General", "Cancel").ToUpper();
		send.text = Language.getText("Mail", "Send").ToUpper();

		idField.desc = Language.getText("Login", "Login ID").ToUpper();
		gamerIdField.desc = Language.getText("Profile", "Gamer ID").ToUpper();
		orLabel.text = "- " + Language.getText("General", "or").ToUpper() + " -";
		email.desc = Language.getText("New Account", "Email").ToUpper();
		subject.title = Language.getText("Login", "Reason for contacting support").ToUpper();
		// The order matters: OnButton sends the selected index plus one as the subject option.
		subject.SetInfo(new string[] { Language.getText("Login", "Feedback").ToUpper(), Language.getText("Login", "I want coins").ToUpper(), Language.getText("Login", "Report abuse").ToUpper(), Language.getText("Login", "Bug report").ToUpper(), Language.getText("Login", "Account issues").ToUpper(), Language.getText("Login", "Didn't receive coins purchased").ToUpper() });

		faqLabel.text = Language.getText("Login", "Before you submit please check out our").ToUpper();
		faqButton.text = Language.getText("Login", "FAQ / rules.").ToUpper();
		faqButton.tooltip = Language.getText("Login", "Click to view frequently asked questions").ToUpper();

		faqWindow.title.text = Language.getText("Login", "FAQ and rules").ToUpper();
		faqBack.text = Language.getText("General", "Back").ToUpper();
	}
	public override void Init() {
		window.Init();
		infoIcon.Init();
		idField.Init();
		gamerIdField.Init();
		orLabel.Init();
		email.Init();
		subject.Init();
		scrollableOutline.Init();
		cancel.Init();
		send.Init();
		faqLabel.Init();
		faqButton.Init();
		faqWindow.Init();
		faqBack.Init();
		faqPos.Init();

		window.AddChild(idField);
		window.AddChild(gamerIdField);
		window.AddChild(orLabel);
		window.AddChild(email);
		window.AddChild(faqLabel);
		// The FAQ button is a child of the label rather than of the window, so it is placed
		// relative to the label.
		faqLabel.AddChild(faqButton);
		window.AddChild(scrollableOutline);
		window.AddChild(subject);
		window.AddChild(cancel);
		window.AddChild(send);
		window.title.AddChild(infoIcon);

		cancel.SetAction(OnButton);
		send.SetAction(OnButton);
		faqButton.SetAction(OnButton);

		faqWindow.AddChild(faqBack);
		faqWindow.AddChild(faqPos);
		faqBack.SetAction(OnButton);
		// An empty argument keeps the current faqURL.
		StartCoroutine(GetFAQ(string.Empty));

		isInit = true;
		// The window starts hidden; Show fades it in.
		showGUI = false;
	}
	public override bool IsOpen() { return showGUI; }
	public override void Show() {
		string[] info = controller.GetInfo();
		// Any null or empty entry becomes an empty string before it fills a field.
		for (int i = 0; i < 3; i++)
			if (string.IsNullOrEmpty(info[i]) || info[i]==null)
				info[i] = string.Empty;

		idField.text = info[0];
		gamerIdField.text = info[1];
		email.text = info[2];
		scrollableOutline.text = string.Empty;

		// Gamer ID and email can be edited only when nothing was prefilled for them.
		gamerIdField.editable = (gamerIdField.text == string.Empty);
		email.editable = (email.text == string.Empty);

		StartCoroutine(Fade(true));
	}
	public override void Hide() {
		StartCoroutine(Fade(false));
	}
	public virtual void ShowFaq() {
		// Alpha restarts at 0 so the FAQ window fades in from invisible while OnUpdate holds the
		// form at full opacity; the message box is locked meanwhile.
		alpha = 0;
		scrollableOutline.editable = false;
		isFaqWindowOpen = true;
		StartCoroutine(Fade(true));
	}
	public virtual IEnumerator HideFaq() {
		// Fades the FAQ out, then sets alpha back to 1 so the form, active again, shows fully and
		// the message box is unlocked.
		while (alpha > 0) {
			alpha -= Time.deltaTime * fadeSpeed;
			yield return null;
		}
		alpha = 1;
		isFaqWindowOpen = false;
		scrollableOutline.editable = true;
	}
	public virtual void OnButton(GUIControl button) {
		if (button.id == cancel.id) controller.OnCancel();
		else if (button.id == send.id) controller.OnSend(subject.selected + 1, gamerIdField.text, idField.text, email.text, scrollableOutline.text);
		else if (button.id == faqButton.id) ShowFaq();
		else if (button.id == faqBack.id) StartCoroutine(HideFaq());
		else LogMgr.Log(LogCategory.Connection, "in helpdeskwindow and button not defined");
	}

	public virtual IEnumerator GetFAQ(string url) {
		if (url != string.Empty)
			faqURL = url;

		// On a secure path the address is rewritten through DynamicAssetController before the
		// request.
		if (DynamicAssetController.IsSecurePath()) faqURL = DynamicAssetController.GetSecureURL(faqURL);

		WWW w = new WWW(faqURL);
		yield return w;

		// On failure faqText keeps its previous value, which stays empty until a download
		// succeeds.
		if (!string.IsNullOrEmpty(w.error)) {
			LogMgr.LogWarning(LogCategory.Connection, "Error getting FAQ text: " + w.error);
			yield break;
		}

		faqText = w.text;
		LogMgr.Log(LogCategory.Connection, "FAQ text get successful.");
	}
}
