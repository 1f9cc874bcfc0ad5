// Stand-in for Unity's rendering objects (Renderer, MeshRenderer, SpriteRenderer, Material, Shader, Sprite, Texture, Texture2D):
// they keep their values; images keep the size read from the PNG/JPEG/GIF header; EncodeToPNG writes a real (blank) PNG.
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material _material;
		public Material material { get { return _material ?? (_material = new Material(Shader.Find("Standard"))); } set { _material = value; } }
		public string sortingLayerName { get; set; } = "Default";
		public int sortingOrder { get; set; }
	}

	public class MeshRenderer : Renderer { }

	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public class Material : Object
	{
		public Shader shader { get; set; }
		public Color color { get; set; } = Color.white;
		public Material(Shader shader) { this.shader = shader; name = shader == null ? "" : shader.name; }
	}

	public sealed class Shader : Object
	{
		/// <summary>
		/// Any name gives a new shader here, even a name no shader has; Unity's Shader.Find gives
		/// null for a name it cannot find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		/// <summary>
		/// The pivot is dropped here; Unity keeps it in Sprite.pivot.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture, rect = rect }; }
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public sealed class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }

		// Reads the size from a PNG, GIF or JPEG header; false (size unchanged) for anything else.
		public bool LoadImage(byte[] data)
		{
			int w = 0, h = 0;
			if (data == null) return false;
			// Unity's LoadImage takes only PNG and JPEG; here a GIF header is read too, and no
			// pixels are decoded for any format.
			if (data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G') { w = BE(data, 16, 4); h = BE(data, 20, 4); }
			else if (data.Length >= 10 && data[0] == 'G' && data[1] == 'I' && data[2] == 'F') { w = data[6] | data[7] << 8; h = data[8] | data[9] << 8; }
			else if (data.Length >= 4 && data[0] == 0xFF && data[1] == 0xD8)
			{
				for (int i = 2; i + 9 < data.Length && data[i] == 0xFF; i += 2 + BE(data, i + 2, 2))
				{
					int m = data[i + 1];
					if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC) { h = BE(data, i + 5, 2); w = BE(data, i + 7, 2); break; }
				}
			}
			if (w <= 0 || h <= 0) return false;
			width = w; height = h;
			return true;
		}

		// A PNG of the texture's size (RGBA, 8 bits per channel); the pixels are blank.
		public byte[] EncodeToPNG()
		{
			var png = new MemoryStream();
			png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 });
			var ihdr = new byte[13];
			Put(ihdr, 0, width); Put(ihdr, 4, height); ihdr[8] = 8; ihdr[9] = 6;
			Chunk(png, "IHDR", ihdr);
			var raw = new MemoryStream();
			using (var z = new ZLibStream(raw, CompressionLevel.Optimal, true))
				for (int y = 0; y < height; y++) z.Write(new byte[1 + width * 4]);
			Chunk(png, "IDAT", raw.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static int BE(byte[] d, int i, int n) { int v = 0; for (int k = 0; k < n; k++) v = v << 8 | d[i + k]; return v; }
		static void Put(byte[] d, int i, int v) { d[i] = (byte)(v >> 24); d[i + 1] = (byte)(v >> 16); d[i + 2] = (byte)(v >> 8); d[i + 3] = (byte)v; }

		static void Chunk(Stream s, string type, byte[] data)
		{
			var b = new byte[12 + data.Length];
			Put(b, 0, data.Length);
			for (int i = 0; i < 4; i++) b[4 + i] = (byte)type[i];
			data.CopyTo(b, 8);
			uint c = 0xFFFFFFFF;
			for (int i = 4; i < 8 + data.Length; i++)
			{
				c ^= b[i];
				for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
			}
			Put(b, 8 + data.Length, (int)~c);
			s.Write(b);
		}
	}
}
