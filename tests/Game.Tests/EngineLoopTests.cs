using System.Reflection;
using Headless;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

// The headless player running the project's own scripts through their messages and coroutines.
public class EngineLoopTests
{
	[Fact]
	public void AMessageStartsTheScriptsCoroutineWhichRunsOverFrames ()
	{
		EngineLoop.Reset ();
		var gun = new GameObject ("gun");
		var barrel = new GameObject ("barrel");
		barrel.transform.parent = gun.transform;
		var anim = gun.AddComponent<RotateBarrelAnimation> ();
		anim.gunBarrel = barrel.transform;

		gun.SendMessage ("playFireAnimation", SendMessageOptions.RequireReceiver);
		Assert.Equal (12.5f, barrel.transform.localEulerAngles.z, 3);
		EngineLoop.Step (0.02f);
		Assert.Equal (25f, barrel.transform.localEulerAngles.z, 3);
		EngineLoop.Step (0.02f);
		EngineLoop.Step (0.02f);
		Assert.Equal (25f, barrel.transform.localEulerAngles.z, 3);
	}

	[Fact]
	public void OnlyTheFirstKeptObjectSurvivesASceneLoad ()
	{
		EngineLoop.Reset ();
		typeof (DontDestroyScript).GetField ("isInit", BindingFlags.Static | BindingFlags.NonPublic).SetValue (null, false);
		GameObject kept = null, copy = null, plain = null;
		EngineLoop.RegisterScene ("lobby", () => {
			copy = new GameObject ("root");
			copy.AddComponent<DontDestroyScript> ();
			plain = new GameObject ("scenery");
		});
		kept = new GameObject ("root");
		kept.AddComponent<DontDestroyScript> ();

		SceneManager.LoadScene ("lobby");
		EngineLoop.Step (0.02f);
		Assert.True (kept != null);
		Assert.True (plain != null);
		Assert.True (copy == null);

		GameObject first = plain;
		SceneManager.LoadScene (0);
		EngineLoop.Step (0.02f);
		Assert.True (kept != null);
		Assert.True (first == null);
		Assert.True (plain != null);
	}
}
