/*
 * Shows a mesh handed to SetMesh through this object's MeshFilter, as its shared mesh.
 */
using UnityEngine;

public class GemLineMask : MonoBehaviour
{
	private MeshFilter meshFilter;

	private void Start () {
		meshFilter = GetComponent<MeshFilter>();
	}

	public void SetMesh(Mesh mesh)
	{
		meshFilter.sharedMesh = mesh;
	}
}
