/*
 * Tests boot the game through the Commands text interface, step its clock with "wait", and check
 * both the text that "show" returns and live Unity objects such as the loaded level and
 * AudioSources. Each test calls Start before any other command.
 */
using System;
using System.Linq;
using GameStart;
using UnityEngine;
using Xunit;

/// <summary>Jobs 1 and 20 of shared/jobs.md, run through the start's scenes and commands.</summary>
public class StartTests : GameTest
{
	static void Start()
	{
		Commands.Boot();
	}

	[Fact]
	public void StartUpReachesTheMainMenuWithQuickMatchAndPlayersOnline()
	{
		Start();
		Assert.Contains("LoadingText: Loading...", Commands.Run("show"));
		Assert.Contains("LoadingText: Racking the balls...", Commands.Run("wait 1") + Commands.Run("show"));
		// Six seconds have passed after this wait, which the test expects to end loading and open
		// level 1.
		string shown = Commands.Run("wait 5") + Commands.Run("show");
		Assert.Equal(1, Application.loadedLevel);
		Assert.Contains("Quick Match: Quick Match", shown);
		Assert.Matches("PlayersOnline: Players Online: [1-9]", shown);
		Assert.Contains("Analytics event: Player / DailyBonus", shown);
		AudioSource music = Global.myInstance.GetComponent<AudioSource>();
		Assert.True(music.isPlaying && music.loop && music.clip == Global.myInstance.Menu);
	}

	[Fact]
	public void EffectsOverlapLoopsDoNotStackAndStopEndsThem()
	{
		Start();
		Commands.Run("wait 6");
		MainMenuInterfaceManager menu = UnityEngine.Object.FindObjectOfType<MainMenuInterfaceManager>();
		// Counts the menu's AudioSources that are playing the given clip right now.
		Func<AudioClip, int> playing = clip => menu.GetComponents<AudioSource>().Count(source => source.isPlaying && source.clip == clip);
		menu.PlaySound(MainMenuInterfaceManager.SFX.Chat);
		menu.PlaySound("Chat");
		// The enum and string overloads each start their own source, so two chats overlap.
		Assert.Equal(2, playing(menu.Chat));
		// Quick Match starts the clock's loop; looping it again does not stack.
		Commands.Run("click Quick Match");
		menu.PlayLoop(MainMenuInterfaceManager.SFX.Clock);
		Assert.Equal(1, playing(menu.Clock));
		Commands.Run("wait 3");
		// After three seconds the chats have finished, but the clock's loop is still playing.
		Assert.Equal(0, playing(menu.Chat));
		Assert.Equal(1, playing(menu.Clock));
		menu.StopSound(MainMenuInterfaceManager.SFX.Clock);
		Assert.Equal(0, playing(menu.Clock));
	}
}
