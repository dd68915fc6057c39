/*
 * LayerComponent marks a layer object. LayerComponentHelper finds the first ancestor carrying one
 * and caches it, so spawned agents can be parented under it.
 */
using UnityEngine;
using UnityEngine.Events;
using DorlaBex.Utils;

namespace DorlaBex.MiniGames.Utils
{
    public class LayerComponent : Gfx2DComponent
    {
    }

    public class LayerComponentHelper : Gfx2DComponent
    {
        protected LayerComponent layerComp;
        public LayerComponent GetLayerCompInParents
        {
            get
            {
                // The result is cached after a successful lookup; a null result is searched for
                // again on the next access.
                if (layerComp == null)
                {
                    // Search for parents
                    layerComp = this.gameObject.FindFirstParentWithComponent<LayerComponent>();
                }
                return layerComp;
            }
        }
    }
}
