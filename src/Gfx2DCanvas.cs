/*
 * Places a camera-attached canvas so that its design-space rectangle sits inside the camera's
 * orthographic view, and converts points between canvas, camera and pixel coordinates. ScreenSize
 * stretches the canvas size along one axis to match the camera aspect. GetScreenOffset turns that
 * extra room into an alignment shift, which OnResize and the canvas/camera conversions both apply.
 * OnResize rebuilds the transform and then refreshes the child rects. Start, RefreshLayout,
 * UpdateFromElement and UpdateFromTransform all call it, and Update calls it when the screen size
 * or the alignment changes. Start fills theCamera from Camera.main when it is unset.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Gfx2DCanvas : Gfx2DElement {
	public Camera theCamera;

	[SerializeField]
	protected Vector2 m_alignment = Vector2.one * 0.5f;
	
	public float distanceToCamera = 100;
	
	
	public float screenWidth{ get { return ScreenSize.x; }}
	public float screenHeight{ get { return ScreenSize.y; }}
	
	public float screenAspectRatio{ get { return screenWidth / screenHeight; }}
	
	/// <summary>
	/// Returns the smallest rectangle with the camera's aspect that still contains size. For a size
	/// of 1280x720 and a camera aspect of 1.5, the canvas is wider, so the width stays and the
	/// height becomes 1280/1.5 = 853.3.
	/// </summary>
	public Vector2 ScreenSize {
		get {
			float cameraAspect = theCamera.aspect;
			float currentAspect = size.x / size.y;
			
			if (currentAspect > cameraAspect) {
				return new Vector2(size.x, size.x / cameraAspect);
			}
			return new Vector2(size.y * cameraAspect, size.y);
		}
	}
	
	public Vector2 ScreenSizeInPixels{
		get {
			return theCamera.pixelRect.size;
		}
	} 
	
	protected override Camera GetGfxCamera ()
	{
		return theCamera;
	}

	public Vector2 oldScreenSize { get { return new Vector2(size.x, size.x / theCamera.aspect); }}
	
	/// <summary>
	/// Holds the screen size seen at the last OnResize; Update compares against it to detect a
	/// resolution change.
	/// </summary>
	Vector2 m_oldScreenResolution = new Vector2(1280,720);
	/// <summary>
	/// Starts at zero, so the first Update with any nonzero alignment triggers OnResize once.
	/// </summary>
	Vector2 m_oldAlignment = Vector2.zero;
	
	void Start()
	{
		if (theCamera == null) {
			theCamera = Camera.main;
		}
		
		theCamera.transparencySortMode = UnityEngine.TransparencySortMode.Orthographic;
		theCamera.opaqueSortMode = UnityEngine.Rendering.OpaqueSortMode.NoDistanceSort;
		
		OnResize();
	}
	
	void OnApplicationFocus( bool focusStatus )
	{
	}

	void OnResize()
	{
		m_oldScreenResolution = new Vector2(screenWidth, screenHeight);
		
		float sizeAspect = size.x / size.y;
		float ratio = 1;
		
		Vector2 offset = GetScreenOffset();
		
		// When the canvas is wider than the camera aspect, the scale is size.y over the screen
		// height and only the vertical offset is converted to camera units. Otherwise the scale
		// stays 1 and only the horizontal offset is converted.
		if (sizeAspect > screenAspectRatio) {
			ratio = size.y / screenHeight;
			offset.y *= 2*theCamera.orthographicSize/ScreenSize.y;
		}
		else {
			ratio = 1.0f;
			offset.x *= 2*theCamera.orthographicSize*theCamera.aspect/ScreenSize.x;
		}
		
		Vector2 screenZero = GetScreenZero();
		
		// Puts the canvas origin at the bottom-left corner of the camera view plus the alignment
		// offset, pushed distanceToCamera along the camera's forward axis, because Update parents
		// this transform to the camera.
		_transform.localPosition = new Vector3(screenZero.x + offset.x, screenZero.y + offset.y, distanceToCamera);
		_transform.localScale = new Vector3(ratio * size.x, ratio * size.y, 1);
		
		UpdateChildren();
	}
	
	public override void UpdateChildren ()
	{
		base.UpdateChildren();
		
		// Visits only direct children, skipping any rect that is inactive in the hierarchy or
		// disabled.
		int num = _transform.childCount;
		for (int i = 0; i < num; i++) {
			Gfx2DRect childrectComp = _transform.GetChild(i).GetComponent<Gfx2DRect>();
			if (childrectComp != null && childrectComp.gameObject.activeInHierarchy && childrectComp.enabled) {
				childrectComp.RefreshLayout();
			}
		}
	}
	
	public Vector2 ScreenToCanvas(Vector2 point)
	{
		Vector2 camPoint = ScreenToCamera(point);
		Vector2 posInCanvas = CameraToCanvas(camPoint);
		
		return posInCanvas;
	}
	
	public Vector2 CanvasToScreen(Vector2 point)
	{
		Vector2 camPoint = CanvasToCamera(point);
		Vector2 posOnScreen = CameraToScreen(camPoint);
		
		return posOnScreen;
	}
	
	/// <summary>
	/// Shifts canvas points by the alignment offset, then maps them linearly so that canvas
	/// 0..ScreenSize spans -camWidth..camWidth in camera units; CameraToCanvas applies the exact
	/// inverse.
	/// </summary>
	public Vector2 CanvasToCamera(Vector2 point)
	{
		Vector2 camPoint = Vector2.zero;
		
		float camHeight = theCamera.orthographicSize;
		float camWidth = theCamera.orthographicSize * theCamera.aspect;
		
		camPoint = point + GetScreenOffset();
		camPoint.x = camPoint.x * 2 * camWidth / ScreenSize.x - camWidth;
		camPoint.y = camPoint.y * 2 * camHeight / ScreenSize.y - camHeight;
		
		return camPoint;
	}
	
	public Vector2 CameraToCanvas(Vector2 point)
	{
		Vector2 canvasPoint = Vector2.zero;
		
		float camHeight = theCamera.orthographicSize;
		float camWidth = theCamera.orthographicSize * theCamera.aspect;
		
		canvasPoint.x = (point.x + camWidth) * ScreenSize.x/(2*camWidth);
		canvasPoint.y = (point.y + camHeight) * ScreenSize.y/(2*camHeight);
		
		return canvasPoint - GetScreenOffset();
	}
	
	public Vector2 CameraToScreen(Vector2 point)
	{
		Vector2 posOnScreen = Vector2.zero;
		
		float camHeight = theCamera.orthographicSize;
		float camWidth = theCamera.orthographicSize * theCamera.aspect;
		
		posOnScreen.x = (point.x + camWidth) * ScreenSizeInPixels.x/(2*camWidth);
		posOnScreen.y = (point.y + camHeight) * ScreenSizeInPixels.y/(2*camHeight);
		
		return posOnScreen;
	}
	
	/// <summary>
	/// Maps pixel coordinates linearly to camera units, so pixel (0,0) becomes (-camWidth,
	/// -camHeight), the bottom-left of the view.
	/// </summary>
	public Vector2 ScreenToCamera(Vector2 point)
	{
		Vector2 camPoint = Vector2.zero;
		
		float camHeight = theCamera.orthographicSize;
		float camWidth = theCamera.orthographicSize * theCamera.aspect;
		
		camPoint.x = point.x * 2 * camWidth / ScreenSizeInPixels.x - camWidth;
		camPoint.y = point.y * 2 * camHeight / ScreenSizeInPixels.y - camHeight;
		
		return camPoint;
	}
	
	/// <summary>
	/// Returns the extra room ScreenSize has beyond size, weighted by alignment, where 0 gives no
	/// shift and 1 the full gap. For example, size 1280x720, ScreenSize 1280x853.3 and alignment
	/// 0.5 give (0, 66.7).
	/// </summary>
	public Vector2 GetScreenOffset()
	{
		Vector2 offset = ScreenSize - size;
		offset.x *= m_alignment.x;
		offset.y *= m_alignment.y;
		return offset;
	}
	
	public Vector2 GetScreenZero()
	{
		Vector2 vec = new Vector2(-theCamera.orthographicSize * theCamera.aspect, -theCamera.orthographicSize);
		return vec;
	}

	public override void UpdateFromElement ()
	{
		base.UpdateFromElement();
		
		OnResize();
	}
	public override void UpdateFromTransform ()
	{
		base.UpdateFromTransform();
		OnResize();
	}
	
	/// <summary>
	/// An orthographic size of half the canvas height makes the camera view exactly size.y world
	/// units tall before OnResize rebuilds the transform.
	/// </summary>
	public override void RefreshLayout (bool bUpdateMeshes=true)
	{
		theCamera.orthographicSize = size.y * 0.5f;
		OnResize();
	}

	void Update()
	{
		// Re-parents the canvas to the camera every frame, so the local position and scale from
		// OnResize stay in camera space.
		if (_transform.parent != theCamera.transform) {
			_transform.SetParent(theCamera.transform);
		}

		if (screenWidth != m_oldScreenResolution.x || screenHeight != m_oldScreenResolution.y)
			OnResize();
		
		if (!Gfx2DElement.EqualsV2(m_alignment, m_oldAlignment)) {
			m_oldAlignment = m_alignment;
			OnResize();
		}
	}
}
