using UnityEngine;

[RequireComponent(typeof(Gfx2DRect))]
/// <summary>
/// Resize the RectTransform to fit a specified aspect ratio.
/// </summary>
[ExecuteInEditMode]
public class Gfx2DAspectRatioFilter : Gfx2DComponent, IGfx2DLayoutComponent
{
	public enum ModeEnum
	{
		/// <summary>
		/// Adjusts the height of the RectTransform to fit the aspect ratio given the current width.
		/// </summary>
		freeWidth = 0,

		/// <summary>
		/// Adjusts the width of the RectTransform to fit the aspect ratio given the current height.
		/// </summary>
		freeHeight,
		
		/// <summary>
		/// Adjusts the width or height of the RectTransform to fit the aspect ratio given a reference dimension.
		/// </summary>
		referenceWidth,
		referenceHeight,
		fitInParent,
		envelopeParent,
		fitToScreen
	}

	public ModeEnum mode;
	
	public float aspectRatio;
	
	public float referenceDimension;
	
	/// <summary>
	/// Sets the size to match that given by the attached Renderer component.
	/// </summary>
	public bool useNativeSize = false;

	[Tooltip("For fitting inside or enveloping the parent, the alignment specifies how the alignment to the parent should be made: (0, 0) = bottom-left, (1, 1) = top-right")]
	public Vector2 alignment = new Vector2 (0.5f, 0.5f);
	public bool preferScreenSize = true;
	
#if UNITY_EDITOR
	void OnValidate ()
	{		
		UpdateSize();
		UpdatePosition();
	}
#endif
	
	public void UpdateSize()
	{
		Gfx2DRect rectComp = GetComponent<Gfx2DRect>();
		Vector2 currentSize;
		
		if (useNativeSize) {
			currentSize = rectComp.GetNativeSize();
			aspectRatio = currentSize.x / currentSize.y;
		} else {
			currentSize = Vector2.one;
		}
		
		switch (mode) {
			case ModeEnum.freeWidth:
				referenceDimension = rectComp.size.x;
				rectComp.size = new Vector2(referenceDimension, referenceDimension / aspectRatio);
				break;
			case ModeEnum.freeHeight:
				referenceDimension = rectComp.size.y;
				rectComp.size = new Vector2(aspectRatio * referenceDimension, referenceDimension);
				break;
			case ModeEnum.referenceHeight:
				if (useNativeSize) {
					referenceDimension = currentSize.y;
				}
				rectComp.size = new Vector2(aspectRatio * referenceDimension, referenceDimension);
				break;
			case ModeEnum.referenceWidth:
				if (useNativeSize) {
					referenceDimension = currentSize.x;
				}
				rectComp.size = new Vector2(referenceDimension, referenceDimension / aspectRatio);
				break;
			case ModeEnum.envelopeParent:
				Gfx2DRect parent = rectComp.parentRect;				
				Vector2 size = Vector2.one;
				size = parent.size;

				Gfx2DMesh mesh = GetComponent<Gfx2DMesh>();
				float pa = mesh != null ? mesh.GetAspectRatio() : aspectRatio;
			
				if (Mathf.Abs(size.x) < 0.001f || Mathf.Abs(size.y) < 0.001f) {
					currentSize = Vector2.zero;
				} else {
					float parentAspect = size.x / size.y;
					if (parentAspect > pa) {
						size.y = size.x / pa;		// height
					} else {
						size.x = size.y * pa;		// width
					}
					rectComp.size = size;
				}
				break;
			case ModeEnum.fitInParent:
				Gfx2DRect parent2 = rectComp.parentRect;
				Vector2 size2 = Vector2.one;

				if (parent2 == null) {
					size2 = preferScreenSize ? rectComp.canvas.ScreenSize : rectComp.canvas.size;
				} else {
					size2 = parent2.size;
				}
				
				if (Mathf.Abs(size2.x) < 0.001f || Mathf.Abs(size2.y) < 0.001f) {
					currentSize = Vector2.zero;
				} else {
					float parentAspect2 = size2.x / size2.y;
					if (parentAspect2 < aspectRatio) {
						size2.y = size2.x / aspectRatio;		// height
					} else if (parentAspect2 > aspectRatio) {
						size2.x = size2.y * aspectRatio;		// width
					}
					rectComp.size = size2;
				}
				
				break;

			case ModeEnum.fitToScreen:
				if (rectComp.canvas != null) {
					Vector2 targetSize = rectComp.canvas.ScreenSize;
					Vector2 s1 = Rect2D.parentRect == null ? Vector2.one : Rect2D.parentRect.GetVirtualScale();
					Vector2 s2 = Vector2.Scale(targetSize, s1);
					rectComp.size = s2;
				}
				break;
		}
	}

	public void UpdatePosition()
	{
		Gfx2DRect viewRect = GetComponent<Gfx2DRect>();

		switch (mode) {
			case ModeEnum.fitInParent:
				
				Gfx2DRect parent = viewRect.parentRect;
				if (parent == null) {
					break;
				}
				Vector2 size = parent.size - viewRect.size;
				Rect parentRect = parent.GetRect();

				float xpos = parentRect.xMin + size.x * alignment.x + viewRect.size.x * viewRect.pivot.x;
				float ypos = parentRect.yMin + size.y * alignment.y + viewRect.size.y * viewRect.pivot.y;

				size.Set(xpos, ypos);
				viewRect.position = size;
				
				break;
				
			case ModeEnum.envelopeParent:
				
				Gfx2DRect parent2 = viewRect.parentRect;
				Vector2 size2 = parent2.size - viewRect.size;
				Rect parentRect2 = parent2.GetRect();

				float xpos2 = parentRect2.xMin + size2.x * alignment.x + viewRect.size.x * viewRect.pivot.x;
				float ypos2 = parentRect2.yMin + size2.y * alignment.y + viewRect.size.y * viewRect.pivot.y;

				size2.Set(xpos2, ypos2);
				viewRect.position = size2;
				
				break;

			case ModeEnum.fitToScreen:
				if (viewRect.canvas == null) {
					return;
				}
				Vector2 targetPosOnScreen = viewRect.canvas.ScreenToCanvas(Vector2.zero);
				if (Rect2D.parentRect == null) {
					viewRect.position = targetPosOnScreen;
				} else {
					Vector2 offsetFromParentToTarget = Rect2D.parentRect.position - targetPosOnScreen;
					viewRect.position = Rect2D.parentRect.position - Vector2.Scale(offsetFromParentToTarget, Rect2D.parentRect.GetVirtualScale());
				}
				break;
		}
	}
	
	public  bool HasVariableSize() { return true; }           // RectTransform dimenions can be changed simply by changing rectangle attributes
	public virtual bool	IsUpdatingChildren() { return false; }   // This class doesn't update children
}
