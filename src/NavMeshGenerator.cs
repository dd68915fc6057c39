/*
 * Builds a flat grid mesh from a set of occupied cells, each stored in quadList as row * m_cols +
 * col. AddQuad and RemoveQuad edit that set, and Resize re-encodes it when the grid changes size.
 * CreateMesh turns every stored cell into a unit quad on the XZ plane, shifted to centre the grid,
 * and writes it into the Mesh made in Start, so Start must run first.
 */
using UnityEngine;
using System.Collections.Generic;

public class NavMeshGenerator : MonoBehaviour
{
    Mesh m_mesh;
    MeshRenderer m_meshRenderer;
    MeshFilter m_meshFilter;

    int m_rows;
    int m_cols;

    Vector3[] m_pos;
    int[] m_idx;

    Vector3 offset = Vector3.zero;

    [HideInInspector]
    public List<int> quadList = new List<int>();

    void Start()
    {
        m_mesh = new Mesh();
        m_meshRenderer = GetComponent<MeshRenderer>();
        m_meshFilter = GetComponent<MeshFilter>();
        m_meshFilter.mesh = m_mesh;
    }

    public void CreateMesh()
    {
        int vertexCount = quadList.Count * 3 * 3;
        int indexCount = quadList.Count * 4 * 6;
        if (m_pos == null || m_pos.Length != vertexCount) { m_pos = new Vector3[vertexCount]; }
        if (m_idx == null || m_idx.Length != indexCount) { m_idx = new int[indexCount]; }

        int count = quadList.Count;

        for (int i = 0; i < count; ++i)
        {
            // Decodes the flat index with the current column count: 12 with m_cols 5 gives row 2,
            // col 2. The cell's four corners are then stored from 4 * i onward.
            int row = quadList[i] / m_cols;
            int col = quadList[i] % m_cols;
            m_pos[4 * i] = new Vector3(col, 0, row) + offset;
            m_pos[4 * i + 1] = new Vector3(col + 1, 0, row) + offset;
            m_pos[4 * i + 2] = new Vector3(col + 1, 0, row + 1) + offset;
            m_pos[4 * i + 3] = new Vector3(col, 0, row + 1) + offset;

            // Two triangles split the quad along the diagonal from corner 0 to corner 2, and both
            // triangles share those two corners.
            m_idx[6 * i] = 4 * i;
            m_idx[6 * i + 1] = 4 * i + 3;
            m_idx[6 * i + 2] = 4 * i + 2;
            m_idx[6 * i + 3] = 4 * i;
            m_idx[6 * i + 4] = 4 * i + 2;
            m_idx[6 * i + 5] = 4 * i + 1;
        }

        m_mesh.vertices = m_pos;
        m_mesh.triangles = m_idx;
        m_mesh.RecalculateBounds();
    }

    public void AddQuad(int iRow, int iCol)
    {
        // The grid grows first, so the index below is built with the new column count; a cell that
        // is already present is ignored.
        if (iRow >= m_rows || iCol >= m_cols) { Resize(Mathf.Max(iRow + 1, m_rows), Mathf.Max(iCol + 1, m_cols)); }
        int iQuad = iRow * m_cols + iCol;
        if (quadList.FindIndex(x => x == iQuad) >= 0) { return; }
        quadList.Add(iQuad);
    }

    public void RemoveQuad(int iRow, int iCol)
    {
        if (iRow >= m_rows || iCol >= m_cols) { return; }
        int iQuad = iRow * m_cols + iCol;
        if (quadList.FindIndex(x => x == iQuad) >= 0) { quadList.Remove(iQuad); }
    }

    public void Resize(int newRows, int newCols)
    {
        // A same-size call returns early. Otherwise the offset becomes minus half the grid size,
        // so 4 columns span x from -2 to 2.
        if (newRows == m_rows && newCols == m_cols) { return; }

        // data needs to be preserved
        offset.x = -newCols * 0.5f;
        offset.z = -newRows * 0.5f;

        // Each old index is decoded with the old m_cols and re-encoded with newCols, so cell 9 of
        // a 4-column grid (row 2, col 1) becomes 13 with 6 columns; cells outside the new bounds
        // are dropped.
        List<int> newQuadList = new List<int>();
        int count = quadList.Count;
        for (int i = 0; i < count; ++i)
        {
            int row = quadList[i] / m_cols;
            int col = quadList[i] % m_cols;
            if (row < newRows && col < newCols) { newQuadList.Add(row * newCols + col); }
        }
        quadList = newQuadList;

        m_rows = newRows;
        m_cols = newCols;
    }
}
