using UnityEngine;
using System.Collections.Generic;
using Vectrosity;

public class InnerLines : MonoBehaviour {
	public TextAsset linesSource;
	public Material material;
	public List<Vector3> autoPoints; // bypass the TextAsset and set the points in code.
	/// <summary>
	/// Shared by all instances and keyed only by object name, so objects with the same name reuse
	/// one mesh and their own points and colour are ignored.
	/// </summary>
	static Dictionary<string, Mesh> meshTable = new Dictionary<string, Mesh>();
	bool built = false; // once built, stop trying to rebuild the geometry
	public Visibility visibility = Visibility.Static;
	public Color colour = Color.black;

	public static readonly Vector2 uv1 = new Vector2(0.0f, 1.0f);
	public static readonly Vector2 uv2 = new Vector2(1.0f, 1.0f);
	public static readonly Vector2 uv3 = new Vector2(1.0f, 0.0f);
	public static readonly Vector2 uv4 = new Vector2(0.0f, 0.0f);

	void OnEnable() {
		build ();
	}

	void build() {
		if (built) {
			return;
		}
		string name = this.name;
		Mesh mesh = null;
		if (meshTable.ContainsKey (name) == false || meshTable [name] == null) {
			// mesh isn't in cache, must create
			mesh = new Mesh ();
			mesh.hideFlags = HideFlags.DontSaveInEditor;
			meshTable.Add (name, mesh);
			List<Vector3> points;
			if (this.autoPoints != null && this.autoPoints.Count > 0) {
				// fill out autoPoints with the rest of the 4-points (start is always at [0])
				points = this.autoPoints;
				// Pads by repeating the last point, which changes the autoPoints list itself. A
				// single point becomes four copies, giving two zero-length segments.
				while (points.Count < 4) {
					points.Add (points[points.Count - 1]);
				}
			} else {
				// read in the [line]
				points = VectorLine.BytesToVector3List (this.linesSource.bytes);
			}
			int numPoints = points.Count;
			// Two vertices per point and four per segment: 6 points give 3 segments and 12
			// vertices.
			int numVertices = Mathf.Max (0, (numPoints) * 2);
			if (numVertices > 65534) {
				Debug.LogError ("VectorLine: exceeded maximum vertex count of 65534 for \"" + gameObject.name +
				"\"...use fewer points (maximum is 32767 points for discrete lines)");
				return;
			}
			Vector3[] vertices = new Vector3[numVertices];
			Vector2[] uvs = new Vector2[numVertices];
			Color32[] colors32 = new Color32[numVertices];
			int q = 0;
			int numQuads = (int)(numPoints * 0.5f);
			for (int i = 0; i < numQuads; i++) {
				uvs [q] = uv1;
				uvs [q + 1] = uv2;
				uvs [q + 2] = uv3;
				uvs [q + 3] = uv4;
				q += 4;
			}
			// Set colors the same for all points
			for (int i = 0; i < numVertices; i++) {
				colors32 [i] = colour;
			}
			// Setup Triangles, not all vertices are drawn, so index array is used
			List<int> indices = new List<int> ();
			int len = 0;
			if (numPoints > 0) {
				len = (int)(numPoints * 2);
			}
			for (int i = 0; i < len; i += 4) {
				// Triangle #1
				indices.Add (i);
				indices.Add (i + 1);
				indices.Add (i + 3);
				// Triangle #2
				indices.Add (i + 1);
				indices.Add (i + 2);
				indices.Add (i + 3);
			}
			// Determine the quad ends for discrete lines
			int start = 0;
			int step = 2;
			int end = numPoints - 1;
			int quadIndex = 0;
			// Generate the list of vertices for the geometry
			Vector3 startV = Vector3.zero;
			Vector3 endV = Vector3.zero;
			// Points are read in pairs, each pair a separate segment: (0,1), (2,3) and so on. All
			// four quad corners sit on the segment ends, so the quad has no width here.
			for (int j = start; j < end; j += step) {
				startV = points [j];
				endV = points [j + 1];
				//check if the points are equal
				if ((startV.x == endV.x) && (startV.y == endV.y) && (startV.z == endV.z)) {
					// Degenerate segment, collapse the quad to the origin
					vertices [quadIndex] = Vector3.zero;
					vertices [quadIndex + 1] = Vector3.zero;
					vertices [quadIndex + 2] = Vector3.zero;
					vertices [quadIndex + 3] = Vector3.zero;
					// Move to the next block of vertices (4)
					quadIndex += 4;
					continue;
				} else {
					// Build the quad from the two points
					vertices [quadIndex] = startV;
					vertices [quadIndex + 1] = endV;
					vertices [quadIndex + 2] = endV;
					vertices [quadIndex + 3] = startV;
					// Move to the next block of vertices (4)
					quadIndex += 4;
					continue;
				}
			}
			// Generate extruded normals
			Vector4[] tangents = new Vector4[numVertices];
			// Both ends of a segment get the start-to-end direction, and each point fills its two
			// vertices, so all four corners of a quad share it. A zero-length segment gets a zero
			// direction.
			for (int i = 0; i < numPoints; i++) {
				// determine vector between points
				if (i % 2 == 0) {
					tangents [i * 2] = (points [i + 1] - points [i]).normalized;
				} else {
					tangents [i * 2] = -((points [i - 1] - points [i]).normalized);
				}
				// make sure normal data remains for collapsed quads in mesh
				tangents [i * 2 + 1] = tangents [i * 2];
			}
			// Vertices must be set before the triangles, since Unity rejects indices past the
			// current vertex count. Quads collapsed to the origin pull it into the bounds.
			mesh.vertices = vertices;
			mesh.RecalculateBounds ();
			mesh.uv = uvs;
			mesh.colors32 = colors32;
			mesh.SetTriangles (indices, 0);
			mesh.tangents = tangents;
		} else {
			// mesh already cached, found in table
			mesh = meshTable [name];
		}
		// create a new renderable node and add it to the scene hierarchy
		GameObject linesNode = new GameObject (name);
		// The host is moved to the Default layer as well, and the child copies it.
		gameObject.layer = LayerMask.NameToLayer ("Default");
		linesNode.layer = gameObject.layer;
		linesNode.transform.SetPositionAndRotation (Vector3.zero, Quaternion.identity);
		if (gameObject.isStatic == true) {
			PrefabBase.makeStatic (linesNode, false);
		}
		MeshRenderer renderer = linesNode.AddComponent<MeshRenderer> ();
		MeshFilter filter = linesNode.AddComponent<MeshFilter> ();
		renderer.sharedMaterial = this.material;
		filter.mesh = mesh;
		renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		renderer.receiveShadows = false;
		renderer.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
		renderer.lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off;
		// With worldPositionStays false, the zero position and rotation become local values, so
		// the child sits on the host's origin.
		linesNode.transform.SetParent (transform, false);
		// disable and destroy this component
		enabled = false;
		// Stops a second build if the component is re-enabled before the deferred Destroy runs.
		built = true;
		autoPoints = null;
		linesSource = null;
		if (Application.isPlaying == true) {
			Destroy (this);
		} else {
			DestroyImmediate (this);
		}
	}
}
