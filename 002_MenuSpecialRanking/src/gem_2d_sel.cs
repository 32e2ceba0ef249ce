/*
 * Builds a second quad layer from points fed by gem_2d_eff, which forwards its begin, end and
 * nonzero-type points when this component sits on one of its children. BeginPoint empties the
 * batch, and each SetPoint stores one quad, up to 128. EndPoint builds them into one mesh and
 * resets the count. Only positions and one UV set are written, with no offset, normals or colours.
 * Start builds the same rotation and frame tables as the effect layer.
 */
using UnityEngine;

public class gem_2d_sel : MonoBehaviour {
	private	const int				gem_max = 128;
	private	Mesh					mesh;
    private	MeshFilter				meshFilter;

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
	private	float	sscl_rate = 1.0f;
	public float	sp_sscl = 0.01f;

    private Quaternion[]	angleList = new Quaternion[8];
	private	int[,] 			DirToRot = new int[3,3];
	private	int[]			RotToDirX = new int[8];
	private	int[]			RotToDirY = new int[8];
	private	int[]			RotToAnimAdd = new int[8];
	private	int[]			RotToAnimMul = new int[8];

	private	int[]   triangles = new int[128 * 6];
	private	Vector3[]   vertices = new Vector3[128 * 4];
	private	Vector2[]   uv = new Vector2[128 * 4];

	private Vector3 uv00 = new Vector3(0, 0);
	private Vector3 uv01 = new Vector3(0, 1);
	private Vector3 uv11 = new Vector3(1, 1);
	private Vector3 uv10 = new Vector3(1, 0);

	//--------------------------------------------------------------
	void Start() {
		mesh = new Mesh();
        meshFilter = (MeshFilter)GetComponent("MeshFilter");

		// 回転テーブル
		for (int n = 0; n < 8; n++) {
            // Quaternions for n eighth-turns about Z, used only for rotated quads.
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
		// Maps [dx+1, dy+1] to a rotation ID as in the diagram; for example dx 1, dy 0 reads [2,1]
		// and gives 2.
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
		// Rotation 6 counts frames up from 0, while rotation 2 counts down from 8; a step of 2
		// gives frames 2 and 6.
		RotToAnimAdd[6] = 0;	RotToAnimMul[6] = 1;
		RotToAnimAdd[0] = 16;	RotToAnimMul[0] = -1;
		RotToAnimAdd[4] = 8;	RotToAnimMul[4] = 1;
		RotToAnimAdd[1] = 24;	RotToAnimMul[1] = -1;
		RotToAnimAdd[5] = 16;	RotToAnimMul[5] = 1;
		RotToAnimAdd[7] = 32;	RotToAnimMul[7] = -1;
		RotToAnimAdd[3] = 24;	RotToAnimMul[3] = 1;

		// Entries are created once and reused every frame; SetPoint only overwrites their fields.
		for (int n = 0; n < gem_max; n++) gems[n] = new gem();
    }

    //----------------------------------------------
    void drawPoly(int index, Vector3 cp, int pidx, int aidx, int type, float level) {
		// Size grows by sp_sscl per stored level. Example: given level 4 is stored as 3, so (0.15
		// + 0.03) x 0.5 = 0.09 at rate 1.
		float hsise = (sscl + sp_sscl * level) * sscl_rate * 0.5f;
		int vn = index * 4;

		aidx %= 8;
		if (aidx < 0) aidx = 0;

		// Rotation applies only with a multi-cell atlas and turns the corners aidx eighth-turns
		// about cp.
		if ((aidx == 0) || (gridXY <= 1)) {
				vertices[vn].Set(-hsise + cp.x, hsise + cp.y, 0);	// vn + 0
				vertices[vn+1].Set(-hsise + cp.x, -hsise + cp.y, 0);	// vn + 1
				vertices[vn+2].Set(hsise + cp.x, -hsise + cp.y, 0);	// vn + 2
				vertices[vn+3].Set(hsise + cp.x, hsise + cp.y, 0);	// vn + 3
		}
		else {
			vertices[vn]   = angleList[aidx] * new Vector3(-hsise, hsise, 0)   + cp;
			vertices[vn+1] = angleList[aidx] * new Vector3(-hsise, -hsise, 0) + cp;
			vertices[vn+2] = angleList[aidx] * new Vector3( hsise, -hsise, 0) + cp;
			vertices[vn+3] = angleList[aidx] * new Vector3( hsise, hsise, 0)  + cp;
		}

		// With a single cell the quad shows the whole texture, with V 1 at the top-left corner.
		if (gridXY <= 1) {
			uv[vn] = uv01;
			uv[vn+1] = uv00;
			uv[vn+2] = uv10;
			uv[vn+3] = uv11;
		}
		else {
			// Example: pidx 22 with gridXY 6 is column 4, row 3, so U runs 0.65625 to 0.8203125
			// and V runs 0.5078125 down to 0.34375.
			int		px = pidx % gridXY;
			int		py = (pidx / gridXY) % gridXY;
			float   uvx0 = (px * dx) / (float)pic_size;
			float   uvx1 = ((px + 1) * dx) / (float)pic_size;
			float   uvy0 = 1.0f - (py * dy) / (float)pic_size;
			float   uvy1 = 1.0f - ((py + 1) * dy) / (float)pic_size;

			uv[vn].Set(uvx0, uvy0);
			uv[vn+1].Set(uvx0, uvy1);
			uv[vn+2].Set(uvx1, uvy1);
			uv[vn+3].Set(uvx1, uvy0);
		}
    }

    //----------------------------------------------
    public void BeginPoint() {
		gem_count = 0;
    }

    //----------------------------------------------
    public void EndPoint() {
		buildMesh();
    }

    //----------------------------------------------
    public void SetPoint(Vector3 pos, int dx, int dy, int pid, int rid, int type, float level) {
		// Points past the 128-quad cap are dropped until BeginPoint or the next build resets the
		// count.
		if (gem_count >= gem_max) return;

		gem n = gems[gem_count++];
		n.pos	= pos;

		// Example: dx -1, dy 1 is rotation 7, rid 2 turns it to 1, and pid 7 gives frame 24 - 2 =
		// 22.
		int rotID = DirToRot[dx+1, dy+1];			// EffectManagerの１ＳＥＴ分の回転ＩＤ
		rotID = (rotID + rid) % 8;					// プレイヤーのモードも考慮した回転ＩＤ
		// A negative rid can leave a negative remainder, which is forced to 0.
		if (rotID < 0) rotID = 0;
		n.pid	= (RotToAnimAdd[rotID] + RotToAnimMul[rotID] * ((int)(pid / 3))) % 32;
		n.rid	= rid;		// 回転ＩＤ
		n.type	= type;
		n.level = Mathf.Max(level - 1, 0);
    }

	//----------------------------------------------
	void buildMesh () {
		int		sz = gem_count;

		// Buffers are fitted to exactly this frame's quad count, keeping earlier contents where
		// they overlap.
		System.Array.Resize<Vector3>(ref vertices, sz * 4);
		System.Array.Resize<Vector2>(ref uv, sz * 4);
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
			drawPoly(n, n1.pos, n1.pid, n1.rid % 8, n1.type, n1.level);
		}

		// Resetting here means a repeated EndPoint without new points yields an empty mesh.
		gem_count = 0;

        mesh.Clear();
        mesh.vertices = vertices;
        mesh.uv = uv;
        mesh.SetIndices(triangles, MeshTopology.Triangles, 0);
        meshFilter.sharedMesh = mesh;
        meshFilter.sharedMesh.name = "gemMeshE";
    }

	//--------------------------------------------------------------
	void Update() {
		// The 2:3 aspect rate enlarges every quad by about 18% at the next build.
		if (RootViewController.aspect2x3) {
			sscl_rate = 1.1833333f;
		}
		else {
			sscl_rate = 1;
		}
	}

}
