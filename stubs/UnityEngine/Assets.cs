// Stand-in for the Unity engine's assets and components that draw, sound, animate and download: nothing is rendered or heard,
// draw state is kept for the host and each sound played is printed.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine {
	public class Texture : Object { }

	public enum TextureFormat { RGB24 }

	public class Texture2D : Texture {
		int width, height;
		byte[] pixels;
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) {
			this.width = width;
			this.height = height;
			pixels = new byte[width * height * 3];
		}
		// The screen draws nothing, so what is read is black; outside a camera's drawing there is no frame to read.
		public void ReadPixels(Rect source, int destX, int destY) {
			if (!Host.rendering) Debug.Log("ReadPixels was called outside the frame's drawing");
			else Array.Clear(pixels);
		}
		/// <summary>
		/// Apply does nothing here; in Unity it uploads the pixel changes to the graphics card.
		/// </summary>
		public void Apply() { }

		public byte[] EncodeToPNG() {
			MemoryStream rows = new MemoryStream();
			using (ZLibStream z = new ZLibStream(rows, CompressionLevel.Optimal, true)) {
				for (int y = 0; y < height; y++) {
					z.WriteByte(0);
					z.Write(pixels, y * width * 3, width * 3);
				}
			}
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			MemoryStream head = new MemoryStream();
			head.Write(BigEndian(width));
			head.Write(BigEndian(height));
			head.Write(new byte[] { 8, 2, 0, 0, 0 });
			Chunk(png, "IHDR", head.ToArray());
			Chunk(png, "IDAT", rows.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static byte[] BigEndian(int v) { return new byte[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }; }

		static void Chunk(Stream s, string type, byte[] data) {
			byte[] body = new byte[4 + data.Length];
			for (int i = 0; i < 4; i++) body[i] = (byte)type[i];
			data.CopyTo(body, 4);
			uint crc = 0xFFFFFFFF;
			foreach (byte b in body) {
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1));
			}
			s.Write(BigEndian(data.Length));
			s.Write(body);
			s.Write(BigEndian((int)~crc));
		}
	}

	public class Material : Object {
		Dictionary<string, Color> colors = new Dictionary<string, Color>();
		public Material() { }
		public Material(Material source) {
			name = source.name;
			colors = new Dictionary<string, Color>(source.colors);
		}
		public Color GetColor(string property) {
			Color c;
			return colors.TryGetValue(property, out c) ? c : Color.white;
		}
		public void SetColor(string property, Color color) { colors[property] = color; }
	}

	public class Mesh : Object { }

	public class MeshFilter : Component {
		public Mesh mesh;
	}

	public class Renderer : Component {
		public Material sharedMaterial;
		bool own;
		// Reading material gives this renderer its own copy, as in Unity.
		public Material material {
			get {
				if (!own && sharedMaterial != null) {
					sharedMaterial = new Material(sharedMaterial);
					own = true;
				}
				return sharedMaterial;
			}
			set { sharedMaterial = value; own = false; }
		}
		internal override void Copied() { own = false; }
	}

	public class Light : Behaviour { }

	public class Camera : Behaviour {
		public float fieldOfView = 60;
		// Screen coordinates grow upward from the bottom left, as in Unity.
		public Vector3 WorldToScreenPoint(Vector3 position) {
			Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float t = (float)Math.Tan(fieldOfView / 2 * Mathf.Deg2Rad), aspect = (float)Screen.width / Screen.height;
			return new Vector3((p.x / (p.z * t * aspect) + 1) / 2 * Screen.width, (p.y / (p.z * t) + 1) / 2 * Screen.height, p.z);
		}
	}

	public class AudioClip : Object {
		/// <summary>
		/// Every clip is half a second long here, while Unity's length is the clip's real duration,
		/// so isPlaying turns false 0.5 s after Play.
		/// </summary>
		public float length = 0.5f;
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		float pUntil = -1;
		public bool isPlaying { get { return Time.time < pUntil; } }
		public void Play() {
			pUntil = Time.time + (clip == null ? 0 : clip.length);
			Console.WriteLine("Sound " + (clip == null ? "none" : clip.name) + " from " + name);
		}
	}

	public enum WrapMode { Loop, ClampForever }
	public enum AnimationBlendMode { Blend, Additive }

	public class AnimationClip : Object { }

	public class AnimationState {
		public string name;
		public float speed = 1, weight;
		public int layer;
		public WrapMode wrapMode;
		public AnimationBlendMode blendMode;
	}

	public class Animation : Behaviour {
		Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		public WrapMode wrapMode;
		public AnimationState this[string name] {
			get {
				AnimationState s;
				return states.TryGetValue(name, out s) ? s : null;
			}
		}
		/// <summary>
		/// The clip is not kept, only a state under the new name; Unity adds the clip itself under
		/// that name.
		/// </summary>
		public void AddClip(AnimationClip clip, string newName) { states[newName] = new AnimationState { name = newName }; }
		// Nothing is animated: a state's settings are kept, and playing it shows nothing.
		public void CrossFade(string animation) { }
		public void Stop() { }
		internal override void Copied() {
			Dictionary<string, AnimationState> copy = new Dictionary<string, AnimationState>();
			foreach (string n in states.Keys) copy[n] = new AnimationState { name = n };
			states = copy;
		}
	}

	public class WWWForm {
		internal List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
	}

	// Posts the form for real; WEB_SERVER, when set, takes the place of the address's scheme and host.
	public class WWW : IDisposable {
		static readonly HttpClient client = new HttpClient();
		readonly Task<string> pReply;

		public WWW(string url, WWWForm form) {
			string web = Environment.GetEnvironmentVariable("WEB_SERVER");
			if (!string.IsNullOrEmpty(web)) url = web.TrimEnd('/') + new Uri(url).PathAndQuery;
			pReply = Post(url, form);
		}

		static async Task<string> Post(string url, WWWForm form) {
			try {
				HttpResponseMessage r = await client.PostAsync(url, new FormUrlEncodedContent(form.fields));
				return await r.Content.ReadAsStringAsync();
			} catch (Exception e) {
				// A failed request only prints and gives empty text; Unity's WWW also reports the
				// failure through its error property, which this stub lacks.
				Console.WriteLine("WWW " + url + ": " + e.Message);
				return string.Empty;
			}
		}

		public bool isDone { get { return pReply.IsCompleted; } }
		public string text { get { return isDone ? pReply.Result : string.Empty; } }
		public void Dispose() { }
	}
}
