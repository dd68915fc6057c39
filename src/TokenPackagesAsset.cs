using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The token packages the token shop popup offers, each a number of tokens for a price.
/// </summary>
[CreateAssetMenu(fileName = "TokenPackagesAsset", menuName = "Builder/TokenPackagesAsset", order = 0)]
public class TokenPackagesAsset : ScriptableObject
{
	[Serializable]
	public class TokenPackage
	{
		public ProductAmount tokens;
		public ProductAmount price;
	}

	public List<TokenPackage> packages = new List<TokenPackage>();
}
