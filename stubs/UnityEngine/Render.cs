// A plain stand-in for the Unity engine's rendering and audio: nothing is drawn and nothing is
// heard. Textures keep their size and encode blank PNGs; an AudioSource prints the clip it plays.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public enum TextureFormat { RGBA32 }
	public enum TextureWrapMode { Repeat, Clamp }
	public enum FontStyle { Normal, Bold }

	public class Texture : Object
	{
		public int width, height;
		public TextureWrapMode wrapMode;
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }

		// Takes the size from the PNG's header.
		public bool LoadImage(byte[] data)
		{
			// Accepts only PNG and reads only its size; Unity's LoadImage also takes JPG and loads
			// the pixels.
			if (data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
			width = BigEndian(data, 16);
			height = BigEndian(data, 20);
			return true;
		}
		/// <summary>
		/// ReadPixels and Apply do nothing, so the texture stays blank; Unity copies the screen
		/// area into the texture and uploads it.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void Apply() { }

		// A real PNG of the texture's size with blank pixels.
		public byte[] EncodeToPNG()
		{
			var raw = new MemoryStream();
			using (var z = new ZLibStream(raw, CompressionLevel.Optimal, true))
			{
				byte[] row = new byte[1 + width * 4];
				for (int y = 0; y < height; y++) z.Write(row, 0, row.Length);
			}
			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			var header = new MemoryStream();
			header.Write(ToBigEndian(width));
			header.Write(ToBigEndian(height));
			header.Write(new byte[] { 8, 6, 0, 0, 0 });
			Chunk(png, "IHDR", header.ToArray());
			Chunk(png, "IDAT", raw.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static int BigEndian(byte[] b, int i) => b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3];
		static byte[] ToBigEndian(int v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };

		static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] body = new byte[4 + data.Length];
			System.Text.Encoding.ASCII.GetBytes(type).CopyTo(body, 0);
			data.CopyTo(body, 4);
			uint crc = 0xFFFFFFFF;
			foreach (byte b in body)
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			s.Write(ToBigEndian(data.Length));
			s.Write(body);
			s.Write(ToBigEndian((int)~crc));
		}
	}

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
	}

	public class Sprite : Object
	{
		public Texture2D texture;
	}

	public class SpriteRenderer : Component
	{
		public Sprite sprite;
		public Color color = new Color(1f, 1f, 1f, 1f);
	}

	public class LineRenderer : Component
	{
		public void SetColors(Color start, Color end) { }
		public void SetPosition(int index, Vector3 position) { }
	}

	public class Canvas : Behaviour { }

	public class CanvasGroup : Component
	{
		public float alpha = 1f;
		public bool interactable = true;
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public void Play() => PlayOneShot(clip);
		public void Stop() { }
		public void PlayOneShot(AudioClip sound) => Console.WriteLine("sound: " + sound?.name);
	}
}
