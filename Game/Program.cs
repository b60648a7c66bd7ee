using System;
using Headless;

// The start: plays the engine's part of loading the first scene and running the frame loop.
public static class Program
{
	public static int Main (string[] args)
	{
		EngineLoop.Run ();
		return 0;
	}
}
