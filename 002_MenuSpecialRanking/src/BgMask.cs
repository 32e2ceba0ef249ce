/*
 * Each frame, covers every cell of the 7 by 9 field whose status is MARKED with a translucent
 * quad. The overlay fades in while any cell is marked and out when none are, through the alpha of
 * the material's _Color, which is scaled from maskColor.
 */
using UnityEngine;
using System.Collections.Generic;
using MESSAGE_LIST;

public class BgMask : MonoBehaviour {
	public float        base_x = 0.0f;
	public float        base_y = 0.0f;
	public float        base_z = -1.0f;
	public Color		maskColor = new Color(0.0f, 0.0f, 0.0f, 0.5f);
	public float		alphaSpeed_P = 0.1f;
	public float		alphaSpeed_N = 0.25f;
	private float 		alpha = 0.0f;

	public BlockObject[,] fieldBlocks;
	
	private Vector3		posLB = new Vector3(0,0,0);
	private Vector3		posRT = new Vector3(0,0,0);
	private Mesh			mesh;
    private MeshFilter	meshFilter;
	private List<Vector3>	vertexList = new List<Vector3>();
	private	List<Vector2>	uvList = new List<Vector2>();
    private Vector3[]		vertices;
    private Vector3[]		normals;
    private int[]			triangles;
	
	// ------------------------------------------------------------

    // Use this for initialization
    void Start () {
        mesh = new Mesh();
		meshFilter = (MeshFilter)GetComponent("MeshFilter");	
	}

	public void SetAnchor(Vector3 lb, Vector3 rt)
	{
		posLB = lb;
		posRT = rt;
	}
	/// <summary>
	/// Cell corners 0..7 and 0..9 map onto the anchor rectangle, so x = 7 gives posRT.x.
	/// </summary>
	private Vector3 getPoint(int x, int y)
	{
		return new Vector3(
			Mathf.Lerp(posLB.x, posRT.x, x/7.0f),
			Mathf.Lerp(posLB.y, posRT.y, y/9.0f),
			base_z
        );
	}
	
	private void buildMesh()
	{
		if(GameSystem.Instance == null) return;
		if(GameSystem.Instance.field == null) return;
		
		int grid_x = 7;
		int grid_y = 9;
	
		int 	face_num = 0;
        vertexList.Clear();
		uvList.Clear();


		// MESH FACE
        BlockObject[,] blocks = GameSystem.Instance.field.GemManager.fieldBlocks;
        for (int y = 0; y < grid_y; y++){
			for (int x = 0; x < grid_x; x++)
            {
				// Each marked cell adds four vertices, so face_num quads need face_num*4 vertices
				// and face_num*6 indices.
				if(blocks[x, y].Test(BlockObject.FIELD_STATUS.MARKED) == true) {
					// POSITION
	                vertexList.Add( getPoint(x, y) );
	                vertexList.Add( getPoint(x+1, y) );
	                vertexList.Add( getPoint(x+1, y+1) );
	                vertexList.Add( getPoint(x, y+1) );

	                face_num++;
				}
            }
        }
		
		// With the defaults, the overlay reaches full strength after 10 frames with marks and
		// vanishes 4 frames after the last mark clears.
		if(face_num <= 0) {
			alpha = Mathf.Max(alpha-alphaSpeed_N, 0.0f);
		} else {
			alpha = Mathf.Min(alpha+alphaSpeed_P, 1.0f);
		}
		
		GetComponent<MeshRenderer>().material.SetColor("_Color", new Color(maskColor.r, maskColor.g, maskColor.b, maskColor.a*alpha));
		// While fading out, the previous frame's quads stay in the mesh so the overlay fades where
		// it was. They are cleared only once alpha reaches 0.
		if(alpha <= 0.0f) {
			mesh.Clear();
		}
		
		if(face_num <= 0) return;
		
		mesh.Clear();
			

        vertices = new Vector3[face_num * 4];
        vertexList.CopyTo(vertices);
        triangles = new int[face_num * 6];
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

		mesh.Clear();		
        mesh.vertices = vertices;
        mesh.SetIndices(triangles, MeshTopology.Triangles, 0); 
		
		meshFilter.sharedMesh = mesh;
		meshFilter.sharedMesh.name = "SimpleMesh";
	}
	
    void Update()
    {
		buildMesh();
    }		
}
