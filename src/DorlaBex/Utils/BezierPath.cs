using UnityEngine;

namespace DorlaBex.Utils
{
    /// <summary>
    /// A cubic Bezier curve laid out in the rect of its Gfx2DRect. The control points are fractions
    /// of the rect ((0, 0) = bottom-left corner, (1, 1) = top-right corner; z is a depth offset), so
    /// the curve follows the rect when it is resized. The default is a straight line across the
    /// middle.
    /// </summary>
    [RequireComponent(typeof(Gfx2DRect))]
    public class BezierPath : Gfx2DComponent
    {
        public Vector3 startPoint = new Vector3(0f, .5f, 0f);
        public Vector3 startControl = new Vector3(1f / 3f, .5f, 0f);
        public Vector3 endControl = new Vector3(2f / 3f, .5f, 0f);
        public Vector3 endPoint = new Vector3(1f, .5f, 0f);

        /// <summary>
        /// Point at t (0 = start, 1 = end) in this object's local space, ready to use as the
        /// localPosition of a child. A Gfx2DRect's local space spans one unit per rect size with the
        /// pivot at the origin.
        /// </summary>
        public Vector3 Evaluate(float t)
        {
            Vector3 p = Bezier.GetPoint(startPoint, startControl, endControl, endPoint, t);
            Vector2 pivot = Rect2D.pivot;
            return new Vector3(p.x - pivot.x, p.y - pivot.y, p.z);
        }
    }
}
