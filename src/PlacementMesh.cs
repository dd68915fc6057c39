using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A building's footprint of rows x columns cells, with the placement rule of each cell, and the
/// grid of coloured quads shown under the building while it is placed. Footprint cell (a, b) is a
/// rows up and b columns along from the cell the footprint starts at. Turning the building turns
/// the footprint, so rows and columns swap on odd quarter turns.
/// </summary>
[RequireComponent(typeof(MeshFilter))]
public class PlacementMesh : MonoBehaviour
{
    public int rows = 1;
    public int columns = 1;
    public float cellSize = 1.0f;

    /// <summary>
    /// Rule of each cell of the unturned footprint, row by row; cells past the end of the list,
    /// and rules that name no class, use defaultRule, and without one PlacementRule_Default.
    /// </summary>
    public List<SubclassPropertyPlacementRule> cellRules;
    public SubclassPropertyPlacementRule defaultRule;

    public Color validColor = new Color(0.0f, 1.0f, 0.0f, 0.5f);
    public Color invalidColor = new Color(1.0f, 0.0f, 0.0f, 0.5f);

    private int m_baseRows = -1;
    private int m_baseColumns;
    private int m_rotation = 0;
    private PlacementRule[] m_rules;
    private bool[] m_cellStatus;
    private Mesh m_mesh;

    public float Width { get { return columns * cellSize; } }
    public float Height { get { return rows * cellSize; } }

    private void Init()
    {
        if (m_baseRows >= 0)
        {
            return;
        }

        m_baseRows = rows;
        m_baseColumns = columns;
        PlacementRule fallback = defaultRule != null ? defaultRule.GetObject() : null;
        if (fallback == null)
        {
            fallback = new PlacementRule_Default();
        }

        m_rules = new PlacementRule[rows * columns];
        for (int i = 0; i < m_rules.Length; i++)
        {
            PlacementRule rule = (cellRules != null && i < cellRules.Count && cellRules[i] != null) ? cellRules[i].GetObject() : null;
            m_rules[i] = rule != null ? rule : fallback;
        }
        m_cellStatus = new bool[rows * columns];
    }

    /// <summary>
    /// Turns the footprint by quarter turns from its unturned shape.
    /// </summary>
    public void SetRotation(int rotation)
    {
        Init();
        m_rotation = ((rotation % 4) + 4) % 4;
        rows = (m_rotation & 1) == 0 ? m_baseRows : m_baseColumns;
        columns = (m_rotation & 1) == 0 ? m_baseColumns : m_baseRows;
    }

    /// <summary>
    /// Rule of turned footprint cell (a, b): the cell maps back to the unturned footprint the way
    /// the model's geometry turns about the vertical axis.
    /// </summary>
    private PlacementRule GetRule(int a, int b)
    {
        Init();
        int a0 = a, b0 = b;
        switch (m_rotation)
        {
            case 1:
                a0 = b;
                b0 = m_baseColumns - 1 - a;
                break;
            case 2:
                a0 = m_baseRows - 1 - a;
                b0 = m_baseColumns - 1 - b;
                break;
            case 3:
                a0 = m_baseRows - 1 - b;
                b0 = a;
                break;
        }
        return m_rules[a0 * m_baseColumns + b0];
    }

    /// <summary>
    /// False for cells outside the playable area, whose rules are never asked.
    /// </summary>
    private bool IsOnMap(PlacementRule rule, int iRow, int iCol)
    {
        TownMap townMap = rule.GetTownMap();
        return townMap != null && townMap.IsInPlayableArea(iRow, iCol);
    }

    public bool IsValidCell(int a, int b, int row, int column)
    {
        PlacementRule rule = GetRule(a, b);
        return IsOnMap(rule, row + a, column + b) && rule.IsValidCell(row + a, column + b);
    }

    /// <summary>
    /// Whether the building takes the map cell under footprint cell (a, b).
    /// </summary>
    public bool IsUpdatingCell(int a, int b, int row, int column)
    {
        PlacementRule rule = GetRule(a, b);
        return IsOnMap(rule, row + a, column + b) && rule.IsUpdatingCell(row + a, column + b);
    }

    /// <summary>
    /// Whether footprint cell (a, b) links the building to the roads and buildings around it.
    /// </summary>
    public bool IsUpdatingLinksCell(int a, int b, int row, int column)
    {
        PlacementRule rule = GetRule(a, b);
        return IsOnMap(rule, row + a, column + b) && rule.IsUpdatingLinksCell(row + a, column + b);
    }

    /// <summary>
    /// Marks footprint cell (a, b) valid or not; UpdateColors shows the marks.
    /// </summary>
    public void ChangeCellStatus(bool bValid, int a, int b)
    {
        Init();
        m_cellStatus[(a * columns + b) % m_cellStatus.Length] = bValid;
    }

    /// <summary>
    /// Rebuilds the quads of the footprint, each coloured by its mark.
    /// </summary>
    public void UpdateColors()
    {
        Init();
        if (m_mesh == null)
        {
            m_mesh = new Mesh();
            MeshFilter meshFilter = GetComponent<MeshFilter>();
            if (meshFilter == null)
            {
                meshFilter = gameObject.AddComponent<MeshFilter>();
            }
            meshFilter.sharedMesh = m_mesh;
        }

        Vector3[] vertices = new Vector3[rows * columns * 4];
        Color[] colors = new Color[vertices.Length];
        int[] triangles = new int[rows * columns * 6];
        for (int a = 0; a < rows; a++)
        {
            for (int b = 0; b < columns; b++)
            {
                int i = a * columns + b;
                Color color = m_cellStatus[i] ? validColor : invalidColor;
                for (int v = 0; v < 4; v++)
                {
                    vertices[i * 4 + v] = new Vector3((b + (v & 1)) * cellSize, 0, (a + (v >> 1)) * cellSize);
                    colors[i * 4 + v] = color;
                }
                int[] quad = { 0, 2, 1, 2, 3, 1 };
                for (int t = 0; t < 6; t++)
                {
                    triangles[i * 6 + t] = i * 4 + quad[t];
                }
            }
        }

        m_mesh.triangles = new int[0];
        m_mesh.vertices = vertices;
        m_mesh.colors = colors;
        m_mesh.triangles = triangles;
        m_mesh.RecalculateBounds();
    }
}
