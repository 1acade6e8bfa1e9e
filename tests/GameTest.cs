using System;
using UnityEngine;

// The engine stand-in is one process-wide world: tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from an empty world, a new player and no remote player.
public abstract class GameTest : IDisposable
{
	protected static readonly string prefsFile = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-tests-prefs");

	static GameTest()
	{
		Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", prefsFile);
	}

	protected GameTest()
	{
		Host.Reset();
		NewProcess();
		PlayerPrefs.DeleteAll();
		Photon.RemotePlayer.Reset();
		GooglePlayGames.PlayGamesPlatform.TestSignOut();
	}

	// The game's statics start fresh, as in a new process.
	protected static void NewProcess()
	{
		LoadingScreen.loadStarted = false;
		MainMenuInterfaceManager.firstRun = true;
		ChooseYourAvatar.AVATAR = null;
	}

	// No job may throw on the way.
	public void Dispose()
	{
		Xunit.Assert.Empty(Host.exceptions);
	}
}
