using System.Linq;
using GameStart;
using UnityEngine;
using Xunit;

/// <summary>Jobs 1 and 20 of shared/jobs.md, run through the start's scenes and commands.</summary>
public class StartTests
{
	static void Start()
	{
		PlayerPrefs.DeleteAll();
		Photon.RemotePlayer.Reset();
		Commands.Boot();
	}

	[Fact]
	public void StartUpReachesTheMainMenuWithQuickMatchAndPlayersOnline()
	{
		Start();
		Assert.Contains("LoadingText: Loading...", Commands.Run("show"));
		Commands.Run("wait 6");
		Assert.Equal(1, Application.loadedLevel);
		string shown = Commands.Run("show");
		Assert.Contains("Quick Match: Quick Match", shown);
		Assert.Matches("PlayersOnline: Players Online: [1-9]", shown);
		AudioSource music = Global.myInstance.GetComponent<AudioSource>();
		Assert.True(music.isPlaying && music.loop && music.clip == Global.myInstance.Menu);
		Assert.NotNull(Analytics.gua);
	}

	[Fact]
	public void EffectsOverlapLoopsDoNotStackAndStopEndsThem()
	{
		Start();
		Commands.Run("wait 6");
		MainMenuInterfaceManager menu = Object.FindObjectOfType<MainMenuInterfaceManager>();
		System.Func<AudioClip, int> playing = clip => menu.GetComponents<AudioSource>().Count(source => source.isPlaying && source.clip == clip);
		menu.PlaySound(MainMenuInterfaceManager.SFX.Coins);
		menu.PlaySound("Coins");
		Assert.Equal(2, playing(menu.Coins));
		// Quick Match starts the clock's loop; a second loop of it does not stack.
		Commands.Run("click Quick Match");
		menu.PlayLoop(MainMenuInterfaceManager.SFX.Clock);
		Assert.Equal(1, playing(menu.Clock));
		Commands.Run("wait 3");
		Assert.Equal(0, playing(menu.Coins));
		Assert.Equal(1, playing(menu.Clock));
		menu.StopSound(MainMenuInterfaceManager.SFX.Clock);
		Assert.Equal(0, playing(menu.Clock));
	}
}
