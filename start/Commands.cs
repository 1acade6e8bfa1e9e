using System;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace GameStart
{
	/// <summary>
	/// The player's input: typed commands, one a line. Between commands nothing runs; wait runs frames.
	/// </summary>
	public static class Commands
	{
		static Vector3 pointer;

		/// <summary>A new process on an Android phone: the loading scene and its first frames.</summary>
		public static void Boot()
		{
			Host.Reset();
			Scenes.Register();
			Screen.SetResolution(1280, 720, true);
			Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			Application.LoadLevel(0);
			Host.RunFrames(5);
		}

		/// <summary>Runs one command; returns what was printed meanwhile (the game's log too).</summary>
		public static string Run(string line)
		{
			TextWriter console = Console.Out;
			StringWriter printed = new StringWriter();
			Console.SetOut(new Tee(console, printed));
			try
			{
				Do(line.Trim());
			}
			catch (Exception e)
			{
				Console.WriteLine(e is ArgumentException ? e.Message : e.ToString());
			}
			finally
			{
				Console.SetOut(console);
			}
			return printed.ToString();
		}

		static void Do(string line)
		{
			string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
				return;
			string rest = line.Substring(words[0].Length).Trim();
			switch (words[0])
			{
			case "wait":
				Host.Run(Number(words[1]));
				break;
			case "click":
				Click(rest);
				break;
			case "type":
				Type(words);
				break;
			case "slide":
				Find<Slider>(Except(words, 1)).value = Number(words[words.Length - 1]);
				break;
			case "press":
				Pointer(rest, ExecuteEvents.pointerDownHandler, null);
				break;
			case "drag":
				Pointer(Except(words, 2), ExecuteEvents.dragHandler, Position(words));
				break;
			case "release":
				Pointer(rest, ExecuteEvents.pointerUpHandler, null);
				break;
			case "touch":
			case "move":
				pointer = Position(words);
				Input.SimulatePointer(pointer, true);
				break;
			case "lift":
				Input.SimulatePointer(pointer, false);
				break;
			case "key":
				Input.SimulateKeyDown((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
				break;
			case "show":
				Show();
				break;
			default:
				Console.WriteLine("Unknown command: " + words[0]);
				break;
			}
		}

		static float Number(string word)
		{
			return float.Parse(word, CultureInfo.InvariantCulture);
		}

		static Vector3 Position(string[] words)
		{
			return new Vector3(Number(words[words.Length - 2]), Number(words[words.Length - 1]), 0);
		}

		/// <summary>The name in a command: its words but the first and the last count ones.</summary>
		static string Except(string[] words, int last)
		{
			return string.Join(" ", words, 1, words.Length - 1 - last);
		}

		/// <summary>The active, enabled component of that type on an object of that name.</summary>
		static T Find<T>(string name) where T : Behaviour
		{
			T found = null;
			foreach (T candidate in Object.FindObjectsOfType<T>())
				if (candidate.name == name && candidate.enabled)
					found = candidate;
			if (!found)
				throw new ArgumentException("No active " + typeof(T).Name + " named " + name);
			return found;
		}

		/// <summary>A tap on the topmost button of that name (a covering one takes it).</summary>
		static void Click(string name)
		{
			Selectable target = null;
			foreach (Selectable candidate in Object.FindObjectsOfType<Selectable>())
				if (candidate.name == name && candidate.enabled && (candidate is Button || candidate is Toggle))
					target = candidate;
			if (!target)
				throw new ArgumentException("No active Button or Toggle named " + name);
			if (!target.interactable || !Visible(target.transform))
			{
				Console.WriteLine(name + " does not take a tap now");
				return;
			}
			if (target is Button)
				((Button)target).onClick.Invoke();
			else
				((Toggle)target).isOn = !((Toggle)target).isOn;
		}

		/// <summary>type NAME TEXT: the name is the shortest run of words naming an active input field.</summary>
		static void Type(string[] words)
		{
			for (int n = 1; n < words.Length; n++)
			{
				string name = string.Join(" ", words, 1, n);
				foreach (InputField field in Object.FindObjectsOfType<InputField>())
				{
					if (field.name != name || !field.enabled)
						continue;
					field.text = words.Length > n + 1 ? string.Join(" ", words, n + 1, words.Length - n - 1) : string.Empty;
					field.onEndEdit.Invoke(field.text);
					return;
				}
			}
			throw new ArgumentException("No active InputField in: " + string.Join(" ", words));
		}

		static bool Visible(Transform transform)
		{
			Vector3 scale = transform.lossyScale;
			return scale.x != 0 && scale.y != 0;
		}

		static void Pointer<T>(string name, ExecuteEvents.EventFunction<T> handler, Vector3? position) where T : IEventSystemHandler
		{
			GameObject target = GameObject.Find(name);
			if (!target)
				throw new ArgumentException("No active object named " + name);
			PointerEventData data = new PointerEventData(null);
			data.position = position.HasValue ? (Vector2)position.Value : (Vector2)target.transform.position;
			ExecuteEvents.Execute(target, data, handler);
		}

		/// <summary>The texts on screen: active, enabled, not empty, not scaled to nothing.</summary>
		static void Show()
		{
			foreach (Text text in Object.FindObjectsOfType<Text>())
				if (text.enabled && !string.IsNullOrEmpty(text.text) && Visible(text.transform))
					Console.WriteLine(text.name + ": " + text.text.Replace("\n", " / "));
		}

		/// <summary>Writes to the console and keeps a copy.</summary>
		class Tee : TextWriter
		{
			readonly TextWriter first;
			readonly TextWriter second;

			public Tee(TextWriter first, TextWriter second)
			{
				this.first = first;
				this.second = second;
			}

			public override Encoding Encoding
			{
				get { return first.Encoding; }
			}

			public override void Write(char value)
			{
				first.Write(value);
				second.Write(value);
			}

			public override void Write(string value)
			{
				first.Write(value);
				second.Write(value);
			}
		}
	}
}
