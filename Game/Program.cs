using System;
using System.IO;
using Headless;
using UnityEngine.SceneManagement;

// The start: plays the engine's part of loading the first scene and running the frame loop.
//   (no option)      the client (lobby scene)
//   --server         the dedicated game server's scene
//   --input FILE     scripted input (else standard input when it is not a terminal)
//   --frames N, --seconds S   bound the run
public static class Program
{
	public static int Main (string[] args)
	{
		int frames = -1;
		double seconds = -1;
		string input = null;
		bool server = false;
		for (int i = 0; i < args.Length; i++)
		{
			if (args [i] == "--server") server = true;
			else if (args [i] == "--input") input = args [++i];
			else if (args [i] == "--frames") frames = int.Parse (args [++i]);
			else if (args [i] == "--seconds") seconds = double.Parse (args [++i]);
		}
		Scenes.Register ();
		if (input != null)
			InputDriver.Load (File.OpenText (input));
		else if (Console.IsInputRedirected)
			InputDriver.Load (Console.In);
		SceneManager.LoadScene (server ? Scenes.Server : BuildTargetController.theInstance.clientSceneName);
		EngineLoop.Run (frames, seconds);
		return 0;
	}
}
