/*
 * Collects quads from a caller between Begin and End and turns them into one textured mesh. Each
 * quad is four SetVertex calls followed by one SetLineUV or SetShadowUV call, which appends four
 * UVs in the same corner order so vertices and UVs stay paired. Begin empties the mesh, so a pass
 * with no quads leaves nothing drawn.
 */
using UnityEngine;
using System.Collections.Generic;

public class BgShadow : MonoBehaviour {
	private Mesh			mesh;
    private MeshFilter		meshFilter;
	private List<Vector3>	vertexList = new List<Vector3>();
	private	List<Vector2>	uvList = new List<Vector2>();
    private Vector3[]		vertices;
    private Vector3[]		normals;
    private Vector2[]		uv;
    private int[]			triangles;

	void Start () {
        mesh = new Mesh();
		meshFilter = (MeshFilter)GetComponent("MeshFilter");		
	}	
	
	public void Begin()
	{
		mesh.Clear();
		vertexList.Clear();
		uvList.Clear();
	}
	
	public void SetVertex(Vector3 pos)
	{
		vertexList.Add(pos);
	}
	
	public void SetLineUV(bool bEdge)
	{
		// Line regions sit in the lower half of v, inset by w. With bEdge the region is u 0.5625
		// to 0.9375; otherwise it is u 0.0625 to 0.4375. Both use v 0.0625 to 0.4375.
		float w = 0.0625f;
		
		if(bEdge == true) {
			uvList.Add(new Vector2((0.5f+w),    1-(0.5f+w)));
			uvList.Add(new Vector2((0.5f+w),    1-(1.0f-w)));
			uvList.Add(new Vector2((1.0f-w),    1-(1.0f-w)));
			uvList.Add(new Vector2((1.0f-w),    1-(0.5f+w)));
		} else {
			uvList.Add(new Vector2((0.0f+w),    1-(0.5f+w)));
			uvList.Add(new Vector2((0.0f+w),    1-(1.0f-w)));
			uvList.Add(new Vector2((0.5f-w),    1-(1.0f-w)));
			uvList.Add(new Vector2((0.5f-w),    1-(0.5f+w)));
		}
	}
	
	public void SetShadowUV(bool bIn)
	{
		// Shadow regions sit in the upper half of v (0.53125 to 0.96875), inset by w. With bIn the
		// region is u 0.03125 to 0.46875; otherwise it is u 0.53125 to 0.96875.
		float w = 1.0f/32.0f;
		
		if(bIn == true) {
			uvList.Add(new Vector2((0.0f+w),    		1-(0.0f+w)));
			uvList.Add(new Vector2((0.0f+w),    		1-(0.5f-w)));
			uvList.Add(new Vector2((0.5f-w),    		1-(0.5f-w)));
			uvList.Add(new Vector2((0.5f-w),    		1-(0.0f+w)));
		} else {
			uvList.Add(new Vector2((0.5f+w),    		1-(0.0f+w)));
			uvList.Add(new Vector2((0.5f+w),    		1-(0.5f-w)));
			uvList.Add(new Vector2((1.0f-w),    		1-(0.5f-w)));
			uvList.Add(new Vector2((1.0f-w),    		1-(0.0f+w)));
		}
	}
	
	public void End()
	{
		// vertex_num counts quads, not vertices: 12 queued vertices make 3 quads and 18 indices.
		int vertex_num = vertexList.Count / 4;
		if(vertex_num == 0) return;

        vertices = new Vector3[vertex_num * 4];
        vertexList.CopyTo(vertices);
        uv = new Vector2[vertex_num * 4];
        uvList.CopyTo(uv);
        triangles = new int[vertex_num * 6];
        for (int i = 0; i < vertex_num; i++){
            int id = 4 * i;
            int id2 = 6 * i;
            triangles[id2] = id;
            triangles[id2 + 1] = id + 1;
            triangles[id2 + 2] = id + 2;
            triangles[id2 + 3] = id + 2;
            triangles[id2 + 4] = id + 3;
            triangles[id2 + 5] = id;
        }
		mesh.Clear();
        mesh.vertices = vertices;
        mesh.uv = uv;
        mesh.SetIndices(triangles, MeshTopology.Triangles, 0); 
		
		mesh.RecalculateBounds();
		mesh.Optimize();
		
		meshFilter.sharedMesh = mesh;
		meshFilter.sharedMesh.name = "SimpleMesh";
	}

	void Update () {
	}
}
