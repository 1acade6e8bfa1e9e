using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace GameStart
{
	/// <summary>
	/// Makes what a scene file holds: objects with their components, inspector values and blank art.
	/// </summary>
	public static class Ui
	{
		public static Sprite Blank(int width = 4, int height = 4)
		{
			return Sprite.Create(new Texture2D(width, height), new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f));
		}

		/// <summary>A picture of one colour, for art that must tell itself apart (avatars).</summary>
		public static Sprite Filled(Color colour, int size = 64)
		{
			Texture2D texture = new Texture2D(size, size);
			Color[] pixels = new Color[size * size];
			for (int i = 0; i < pixels.Length; i++)
				pixels[i] = colour;
			texture.SetPixels(pixels);
			texture.Apply();
			return Sprite.Create(texture, new Rect(0, 0, size, size), new Vector2(0.5f, 0.5f));
		}

		public static AudioClip Clip(string name, float seconds)
		{
			return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
		}

		/// <summary>A UI object: anchored at its parent's centre.</summary>
		public static GameObject Node(string name, Transform parent, float x = 0, float y = 0, float width = 100, float height = 40)
		{
			GameObject go = new GameObject(name, typeof(RectTransform));
			RectTransform rt = go.GetComponent<RectTransform>();
			if (parent)
				rt.SetParent(parent, false);
			rt.anchoredPosition = new Vector2(x, y);
			rt.sizeDelta = new Vector2(width, height);
			return go;
		}

		public static GameObject Hidden(GameObject go)
		{
			go.SetActive(false);
			return go;
		}

		public static Text Label(string name, Transform parent, string text, float x = 0, float y = 0, float width = 300, float height = 40)
		{
			Text label = Node(name, parent, x, y, width, height).AddComponent<Text>();
			label.text = text;
			return label;
		}

		public static Image Picture(string name, Transform parent, float x = 0, float y = 0, float width = 100, float height = 100)
		{
			Image image = Node(name, parent, x, y, width, height).AddComponent<Image>();
			image.sprite = Blank();
			return image;
		}

		/// <summary>A button with its label (a child Text of the same name) and its listener.</summary>
		public static Button Button(string name, Transform parent, string label, UnityAction onClick, float x = 0, float y = 0, float width = 240, float height = 60)
		{
			Button button = Picture(name, parent, x, y, width, height).gameObject.AddComponent<Button>();
			if (label != null)
				Label(name, button.transform, label, 0, 0, width, height);
			if (onClick != null)
				button.onClick.AddListener(onClick);
			return button;
		}

		public static Toggle Toggle(string name, Transform parent, float x, float y)
		{
			Toggle toggle = Picture(name, parent, x, y, 40, 40).gameObject.AddComponent<Toggle>();
			Picture("Checkmark", toggle.transform, 0, 0, 30, 30);
			toggle.isOn = false;
			return toggle;
		}

		public static FOGAnimation Animation(GameObject go, FOGAnimation.AnimationTransform type, Vector3 from, Vector3 to, bool playOnEnable)
		{
			FOGAnimation animation = go.AddComponent<FOGAnimation>();
			animation.AnimationType = type;
			animation.useEditorTransform = false;
			animation.From = from;
			animation.To = to;
			animation.PlayOnEnable = playOnEnable;
			return animation;
		}

		/// <summary>A pop-in: scales from nothing to full size when enabled.</summary>
		public static FOGAnimation Pop(GameObject go)
		{
			return Animation(go, FOGAnimation.AnimationTransform.Scale, Vector3.zero, Vector3.one, true);
		}

		/// <summary>Sets a serialized field that the class keeps non-public.</summary>
		public static void Set(object target, string field, object value)
		{
			target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
		}
	}
}
