// Stand-in for the Unity engine's immediate-mode GUI: each pass records what it drew, in order, for the host to print.
using System.Collections.Generic;

namespace UnityEngine {
	public class GUISkin : Object { }

	public class GUIStyle {
		public string name;
		/// <summary>
		/// The style only carries its name; Unity looks the name up in the current skin.
		/// </summary>
		public static implicit operator GUIStyle(string name) { return new GUIStyle { name = name }; }
	}

	public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

	public static class GUI {
		internal static List<string> drawn = new List<string>();
		static Stack<Vector2> groups = new Stack<Vector2>();
		public static GUISkin skin;
		public static Color color = Color.white, backgroundColor = Color.white;
		public static Matrix4x4 matrix = Matrix4x4.identity;

		internal static void Begin() {
			drawn = new List<string>();
			groups.Clear();
			groups.Push(new Vector2(0, 0));
			Event.current.keyCode = Host.Keys.Contains("return") ? KeyCode.Return : KeyCode.None;
		}

		static void Record(string kind, Rect r, string text) {
			Vector2 o = groups.Peek();
			r = new Rect(r.x + o.x, r.y + o.y, r.width, r.height);
			string turned = matrix.angle != 0 ? " turned " + matrix.angle.ToString("F0") : "";
			drawn.Add(kind + " \"" + (text ?? "").Replace("\n", " | ") + "\" " + r + turned);
		}

		public static void Label(Rect position, string text) { Record("Label", position, text); }
		public static void Label(Rect position, string text, GUIStyle style) { Record("Label[" + style.name + "]", position, text); }
		public static void Box(Rect position, string text) { Record("Box", position, text); }

		// True in the pass in which the host clicks a button of that text.
		public static bool Button(Rect position, string text) {
			Record("Button", position, text);
			return Host.Click == text;
		}

		public static string TextField(Rect position, string text) {
			if (Host.Typed != null) text = Host.Typed;
			Record("TextField", position, text);
			return text;
		}
		public static string TextField(Rect position, string text, int maxLength) {
			text = TextField(position, text);
			return text.Length > maxLength ? text.Substring(0, maxLength) : text;
		}

		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) {
			if (Host.Slide != null) value = Mathf.Clamp(Host.Slide.Value, leftValue, rightValue);
			Record("Slider", position, value.ToString("F2"));
			return value;
		}

		public static void DrawTexture(Rect position, Texture image) { Record("Texture", position, image == null ? null : image.name); }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend) { DrawTexture(position, image); }

		public static void BeginGroup(Rect position) { groups.Push(groups.Peek() + new Vector2(position.x, position.y)); }
		public static void EndGroup() { groups.Pop(); }
		public static void SetNextControlName(string name) { }
		public static void FocusControl(string name) { }
	}

	public static class GUIUtility {
		public static void RotateAroundPivot(float angle, Vector2 pivotPoint) {
			// The pivot is ignored and only the angle is added up; Unity's version multiplies
			// GUI.matrix by a rotation about the pivot.
			GUI.matrix.angle += angle;
		}
	}
}
