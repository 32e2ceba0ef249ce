/*
 * Builds the board background mesh and drives a child BgShadow that draws border lines and drop
 * shadows. CreateMesh must supply the block array and grid size, and SetAnchor the corners, before
 * SetImage or ReBuild call buildMesh. Update rebuilds every frame only while debugSw is set.
 * buildMesh makes one textured quad per cell that is not BLOCK_NOBLOCK. It then emits line strips,
 * outer edge strips and shadow quads between shadow.Begin and shadow.End.
 */
using UnityEngine;
using System.Collections.Generic;

public class BgGrid : MonoBehaviour {
	public bool			debugSw = false;
	public string		imagePath = "bg/";
    public float        base_py = 0.0f;
    public int          picturePy = 0;
    public float        base_py2x3 = 0.14f;
    public float        base_w = 1.0f;
    public float        base_h = 1.0f;
	public float        base_z = -1.0f;
	public float		line_width = 0.04f;
	public float		line_edge = 0.05f;
	public float		shadow_dx = 0.2f;
	public float		shadow_dy = -0.2f;
	public float		shadow_dz = 0.1f;

	private int			grid_x, grid_y;
	private float		x_max, y_max;
	public BlockObject[,] fieldBlocks;
	

	private Vector3		posLB = new Vector3(0,0,0);
	private Vector3		posRT = new Vector3(0,0,0);
	private Mesh			mesh;
    private MeshFilter	meshFilter;
	private List<Vector3>	vertexList = new List<Vector3>();
	private	List<Vector2>	uvList = new List<Vector2>();
    private Vector3[]		vertices;
    private Vector3[]		normals;
    private Vector2[]		uv;
    private int[]			triangles;
	
	private BgShadow		shadow;
	
    // ------------------------------------------------------------

    // Use this for initialization
    void Start () {
        mesh = new Mesh();
		meshFilter = (MeshFilter)GetComponent("MeshFilter");
		shadow = transform.Find("BgShadow").GetComponent<BgShadow>();
	}
	
	/// <summary>
	/// Returns -1 outside the grid, 0 for an empty cell and 1 for a filled one. The row test lets y
	/// equal grid_y, so the row just above the drawn rows is still read from the array.
	/// </summary>
	private int checkGrid(ref BlockObject[,] blocks, int x, int y)
	{
		if(x < 0 || x >= grid_x) return -1;
		if(y < 0 || y > grid_y) return -1;
		if(blocks[x,y].Equal(BlockObject.BLOCK_STATUS.BLOCK_NOBLOCK))
            return 0;
		return 1;
	}
	
	public void SetAnchor(Vector3 lb, Vector3 rt)
	{
		posLB = lb;
		posRT = rt;
	}
		
	/// <summary>
	/// Unlike Mathf.Lerp this does not clamp, so ratios below 0 or above 1 place points outside the
	/// anchor rectangle, as the outer edge strips and shifted shadows need.
	/// </summary>
	private float lerp(float s, float t, float r)
	{
		return s*(1-r)+t*r;
	}
	
	private Vector3 getPoint(int x, int y)
	{
		return new Vector3(
			lerp(posLB.x, posRT.x, x/x_max),
			lerp(posLB.y, posRT.y, y/y_max),
			base_z
        );
	}

	private Vector3 getPoint(float x, float y)
	{
		return new Vector3(
			lerp(posLB.x, posRT.x, x/x_max),
			lerp(posLB.y, posRT.y, y/y_max),
			base_z
        );
	}
	
	/// <summary>
	/// Shifts the point by shadow_dx and shadow_dy in cell units (the defaults move it 0.2 right
	/// and 0.2 down) and moves z by +shadow_dz.
	/// </summary>
	private Vector3 getPointBottom(int x, int y)
	{
		Vector3 pos = getPoint(x+shadow_dx, y+shadow_dy);
		pos.z += shadow_dz;
		return pos;
	}

	/// <summary>
	/// Moves z by -shadow_dz, the opposite way from getPointBottom, so lines and shadows sit at
	/// different depths around base_z.
	/// </summary>
	private Vector3 getPointTop(float x, float y)
	{
		Vector3 pos = new Vector3(
			lerp(posLB.x, posRT.x, x/x_max),
			lerp(posLB.y, posRT.y, y/y_max),
			base_z
		);
		
		pos.z -= shadow_dz;
		return pos;
	}
	public void SetImage(string frontImage)
	{
		// The texture arrives through a callback, but buildMesh below runs right away. Its UVs
		// therefore use the height of whatever texture is assigned at that moment, or 256 when
		// none is.
		Gallerex.Sdk.Util.UnitySingleton<GameResourceManager>.Instance.LoadTexture(frontImage, () => {
			GetComponent<Renderer>().material.mainTexture = Gallerex.Sdk.Util.UnitySingleton<GameResourceManager>.Instance.Texture(frontImage);
		});
		
		buildMesh();
	}

	/// <summary>
	/// Keeps a reference to the array, not a copy, so later rebuilds see its current state. For
	/// example, gy = 10 gives grid_y 9 drawn rows.
	/// </summary>
	public void CreateMesh(ref BlockObject[,] blocks, int gx, int gy)
	{
		fieldBlocks = blocks;
		grid_x = gx;
		grid_y = gy-1;
	}
	
	public void ReBuild()
	{
		buildMesh();
	}
	
	private void buildMesh()
	{
		x_max = 7.0f;
		y_max = 9.0f;
		
		int picture_h = 256;
		
		if(GetComponent<Renderer>().material.mainTexture != null) {
			picture_h = GetComponent<Renderer>().material.mainTexture.height;
		}

		// The quads sample the texture from v = uv_v0 up to 1. With a 256-pixel image and
		// picturePy 64, uv_v0 is 0.25 and uv_rate is 0.75, so row y spans 0.25+0.75*y/9 to
		// 0.25+0.75*(y+1)/9.
		float uv_v0 = (float)picturePy/(float)picture_h;
		float uv_rate = (float)(picture_h-picturePy)/(float)picture_h;
		
		
		int 	face_num = 0;
        vertexList.Clear();
		
		
        uvList.Clear();

		// MESH FACE			
		int noFaceNum = 0;
        for (int y = 0; y < grid_y; y++){
            for (int x = 0; x < grid_x; x++)
            {
				// Each filled cell appends exactly four vertices and four UVs, so both lists hold
				// face_num*4 entries for the copies further down.
				if(fieldBlocks[x, y].Equal(BlockObject.BLOCK_STATUS.BLOCK_NOBLOCK) == false){
					// POSITION
	                vertexList.Add( getPoint(x, y) );
	                vertexList.Add( getPoint(x, y+1) );
	                vertexList.Add( getPoint(x+1, y+1) );
	                vertexList.Add( getPoint(x+1, y) );
					

					// UV
	                uvList.Add( new Vector2((float)x/ (float)(grid_x  ), uv_v0 + uv_rate*y/(grid_y )) );
	                uvList.Add( new Vector2((float)x/ (float)(grid_x  ), uv_v0 + uv_rate*(y+1)/(grid_y ) ));
	                uvList.Add( new Vector2((float)(x+1)/ (float)(grid_x  ), uv_v0 + uv_rate*(y+1)/(grid_y ) ));
	                uvList.Add( new Vector2((float)(x+1)/ (float)(grid_x  ), uv_v0 + uv_rate*y/(grid_y )) );

					face_num++;
				} else {
					noFaceNum++;
				}
            }
        }
		
		
		
		
		// SHADOW
		shadow.Begin();

		for (int y = 0; y < grid_y; y++){
			for (int x = 0; x < grid_x; x++)
			{
				// BGROUND
				if(fieldBlocks[x, y].Equal(BlockObject.BLOCK_STATUS.BLOCK_NOBLOCK) == true){
					//	1.LEFT SIDE
					if(checkGrid(ref fieldBlocks, x+1, y) == 1){
						float width = line_width;
						shadow.SetVertex(getPointTop(x+1, y));
						shadow.SetVertex(getPointTop(x+1, y+1));
						shadow.SetVertex(getPointTop(x+1-width, y+1));
						shadow.SetVertex(getPointTop(x+1-width, y));
						shadow.SetLineUV(false);
					}
	
					//	3.RIGHT SIDE
					if(checkGrid(ref fieldBlocks, x-1, y) == 1){
						float width = line_width;
						shadow.SetVertex(getPointTop(x, y));
						shadow.SetVertex(getPointTop(x, y+1));
						shadow.SetVertex(getPointTop(x+width, y+1));
						shadow.SetVertex(getPointTop(x+width, y));
						shadow.SetLineUV(false);
					}
	
					//	2.TOP SIDE
					if(checkGrid(ref fieldBlocks, x, y+1) == 1){
						//	left edge
						float left = (checkGrid(ref fieldBlocks, x-1, y) == 0) ? line_width : 0.0f;
						float right = (checkGrid(ref fieldBlocks, x+1, y) == 0) ? line_width : 0.0f;
						float height = line_width;
	
						shadow.SetVertex(getPointTop(x-left, y+1));
						shadow.SetVertex(getPointTop(x-left, y+1-height));
						shadow.SetVertex(getPointTop(x+1+right, y+1-height));
						shadow.SetVertex(getPointTop(x+1+right, y+1));
						shadow.SetLineUV(false);
					}
	
					//	4.BOTTOM SIDE
					if(checkGrid(ref fieldBlocks, x, y-1) == 1){
						float left = (checkGrid(ref fieldBlocks, x-1, y) == 0) ? line_width : 0.0f;
						float right = (checkGrid(ref fieldBlocks, x+1, y) == 0) ? line_width : 0.0f;
						float height = line_width;
	
						shadow.SetVertex(getPointTop(x-left, y));
						shadow.SetVertex(getPointTop(x-left, y+height));
						shadow.SetVertex(getPointTop(x+1+right, y+height));
						shadow.SetVertex(getPointTop(x+1+right, y));
						shadow.SetLineUV(false);
					}
				}
			}
		}
		
		// SIDE DETAIL
		for(int y = 0; y < grid_y; y++) {

			// LEFT EDGE
			int x = 0;
			if(fieldBlocks[x, y].Equal(BlockObject.BLOCK_STATUS.BLOCK_NOBLOCK) == false){
				//	x edge
				float width = line_edge;
	
				//	y edge
				float left = (checkGrid(ref fieldBlocks, x, y-1) == 0) ? line_width : 0.0f;
				float right = (checkGrid(ref fieldBlocks, x, y+1) == 0) ? line_width : 0.0f;
			
				shadow.SetVertex(getPointTop(x, y-left));
                shadow.SetVertex(getPointTop(x, y+1+right));
                shadow.SetVertex(getPointTop(x-width, y+1+right));
				shadow.SetVertex(getPointTop(x-width, y-left));
				shadow.SetLineUV(true);
			}			

			// RIGHT EDGE
			x = grid_x-1;
			if(fieldBlocks[x, y].Equal(BlockObject.BLOCK_STATUS.BLOCK_NOBLOCK) == false){
				//  x edge
				float width = line_edge;
	
				//  y edge
				float left = (checkGrid(ref fieldBlocks, x, y-1) == 0) ? line_width : 0.0f;
				float right = (checkGrid(ref fieldBlocks, x, y+1) == 0) ? line_width : 0.0f;
			
				shadow.SetVertex(getPointTop(x+1, y-left));
                shadow.SetVertex(getPointTop(x+1, y+1+right));
                shadow.SetVertex(getPointTop(x+1+width, y+1+right));
				shadow.SetVertex(getPointTop(x+1+width, y-left));
				shadow.SetLineUV(true);
			}
		}

		
		// BOTTOM
		for (int y = 0; y < grid_y; y++){
		for (int x = 0; x < grid_x; x++)
		{
			if(fieldBlocks[x, y].Equal(BlockObject.BLOCK_STATUS.BLOCK_NOBLOCK)){
				//	TOP SIDE
				bool top = (checkGrid(ref fieldBlocks, x, y+1) == 1)? true : false;
				bool left = (checkGrid(ref fieldBlocks, x-1, y) == 1)? true : false;
				bool leftTop = (checkGrid(ref fieldBlocks, x-1, y+1) == 1)? true : false;
				
				// On the top drawn row, the row above is not part of the board, so it casts no
				// shadow.
				if(y == grid_y-1) top = leftTop = false;

				// Each shadow quad is the footprint of a filled neighbour (above, left or
				// up-left), shifted by the shadow offsets and pushed back by shadow_dz. The
				// up-left one uses the other shadow texture region.
				if(top){
					shadow.SetVertex(getPointBottom(x, y+1));
					shadow.SetVertex(getPointBottom(x, y+2));
					shadow.SetVertex(getPointBottom(x+1, y+2));
					shadow.SetVertex(getPointBottom(x+1, y+1));
					shadow.SetShadowUV(true);
				}

				//	LEFT SIDE
				if(left){
					shadow.SetVertex(getPointBottom(x-1, y));
					shadow.SetVertex(getPointBottom(x-1, y+1));
					shadow.SetVertex(getPointBottom(x, y+1));
					shadow.SetVertex(getPointBottom(x, y));
					shadow.SetShadowUV(true);
				}
				
				// LEFT TOP SIDE
				if(leftTop){
					shadow.SetVertex(getPointBottom(x-1, y+1));
					shadow.SetVertex(getPointBottom(x-1, y+2));
					shadow.SetVertex(getPointBottom(x, y+2));
					shadow.SetVertex(getPointBottom(x, y+1));
					shadow.SetShadowUV(false);
				}	
			}
		 }
		}	
		shadow.End();
		
		
		

        // The triangles per quad are (0,1,2) and (2,3,0), which split each cell along its
        // (x,y)-(x+1,y+1) diagonal.
        vertices = new Vector3[face_num * 4];
        vertexList.CopyTo(vertices);
        uv = new Vector2[face_num * 4];
        uvList.CopyTo(uv);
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
        mesh.uv = uv;

        mesh.SetIndices(triangles, MeshTopology.Triangles, 0); 
		
		mesh.RecalculateBounds();
		mesh.Optimize();

		meshFilter.sharedMesh = mesh;
		meshFilter.sharedMesh.name = "SimpleMesh";
	}
	
	/// <summary>
	/// Outside debug mode, the mesh changes only through SetImage or ReBuild.
	/// </summary>
	void Update() {
		if(debugSw == true) {
			buildMesh();
		}
	}
}
