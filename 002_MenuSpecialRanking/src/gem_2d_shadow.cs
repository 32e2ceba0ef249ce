/*
 * Mirrors geometry from gem_2d_eff into its own mesh. Each SetGeometory copies the given mesh's
 * vertices, both UV sets and colours, reuses its triangle list, and skips normals. Start must have
 * run before the first call.
 */
using UnityEngine;

public class gem_2d_shadow : MonoBehaviour {
    Mesh mesh;
    MeshFilter meshFilter;

    //--------------------------------------------------------------
    // 初期化
    void Start() {
        mesh = new Mesh();
        meshFilter = (MeshFilter)GetComponent("MeshFilter");
    }

    //--------------------------------------------------------------
    // ジオメトリを設定
    public void SetGeometory (Mesh m, ref int[] triangles) {
        mesh.Clear();
        mesh.vertices = m.vertices;
        mesh.uv = m.uv;
        mesh.uv2 = m.uv2;
        mesh.colors32 = m.colors32;
        mesh.SetIndices(triangles, MeshTopology.Triangles, 0);
        meshFilter.sharedMesh = mesh;
        meshFilter.sharedMesh.name = "gemMeshES";
    }

	//--------------------------------------------------------------
	void Update() {
	}

}
