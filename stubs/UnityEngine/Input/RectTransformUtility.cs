// Stand-in for UnityEngine.RectTransformUtility: Unity's screen-to-rectangle conversion (ray from the camera onto the rectangle's plane).
namespace UnityEngine
{
	public static class RectTransformUtility
	{
		// Local point in rect under the screen point, seen through cam (null for an overlay canvas, where screen and world match).
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			localPoint = Vector2.zero;
			Ray ray = cam != null ? cam.ScreenPointToRay(screenPoint) : new Ray(new Vector3(screenPoint.x, screenPoint.y, -100f), Vector3.forward);
			Plane plane = new Plane(rect.rotation * Vector3.back, rect.position);
			float enter;
			if (!plane.Raycast(ray, out enter)) return false;
			localPoint = rect.InverseTransformPoint(ray.GetPoint(enter));
			return true;
		}
	}
}
