/*
 * Builds a ribbon mesh with two vertices per cross-section and reshapes it along
 * TrafficGPS.pathPointsPositions each time TrafficGPS raises onPatchChanged. In world mode the
 * mesh is given to a MeshFilter. In map mode positions are scaled, flattened onto the XY plane and
 * pushed to a CanvasRenderer. Awake dereferences TrafficGPS.Instance to subscribe, so that
 * instance must already exist; OnDestroy removes the subscription.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ParkingGame.Traffic_v2
{
	// generates the gps path mesh and changes it with each new point 
	public class GPSPath : MonoBehaviour
	{
		/// <summary>
		/// Number of cross-sections: Awake sizes the vertex array to chunkCount * 2 and CreateMesh
		/// builds (chunkCount - 1) * 6 triangle indices, so changes after Awake have no effect.
		/// </summary>
		public int chunkCount = 100; 

		private MeshFilter _meshFilter;
		private CanvasRenderer _canvasRenderer;
		private Mesh _mesh;

		public Vector3[] _vericles;
		private List<UIVertex> _listVerticles;

		public Material pathMaterial;
		public float modifier = 0.5f;
		public bool isMap;

		void Awake()
		{
			_vericles = new Vector3[chunkCount * 2];
			CreateMesh();

			if(isMap)
				_canvasRenderer = GetComponent<CanvasRenderer>();
			else
			{
				_meshFilter = GetComponent<MeshFilter>();
				_meshFilter.mesh = _mesh;

			}

			TrafficGPS.Instance.onPatchChanged += UpdatePath;
		}

		void CreateMesh()
		{
			_mesh = new Mesh();
			_mesh.name = "GPS path";

			_mesh.vertices = _vericles;

			int[] triangles = new int[(chunkCount - 1) * 6];
			int n = 0;
			int j = 0;

			// The inner loop runs once, so j advances by two per chunk and each chunk joins
			// cross-section (j, j+1) to (j+2, j+3) with two triangles; for chunk 0 that gives
			// 0,2,1 and 1,2,3.
			for (int m = 0; m < chunkCount - 1; m++)
			{
				for(int i = 0; i < 1; i++)
				{
					triangles[n] = j;
					triangles[n + 3] = triangles[n + 2] = j + 1;
					triangles[n + 4] = triangles[n + 1] = j + 2;
					triangles[n + 5] = j + 2 + 1;

					n += 6;
					j++;
				}
				j++;
			}




			Vector2[] uvs = new Vector2[_vericles.Length];

			// UVs are set in groups of four vertices, so each pair of cross-sections spans one
			// full 0..1 tile; if chunkCount * 2 is not a multiple of four, the last two vertices
			// keep zero UVs.
			for (int i = 0; i < uvs.Length - 3 && i + 3 < uvs.Length; i += 4)
			{
				uvs[i] = new Vector2(0.0f, 0.0f);
				uvs[i + 1] = new Vector2(1.0f, 0.0f);
				uvs[i + 2] = new Vector2(0.0f, 1.0f);
				uvs[i + 3] = new Vector2(1.0f, 1.0f);
			}

			_mesh.uv = uvs;
			_mesh.triangles = triangles;
			_mesh.RecalculateNormals();
		}

		private void UpdatePath()
		{
			// reset the path on null or 0 points 
			if (TrafficGPS.Instance.pathPointsPositions == null ||TrafficGPS.Instance.pathPointsPositions.Count < 2)
			{
				// Collapsing every vertex to the origin leaves only zero-area triangles, which
				// hides the path without changing the index layout.
				for (int i = 0; i < _vericles.Length; i++)
				{
					_vericles[i].x = 0f;
					_vericles[i].y = 0f;
					_vericles[i].z = 0f;
				}
			}
			else
			{
				// create the path
				Vector3 tang = Vector3.zero;
				float width = 3;
				int index = 0;
				
				// dir points from point 1 back to point 0, and its cross product with up is a
				// horizontal sideways vector used to place the first cross-section width to either
				// side.
				Vector3 dir = (TrafficGPS.Instance.pathPointsPositions[0] - TrafficGPS.Instance.pathPointsPositions[1]).normalized;
				Vector3 perp = Vector3.Cross(dir, Vector3.up);
				
				_vericles[index] = (!isMap ? TrafficGPS.Instance.pathPointsPositions[0] - perp * width
													   : TransformPosition(TrafficGPS.Instance.pathPointsPositions[0] - perp * width));

				_vericles[index + 1] = (!isMap ? TrafficGPS.Instance.pathPointsPositions[0] + perp * width
														   : TransformPosition(TrafficGPS.Instance.pathPointsPositions[0] + perp * width));

				for (int i = 0; i < TrafficGPS.Instance.pathPointsPositions.Count - 1 && (index < 2 * chunkCount - 1); i++)
				{
					dir = (TrafficGPS.Instance.pathPointsPositions[i] - TrafficGPS.Instance.pathPointsPositions[i + 1]).normalized;
					Vector3 dir2;
					
					if (i >= TrafficGPS.Instance.pathPointsPositions.Count - 2)
					{
						dir2 = (TrafficGPS.Instance.pathPointsPositions[i + 1] - TrafficGPS.Instance.pathPointsPositions[i]).normalized;
						tang = dir2 * -1;
					}
					else
					{
						dir2 = (TrafficGPS.Instance.pathPointsPositions[i + 2] - TrafficGPS.Instance.pathPointsPositions[i + 1]).normalized;
						tang = dir + dir2 * -1;
						tang.Normalize();
					}

					perp = Vector3.Cross(tang, Vector3.up);
					// Miter scaling: on a straight run dir and dir2 are opposite (180°), so
					// sin(90°) = 1 and expand = 3; at a 90° corner sin(45°) ≈ 0.707 gives expand ≈
					// 4.24, which keeps the ribbon 3 units wide on each side.
					float expand = (width / (Mathf.Sin(Vector3.Angle(dir, dir2) / 2 * Mathf.Deg2Rad)));

					index += 2;


					if (index + 1 < _vericles.Length)
					{
						_vericles[index] = (!isMap ? TrafficGPS.Instance.pathPointsPositions[i + 1] - perp * expand
															   : TransformPosition(TrafficGPS.Instance.pathPointsPositions[i + 1] - perp * expand));

						_vericles[index + 1] = (!isMap ? TrafficGPS.Instance.pathPointsPositions[i + 1] + perp * expand
																   : TransformPosition(TrafficGPS.Instance.pathPointsPositions[i + 1] + perp * expand));
					}
				}

				// Unused cross-sections copy the last written pair, so surplus triangles collapse
				// onto the path's end.
				for (int i = index + 2; i < 2*chunkCount; i += 2)
				{
					_vericles[i] = _vericles[index];
					_vericles[i + 1] = _vericles[index + 1];
				}
			}

			_mesh.vertices = _vericles;
			_mesh.RecalculateBounds();


			// The canvas copy is rebuilt only while active; OnEnable calls UpdatePath again in map
			// mode to redraw after OnDisable clears it.
			if (isMap && gameObject.activeInHierarchy)
			{

				_canvasRenderer.Clear();
				_canvasRenderer.SetMaterial(pathMaterial, null);
				_canvasRenderer.SetMesh(_mesh);
			}

		}

		private void OnDisable()
		{ 
			if (isMap)
				_canvasRenderer.Clear();
		}

		private void OnDestroy()
		{
			if (TrafficGPS.Instance != null)
				TrafficGPS.Instance.onPatchChanged -= UpdatePath;
		}

		private void OnEnable()
		{
			if (isMap && _vericles != null)
			{
				UpdatePath();
			}
		}

		/// <summary>
		/// Example with modifier 0.5: (10, 0, 20) becomes (5, 10, 0), so world Z becomes map Y and
		/// height is discarded.
		/// </summary>
		private Vector3 TransformPosition(Vector3 pos)
		{
			Vector3 newPos = pos * modifier;
			newPos.y = newPos.z;
			newPos.z = 0;

			return newPos;
		}

	}
}
