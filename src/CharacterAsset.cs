/*
 * Declares an empty ScriptableObject type that can be created from the Characters asset menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "CharacterAsset", menuName = "Characters/CharacterAsset", order = 1)]
public class CharacterAsset : ScriptableObject {

}
