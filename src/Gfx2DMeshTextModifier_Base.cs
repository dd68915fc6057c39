/*
 * Abstract base for text-mesh modifier components, which Gfx2DMesh_TextNoColor collects and calls
 * for mesh, colour and alpha changes; GetMeshExtent gives subclasses the vertex bounds along one
 * axis.
 */
using UnityEngine;

public abstract class Gfx2DMeshTextModifier_Base : MonoBehaviour {
	public enum Type {
		Horizontal,
		Vertical
	}
	
    protected Gfx2DMesh_TextNoColor textMesh;

    void Awake() {
        textMesh = GetComponent<Gfx2DMesh_TextNoColor>();
    }

	public virtual void ModifyMesh(Gfx2DMesh_TextNoColor textMesh) {}
	public virtual void SetAlpha(float fAlpha) {}
	public virtual void SetColor(Color color) {}

	/// <summary>
	/// Reads vertex 0 first, so the mesh needs at least one vertex; e.g. x values 2, -1, 5 give
	/// limit1 -1 and limit2 5.
	/// </summary>
	protected void GetMeshExtent(Type type, out float limit1, out float limit2)
	{
		limit1 = 0;
		limit2 = 0;
		Vector3[] vertices = textMesh.GetUnityMesh.vertices;
		int count = vertices.Length;
		switch (type) {
		case Type.Horizontal:
			float minX = vertices[0].x;
			float maxX = vertices[0].x;
			float x = 0;
			for (int i = count-1; i >= 1; --i)
			{
				x = vertices[i].x;
				if (x > maxX) maxX = x;
				else if (x < minX) minX = x;
			}
			limit1 = minX;
			limit2 = maxX;
			break;
		case Type.Vertical:
			float minY = vertices[0].y;
			float maxY = vertices[0].y;
			float y = 0;
			for (int i = count-1; i >= 1; --i)
			{
				y = vertices[i].y;
				if (y > maxY) maxY = y;
				else if (y < minY) minY = y;
			}
			limit1 = minY;
			limit2 = maxY;
			break;
		}
	}
}
