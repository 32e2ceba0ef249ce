/*
 * Draws a short break effect as one mesh of quads. Each SetPoint adds a quad at a position. Every
 * Update raises each quad's pid by animSpeed, drops quads whose pid reaches animNum and rebuilds
 * the whole mesh. With animSpeed 0.5 and animNum 4, a quad is drawn for 7 updates (pid 0.5 to 3.5,
 * frames 0 to 3) and removed on the 8th. The frame picks a dx by dy cell of a gridXY-wide atlas in
 * a pic_size texture. BeginPoint and EndPoint do nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class gem_2d_brk : MonoBehaviour {
    private Mesh mesh;
    private MeshFilter meshFilter;
    private Vector3[] vertices;
    private Vector2[] uv;
    private int[] triangles;

	public	int		dx = 256;
	public	int		dy = 256;
	public	int		gridXY = 4;
	public	int		animNum = 4;
    public	float	pic_size = 1024;
	public	float	sscl = 1.0f;
	public	float	animSpeed = 0.5f;

	private	List<gem> gems = new List<gem>();

	class gem {
		public	float   pid;
		public	Vector3 pos;
	}

    void Start() {
        mesh = new Mesh();
        meshFilter = (MeshFilter)GetComponent("MeshFilter");
   }

    //----------------------------------------------
    // ポリゴンを１つ描画する
    //----------------------------------------------
    void drawPoly(int index, Vector3 cp, int pidx) {
        // Corners run top-left, bottom-left, bottom-right, top-right around cp with side sscl.
        // Cell example with defaults: pidx 1 gives px 1 and py 0, so U runs 0.25 to 0.5 and V runs
        // 1 down to 0.75, rows counted from the texture's top.
        float hsise = sscl * 0.5f;
        int vn = index * 4;

        vertices[vn] = new Vector3(-hsise,  hsise, 0) + cp;
        vertices[vn+1] = new Vector3(-hsise, -hsise, 0) + cp;
        vertices[vn+2] = new Vector3( hsise, -hsise, 0) + cp;
        vertices[vn+3] = new Vector3( hsise,  hsise, 0) + cp;

        int		px = pidx % gridXY;
        int		py = (pidx / gridXY) % gridXY;
        float   uvx0 = px * dx / pic_size;
        float   uvx1 = ((px + 1) * dx) / pic_size;
        float   uvy0 = 1.0f - (py * dy) / pic_size;
        float   uvy1 = 1.0f - ((py + 1) * dy) / pic_size;

        uv[vn]   = new Vector2(uvx0, uvy0);
        uv[vn+1] = new Vector2(uvx0, uvy1);
        uv[vn+2] = new Vector2(uvx1, uvy1);
        uv[vn+3] = new Vector2(uvx1, uvy0);
    }

    //----------------------------------------------
    public void BeginPoint() {
    }

    //----------------------------------------------
    public void EndPoint() {
    }

    //----------------------------------------------
    public void SetPoint(Vector3 pos) {
       gem n = new gem();
       n.pos = pos;
       n.pid = 0;
       gems.Add(n);
   }

	//----------------------------------------------
	void buildMesh () {
        mesh.Clear();

        int sz = gems.Count;
		// When the last quad has just been removed, this returns right after Clear and leaves an
		// empty mesh. Later Updates return early and never rebuild.
		if (sz <= 0) return;

        vertices = new Vector3[sz * 4];
        uv = new Vector2[sz * 4];
        triangles = new int[sz * 6];

        // Each quad's two triangles are (0,1,2) and (2,3,0) of its four vertices.
        for (int n = 0; n < sz; n++) {
            int tn = n * 6;
            int vn = n * 4;
            triangles[tn] = vn;
            triangles[tn+1] = vn + 1;
            triangles[tn+2] = vn + 2;
            triangles[tn+3] = vn + 2;
            triangles[tn+4] = vn + 3;
            triangles[tn+5] = vn;
        }

        int i = 0;
        foreach (gem n in gems) {
            drawPoly(i, n.pos, (int)n.pid);
            i++;
        }

        mesh.Clear();
        mesh.vertices = vertices;
        mesh.uv = uv;
        mesh.SetIndices(triangles, MeshTopology.Triangles, 0);
        meshFilter.sharedMesh = mesh;
        meshFilter.sharedMesh.name = "gemMeshBr";
    }

	//--------------------------------------------------------------
	void Update() {
        if (gems.Count <= 0) return;

        // Walking backwards keeps a removal from shifting quads not yet visited.
        for (int n = gems.Count - 1; n >= 0; n--) {
			gems[n].pid	+= animSpeed;
			if (gems[n].pid >= animNum) gems.Remove(gems[n]);
		}

		buildMesh();
	}
}
