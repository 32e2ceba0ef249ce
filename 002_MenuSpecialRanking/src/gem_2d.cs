/*
 * Batches quads from a sprite sheet into one mesh on this object's MeshFilter. A caller calls
 * BeginPoint to clear the queue, SetPoint once per item, then EndPoint, which writes one quad per
 * queued item and clears the queue again. Each quad grows with the item's level and with the
 * aspect factor set in Update, and its second UV set selects a cell of the sheet. Its vertex
 * colour is black with zero alpha for type 0 and white otherwise. Start must run before EndPoint
 * because it creates the mesh.
 */
using UnityEngine;
using System.Collections.Generic;

public class gem_2d : MonoBehaviour {
	Mesh				mesh;
	MeshFilter			meshFilter;
	Vector3[]			vertices;
	Vector2[]			uv;
	Vector2[]			uv1;
	Vector3[]			normals;
	Color32[]			colors;
	int[]				triangles;

	class gem{
		public int level;
		public int type;
		public float pid;
		public Vector3 pos;
	};

	public int			dx				= 128;
	public int			dy				= 128;
	public int			gridXY			= 4;
	public int			animNum			= 12;
	public float		pictureIndex	= 0f;
	public float		pic_size		= 512;
	public float		sscl			= 1f;
	float 				sscl_rate		= 1f;
	public float		sp_sscl			= 0.01f;
	public Vector3		LightDir		= new Vector3(0,0,-1);

	Vector3				uv00			= new Vector3(0,0,0);
	Vector3				uv01			= new Vector3(0,1,0);
	Vector3				uv11			= new Vector3(1,1,0);
	Vector3				uv10			= new Vector3(1,0,0);
	Color32				colorW			= new Color(1f,1f,1f,1f);
	Color32				colorB			= new Color(0f,0f,0f,0f);

	List<gem>			gems = new List<gem>();

    // Use this for initialization
    void Start()
    {
		mesh = new Mesh();
		meshFilter = (MeshFilter)GetComponent("MeshFilter");
    }

	// 四角いポリゴンを出力( 左上、左下、右下、右上 )
	void drawPoly( int index, Vector3 cp, Vector3 normal, int pidx, int type, int level )
	{
		// Half the quad's width. Example: sscl 1, sp_sscl 0.01, level 4 and sscl_rate 1 give (1 +
		// 0.04) * 1 * 0.5 = 0.52.
		float	size = ( sscl + sp_sscl * level ) * sscl_rate * 0.5f;	// 敵の重さだけ大きくする

		int vndx = index * 4;
		vertices[vndx+0] = new Vector3(-size, size, 0) + cp;
		vertices[vndx+1] = new Vector3(-size,-size, 0) + cp;
		vertices[vndx+2] = new Vector3( size,-size, 0) + cp;
		vertices[vndx+3] = new Vector3( size, size, 0) + cp;

		uv[vndx+0] = uv00;
		uv[vndx+1] = uv01;
		uv[vndx+2] = uv11;
		uv[vndx+3] = uv10;

		// Maps the frame index to a sheet cell. pidx 5 with gridXY 4 gives column 1, row 1. With
		// dx = dy = 128 and pic_size 512, that cell spans u 0.25 to 0.5 and v 0.75 down to 0.5; v
		// is flipped so row 0 is at the top.
		int px	= pidx % gridXY;
		int py	= pidx / gridXY % gridXY;

		float x0	= (float)(px * dx) / pic_size;
		float x1	= (float)((px+1) * dx) / pic_size;
		float y0	= 1-(float)(py * dy) / pic_size;
		float y1	= 1-(float)((py+1) * dy) / pic_size;
		uv1[vndx+0] = new Vector2( x0, y0);
		uv1[vndx+1] = new Vector2( x0, y1);
		uv1[vndx+2] = new Vector2( x1, y1);
		uv1[vndx+3] = new Vector2( x1, y0);
		normals[vndx+0] = normal;
		normals[vndx+1] = normal;
		normals[vndx+2] = normal;
		normals[vndx+3] = normal;

		Color32 col = type == 0 ? colorB : colorW;

		colors[vndx+0] = col;
		colors[vndx+1] = col;
		colors[vndx+2] = col;
		colors[vndx+3] = col;

	}

	public void BeginPoint( )
	{
		gems.Clear();
	}

	public void EndPoint( )
	{
		buildMesh();
	}

	public void SetPoint( Vector3 pos, float pid, int type, int level )
	{
		gem g = new gem();

		g.pos = pos;
		g.pid = pid;
		g.type = type;
		// The stored level is halved and lowered by one, with a floor of 0: level 5 becomes 1 and
		// level 1 becomes 0.
		g.level = Mathf.Max((level / 2) - 1, 0);

		gems.Add(g);
	}

	void buildMesh()
	{
		int num = gems.Count;

		vertices		= new Vector3[num * 4];
		uv				= new Vector2[num * 4];
		uv1				= new Vector2[num * 4];
		normals 		= new Vector3[num * 4];
		colors 			= new Color32[num * 4];

		triangles 		= new int[num * 6];
		// Two triangles per quad, using vertices 0-1-2 and 2-3-0, which matches the corner order
		// drawPoly writes.
		for( int i = 0; i < num; i++ )
		{
			int ndx = i * 6;
			int vndx = i * 4;
			triangles[ndx+0] = vndx+0;
			triangles[ndx+1] = vndx+1;
			triangles[ndx+2] = vndx+2;
			triangles[ndx+3] = vndx+2;
			triangles[ndx+4] = vndx+3;
			triangles[ndx+5] = vndx+0;
		}

		int n = 0;
		foreach( gem g in gems )
		{
			// The frame is the truncated sum of pictureIndex and the item's pid, wrapped by
			// animNum: 10.5 + 3 gives 13, which becomes 1.
			drawPoly( n, g.pos, LightDir, (int)(pictureIndex+g.pid)%animNum, g.type, g.level );
			n++;
		}
		gems.Clear();

		mesh.Clear();
		mesh.vertices 	= vertices;
		mesh.uv 	  	= uv;
		mesh.uv2	  	= uv1;	// テクスチャ
		mesh.normals 	= normals;
		mesh.colors32 	= colors;
		mesh.SetIndices(triangles, MeshTopology.Triangles, 0);
		meshFilter.sharedMesh = mesh;
		meshFilter.sharedMesh.name = "gemMeshE";
	}

    void Update()
    {
        if (RootViewController.aspect2x3)
        {
            // The factor takes effect at the next buildMesh; quads that are already built keep
            // their size.
            sscl_rate = 1.1833333f;
        }
        else
        {
            sscl_rate = 1.0f;
        }

    }
}
