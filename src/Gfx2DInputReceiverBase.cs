/*
 * Base for input receivers: each registers with the manager while enabled, hit-tests through its
 * Gfx2DRect, and by default takes no event types. Its OnReceiveInput returns false, which makes
 * the manager's dispatch loop stop at it.
 */
using UnityEngine;

[RequireComponent (typeof (Gfx2DRect))]
public class Gfx2DInputReceiverBase : Gfx2DComponent {

	/// <summary>
	/// Channel ids at or above this value are not delivered; the default of 1 admits only channel
	/// 0.
	/// </summary>
	[TooltipAttribute("Controls how many simultaneous touches are allowed. Increase this to support multi touch.")]
	public int		maxTouchesAllowed = 1;
	
	Gfx2DInputSniffer[] m_inputSniffers;

	public Gfx2DInputSniffer[] sniffers {
		get { return m_inputSniffers;	}
	}
	
	/// <summary>
	/// World z of the rect's transform; the manager sorts receivers by ascending value.
	/// </summary>
	public float zOrder {
		get { return Rect2D._transform.position.z; }
	}
	
	protected virtual void OnEnable()
	{
		// Sniffers are collected once per enable, so ones added later are seen only after a
		// re-enable.
		m_inputSniffers = GetComponentsInChildren<Gfx2DInputSniffer>();
		Gfx2DInputManager.RegisterInputReceiver(this);		
	}
	
	protected virtual void OnDisable()
	{
		Gfx2DInputManager.UnregisterInputReceiver(this);
	}

	public virtual bool OnReceiveInput( Gfx2DInputManager.InputChannel inputChannel, Vector2 canvasPosition, Gfx2DInputTypeEnum inputType )
	{
		return false;
	}	

	public virtual bool RegisteredForEvent( Gfx2DInputTypeEnum inputType )
	{
		return false;
	}	
	
	public bool IsPointInRect(Vector2 point)
	{		
		Gfx2DRect	rect = Rect2D;
		return rect.IsCanvasPointInRect(point);
	}
	
	public virtual bool IsDragValid()
	{
		return false;
	}
}
