/*
 * Draws a coloured glow under each gem on the field by writing vertex colours into a fixed lattice
 * mesh, recomputed every frame from Update. Nothing is built until SetAnchor supplies the
 * lower-left and upper-right corners and sets bActive. The first build creates the vertex lattice
 * and its triangles once. After that, each frame resets all colours to zeroColor and applies
 * maskColor to the material. addColor then adds each gem's element colour to a centre vertex and
 * its eight neighbours.
 */
using UnityEngine;
using System.Collections.Generic;
using MESSAGE_LIST;

public class BgBloom : MonoBehaviour {
	public int base_div = 2;
	public float side_rate = 0.5f;
	public float cross_rate = 0.1f;
	public Color maskColor = new Color(0.0f, 0.0f, 0.0f, 0.5f);
	public Color zeroColor = new Color(0.0f, 0.0f, 0.0f, 0.0f);
	public Color[] elementColor = new Color[7];
	
	private float		base_x;
	private float		base_y;
	private int			grid_x, grid_y;

	private	int			vnum;

    public float        base_z = 0.0f;

	private Vector3		posLB = new Vector3(0,0,0);
	private Vector3		posRT = new Vector3(0,0,0);
    private bool        bActive = false;

	private Mesh			mesh;
    private MeshFilter	meshFilter;
	private List<Vector3>	vertexList = new List<Vector3>();
    private Vector3[]		vertices;
    private Color[]			colors;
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
        bActive = true;
	}
		
	/// <summary>
	/// With the default base_div of 2, base_x is 14, so x = 7 lands halfway between posLB.x and
	/// posRT.x. Mathf.Lerp clamps the ratio to 0..1.
	/// </summary>
	private Vector3 getPoint(float x, float y)
	{
		return new Vector3(
			Mathf.Lerp(posLB.x, posRT.x, x/base_x),
			Mathf.Lerp(posLB.y, posRT.y, y/base_y),
			base_z
        );
	}
	
	/// <summary>
	/// Rows are a fixed 16 vertices wide, which matches the lattice only while grid_x*base_div is
	/// 16 (grid_x 8, base_div 2). For example, vertex (1,1) is index 17.
	/// </summary>
	private int getIndex(int x, int y)
	{
		int vx = 16;
		return (x)+(y)*vx;	
	}
	
	/// <summary>
	/// The bounds are 16 by 20, the lattice size when base_div is 2.
	/// </summary>
	private bool isRange(int x, int y)
	{
		if(x < 0 || x >= grid_x*2) return false;
		if(y < 0 || y >= grid_y*2) return false;
		return true;
	}
	
	/// <summary>
	/// Cell (x, y) maps to lattice vertex (2x+1, 2y+1), so cell (0,0) lights vertex (1,1). The
	/// centre gets color*alpha, the four orthogonal neighbours side_rate of that, and the four
	/// diagonals cross_rate. Colours are added, so two neighbouring gems, whose centres are two
	/// vertices apart, both add to the vertex between them.
	/// </summary>
	private void addColor(int x, int y, Color color, float alpha)
	{
		// A zero or negative strength adds nothing.
		if(alpha <= 0.0f) return;
		
		x = x*2+1;
		y = y*2+1;
		
		colors[getIndex(x, y)] += color*alpha;
		
		Color sideColor = color*(side_rate*alpha);
		Color crossColor = color*(cross_rate*alpha);

		if(isRange(x-1, y)) colors[getIndex(x-1, y)] += sideColor;
		if(isRange(x+1, y)) colors[getIndex(x+1, y)] += sideColor;

		if(isRange(x, y-1)) colors[getIndex(x, y-1)] += sideColor;
		if(isRange(x, y+1)) colors[getIndex(x, y+1)] += sideColor;

		if(isRange(x-1, y-1)) colors[getIndex(x-1, y-1)] += crossColor;
		if(isRange(x-1, y+1)) colors[getIndex(x-1, y+1)] += crossColor;
		if(isRange(x+1, y+1)) colors[getIndex(x+1, y+1)] += crossColor;
		if(isRange(x+1, y-1)) colors[getIndex(x+1, y-1)] += crossColor;
	}
	
	private void buildMesh()
	{
    	if(GameSystem.Instance == null) return;
    	if(GameSystem.Instance.field == null) return;
    	if(bActive == false) return;
		
		grid_x = 8;
		grid_y = 10;

		base_x = (float)(grid_x-1)*base_div;
		base_y = (float)(grid_y-1)*base_div;
		
		// Geometry is built only on the first call; later frames reuse the vertices and triangles
		// and only rewrite the colours.
		if(vertices == null) {
			vnum = 0;
			
			mesh.Clear();
			
			vertexList.Clear();
			
			// VERTEX
			for(int y = 0; y < grid_y*base_div; y++) {
				for(int x = 0; x < grid_x*base_div; x++) {
					vertexList.Add(getPoint(x,y)); vnum++;
				}
			}
			
			vertices = new Vector3[vnum];
			vertexList.CopyTo(vertices);
		
			// VERTEX COLOR
			colors = new Color[vnum];
			
			// TRIANGLE
			int tnum = (grid_x*base_div-1)*(grid_y*base_div-1)*6;
			triangles = new int[tnum];
			
	        int t = 0;		
			int yi = grid_x*base_div;
			for(int y = 0; y < grid_y*base_div-1; y++) {
				for(int x = 0; x < grid_x*base_div-1; x++) {
					bool bPs = false;
					// The split diagonal alternates in a checkerboard, so the four quads around
					// each odd-odd vertex that addColor lights are cut by diagonals forming a
					// diamond around it, which keeps its glow symmetric.
					bPs = (((x&1)^(y&1)) == 1) ? false : true; 
					if(bPs == true) {
						triangles[t++] = x+(y)*yi; 
						triangles[t++] = (x+1)+(y)*yi; 
						triangles[t++] = x+(y+1)*yi; 
						triangles[t++] = (x+1)+(y)*yi; 
						triangles[t++] = (x+1)+(y+1)*yi; 
						triangles[t++] = x+(y+1)*yi;
					} else {
						triangles[t++] = x+(y)*yi; 
						triangles[t++] = x+(y+1)*yi; 
						triangles[t++] = (x+1)+(y+1)*yi; 
						triangles[t++] = x+(y)*yi; 
						triangles[t++] = (x+1)+(y+1)*yi; 
						triangles[t++] = (x+1)+(y)*yi;
					} 
				}
			}
			
			mesh.vertices = vertices;			
	    	mesh.colors = colors;			
	        mesh.SetIndices(triangles, MeshTopology.Triangles, 0); 

			meshFilter.sharedMesh = mesh;
			meshFilter.sharedMesh.name = "SimpleMeshBloom";
		}
		
		GetComponent<MeshRenderer>().material.SetColor("_Color", maskColor);
		// The colours are reset each frame because addColor accumulates into them.
		for(int n = 0; n < vnum; n++)
			colors[n] = zeroColor;

		// Cells are read as blocks[x, y] over 7 columns and 8 rows. elementColor, which has 7
		// entries, is indexed by the element value.
		BlockObject[,] blocks = GameSystem.Instance.field.GemManager.fieldBlocks;
		for(int y = 0; y < 8; y++) {
			for(int x = 0; x < 7; x++) {
				BlockObject block = blocks[x, y];
                if(ElementUtil.IsGem(block.element) == true)
   					addColor(x, y, elementColor[(int)block.element], 1.0f);
			}	
		}
		// The mesh keeps its own copy of the colour array, so edits show only after reassigning
		// it.
		mesh.colors = colors;
	}
	
	
    void Update()
    {
		buildMesh();
    }
}
