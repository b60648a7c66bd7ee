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

	private bool bnz;

	public WindowData()
	{
		// bnz is false in every new instance, so cancelValue always starts at -1 unless a
		// constructor sets it.
		if (!bnz)
		{
			cancelValue = -1;
			bnz = true;
		}
		// All four text fields start empty rather than null.
		title = (message = (button1 = (button2 = string.Empty)));
	}

	public WindowData(string ttl, string msg, string b1, string b2)
	{
		if (!bnz)
		{
			cancelValue = -1;
			bnz = true;
		}
		title = ttl;
		message = msg;
		button1 = b1;
		button2 = b2;
	}

	public WindowData(string ttl, string msg, string b1, string b2, int cv)
	{
		if (!bnz)
		{
			cancelValue = -1;
			bnz = true;
		}
		title = ttl;
		message = msg;
		button1 = b1;
		button2 = b2;
		cancelValue = cv;
	}

	public WindowData(WindowData wd)
	{
		if (!bnz)
		{
			cancelValue = -1;
			bnz = true;
		}
		title = wd.title;
		message = wd.message;
		button1 = wd.button1;
		button2 = wd.button2;
		cancelValue = wd.cancelValue;
	}

}
