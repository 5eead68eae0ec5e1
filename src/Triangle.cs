/*
 * Builds a four-vertex mesh on this object's MeshFilter from the given corners, using preset UV
 * and triangle arrays, with every normal facing -z.
 */
using UnityEngine;

public class Triangle : MonoBehaviour {
	public Vector3[] newVertices;
	public Vector2[] newUV;
	public int[] newTriangles;
	
	public void init (Vector3 v1, Vector3 v2, Vector3 v3, Vector3 v4)
	{
		Mesh mesh = new Mesh ();
		GetComponent<MeshFilter>().mesh = mesh;
		//Vertices of the Mesh
		
		newVertices = new Vector3[4];
		newVertices[0] = v1;
		newVertices[1] = v2;
		newVertices[2] = v3;
		newVertices[3] = v4;
		
		mesh.vertices = newVertices;
		
		mesh.uv = newUV;
		// Triangle indices must fall within 0 to 3, because the four vertices are assigned first.
		mesh.triangles = newTriangles;
		Vector3[] normals = new Vector3[4];
		for (int i=0; i<normals.Length; i++) {
			normals[i] = new Vector3(0, 0, -1);
		}
		mesh.normals = normals;
	}
}
