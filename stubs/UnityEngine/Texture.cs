// Stands in for Unity's textures (real pixels, PNG through BigGustave), sprites, materials, fonts and Resources.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class Texture : Object
	{
		public virtual int width { get { return 0; } }
		public virtual int height { get { return 0; } }
	}

	public class Texture2D : Texture
	{
		int w, h;
		Color[] pixels;

		public Texture2D(int width, int height) { Resize(width, height); }

		public override int width { get { return w; } }
		public override int height { get { return h; } }

		public bool Resize(int width, int height)
		{
			w = width;
			h = height;
			pixels = new Color[w * h];
			Array.Fill(pixels, Color.white);
			return true;
		}

		internal override Object CloneAsset()
		{
			Texture2D copy = (Texture2D)MemberwiseClone();
			copy.pixels = (Color[])pixels.Clone();
			return copy;
		}

		// Rows from the bottom, as in Unity.
		public Color[] GetPixels() { return (Color[])pixels.Clone(); }
		public void SetPixels(Color[] colors)
		{
			if (colors.Length < w * h) throw new ArgumentException("Texture2D.SetPixels: size of data to be filled was larger than the size of data available");
			Array.Copy(colors, pixels, w * h);
		}
		public void Apply() { }

		// The screen is blank: the area read comes out black.
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
		{
			for (int y = destY; y < destY + (int)source.height && y < h; y++)
				for (int x = destX; x < destX + (int)source.width && x < w; x++) pixels[y * w + x] = Color.black;
		}

		public byte[] EncodeToPNG()
		{
			BigGustave.PngBuilder png = BigGustave.PngBuilder.Create(w, h, true);
			for (int y = 0; y < h; y++)
				for (int x = 0; x < w; x++)
				{
					Color32 c = pixels[y * w + x];
					png.SetPixel(new BigGustave.Pixel(c.r, c.g, c.b, c.a, false), x, h - 1 - y);
				}
			return png.Save();
		}

		// Takes the PNG's own size.
		public bool LoadImage(byte[] data)
		{
			BigGustave.Png png;
			try { png = BigGustave.Png.Open(data); }
			catch { return false; }
			Resize(png.Width, png.Height);
			for (int y = 0; y < h; y++)
				for (int x = 0; x < w; x++)
				{
					BigGustave.Pixel p = png.GetPixel(x, h - 1 - y);
					pixels[y * w + x] = new Color32(p.R, p.G, p.B, p.A);
				}
			return true;
		}
	}

	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }

		/// <summary>
		/// pixelsPerUnit is ignored in this stub, while Unity uses it to size the sprite in world
		/// units.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100)
		{
			return new Sprite { texture = texture, rect = rect, pivot = Vector2.Scale(pivot, rect.size), name = texture ? texture.name : string.Empty };
		}
	}

	public class Material : Object
	{
		public Color color { get; set; } = Color.white;
	}

	public class Font : Object { }

	public class TextAsset : Object
	{
		public TextAsset(string text) { this.text = text; }
		public string text { get; private set; }
		public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(text); } }
		public override string ToString() { return text; }
	}

	// Text assets come from Resources/NAME.txt beside the program; a material is a blank placeholder.
	public static class Resources
	{
		static readonly Dictionary<string, Material> materials = new Dictionary<string, Material>();

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (systemTypeInstance == typeof(Material))
			{
				// Any path yields a material here, even one with no asset behind it, where Unity's
				// Resources.Load returns null.
				if (!materials.TryGetValue(path, out Material m)) materials[path] = m = new Material { name = path };
				return m;
			}
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
			if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)) && File.Exists(file))
				return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
			return null;
		}
	}
}
