/*
 * Batches up to 128 effect quads per frame into one mesh. Callers bracket a frame with BeginPoint,
 * a series of SetPoint calls and EndPoint. EndPoint builds the mesh and hands it, with its
 * triangle list, to every child gem_2d_shadow. Begin and end calls, plus nonzero-type points from
 * the direction overload, are also forwarded to a child gem_2d_sel. Each quad carries plain 0..1
 * UVs in uv and an atlas cell (or the whole texture) in uv2, plus a normal from LightDir and a
 * colour chosen by type. Start fills tables mapping a direction to one of 8 rotation IDs in
 * 45-degree steps, and a rotation to animation frames.
 */
using UnityEngine;
using System.Collections.Generic;

public class gem_2d_eff : MonoBehaviour {
	/// <summary>
	/// Cap on quads per frame; SetPoint ignores calls past it until the count is reset.
	/// </summary>
	private	const int				gem_max = 128;
	/// <summary>
	/// Offset of each quad from its point; on rotated quads it turns together with the corners.
	/// </summary>
	public	float					ofs_x;
	public	float					ofs_y;
	private	Mesh					mesh;
    private	MeshFilter				meshFilter;
	private	gem_2d_sel				select;
	private List<gem_2d_shadow> 	shadows = new List<gem_2d_shadow>();

	class gem {
		public	float   level;
		public	int		type;
		public	int		pid;
		public	int		rid;
		public	Vector3 pos;
	}

	private	gem[]					gems = new gem[gem_max];
	private	int						gem_count;

	public int	dx = 84;
	public int	dy = 84;
	public int	pic_size = 512;
	public int	gridXY = 6;

	public float	sscl = 0.15f;
	/// <summary>
	/// Set each Update to 1.1833333 when RootViewController.aspect2x3, else 1, and applied to every
	/// quad's size at the next build.
	/// </summary>
	private	float	sscl_rate = 1.0f;
	public float	sp_sscl = 0.01f;
    public Vector3 LightDir = new Vector3(0, 0, -1);

    private Quaternion[]	angleList = new Quaternion[8];
	private	int[,] 			DirToRot = new int[3,3];
	private	int[]			RotToDirX = new int[8];
	private	int[]			RotToDirY = new int[8];
	private	int[]			RotToAnimAdd = new int[8];
	private	int[]			RotToAnimMul = new int[8];

	private	int[]   triangles = new int[128 * 6];
	private	Vector3[]   vertices = new Vector3[128 * 4];
	private	Vector2[]   uv = new Vector2[128 * 4];
	private	Vector2[]   uv1 = new Vector2[128 * 4];
    private	Vector3[]   normals = new Vector3[128 * 4];
	private Color32[]	colors = new Color32[128 * 4];

	private Vector3 uv00 = new Vector3(0, 0);
	private Vector3 uv01 = new Vector3(0, 1);
	private Vector3 uv11 = new Vector3(1, 1);
	private Vector3 uv10 = new Vector3(1, 0);

	private Color32 colorW = new Color(1,1,1,1);
	private Color32 colorB = new Color(0,0,0,0);

	//--------------------------------------------------------------
	void Start() {
		mesh = new Mesh();
        meshFilter = (MeshFilter)GetComponent("MeshFilter");

		// 回転テーブル
		for (int n = 0; n < 8; n++) {
            // Integer maths gives 0, 45, ..., 315 degrees about the Z axis, so index n is n
            // eighth-turns.
            angleList[n] = Quaternion.AngleAxis(360 * n / 8, Vector3.forward);
		}

		//	方向	／	回転ＩＤ	対応表
		//	┌──┬──┬──┐
		//	│０５│０４│０３│
		//	├──┼──┼──┤
		//	│０６│  │０２│
		//	├──┼──┼──┤
		//	│０７│００│０１│
		//	└──┴──┴──┘
		DirToRot[0+1,1+1] = 0;
		// Indexed by [dx+1, dy+1]; for example dx 1, dy -1 lands on [2,0] and gives rotation 3.
		DirToRot[1+1,1+1] = 1;
		DirToRot[1+1,0+1] = 2;
		DirToRot[1+1,-1+1] = 3;
		DirToRot[0+1,-1+1] = 4;
		DirToRot[-1+1,-1+1] = 5;
		DirToRot[-1+1,0+1] = 6;
		DirToRot[-1+1,1+1] = 7;

		//	回転ＩＤ	Ｘ方向	／	Ｙ方向	対応表
		RotToDirX[0] = RotToDirX[4] = 0;
		RotToDirX[1] = RotToDirX[2] = RotToDirX[3] = 1;
		RotToDirX[5] = RotToDirX[6] = RotToDirX[7] = -1;
		RotToDirY[2] = RotToDirY[6] = 0;
		RotToDirY[0] = RotToDirY[1] = RotToDirY[7] = 1;
		RotToDirY[3] = RotToDirY[4] = RotToDirY[5] = -1;

		//	回転ＩＤ	対応表
		RotToAnimAdd[2] = 8;	RotToAnimMul[2] = -1;
		RotToAnimAdd[6] = 0;	RotToAnimMul[6] = 1;
		RotToAnimAdd[0] = 16;	RotToAnimMul[0] = -1;
		RotToAnimAdd[4] = 8;	RotToAnimMul[4] = 1;
		RotToAnimAdd[1] = 24;	RotToAnimMul[1] = -1;
		RotToAnimAdd[5] = 16;	RotToAnimMul[5] = 1;
		RotToAnimAdd[7] = 32;	RotToAnimMul[7] = -1;
		RotToAnimAdd[3] = 24;	RotToAnimMul[3] = 1;

		// Shadow
		if (transform.childCount > 0) {
			for (int n = 0; n < transform.childCount; n++) {
				gem_2d_shadow shadow = transform.GetChild(n).GetComponent<gem_2d_shadow>();
				if (shadow != null) shadows.Add(shadow);

				gem_2d_sel sel = transform.GetChild(n).GetComponent<gem_2d_sel>();
				if (sel != null) select = sel;
			}
		}

		for (int n = 0; n < gem_max; n++) gems[n] = new gem();
    }

    //----------------------------------------------
    void drawPoly(int index, Vector3 cp, Vector3 normal, int pidx, int aidx, int type, float level) {
		// Half-size example: sscl 0.15, sp_sscl 0.01, stored level 2 and rate 1 give (0.15+0.02) x
		// 0.5 = 0.085. With the 2:3 rate it becomes about 0.1006.
		float hsise = (sscl + sp_sscl * level) * sscl_rate * 0.5f;
		int vn = index * 4;

		aidx %= 8;
		if (aidx < 0) aidx = 0;

		// Unrotated quads, or any quad with a single-cell atlas, are placed directly. Otherwise
		// corners and offset are turned aidx eighth-turns before moving to cp.
		if ((aidx == 0) || (gridXY <= 1)) {
			vertices[vn].Set(-hsise + ofs_x + cp.x, hsise + ofs_y + cp.y, 0);		// vn + 0
			vertices[vn+1].Set(-hsise + ofs_x + cp.x, -hsise + ofs_y + cp.y, 0);	// vn + 1
			vertices[vn+2].Set(hsise + ofs_x + cp.x, -hsise + ofs_y + cp.y, 0);	// vn + 2
			vertices[vn+3].Set(hsise + ofs_x + cp.x, hsise + ofs_y + cp.y, 0);		// vn + 3
		}
		else {
			vertices[vn]   = angleList[aidx] * new Vector3(-hsise + ofs_x, hsise + ofs_y, 0)   + cp;
			vertices[vn+1] = angleList[aidx] * new Vector3(-hsise + ofs_x, -hsise + ofs_y, 0) + cp;
			vertices[vn+2] = angleList[aidx] * new Vector3( hsise + ofs_x, -hsise + ofs_y, 0) + cp;
			vertices[vn+3] = angleList[aidx] * new Vector3( hsise + ofs_x, hsise + ofs_y, 0)  + cp;
		}

		uv[vn] = uv00;
		uv[vn+1] = uv01;
		uv[vn+2] = uv11;
		uv[vn+3] = uv10;

		// With one cell, uv2 covers the whole texture with V flipped against uv, and the normal is
		// not turned.
		if (gridXY <= 1) {
			uv1[vn] = uv01;
			uv1[vn+1] = uv00;
			uv1[vn+2] = uv10;
			uv1[vn+3] = uv11;

			normals[vn] = normals[vn+1] = normals[vn+2] = normals[vn+3] = normal;
		}
		else {
			// Cell example with defaults: pidx 13 gives px 1 and py 2, so U runs 0.1640625 to
			// 0.328125 and V runs 0.671875 down to 0.5078125.
			int		px = pidx % gridXY;
			int		py = (pidx / gridXY) % gridXY;
			float   uvx0 = (px * dx) / (float)pic_size;
			float   uvx1 = ((px + 1) * dx) / (float)pic_size;
			float   uvy0 = 1.0f - (py * dy) / (float)pic_size;
			float   uvy1 = 1.0f - ((py + 1) * dy) / (float)pic_size;

			uv1[vn].Set(uvx0, uvy0);
			uv1[vn+1].Set(uvx0, uvy1);
			uv1[vn+2].Set(uvx1, uvy1);
			uv1[vn+3].Set(uvx1, uvy0);

			// (8 - aidx) % 8 turns the light direction the opposite way to the quad.
			normals[vn] = normals[vn+1] = normals[vn+2] = normals[vn+3] = angleList[(8 - aidx) % 8] * normal;
		}

		// Type 0 gets colorB, every channel zero; any other type gets opaque white.
		Color32 c = type == 0 ? colorB : colorW;
		colors[vn] = c;
		colors[vn+1] = c;
		colors[vn+2] = c;
		colors[vn+3] = c;
    }

    //----------------------------------------------
    public void BeginPoint() {
		gem_count = 0;
		if (select != null) select.BeginPoint();
    }

    //----------------------------------------------
    public void EndPoint() {
		buildMesh();
		if (select != null) select.EndPoint();
    }

    //----------------------------------------------
    public void SetPoint(Vector3 pos, int rotID, int bankID, int rid, int type, float level) {
		if (gem_count >= gem_max) return;

		gem n = gems[gem_count++];
		n.pos	= pos;

		// Example: rotID 5 plus rid 2 gives 7, and bankID 1 then gives frame 32 - 1 = 31. A bankID
		// above 4 counts as 4, and bankID 0 always uses frame 0.
		rotID = (rotID + rid) % 8;

		if (bankID == 0) {
			n.pid = 0;
		}
		else {
			n.pid	= RotToAnimAdd[rotID] + RotToAnimMul[rotID] * Mathf.Min(bankID, 4);
		}
		n.rid	= rid;
		n.type	= type;
		// The stored level is one less than given and never below 0, so levels 0 and 1 draw the
		// same size.
		n.level = Mathf.Max(level - 1, 0);
    }

    //----------------------------------------------
    public void SetPoint(Vector3 pos, int dx, int dy, int pid, int rid, int type, float level) {
		if (gem_count >= gem_max) return;

		gem n = gems[gem_count++];
		n.pos	= pos;

		// Example: dx -1, dy 1 is rotation 7; with rid 2 it becomes 1, and pid 7 gives frame 24 -
		// 2 = 22. The % 32 below wraps rotation 7 at step 0 from 32 back to 0.
		int rotID = DirToRot[dx+1, dy+1];			// EffectManagerの１ＳＥＴ分の回転ＩＤ
		rotID = (rotID + rid) % 8;					// プレイヤーのモードも考慮した回転ＩＤ
		// A negative rid can leave a negative remainder, which is forced to 0 here.
		if (rotID < 0) rotID = 0;
		n.pid	= (RotToAnimAdd[rotID] + RotToAnimMul[rotID] * ((int)(pid / 3))) % 32;
		n.rid	= rid;		// 回転ＩＤ
		n.type	= type;
		n.level = Mathf.Max(level - 1, 0);

		// Only points with nonzero type are mirrored into the selection layer.
		if (type != 0 && select != null) select.SetPoint(pos, dx, dy, pid, rid, type, level);
    }

	//----------------------------------------------
	void buildMesh () {
		int		sz = gem_count;

		// Array.Resize keeps existing entries and fits each buffer to exactly this frame's quad
		// count, so the mesh holds no quads from earlier frames.
		System.Array.Resize<Vector3>(ref vertices, sz * 4);
		System.Array.Resize<Vector2>(ref uv, sz * 4);
		System.Array.Resize<Vector2>(ref uv1, sz * 4);
		System.Array.Resize<Vector3>(ref normals, sz * 4);
		System.Array.Resize<Color32>(ref colors, sz * 4);
		System.Array.Resize<int>(ref triangles, sz * 6);

		for (int n = 0; n < sz; n++) {
			int		tn = n * 6;
			int		vn = n * 4;
            triangles[tn  ] = vn;
            triangles[tn+1] = vn+1;
            triangles[tn+2] = vn+2;
            triangles[tn+3] = vn+2;
            triangles[tn+4] = vn+3;
            triangles[tn+5] = vn;
		}

		for (int n = 0; n < gem_count; n++) {
			gem	n1 = gems[n];
			drawPoly(n, n1.pos, LightDir, n1.pid, n1.rid % 8, n1.type, n1.level);
		}

		// Because the count is reset here, calling EndPoint again without new points builds an
		// empty mesh.
		gem_count = 0;

        mesh.Clear();
        mesh.vertices = vertices;
        mesh.uv = uv;
        mesh.uv2 = uv1;
        mesh.normals = normals;
        mesh.colors32 = colors;
        mesh.SetIndices(triangles, MeshTopology.Triangles, 0);
        meshFilter.sharedMesh = mesh;
        meshFilter.sharedMesh.name = "gemMeshE";

		foreach (gem_2d_shadow shadow in shadows) {
			// Each shadow copies this mesh and shares the same triangle list.
			shadow.SetGeometory(mesh, ref triangles);
		}
    }

	//--------------------------------------------------------------
	void Update() {
		if (RootViewController.aspect2x3) {
			sscl_rate = 1.1833333f;
		}
		else {
			sscl_rate = 1;
		}
	}

}
