/*
 * Styles and shows one credits line: the line's prefix picks a style entry, whose font, material,
 * height and font size go to the text mesh before the text, with the prefix stripped, is set.
 */
using UnityEngine;
using System.Collections.Generic;

public class CreditsItem : Gfx2DComponent 
{
	[System.Serializable]
	public class TypeData
	{
		public string prefix;
		public float height;

		public float fontSize;
		public Vector2 textAlignment = Vector2.one * 0.5f;

		public Font font;
		public Material material;
		public TextColors colors;
	}

	public List<TypeData> typeList;
	public Gfx2DMesh_Text textComp;

	public float offsetHeight;
	
	public int itemIndex = -1;
	private int crtTypeIdx = -1;

	public int GetTypeDataIndex(string strItem)
	{
		// An empty-prefix entry is kept as the fallback, with the last such entry winning, while a
		// matching non-empty prefix returns at once; prefixes "#" and "" give 0 for "#Cast" and 1
		// for "Ann".
		int idx = -1;
		for(int i=0; i<typeList.Count; i++)
		{
			if(typeList[i].prefix == string.Empty)
				idx = i;
			else if(typeList[i].prefix == Util.Substring(strItem, 0, typeList[i].prefix.Length))
				return i;
		}

		return idx;
	}

	public void SetItem(string strItem)
	{
		int newTypeIdx = GetTypeDataIndex(strItem);
		// Font, material, height and font size are reapplied only when the style changes.
		if(newTypeIdx != crtTypeIdx)
		{
			crtTypeIdx = newTypeIdx;
			textComp.SetMaterial(typeList[newTypeIdx].material);
			textComp.font = typeList[newTypeIdx].font;
			Rect2D.size = new Vector2(Rect2D.size.x, typeList[newTypeIdx].height);
			textComp.fontSize = (int)Mathf.RoundToInt(typeList[newTypeIdx].fontSize);
		}

		textComp.alignmentFactor = typeList[newTypeIdx].textAlignment;
		textComp.SetText(Util.Substring(strItem, typeList[crtTypeIdx].prefix.Length));
		textComp.SetColors(typeList[crtTypeIdx].colors);

		Rect2D.RefreshLayout();
	}
}
