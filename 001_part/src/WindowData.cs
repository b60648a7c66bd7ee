/*
 * Holds a dialog's title, message and two button labels, plus cancelValue, which stays -1 unless
 * the five-argument or copying constructor assigns it.
 */
using System;
using Boo.Lang.Runtime;

[Serializable]
public class WindowData
{
	public string title;

	public string message;

	public string button1;

	public string button2;

	public int cancelValue;

	private bool initialized;

	public WindowData()
	{
		// initialized is false in every new instance, so cancelValue always starts at -1 unless a
		// constructor sets it.
		if (!initialized)
		{
			cancelValue = -1;
			initialized = true;
		}
		// This form starts every text field as an empty string instead of null.
		title = (message = (button1 = (button2 = string.Empty)));
	}

	public WindowData(string ttl, string msg, string b1, string b2)
	{
		if (!initialized)
		{
			cancelValue = -1;
			initialized = true;
		}
		title = ttl;
		message = msg;
		button1 = b1;
		button2 = b2;
	}

	public WindowData(string ttl, string msg, string b1, string b2, int cv)
	{
		if (!initialized)
		{
			cancelValue = -1;
			initialized = true;
		}
		title = ttl;
		message = msg;
		button1 = b1;
		button2 = b2;
		cancelValue = cv;
	}

	/// <summary>
	/// Copies every field from wd, including its cancelValue.
	/// </summary>
	public WindowData(WindowData wd)
	{
		if (!initialized)
		{
			cancelValue = -1;
			initialized = true;
		}
		title = wd.title;
		message = wd.message;
		button1 = wd.button1;
		button2 = wd.button2;
		cancelValue = wd.cancelValue;
	}

}
