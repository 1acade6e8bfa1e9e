using UnityEngine;
using UnityEngine.SceneManagement;

namespace GameStart
{
	/// <summary>
	/// The scenes of the build: 0 the loading screen, 1 the main menu, and "Game" (the game prefab,
	/// loaded additively by MultiplayerManager.LoadGame).
	/// </summary>
	public static class Scenes
	{
		public static void Register()
		{
			SceneRegistry.Register(0, "Loading", Loading);
			SceneRegistry.Register(1, "MainMenu", Menu.Build);
			SceneRegistry.Register(2, MultiplayerManager.GAME, delegate
			{
				Prefabs.Make();
				Object.Instantiate(Prefabs.Game);
			});
		}

		/// <summary>
		/// The screen's canvas, built inactive: a scene's objects wake with their inspector values set,
		/// so its builder activates it when done.
		/// </summary>
		public static Transform Canvas()
		{
			GameObject canvas = Ui.Node("Canvas", null, 0, 0, Screen.width, Screen.height);
			canvas.SetActive(false);
			canvas.AddComponent<Canvas>();
			return canvas.transform;
		}

		static void Loading()
		{
			Transform canvas = Canvas();
			LoadingScreen screen = canvas.gameObject.AddComponent<LoadingScreen>();
			screen.loadingText = new[] { "Loading...", "Racking the balls...", "Chalking the cue...", "Finding players..." };
			screen.textmesh = Ui.Label("LoadingText", canvas, string.Empty, 0, -200, 600);
			GameObject ring = Ui.Node("LoadingRing", canvas, 0, 0, 160, 160);
			LoadRing loadRing = ring.AddComponent<LoadRing>();
			loadRing.timeStep = 0.1f;
			loadRing.balls = new GameObject[8];
			for (int i = 0; i < 8; i++)
				loadRing.balls[i] = Ui.Picture("Ring Ball " + (i + 1), ring.transform, 60 * Mathf.Cos(i * Mathf.PI / 4), 60 * Mathf.Sin(i * Mathf.PI / 4), 20, 20).gameObject;
			screen.loadingTexture = ring;
			canvas.gameObject.SetActive(true);
		}
	}
}
