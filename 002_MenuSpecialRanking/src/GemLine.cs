/*
 * Builds a flat mesh of quads, one per pair of points, so that line segments can be drawn with a
 * width that pulses with the sound manager's beat rate and a texture that scrolls along them.
 * Callers run BeginPoint to reset the count and clear the mesh, then SetPoint once per segment,
 * then EndPoint. EndPoint rebuilds the mesh from posList and advances the scroll offset. Start
 * must run first, because it creates the mesh and finds the MeshFilter that receives it.
 */
using System;
using UnityEngine;

public class GemLine : MonoBehaviour
{
	private const int point_max = 256;
	private Vector3[] vertices = new Vector3[point_max];
	private Vector2[] uv = new Vector2[point_max];
	private int[] triangles= new int[point_max * 3 / 2];
	private float uOffset;
	private Mesh mesh;
	private MeshFilter meshFilter;
	private Vector2 edge = new Vector2();
	private int point_count;
	/// <summary>
	/// Holds segment endpoints in pairs: an even index is a segment start and the following odd
	/// index is its end.
	/// </summary>
	private Vector3[] posList = new Vector3[point_max];

	public float lineWidth = 1.0f;
	public float lineWidthBeat = 0.1f;
	public float lineConnectR = 0.1f;
	public float uOffsetSpeed = 0.01f;
	public float uOffsetDistRate = 0.1f;

	private void Start () {
		mesh = new Mesh();
		meshFilter = GetComponent<MeshFilter>();
	}

	public void BeginPoint()
	{
		point_count = 0;
		mesh.Clear();
	}

	public void SetPoint(Vector3 src, Vector3 dst)
	{
		// Rejects a pair once it would fill the buffer, so at most 254 points (127 segments) are
		// kept per frame.
		if(point_count + 2 >= point_max) return;
		posList[point_count++] = src;
		posList[point_count++] = dst;
	}

	public void EndPoint()
	{
		buildMesh();
		// offset
		uOffset += uOffsetSpeed;
		// Wraps the scroll offset, e.g. 0.995 + 0.01 = 1.005 becomes 0.005.
		if(uOffset > 1.0f) uOffset--;
	}

	public Mesh GetMesh()
	{
		return mesh;
	}

	private void buildMesh()
	{
		if(point_count <= 0)			return;
		// Half-width of each quad; with the default fields it is 1.0 + 0.1 × the beat rate.
		float w = lineWidth + lineWidthBeat * SingletonMonoBehaviour<SoundManager>.Instance.GetTempoRate(SoundManager.TEMPO_TYPE.BEAT);
		int lineNum = point_count / 2;

		// The arrays are sized exactly to the segment count, so the mesh gets no leftover vertices
		// from an earlier, longer frame.
		Array.Resize(ref vertices, lineNum * 4);
		Array.Resize(ref uv, lineNum * 4);
		Array.Resize(ref triangles, lineNum * 6);

        // The u coordinate carries on from one segment to the next, so the texture stays
        // continuous across joints; subtracting uOffset makes it scroll.
        float u_src = 1.0f - uOffset;
        for (int i = 0; i < lineNum; ++i)
        {
            int posId = i * 2;
            int meshId = i * 4;
            Vector2 dir = posList[posId + 1] - posList[posId];
            float c = dir.magnitude;
            dir.Normalize();
            // Both ends of the segment are pulled inward by lineConnectR along its direction.
            dir *= lineConnectR;
            // The u span grows with the shortened length, e.g. length 2, lineConnectR 0.1 and rate
            // 0.1 give (2 − 0.2) × 0.1 = 0.18.
            float u_dst = u_src + (c - lineConnectR * 2) * uOffsetDistRate;

            float edgX = dir.x;
            float edgY = dir.y;

            // Perpendicular (−dy, dx) of the segment, scaled below by w so the quad reaches w to
            // either side.
            edge.Set(-(posList[i * 2 + 1].y - posList[i * 2 + 0].y), posList[i * 2 + 1].x - posList[i * 2 + 0].x);
            edge.Normalize();
            float edgeX = edge.x * w;
            float edgeY = edge.y * w;

            // Vertices 0 and 1 sit at the start and vertices 3 and 2 at the end; v is 0 on the
            // +edge side and 1 on the −edge side.
            vertices[meshId + 0].Set(posList[posId + 0].x + edgeX + edgX, posList[posId + 0].y + edgeY + edgY, 0);
            vertices[meshId + 1].Set(posList[posId + 0].x - edgeX + edgX, posList[posId + 0].y - edgeY + edgY, 0);
            vertices[meshId + 2].Set(posList[posId + 1].x - edgeX - edgX, posList[posId + 1].y - edgeY - edgY, 0);
            vertices[meshId + 3].Set(posList[posId + 1].x + edgeX - edgX, posList[posId + 1].y + edgeY - edgY, 0);

            uv[meshId + 0].Set(u_src, 0.0f);
            uv[meshId + 1].Set(u_src, 1.0f);
            uv[meshId + 2].Set(u_dst, 1.0f);
            uv[meshId + 3].Set(u_dst, 0.0f);

            u_src = u_dst;
        }
		
		for(int i = 0;i < lineNum;i++)
		{
			int vertexBegin = i * 4;
			int triBegin = i * 6;
			// Each quad is two triangles, 0-1-2 and 2-3-0.
			triangles[triBegin + 0] = vertexBegin + 0;
			triangles[triBegin + 1] = vertexBegin + 1;
			triangles[triBegin + 2] = vertexBegin + 2;
			triangles[triBegin + 3] = vertexBegin + 2;
			triangles[triBegin + 4] = vertexBegin + 3;
			triangles[triBegin + 5] = vertexBegin + 0;
		}

		// Vertices are assigned before the indices. The Clear in BeginPoint removes old indices
		// that could point past a shorter vertex array.
		mesh.vertices = vertices;
		mesh.uv = uv;
		mesh.SetIndices(triangles, MeshTopology.Triangles, 0);
		meshFilter.sharedMesh = mesh;
		meshFilter.sharedMesh.name = "SimpleMeshGem";
	}

	// Update is called once per frame
	void Update () {

	}
}
