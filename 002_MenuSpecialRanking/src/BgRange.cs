/*
 * Each frame, draws a translucent quad over every cell of the 7 by 9 field whose status is RANGE.
 * The overlay fades in while any such cell exists and out when none do, by scaling rangeColor's
 * alpha on the material's _Color. The MeshFilter comes from the serialized field rather than
 * GetComponent.
 */
using UnityEngine;
using System.Collections.Generic;
using MESSAGE_LIST;

public class BgRange : MonoBehaviour {
	public float        base_z = -1.0f;
	public Color		rangeColor = new Color(0.0f, 0.0f, 0.0f, 0.5f);
	public float		alphaSpeed_P = 0.1f;
	public float		alphaSpeed_N = 0.25f;
	public BlockObject[,] fieldBlocks;
	
	private int			grid_x = 7;
	private int			grid_y = 8;
	private Vector3		posLB = new Vector3(0,0,0);
	private Vector3		posRT = new Vector3(0,0,0);
	private Mesh			mesh;
	private	float		alpha = 0.0f;
	
	[SerializeField]
	private MeshFilter	meshFilter;
	private List<Vector3>	vertexList = new List<Vector3>();
	private	List<Vector2>	uvList = new List<Vector2>();
    private Vector3[]		vertices;
    private Vector3[]		normals;
    private Vector2[]		uv;
    private int[]			triangles;
	
	// ------------------------------------------------------------

    // Use this for initialization
    void Start () {
        mesh = new Mesh();
	}

	public void SetAnchor(Vector3 lb, Vector3 rt)
	{
		posLB = lb;
		posRT = rt;
	}

	/// <summary>
	/// Cell corners 0..7 and 0..9 map onto the anchor rectangle set by SetAnchor, so the quad at
	/// (x, y) spans exactly one cell.
	/// </summary>
	private Vector3 getPoint(int x, int y)
	{
		return new Vector3(
			Mathf.Lerp(posLB.x, posRT.x, x/7.0f),
			Mathf.Lerp(posLB.y, posRT.y, y/9.0f),
			base_z
        );
	}

	/// <summary>
	/// Does nothing until GameSystem and its field exist, so the overlay stays empty before the
	/// field is set up.
	/// </summary>
	private void buildMesh()
	{
		if(GameSystem.Instance == null) return;
		if(GameSystem.Instance.field == null) return;

		DrawRange();
	}
	
	private void DrawRange()
	{
		int grid_x = 7;
		int grid_y = 9;
	
		int 	face_num = 0;
        vertexList.Clear();
		uvList.Clear();

		// MESH FACE
        BlockObject[,] blocks = GameSystem.Instance.field.GemManager.fieldBlocks;
		List<BlockObject> checkBlock = new List<BlockObject>();
		
        for (int y = 0; y < grid_y; y++){
			for (int x = 0; x < grid_x; x++)
            {
				BlockObject block = blocks[x, y];
				if(blocks[x, y].Test(BlockObject.FIELD_STATUS.RANGE) == true) {
					// POSITION
	                vertexList.Add( getPoint(x, y) );
	                vertexList.Add( getPoint(x+1, y) );
	                vertexList.Add( getPoint(x+1, y+1) );
	                vertexList.Add( getPoint(x, y+1) );

	                face_num++;
					checkBlock.Add(block);
				}
            }
        }
		
		// With the defaults, alpha climbs 0.1 per frame up to 1 and drops 0.25 per frame down to
		// 0.
		if(face_num <= 0) {
			alpha = Mathf.Max(alpha-alphaSpeed_N, 0.0f);
		} else {
			alpha = Mathf.Min(alpha+alphaSpeed_P, 1.0f);
		}
		
		GetComponent<MeshRenderer>().material.SetColor("_Color", new Color(rangeColor.r, rangeColor.g, rangeColor.b, rangeColor.a*alpha));
		// When no cell is in range, the old quads stay in the mesh while alpha fades, so the
		// overlay fades out where it last was. The mesh empties once alpha hits 0.
		if(alpha <= 0.0f) {
			mesh.Clear();
		}
		
		if(face_num <= 0) return;
		
        vertices = new Vector3[face_num * 4];
        vertexList.CopyTo(vertices);
        triangles = new int[face_num * 6];
        // Quad corners go (x,y), (x+1,y), (x+1,y+1), (x,y+1), so triangles (0,1,2) and (2,3,0)
        // split each quad along its (x,y)-(x+1,y+1) diagonal.
        for (int i = 0; i < face_num; i++){
            int id = 4 * i;
            int id2 = 6 * i;
            triangles[id2] = id;
            triangles[id2 + 1] = id + 1;
            triangles[id2 + 2] = id + 2;
            triangles[id2 + 3] = id + 2;
            triangles[id2 + 4] = id + 3;
            triangles[id2 + 5] = id;
        }
	        
        // The mesh is cleared first, so assigning vertices does not leave old indices pointing
        // past the new vertex count.
        mesh.Clear();
        mesh.vertices = vertices;
         mesh.SetIndices(triangles, MeshTopology.Triangles, 0);  
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
		
		meshFilter.sharedMesh = mesh;
		meshFilter.sharedMesh.name = "SimpleMesh";
	}
	
	
    void Update()
    {
		buildMesh();
    }
}
