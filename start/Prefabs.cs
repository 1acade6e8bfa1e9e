/*
 * Builds the game's prefabs once per run: the game root, plus a room, table, cue and glow that the
 * game root references, and the menu's dot and chat-message prefabs. All game geometry is derived
 * from the table and ball constants in metres and passed through Thing, which places a node and
 * optionally gives it a sized renderer. Balls are racked from the rack table, pockets become
 * trigger spheres and cushions become box colliders, and two cameras are wired to a projection
 * switcher. Each finished root goes through Host.MakePrefab.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GameStart
{
	/// <summary>
	/// The prefabs (assets: never running, kept over scene loads): the game with the room, table, cue
	/// and glow it makes, and the menu's dot and message.
	/// </summary>
	public static class Prefabs
	{
		/// <summary>Metres: a 9-foot table's bed and a standard ball.</summary>
		public const float Length = 2.54f;
		public const float Width = 1.27f;
		public const float BallRadius = 0.028575f;
		public const float PocketRadius = 0.07f;

		/// <summary>Ball numbers in rack order, row by row from the apex; the 8 sits in the middle.</summary>
		static readonly int[] rack = { 1, 9, 2, 10, 8, 3, 11, 7, 14, 4, 5, 13, 15, 6, 12 };

		public static GameObject Game;
		public static GameObject Dot;
		public static GameObject Message;

		/// <summary>Makes them once; a scene builder calls it.</summary>
		public static void Make()
		{
			// Unity's null check on an object, so every call after the first returns here and
			// keeps the objects already made.
			if (Game)
				return;
			Game = BuildGame();
			Dot = Host.MakePrefab(Ui.Picture("Dot", null, 0, 0, 20, 20).gameObject);
			// The click listener is added before the object is passed to MakePrefab.
			Message = Ui.Button("Message", null, string.Empty, null, 0, 0, 200, 50).gameObject;
			Message.GetComponent<Button>().onClick.AddListener(Message.AddComponent<MessageButton>().OnClick);
			Host.MakePrefab(Message);
		}

		/// <summary>
		/// A null parent leaves the object at the root. With a zero size no renderer is added, so
		/// GetComponent&lt;Renderer&gt;() on such a node returns null.
		/// </summary>
		static GameObject Thing(string name, Transform parent, Vector3 position, Vector3 size, string layer = null)
		{
			GameObject go = new GameObject(name);
			go.transform.SetParent(parent, false);
			go.transform.localPosition = position;
			if (layer != null)
				go.layer = LayerMask.NameToLayer(layer);
			// The engine stand-in centres a renderer's bounds on its transform with this size.
			if (size != Vector3.zero)
				go.AddComponent<MeshRenderer>().size = size;
			return go;
		}

		static GameObject BuildGame()
		{
			float r = BallRadius;
			float halfLength = Length / 2;
			float halfWidth = Width / 2;

			// Three ball radii across, about 0.086 m.
			GameObject glow = Host.MakePrefab(Thing("Glow", null, Vector3.zero, Vector3.one * 3 * r));

			GameObject room = Thing("Room", null, Vector3.zero, Vector3.zero);
			FOGRoom fogRoom = room.AddComponent<FOGRoom>();
			fogRoom.lights = Thing("Lights", room.transform, new Vector3(0, 1.5f, 0), new Vector3(3, 0.1f, 1.5f)).GetComponent<Renderer>();
			fogRoom.Fake2DPlane = Thing("Fake2DPlane", room.transform, new Vector3(0, -0.1f, 0), new Vector3(4, 0.01f, 2.5f)).GetComponent<Renderer>();

			Host.MakePrefab(room);

			GameObject table = Thing("Table", null, Vector3.zero, Vector3.zero);
			FOGTable fogTable = table.AddComponent<FOGTable>();
			Transform points = table.transform;
			// The head spot, a quarter of the length from the centre, at x = -0.635; the ball
			// centres sit at height r.
			fogTable.mainBallPoint = Thing("MainBallPoint", points, new Vector3(-halfLength / 2, r, 0), Vector3.zero).transform;
			// The foot spot at x = 0.635; the tutorial ball point is 0.3175 to its side.
			fogTable.firstBallPoint = Thing("FirstBallPoint", points, new Vector3(halfLength / 2, r, 0), Vector3.zero).transform;
			fogTable.tutorialBallPoint = Thing("TutorialBallPoint", points, new Vector3(halfLength / 2, r, halfWidth / 2), Vector3.zero).transform;
			fogTable.centrePoint = Thing("CentrePoint", points, new Vector3(0, r, 0), Vector3.zero).transform;
			fogTable.moveCubeStart = Thing("MoveCubeStart", points, new Vector3(-halfLength * 3 / 4, r, 0), Vector3.zero).transform;
			fogTable.moveCubeRestOfTime = Thing("MoveCubeRestOfTime", points, new Vector3(0, r, 0), Vector3.zero).transform;
			fogTable.ballsParent = Thing("BallsParent", points, Vector3.zero, Vector3.zero).transform;
			fogTable.movePlaneStart = Thing("MovePlaneStart", points, new Vector3(-halfLength * 3 / 4, 0, 0), new Vector3(halfLength / 2, 0.01f, Width));
			fogTable.felt = new[] { Thing("Felt", points, Vector3.zero, new Vector3(Length, 0.01f, Width)).GetComponent<MeshRenderer>() };
			fogTable.walls = new MeshRenderer[4];
			for (int i = 0; i < 4; i++)
			{
				bool side = i < 2;
				float sign = i % 2 == 0 ? 1 : -1;
				// i = 0 and 1 are the long trims at z = ±0.715 (half width 0.635 plus 0.08); i = 2
				// and 3 are the end trims at x = ±1.35.
				Vector3 position = side ? new Vector3(0, r, sign * (halfWidth + 0.08f)) : new Vector3(sign * (halfLength + 0.08f), r, 0);
				Vector3 size = side ? new Vector3(Length + 0.32f, 0.05f, 0.16f) : new Vector3(0.16f, 0.05f, Width);
				fogTable.walls[i] = Thing("Trim " + (i + 1), points, position, size).GetComponent<MeshRenderer>();
			}
			// Each vector holds a size and a Z, one per screen aspect.
			fogTable._16x9SizeAndZ = new Vector2(0.8f, 3);
			fogTable._3x2SizeAndZ = new Vector2(0.95f, 3);
			fogTable._4x3SizeAndZ = new Vector2(1.07f, 3);
			fogTable.WebVersionSizeAndZ = new Vector2(0.8f, 3);
			Host.MakePrefab(table);

			// Its position becomes the offset under the cue's parent, which looks along the aim: behind
			// the ball, tip a little off it.
			GameObject cue = Thing("CuePrefab", null, new Vector3(0, 0, -0.73f - 2 * r), new Vector3(0.03f, 0.03f, 1.45f));
			cue.AddComponent<FOGCue>();
			Host.MakePrefab(cue);

			GameObject root = Thing("Game", null, Vector3.zero, Vector3.zero);
			Transform t = root.transform;
			// The bed is 0.1 wider than the playing area on every side, and KeepBallOnTable later
			// uses its renderer for the table bounds.
			Renderer bed = Thing("Bed", t, Vector3.zero, new Vector3(Length + 0.2f, 0.02f, Width + 0.2f), "Graund").GetComponent<Renderer>();

			Transform balls = Thing("Balls", t, Vector3.zero, Vector3.zero).transform;
			Vector3 headSpot = new Vector3(-halfLength / 2, r, 0);
			Ball(0, balls, headSpot);
			// One ball diameter plus 2%. Rows are d * 0.866 apart (√3/2, a tight triangle), and (j
			// - row / 2) centres each row; for row 2, j = 1, k = 4, which is rack[4] = 8 on the
			// centre line.
			float d = 2 * r * 1.02f;
			for (int row = 0, k = 0; row < 5; row++)
				for (int j = 0; j <= row; j++, k++)
					Ball(rack[k], balls, new Vector3(halfLength / 2 + row * d * 0.866f, r, (j - row / 2f) * d));

			// Corner pockets sit on the corners, the middle ones on the long cushions' centres.
			for (int i = 0; i < 6; i++)
			{
				// i % 3 picks x = -1.27, 0 or 1.27, and i < 3 picks the positive side. The middle
				// pockets move out by half a pocket radius: i = 1 lands at (0, r, 0.67).
				Vector3 position = new Vector3((i % 3 - 1) * halfLength, r, (i < 3 ? 1 : -1) * (halfWidth + (i % 3 == 1 ? PocketRadius / 2 : 0)));
				SphereCollider pocket = Thing("Pocket " + (i + 1), t, position, Vector3.zero, "Graund").AddComponent<SphereCollider>();
				pocket.radius = PocketRadius;
				pocket.isTrigger = true;
			}

			// Six cushions between the pockets.
			float gap = 2 * PocketRadius;
			// Each long cushion is 1.27 - 0.21 = 1.06 long. Centred at x = ±0.6, it spans 0.07 to
			// 1.13, leaving the middle pocket a 0.14 gap and 0.14 at each corner.
			float longCushion = halfLength - 1.5f * gap;
			for (int i = 0; i < 6; i++)
			{
				Vector3 position;
				Vector3 size;
				if (i < 4)
				{
					position = new Vector3((i % 2 == 0 ? -1 : 1) * (gap / 2 + longCushion / 2), r, (i < 2 ? 1 : -1) * (halfWidth + 0.05f));
					size = new Vector3(longCushion, 0.1f, 0.1f);
				}
				else
				{
					position = new Vector3((i == 4 ? -1 : 1) * (halfLength + 0.05f), r, 0);
					// The end cushions sit at x = ±1.32 and are 1.27 - 0.28 = 0.99 long.
					size = new Vector3(0.1f, 0.1f, Width - 2 * gap);
				}
				BoxCollider cushion = Thing("Cushion " + (i + 1), t, position, Vector3.zero, "Wall").AddComponent<BoxCollider>();
				cushion.size = size;
			}

			// Sized as one ball, at the table centre.
			GameObject collisionSphere = Thing("Collision Sphere", t, new Vector3(0, r, 0), Vector3.one * 2 * r);

			Transform cameras = Thing("Cameras", t, Vector3.zero, Vector3.zero).transform;
			Camera camera2D = Thing("Camera 2D", cameras, new Vector3(0, 3, 0), Vector3.zero).AddComponent<Camera>();
			// Three metres up, looking straight down; an orthographic size of 0.8 shows 1.6 m
			// vertically.
			camera2D.transform.rotation = Quaternion.Euler(90, 0, 0);
			camera2D.orthographic = true;
			camera2D.orthographicSize = 0.8f;
			GameObject pivot = Thing("Camera 3D Pivot", cameras, Vector3.zero, Vector3.zero);
			pivot.transform.localRotation = Quaternion.Euler(35, 0, 0);
			FOGCamera3DController controller3D = pivot.AddComponent<FOGCamera3DController>();
			Ui.Set(controller3D, "rotator", pivot.transform);
			// 3.2 m behind a pivot tilted 35°, and disabled, so the 2D camera is the one rendering
			// at first.
			Camera camera3D = Thing("Camera 3D", pivot.transform, new Vector3(0, 0, -3.2f), Vector3.zero).AddComponent<Camera>();
			camera3D.fieldOfView = 40;
			camera3D.enabled = false;
			CameraProjectionChange projection = cameras.gameObject.AddComponent<CameraProjectionChange>();
			projection._2D = camera2D;
			projection._3D = camera3D;

			// Placed on the head spot, where the cue ball is racked.
			GameObject cueParent = Thing("Cue Pivot", t, headSpot, Vector3.zero);

			FOGGame fogGame = root.AddComponent<FOGGame>();
			fogGame.Glow = glow;
			fogGame.RoomPrefab = room;
			fogGame.RoomParent = Thing("RoomParent", t, Vector3.zero, Vector3.zero).transform;
			fogGame.TablePrefab = table;
			fogGame.TableParent = Thing("TableParent", t, Vector3.zero, Vector3.zero).transform;
			fogGame.CuePrefab = cue;
			fogGame.CueParent = cueParent.transform;
			// All three skin lists are empty.
			fogGame.cueRandomSkins = new string[0];
			fogGame.feltRandomSkins = new string[0];
			fogGame.trimRandomSkins = new string[0];

			root.AddComponent<KeepBallOnTable>().TableBoundsMesh = bed;

			CueController cueController = root.AddComponent<CueController>();
			cueController.collisionSphere = collisionSphere;
			cueController.cueMaxDisplacement = 0.3f;
			return Host.MakePrefab(root);
		}

		static void Ball(int id, Transform parent, Vector3 position)
		{
			// The cue ball (id 0) gets layer "MainBall", and every other ball gets "Ball".
			GameObject go = Thing("Ball " + id, parent, position, Vector3.one * 2 * BallRadius, id == 0 ? "MainBall" : "Ball");
			go.AddComponent<SphereCollider>().radius = BallRadius;
			Rigidbody body = go.AddComponent<Rigidbody>();
			body.mass = 0.17f;
			body.drag = 0.6f;
			body.angularDrag = 0.6f;
			// With gravity off, each ball stays at the height r it was placed at unless a
			// collision moves it.
			body.useGravity = false;
			go.AddComponent<BallController>().id = id;
		}
	}
}
