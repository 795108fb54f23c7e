using System.Collections;
using UnityEngine;

namespace ParkingGame
{
	public static class Util
	{
		public static IEnumerator WaitForFrames(int frames)
		{
			for (int i = 0; i < frames; i++)
			{
				yield return null;
			}
		}

		public static bool IntToBool(int value)
		{
			return value != 0;
		}

		public static int BoolToInt(bool value)
		{
			return value ? 1 : 0;
		}

		/// <summary>
		/// Whether the device has less memory than the given megabytes.
		/// </summary>
		public static bool IsLoMemory(int megabytes)
		{
			return SystemInfo.systemMemorySize < megabytes;
		}

		/// <summary>
		/// Gives a Standard-shader material the render queue of its rendering mode (opaque, cutout, fade,
		/// transparent), as the shader's own editor does.
		/// </summary>
		public static void setBackStandardShaderRenderQueue(Material material)
		{
			if (material.HasProperty("_Mode") && material.shader.name.StartsWith("Standard"))
			{
				int mode = (int)material.GetFloat("_Mode");
				material.renderQueue = mode == 0 ? -1 : mode == 1 ? 2450 : 3000;
			}
		}

		public static void DrawBounds(Bounds bounds, Color color)
		{
			Vector3 min = bounds.min, max = bounds.max;
			for (int i = 0; i < 4; i++)
			{
				Vector3 a = new Vector3((i & 1) == 0 ? min.x : max.x, min.y, (i & 2) == 0 ? min.z : max.z);
				Debug.DrawLine(a, new Vector3(a.x, max.y, a.z), color);
				Debug.DrawLine(a, new Vector3((i & 1) == 0 ? max.x : min.x, min.y, a.z), color);
				Debug.DrawLine(new Vector3(a.x, max.y, a.z), new Vector3(a.x, max.y, (i & 2) == 0 ? max.z : min.z), color);
			}
		}

		/// <summary>
		/// The box around the renderers of the object and its children, in world space; an object without
		/// renderers gives an empty box at its position.
		/// </summary>
		public static Bounds CalculateObjectBounds(GameObject go)
		{
			Renderer[] renderers = go.GetComponentsInChildren<Renderer>();
			if (renderers.Length == 0)
			{
				return new Bounds(go.transform.position, Vector3.zero);
			}
			Bounds bounds = renderers[0].bounds;
			for (int i = 1; i < renderers.Length; i++)
			{
				bounds.Encapsulate(renderers[i].bounds);
			}
			return bounds;
		}

		/// <summary>
		/// Draws the rectangle's edges in the scene view, at depth z.
		/// </summary>
		public static void DrawRect(Rect rect, Color color, float z)
		{
			Vector3 a = new Vector3(rect.xMin, rect.yMin, z), b = new Vector3(rect.xMax, rect.yMin, z);
			Vector3 c = new Vector3(rect.xMax, rect.yMax, z), d = new Vector3(rect.xMin, rect.yMax, z);
			Debug.DrawLine(a, b, color);
			Debug.DrawLine(b, c, color);
			Debug.DrawLine(c, d, color);
			Debug.DrawLine(d, a, color);
		}

		/// <summary>
		/// Gives every vertex of the mesh the colour.
		/// </summary>
		public static void SetMeshColors(Mesh mesh, Color color)
		{
			Color[] colors = new Color[mesh.vertexCount];
			for (int i = 0; i < colors.Length; i++)
			{
				colors[i] = color;
			}
			mesh.colors = colors;
		}

		/// <summary>
		/// Puts the object and everything below it on the layer.
		/// </summary>
		public static void MoveToLayer(Transform root, int layer)
		{
			root.gameObject.layer = layer;
			foreach (Transform child in root)
			{
				MoveToLayer(child, layer);
			}
		}
	}
}
