// Stand-in for Unity's camera, screen, renderers, materials, textures and TextMesh (no GPU): not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Screen
	{
		public static int width { get; set; } = 1280; // stand-in: settable, like the window's size
		public static int height { get; set; } = 720;
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60, nearClipPlane = 0.3f, farClipPlane = 1000;
		public float aspect { get { return Screen.width / (float)Screen.height; } }

		internal static List<Camera> Live()
		{
			List<Camera> l = new List<Camera>();
			foreach (Object o in FindObjectsOfType(typeof(Camera))) { Camera c = (Camera)o; if (c.enabled && c.gameObject.activeInHierarchy) l.Add(c); }
			return l;
		}
		public static Camera main { get { return Live().Find(c => c.CompareTag("MainCamera")); } }

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float k = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * l.z;
			return new Vector3((l.x / (k * aspect) + 1) * 0.5f * Screen.width, (l.y / k + 1) * 0.5f * Screen.height, l.z);
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		[SerializeField] Material shared;
		bool own;
		public Material sharedMaterial { get { return shared; } set { shared = value; own = false; } }
		public Material material
		{
			get
			{
				if (!own && shared != null) { shared = new Material(shared); shared.name += " (Instance)"; own = true; }
				return shared;
			}
			set { sharedMaterial = value; }
		}
		public bool isVisible
		{
			get
			{
				// Only the transform's position is tested against each camera's screen here; Unity
				// tests the renderer's bounds, so an object whose pivot is off screen can still
				// count as visible there.
				if (!enabled || !gameObject.activeInHierarchy) return false;
				foreach (Camera c in Camera.Live())
				{
					Vector3 p = c.WorldToScreenPoint(transform.position);
					if (p.z > c.nearClipPlane && p.z < c.farClipPlane && p.x >= 0 && p.x <= Screen.width && p.y >= 0 && p.y <= Screen.height) return true;
				}
				return false;
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class Texture : Object
	{
	}

	public class Texture2D : Texture
	{
	}

	public class Material : Object
	{
		Dictionary<string, Color> colors = new Dictionary<string, Color>();
		public Texture mainTexture;
		public Material(string contents) { colors["_Color"] = Color.white; }
		public Material(Material source)
		{
			name = source.name;
			colors = new Dictionary<string, Color>(source.colors);
			mainTexture = source.mainTexture;
		}
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Color GetColor(string propertyName) { Color c; colors.TryGetValue(propertyName, out c); return c; }
		public void SetColor(string propertyName, Color color) { colors[propertyName] = color; }
	}

	public class TextMesh : Component
	{
		public string text = "";
		public float characterSize = 1;
	}
}
