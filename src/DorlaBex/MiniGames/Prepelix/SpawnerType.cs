using UnityEngine;

namespace DorlaBex.MiniGames.Prepelix
{
    /// <summary>
    /// Name of a spawner type; a SpawnerXY belongs to the SpawnerTypeConfig whose type has the
    /// same name.
    /// </summary>
    [System.Serializable]
    public class SpawnerType
    {
        [Tooltip("Name of the type, as written in SpawnerConfigAsset.")]
        public string type;

        /// <summary>
        /// Types are compared by name, so a spawner in a scene matches the asset's entry.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as SpawnerType;
            return other != null && other.type == type;
        }

        public override int GetHashCode()
        {
            return type == null ? 0 : type.GetHashCode();
        }
    }
}
