// Stand-in for UnityEngine's Texture, Texture2D, ImageConversion and Sprite (no engine here): images keep only their size, read from a PNG header.
namespace UnityEngine
{
	public class Texture : Object
	{
		internal int _width, _height;
		public virtual int width { get { return _width; } }
		public virtual int height { get { return _height; } }
	}

	public sealed class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			_width = width;
			_height = height;
		}
	}

	public static class ImageConversion
	{
		// Takes the size of a PNG; anything else leaves Unity's 8x8 "missing" image and gives false.
		public static bool LoadImage(this Texture2D tex, byte[] data) { return LoadImage(tex, data, false); }

		public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable)
		{
			if (pngSize(data, out int w, out int h))
			{
				tex._width = w;
				tex._height = h;
				return true;
			}
			tex._width = tex._height = 8;
			return false;
		}

		static int be32(byte[] d, int i) { return d[i] << 24 | d[i + 1] << 16 | d[i + 2] << 8 | d[i + 3]; }

		static bool pngSize(byte[] d, out int w, out int h)
		{
			w = h = 0;
			byte[] sig = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
			if (d is null || d.Length < 24) return false;
			for (int i = 0; i < 8; i++) if (d[i] != sig[i]) return false;
			if (d[12] != 'I' || d[13] != 'H' || d[14] != 'D' || d[15] != 'R') return false;
			w = be32(d, 16);
			h = be32(d, 20);
			return w > 0 && h > 0;
		}
	}

	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; } // in pixels, as Unity
		public float pixelsPerUnit { get; private set; }

		Sprite() { }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
		{
			return new Sprite { texture = texture, rect = rect, pivot = Vector2.Scale(pivot, rect.size), pixelsPerUnit = pixelsPerUnit };
		}
	}
}
