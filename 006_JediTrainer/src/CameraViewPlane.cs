/*
 * Builds one quad that fills the main camera's view at 10 units and keeps it pinned there as a
 * screen for the camera texture. Start derives the four corners from the viewport's top-left
 * point, mirrors them into a symmetric rectangle, builds the mesh and then starts CamTexture
 * playback. The mesh is created only when it is null, so changing the UVs means clearing it, as
 * setUVTo270 does. Update only resets the transform.
 */
using UnityEngine;

namespace JediTrainer {
	[RequireComponent(typeof(MeshRenderer))]
	[RequireComponent(typeof(MeshFilter))]
	public class CameraViewPlane : MonoBehaviour {
		private Mesh mesh;
		public Vector3 topLeft, topRight, bottomLeft, bottomRight;
		public Vector3[] verts;
		public Vector2[] uvs;

		void Start() {
			Vector3 topLeftScreen = Camera.main.ViewportToWorldPoint(new Vector3(0, 1, 10.0f));

			// Mirroring one corner's magnitudes gives a rectangle centred on the axis, with all
			// four corners at the same depth.
			float newX = Mathf.Abs(topLeftScreen.x);
			float newY = Mathf.Abs(topLeftScreen.y);
			float newZ = topLeftScreen.z;

			topLeft = new Vector3(-newX, newY, newZ);
			topRight = new Vector3(newX, newY, newZ);
			bottomLeft = new Vector3(-newX, -newY, newZ);
			bottomRight = new Vector3(newX, -newY, newZ);

			verts = new Vector3[] 
			{
				bottomLeft,
				topLeft,
				topRight,
				bottomRight
			};

			// Each corner's UV is shifted one step round the quad, which turns the camera image a
			// quarter turn on screen.
			uvs = new Vector2[] 
			{
				new Vector2(1,0),
				new Vector2(0,0),
				new Vector2(0,1),
				new Vector2(1,1)
			};

			generateScreenPlane();
			GetComponent<CamTexture>().PlayTexture();
		}

		public void setUVTo270() {
			Debug.Log("performing nexus 270 degree rotation");
			// Each coordinate flips the one set in Start in both axes, turning the image half a
			// turn from there.
			uvs = new Vector2[] 
			{
				new Vector2(0,1),
				new Vector2(1,1),
				new Vector2(1,0),
				new Vector2(0,0)
			};
			mesh = null;
			generateScreenPlane();
		}

		void Update() {
			generateScreenPlane();
		}

		private void generateScreenPlane() {

			if (mesh == null) {
				mesh = new Mesh ();
				mesh.name = "New_Plane_Mesh";
				mesh.vertices = verts;
				// Two triangles, bottomLeft-topLeft-topRight and bottomLeft-topRight-bottomRight,
				// share the diagonal from vertex 0 to vertex 2.
				mesh.triangles = new int[] { 
				0, 1, 2,
				0, 2, 3,
				};
				mesh.uv = uvs;
				mesh.RecalculateNormals ();

				GetComponent<MeshFilter> ().mesh = mesh;
			}

			transform.localRotation = Quaternion.identity;
			// Forcing the local pose every frame holds the plane 10 units in front of its parent.
			transform.localPosition = new Vector3 (0, 0, 10);
		}
	}
}
