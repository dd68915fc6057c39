/*
 * Town map configuration: sector size, lists of cell usages, terrain cell types and blend sprites,
 * their default tags, default side and blend sprite indices, and a water level. Lookups by tag
 * return the first match or a cached default, and index lookups return -1 on a miss. OnEnable
 * fills the cached defaults, so tag lookups made before it runs fall back to null.
 */
using System.Collections.Generic;


using UnityEngine;

[CreateAssetMenu(fileName = "TownMapConfigAsset", menuName = "Builder/Maps/TownMapConfigAsset", order = 0)]
[System.Serializable]
public class TownMapConfigAsset : ScriptableObject
{
	public int sectorRows;
	public int sectorColumns;

	public List<TownMapCellUsage> cellUsageList;
	public UsageEnum defaultCellUsageTag;
	public UsageEnum resourceCellUsageTag;
	public UsageEnum buildingCellUsageTag;

	public List<TownMapCellType> cellTypeList;
	public TerrainTypeEnum defaultCellTypeTag;

	public TerrainTypeEnum defaultSideTypeTag;
	public int defaultSideSprite;

    public List<BlendSprite> blendSprites;
    public int defaultBlendSprite;
    public int defaultSideBlendSprite;

	public float waterLevel = -5f;


	private TownMapCellUsage m_defaultCellUsage;
	private TownMapCellType m_defaultCellType;

	private TownMapCellType m_defaultSideType;

	public TownMapConfigAsset()
	{
		m_defaultCellUsage = null;
		m_defaultCellType = null;
		m_defaultSideType = null;
	}

	/// <summary>
	/// The order matters: the default usage is still null while it is being looked up, so a missing
	/// usage tag caches null. The default cell type is cached before the side type lookup, so a
	/// missing side tag falls back to the default cell type.
	/// </summary>
	void OnEnable()
    {
        m_defaultCellUsage = GetCellUsage(defaultCellUsageTag.Value);
		m_defaultCellType = GetCellType(defaultCellTypeTag.Value);
		m_defaultSideType = GetCellType(defaultSideTypeTag.Value);
	}

	/// <summary>
	/// Linear scan comparing tag values; with duplicate tags the first entry wins.
	/// </summary>
	public TownMapCellUsage GetCellUsage(string tag)
    {
        foreach(TownMapCellUsage cellUsage in cellUsageList)
        {
			if(cellUsage.tag.Value == tag)
            {
				return cellUsage;
            }
        }

		return m_defaultCellUsage;
	}

	public TownMapCellUsage GetDefaultUsage()
	{
		return m_defaultCellUsage;
	}


	public TownMapCellType GetCellType(string tag)
	{
		foreach (TownMapCellType cellType in cellTypeList)
		{
			if (cellType.tag.Value == tag)
			{
				return cellType;
			}
		}

		return m_defaultCellType;
	}

	/// <summary>
	/// Compares the tag fields directly, while the string overloads below compare tag.Value.
	/// </summary>
	public int GetUsageIndex(TownMapCellUsage usage)
    {
		int count = cellUsageList.Count;
        for (int i = 0; i < count; i ++)
        {
			if(usage.tag == cellUsageList[i].tag)
            {
				return i;
            }
        }

		return -1;
	}

	public int GetTypeIndex(TownMapCellType type)
	{
		int count = cellTypeList.Count;
		for (int i = 0; i < count; i++)
		{
			if (type.tag == cellTypeList[i].tag)
			{
				return i;
			}
		}

		return -1;
	}

	public int GetUsageIndex(string tag)
	{
		int count = cellUsageList.Count;
		for (int i = 0; i < count; i++)
		{
			if (tag == cellUsageList[i].tag.Value)
			{
				return i;
			}
		}

		return -1;
	}

	public int GetTypeIndex(string tag)
	{
		int count = cellTypeList.Count;
		for (int i = 0; i < count; i++)
		{
			if (tag == cellTypeList[i].tag.Value)
			{
				return i;
			}
		}

		return -1;
	}

	public int GetBlendSpriteIndex(string tag)
    {
		int count = blendSprites.Count;
        for (int i = 0; i < count; i++)
        {
			if (tag == blendSprites[i].tag.Value)
				return i;
        }
		
		return -1;
    }


	/// <summary>
	/// Matches by sprite name rather than reference, so two sprites with the same name resolve to
	/// the first entry; null gives -1.
	/// </summary>
	public int GetBlendSpriteIndex(Sprite sprite)
    {
		if (sprite == null)
			return -1;

		return blendSprites.FindIndex(x => x.sprite.name == sprite.name);
	}


	/// <summary>
	/// An unknown cell type tag falls back to the default cell type, then the sprite is found by
	/// name, giving -1 if none matches.
	/// </summary>
	public int GetSpriteIndex(string cellTypeTag, Sprite sprite)
    {
		TownMapCellType type = GetCellType(cellTypeTag);
		return type.colorSprites.FindIndex(x => x.name == sprite.name);
    }
}

/// <summary>
/// Pairs a terrain tag with the colour sprites whose indices GetSpriteIndex returns.
/// </summary>
[System.Serializable]
public class TownMapCellType
{
	public TerrainTypeEnum tag;
	public List<Sprite> colorSprites;
}
