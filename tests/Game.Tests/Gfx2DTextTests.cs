using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class Gfx2DTextTests
{
	// A 32 px font: letters advance 16 with a 14 x 30 box, the space advances 8.
	static Font MakeFont()
	{
		var list = new List<CharacterInfo>();
		string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";
		for (int i = 0; i < chars.Length; i++)
		{
			var ci = new CharacterInfo { index = chars[i], advance = 16, minX = 0, maxX = 14, minY = -6, maxY = 24 };
			// Each letter's UV column is 1/64 wide and starts at i/64, so 'H' (index 7) starts at
			// 7/64.
			float u = i / 64f;
			ci.uvBottomLeft = new Vector2(u, 0); ci.uvBottomRight = new Vector2(u + 1 / 64f, 0);
			ci.uvTopLeft = new Vector2(u, 1); ci.uvTopRight = new Vector2(u + 1 / 64f, 1);
			list.Add(ci);
		}
		list.Add(new CharacterInfo { index = ' ', advance = 8 });
		var font = new Font("TestFont");
		font.fontSize = 32;
		font.characterInfo = list.ToArray();
		return font;
	}

	static Gfx2DMesh_Text MakeText(out Gfx2DRect root)
	{
		FrameDriver.Reset();
		var material = new Material(new Shader("Gfx2D/Text"));
		var maskManager = new GameObject("Gfx2DMaskManager").AddComponent<Gfx2DMaskManager>();
		maskManager.defaultMaterial = material;
		maskManager.defaultTextMaterial = material;
		root = new GameObject("Root").AddComponent<Gfx2DRect>();
		root.useVirtualSize = true;
		root.virtualSize = new Vector2(400, 200);
		var textObject = new GameObject("Text");
		textObject.transform.SetParent(root.transform, false);
		textObject.AddComponent<Gfx2DRect>();
		var text = textObject.AddComponent<Gfx2DMesh_Text>();
		text.font = MakeFont();
		text.fontSize = 32;
		text.fitMode = Gfx2DMesh_Text.PreferredSizeMode.rect;
		text.verticalOverflow = VerticalWrapMode.Truncate;
		return text;
	}

	[Fact]
	public void RectLaysOutTextChildIntoOneQuadPerCharacter()
	{
		var text = MakeText(out Gfx2DRect root);
		text.text = "Hello";
		root.RefreshLayout();

		Mesh mesh = text.GetUnityMesh;
		// In rect fit mode the text takes its parent's whole 400 x 200 virtual size.
		Assert.Equal(new Vector2(400, 200), text.GetComponent<Gfx2DRect>().size);
		// Each character is one quad: 4 vertices and 6 triangle indices.
		Assert.Equal(5 * 4, mesh.vertices.Length);
		Assert.Equal(5 * 6, mesh.triangles.Length);
		Assert.Equal(0f, mesh.vertices[0].x, 5);
		// Vertex x is a fraction of the 400 width: the box ends at 14/400 and the next letter
		// starts one advance on, at 16/400.
		Assert.Equal(14f / 400f, mesh.vertices[1].x, 5);
		Assert.Equal(16f / 400f, mesh.vertices[4].x, 5);
		Assert.Equal(new Vector2(7 / 64f, 0), mesh.uv[0]);
		Assert.Equal(text.edgeColor, mesh.colors[0]);
	}

	[Fact]
	public void LongTextWrapsAtSpaceAndTruncatesToRectHeight()
	{
		var text = MakeText(out Gfx2DRect root);
		// The layout runs first so the text wraps against the 400-wide rect.
		root.RefreshLayout();
		text.SetText("aaaaaaaaaaaaaaaaaaaa bbbbbbbbbbbbbbbbbbbb");
		Vector3[] vertices = text.GetUnityMesh.vertices;
		// 20 + 8 + 20 × 16 = 648 is wider than 400, so the b word wraps. The space gets no quad,
		// leaving 40.
		Assert.Equal(40 * 4, vertices.Length);
		Assert.True(vertices[20 * 4].y < vertices[0].y);

		text.SetText("a\nb\nc\nd\ne\nf\ng\nh\ni");
		// Truncate keeps only the lines that fit in the 200-high rect: six of the nine.
		Assert.Equal(6 * 4, text.GetUnityMesh.vertices.Length);
	}
}
