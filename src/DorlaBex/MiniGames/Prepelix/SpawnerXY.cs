/*
 * Marks a spawn point of a given type that becomes usable from minLevel upward, and picks a random
 * launch direction between two vectors. The vectors are hidden in the inspector and restored to
 * their defaults by Reset.
 */
using DorlaBex.MiniGames.Utils;
using UnityEngine;

namespace DorlaBex.MiniGames.Prepelix
{
    public class SpawnerXY : LayerComponentHelper
    {
        [Tooltip("Type of the spawner. One of the types defined in SpawnerConfigAsset.")]
        public SpawnerType type;
        [Tooltip("Spawner becomes active on level equal or greater to minLevel.")]
        public int minLevel = 0;
        [HideInInspector]
        // predefined direction is = Vector3.Right
        public Vector3 left = new Vector3(1, 0, 0);
        [HideInInspector]
        public Vector3 right = new Vector3(1, 1, 0).normalized;

        void Reset()
        {
            left = new Vector3(1, 0, 0);
            right = new Vector3(1, 1, 0).normalized;
        }

        /// <summary>
        /// If both vectors are equal, that vector is returned. Otherwise a random fraction in [0,1]
        /// of the angle between them is taken, and left is rotated by it around the Z axis and
        /// normalized.
        /// </summary>
        public Vector3 PickSpawnDirection()
        {
            if (left == right)
            {
                return left;
            }
            var angle = Util.GetAngleBetween(left, right);
            angle *= Random.value;
            return (Quaternion.AngleAxis(angle, Vector3.forward) * left).normalized;
        }
    }
}
