using System;
using System.Runtime.InteropServices;
using UnityEngine;

/// <summary>
/// The game's own process. Activate brings its window back to the front after a step that went
/// through the browser (the web log-in). On a player without a window, or off Windows, there is
/// nothing to raise and the call only records the time.
/// </summary>
[Serializable]
public class ProcessManager
{
	// Time.time of the latest Activate call, -1 before the first.
	[NonSerialized]
	public static float lastActivated = -1f;

	[DllImport("user32.dll")]
	private static extern bool SetForegroundWindow(IntPtr window);

	[DllImport("user32.dll")]
	private static extern bool ShowWindow(IntPtr window, int command);

	private const int SW_RESTORE = 9;

	public static bool Activate()
	{
		lastActivated = Time.time;
		if (!OperatingSystem.IsWindows())
		{
			LogMgr.Log(LogCategory.General, "Activate: no window to raise on this platform");
			return false;
		}
		using (System.Diagnostics.Process process = System.Diagnostics.Process.GetCurrentProcess())
		{
			IntPtr window = process.MainWindowHandle;
			if (window == IntPtr.Zero)
			{
				LogMgr.Log(LogCategory.General, "Activate: the game has no window");
				return false;
			}
			ShowWindow(window, SW_RESTORE);
			return SetForegroundWindow(window);
		}
	}
}
