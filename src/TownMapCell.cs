using System;
using UnityEngine;


/// <summary>
/// Serializable snapshot of a cell; types are kept as tag strings so they can be resolved again
/// from the config.
/// </summary>
public class TownMapCellData : IComparable
{
    public int row = 0;
    public int column = 0;

    public string cellType;
    public int iSprite;
    public string cellTypeRed;
    public int iSpriteRed;
    public string cellTypeGreen;
    public int iSpriteGreen;
    public string cellTypeBlue;
    public int iSpriteBlue;

    public string cellTypeSideN;
    public int iSpriteSideN;
    public string cellTypeSideE;
    public int iSpriteSideE;
    public string cellTypeSideS;
    public int iSpriteSideS;
    public string cellTypeSideW;
    public int iSpriteSideW;

    public int iBlendSprite;

    public int blendMode;

    public float height;
    public bool cutOut;
    public bool hasWalls;

    public TownMapCellData()
    {
    }

    /// <summary>
    /// Bit 0 is walls and bit 1 is cut-out, so walls plus cut-out gives 3; higher bits are dropped
    /// on set.
    /// </summary>
    public int Flags
    {
        set {
            hasWalls = ( value & 1 ) != 0;
            cutOut = ( value & 2 ) != 0;
        }
        get {
            return 
                ( hasWalls ? 1 : 0 ) +
                ( cutOut ? 2 : 0 );
        }
    }

    public void Init(TownMapCell cell)
    {
        row = cell.row;
        column = cell.column;

        // Every cell type must be set, or reading its tag throws.
        cellType = cell.cellType.tag.Value;
        this.iSprite = cell.iSprite;
        cellTypeRed = cell.cellTypeRed.tag.Value;
        this.iSpriteRed = cell.iSpriteRed;
        cellTypeGreen = cell.cellTypeGreen.tag.Value;
        this.iSpriteGreen = cell.iSpriteGreen;
        cellTypeBlue = cell.cellTypeBlue.tag.Value;
        this.iSpriteBlue = cell.iSpriteBlue;

        cellTypeSideN = cell.cellTypeSideN.tag.Value;
        this.iSpriteSideN = cell.iSpriteSideN;
        cellTypeSideE = cell.cellTypeSideE.tag.Value;
        this.iSpriteSideE = cell.iSpriteSideE;
        cellTypeSideS = cell.cellTypeSideS.tag.Value;
        this.iSpriteSideS = cell.iSpriteSideS;
        cellTypeSideW = cell.cellTypeSideW.tag.Value;
        this.iSpriteSideW = cell.iSpriteSideW;
        this.iBlendSprite = cell.iBlendSprite;

        this.blendMode = cell.blendMode;
        hasWalls = cell.hasWalls;
        cutOut = cell.cutOut;
        height = cell.height;
    }

    /// <summary>
    /// Sorts by row, then column; a null or non-cell object sorts first, so this one compares
    /// greater.
    /// </summary>
    public int CompareTo(object obj)
    {
        TownMapCellData other = obj as TownMapCellData;
        if (other == null)
        {
            return 1;
        }
        int c = row.CompareTo(other.row);
        if (c == 0)
        {
            c = column.CompareTo(other.column);
        }
        return c;
    }
}


[System.Serializable]
/// <summary>
/// Town map cell data.
/// </summary>
public class TownMapCell
{

	/// <summary>
	/// Types of section. Used to retrieve texture.
	/// </summary>
	public enum SpriteMode {main=0, red=1, green=2, blue=3, blend=4, sideN = 5, sideE = 6, sideS = 7, sideW = 8}

	/// <summary>
	/// The game object.
	/// </summary>
	public GameObject gameObject;

	/// <summary>
	/// For tracking the expansion game object.
	/// </summary>
	public GameObject expansionObject;


	/// <summary>
	/// Town map cell usage.
	/// </summary>
	public TownMapCellUsage cellUsage;

	/// <summary>
	/// Region cell type (main color).
	/// Definitions in the TownMapConfig object from the editor.
	/// </summary>
	public TownMapCellType cellType;
	/// <summary>
	/// Region cell type (light range).
	/// </summary>
    public TownMapCellType cellTypeRed;
	/// <summary>
	/// Region cell type (colorful range).
	/// </summary>
	public TownMapCellType cellTypeGreen;
	/// <summary>
	/// Region cell type (dark range).
	/// </summary>
	public TownMapCellType cellTypeBlue;

	// Decorative border
	/// <summary>
	/// Height (Y) of the middle of block above center.
	/// </summary>
	public float height;

	/// <summary>
	/// Should this cell be cut out?
	/// (No sides, no blend)
	/// </summary>
	public bool cutOut;

	/// <summary>
	/// Does this cell have walls?
	/// </summary>
	public bool hasWalls;

	// Side
	/// <summary>
	/// Side cell type (top).
	/// Definitions in the TownMapConfig object from the editor.
	/// </summary>
	public TownMapCellType cellTypeSideN;
	/// <summary>
	/// Sprite for the cell, depends on cell type.
	/// </summary>
	public int iSpriteSideN;

	/// <summary>
	/// Side cell type (east side).
	/// </summary>
	public TownMapCellType cellTypeSideE;
	/// <summary>
	/// Sprite for the cell, depends on cell type.
	/// </summary>
	public int iSpriteSideE;

	/// <summary>
	/// Side cell type (south side).
	/// </summary>
	public TownMapCellType cellTypeSideS;
	/// <summary>
	/// Sprite for the cell, depends on cell type.
	/// </summary>
	public int iSpriteSideS;

	/// <summary>
	/// Side cell type (west side).
	/// </summary>
	public TownMapCellType cellTypeSideW;
	/// <summary>
	/// Sprite for the cell, depends on cell type.
	/// </summary>
	public int iSpriteSideW;


	/// <summary>
	/// Blend sprite.
	/// </summary>
	public int iBlendSprite = -1;

	/// <summary>
	/// Blend between cells mode.
	/// 0 = off
	/// 1 = blend the bottom
	/// 2-4 = clockwise blending
	/// 5 = all sides on
	/// </summary>
	public int blendMode;

	/// <summary>
	/// Row index of this cell.
	/// </summary>
	public int row;

	/// <summary>
	/// Column index of this cell.
	/// </summary>
	public int column;

	/// <summary>
	/// For animation - rotate the main sprite?
	/// </summary>
	public bool rotateMainSprite;

	/// <summary>
	/// Sprite for the cell, depends on cell type.
	/// </summary>
	public int iSprite = -1;

	/// <summary>
	/// Sprite for the cell, depends on cell type.
	/// </summary>
	public int iSpriteRed = -1;

	/// <summary>
	/// Sprite for the cell, depends on cell type.
	/// </summary>
	public int iSpriteGreen = -1;

	/// <summary>
	/// Sprite for the cell, depends on cell type.
	/// </summary>
	public int iSpriteBlue = -1;

	// ------------------------------------------------------------------------
	/// <summary>
	/// TownMapCell constructor.
	/// </summary>
	public TownMapCell()
	{
	}

	// ------------------------------------------------------------------------
	/// <summary>
	/// Init the specified data, townMapConfig, iRow and iCol.
	/// </summary>
	/// <param name="data">Data.</param>
	/// <param name="townMapConfig">Town map config.</param>
	/// <param name="iRow">Row index.</param>
	/// <param name="iCol">Col index.</param>
	public void Init( TownMapCellData data, TownMapConfigAsset townMapConfig, int iRow, int iCol  )
	{
		// With saved data the types are looked up by tag; without it every slot takes config
		// defaults at ground height.
		if ( data != null )
		{
			// Usage is never saved, so both paths reset it to the default.
			cellUsage = townMapConfig.GetCellUsage( townMapConfig.defaultCellUsageTag.Value );

			cellType = townMapConfig.GetCellType( data.cellType );

			iSprite = data.iSprite;
			cellTypeRed = townMapConfig.GetCellType( data.cellTypeRed );
			iSpriteRed = data.iSpriteRed;
			cellTypeGreen = townMapConfig.GetCellType(data.cellTypeGreen );
			iSpriteGreen = data.iSpriteGreen;
			cellTypeBlue = townMapConfig.GetCellType( data.cellTypeBlue );
			iSpriteBlue = data.iSpriteBlue;
			cellTypeSideN = townMapConfig.GetCellType( data.cellTypeSideN );
			iSpriteSideN = data.iSpriteSideN;
			cellTypeSideE = townMapConfig.GetCellType( data.cellTypeSideE );
			iSpriteSideE = data.iSpriteSideE;
			cellTypeSideS = townMapConfig.GetCellType( data.cellTypeSideS );
			iSpriteSideS = data.iSpriteSideS;
			cellTypeSideW = townMapConfig.GetCellType( data.cellTypeSideW );
			iSpriteSideW = data.iSpriteSideW;
			iBlendSprite = data.iBlendSprite;
			blendMode = data.blendMode;

			row = data.row;
			column = data.column;
			height = data.height;
			cutOut = data.cutOut;
			hasWalls = data.hasWalls;
		}
		else
		{
			cellUsage = townMapConfig.GetCellUsage( townMapConfig.defaultCellUsageTag.Value );
			cellType = townMapConfig.GetCellType( townMapConfig.defaultCellTypeTag.Value );
			iSprite = 0;
			// The colour ranges share the main type and sprite 0 until painted.
			cellTypeRed = cellType;
			iSpriteRed = iSprite;
			cellTypeGreen = cellType;
			iSpriteGreen = iSprite;
			cellTypeBlue = cellType;
			iSpriteBlue = iSprite;
			cellTypeSideN = townMapConfig.GetCellType( townMapConfig.defaultSideTypeTag.Value );
			iSpriteSideN = townMapConfig.defaultSideSprite;
			// All four sides share the north default.
			cellTypeSideE = cellTypeSideN;
			iSpriteSideE = iSpriteSideN;
			cellTypeSideS = cellTypeSideN;
			iSpriteSideS = iSpriteSideN;
			cellTypeSideW = cellTypeSideN;
			iSpriteSideW = iSpriteSideN;
			iBlendSprite = townMapConfig.defaultBlendSprite;

			row = iRow;
			column = iCol;
			height = 0.0f;
			cutOut = false;
			hasWalls = false;
		}
	}

	// ------------------------------------------------------------------------
	/// <summary>
	/// Gets the sprite.
	/// </summary>
	/// <returns>The sprite.</returns>
	/// <param name="townMapConfig">Town map config.</param>
	/// <param name="mode">Sprite mode.</param>
	/// <param name="defaultSprite">Default sprite, if no match.</param>
	public Sprite GetSprite( TownMapConfigAsset townMapConfig, TownMapCell.SpriteMode mode, Sprite defaultSprite )
	{
		// Retrieve sprite for cell.
		Sprite sprite;
		// Each case uses its sprite only when the index is inside the type's list and the type
		// exists; otherwise the default sprite is returned.
		switch ( mode )
		{
		case SpriteMode.main:
			sprite = ( ( iSprite >= 0 ) && ( cellType != null ) &&
				( iSprite < cellType.colorSprites.Count ) ) ?
					cellType.colorSprites[ iSprite ] : defaultSprite;
			break;

        case SpriteMode.red:
            sprite = ((iSpriteRed >= 0) && (cellTypeRed != null) &&
                (iSpriteRed < cellTypeRed.colorSprites.Count)) ?
                    cellTypeRed.colorSprites[iSpriteRed] : defaultSprite;
            break;

        case SpriteMode.green:
			sprite = ( ( iSpriteGreen >= 0 ) && ( cellTypeGreen != null ) &&
				( iSpriteGreen < cellTypeGreen.colorSprites.Count ) ) ?
					cellTypeGreen.colorSprites[ iSpriteGreen ] : defaultSprite;
			break;

		case SpriteMode.blue:
            sprite = ((iSpriteBlue >= 0) && (cellTypeBlue != null) &&
				(iSpriteBlue < cellTypeBlue.colorSprites.Count)) ?
					cellTypeBlue.colorSprites[iSpriteBlue] : defaultSprite;
			break;

		case SpriteMode.sideN:
            sprite = ((iSpriteSideN >= 0) && (cellTypeSideN != null) &&
                (iSpriteSideN < cellTypeSideN.colorSprites.Count)) ?
                    cellTypeSideN.colorSprites[iSpriteSideN] : defaultSprite;
			break;

		case SpriteMode.sideE:
            sprite = ((iSpriteSideE >= 0) && (cellTypeSideE != null) &&
                (iSpriteSideE < cellTypeSideE.colorSprites.Count)) ?
                    cellTypeSideE.colorSprites[iSpriteSideE] : defaultSprite;
			break;

		case SpriteMode.sideS:
            sprite = ((iSpriteSideS >= 0) && (cellTypeSideS != null) &&
                (iSpriteSideS < cellTypeSideS.colorSprites.Count)) ?
                    cellTypeSideS.colorSprites[iSpriteSideS] : defaultSprite;
			break;

		case SpriteMode.sideW:
            sprite = ((iSpriteSideW >= 0) && (cellTypeSideW != null) &&
                (iSpriteSideW < cellTypeSideW.colorSprites.Count)) ?
                    cellTypeSideW.colorSprites[iSpriteSideW] : defaultSprite;
			break;

		default:
			// Blend sprites come from the config, not from a cell type.
			sprite = ( ( iBlendSprite >= 0 ) && ( iBlendSprite < townMapConfig.blendSprites.Count ) ) ?
					townMapConfig.blendSprites[ iBlendSprite ].sprite : defaultSprite;
			break;
		}

		return( sprite );
	}

	// ------------------------------------------------------------------------
	/// <summary>
	/// Gets the object relative to the  buildinglayer.
	/// </summary>
	/// <returns>The object bylayer.</returns>
	/// <param name="layer">Layer.</param>
	public GameObject GetObjectBylayer( BuildingLayer layer)
	{
		switch (layer)
		{
			case BuildingLayer.regular:
			return gameObject;
            case BuildingLayer.expansion:
			return expansionObject;
            // Any other layer falls back to the regular object.
            default:
			break;
		}
		return gameObject;
	}

	// ------------------------------------------------------------------------
}

// --------------------------------------------------------------------------
