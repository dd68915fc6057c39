/*
 * Stores a hero universe's display name, id and sprite as an asset.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "HeroUniverseAsset", menuName = "Characters/HeroUniverseAsset", order = 10)]
public class HeroUniverseAsset : ScriptableObject {
    public string displayName;
    public string id;
    public Sprite sprite;
}
