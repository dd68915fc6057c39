/*
 * Polls mouse buttons or touches on every FixedUpdate and runs each of up to four input channels
 * through a small state machine: off, down, pressed, up, then off again, with invalid ignoring the
 * channel until release. Each channel's state is turned into typed events and dispatched to the
 * registered receivers under the pointer in zOrder order, or only to a captor while one is active.
 * In each step, up events are sent first, each followed by endDrag or click, and then down,
 * beginDrag, drag and longPress for the remaining channels. A down remembers its receiver so that
 * the matching up goes there. Awake keeps one static instance, the static capture and registration
 * calls do nothing until it exists, and Suspend counts nested calls and blocks all dispatch while
 * the count is positive.
 */
using UnityEngine;
using System.Collections.Generic;

public class Gfx2DInputManager : MonoBehaviour
{	

	private Gfx2DCanvas m_canvasImpl = null;
	/// <summary>
	/// Finds the first Gfx2DCanvas in the scene on first use and caches it; if none exists it stays
	/// null, the search repeats on every access, and ScreenPointToCanvas yields Vector2.zero.
	/// </summary>
	public Gfx2DCanvas canvas
	{
		get {
			if( m_canvasImpl == null )
			{
				m_canvasImpl = GameObject.FindObjectOfType(typeof(Gfx2DCanvas)) as Gfx2DCanvas;
			}
			return m_canvasImpl;
		}
	}

	public Gfx2DMesh_Text debugText;
	/// <summary>
	/// Nesting counter for Suspend; dispatch is blocked while it is above zero.
	/// </summary>
	private int suspendCount = 0;

	/// <summary>
	/// Fixes the channel array size: mouse buttons 0–2 use channels 0–2, and touches with fingerId
	/// 4 or higher are dropped.
	/// </summary>
	static int s_maxInputChannels = 4;

	/// <summary>
	/// Per-channel state: down lasts one step after the press, pressed covers the later held steps,
	/// up lasts one step after the release, and invalid is ignored until the button is released.
	/// </summary>
	public enum InputStatus 
	{
		off, 
		down,
		pressed,
		up,
		invalid,
	}

	public class InputChannel
	{	  
		/// <summary>
		/// Per-step movement at or below this, on a pressed channel whose longPress did not just
		/// change, makes GetCurrentInput and GetCurrentInputCount treat the channel as idle.
		/// </summary>
		public static float s_moveTreshold = 1.0f;
		public int id = 0;
		InputStatus m_statusImpl;
		public InputStatus status
		{
			set { m_statusImpl = value;}
			get { return m_statusImpl;}
		}
		public Vector2 position;
		public Vector2 lastPosition;
		public float 	startTime;
		public Vector2 startPosition;
		public bool hasMoved;
		public bool hasMovedPrior;
		public bool longPress;
		public bool longPressPrior;
		public int userData;
		/// <summary>
		/// Set by DispatchEvent on a down event so the matching up can be routed to the same
		/// receiver; CopyValues leaves it alone.
		/// </summary>
		public Gfx2DInputReceiverBase receiverUsedForDownEvent;
		
		
		public Vector2 delta
		{
			get { return position - lastPosition;}
		}
		
		public Vector2 deltaStart
		{
			get { return position - startPosition;}	
		}
		
		public float duration
		{
			get { return Time.time - startTime; }
		}		
		
		public bool IsValid 
		{
			get { return status != InputStatus.invalid; }
		}
		
		/// <summary>
		/// Copies every field except receiverUsedForDownEvent.
		/// </summary>
		public void CopyValues(InputChannel other)
		{
			id = other.id;
			m_statusImpl = other.m_statusImpl;
			position = other.position;
			lastPosition = other.lastPosition;
			startTime = other.startTime;
			startPosition = other.startPosition;
			hasMoved = other.hasMoved;
			hasMovedPrior = other.hasMovedPrior;
			longPress = other.longPress;
			longPressPrior = other.longPressPrior;
			userData = other.userData;
		}
		
		public void Invalidate()
		{
			status = InputStatus.invalid;
		}		
		/// <summary>
		/// Example with dragTreshold 5: a press at (10,10) gives down with all three positions
		/// equal; still held at (12,10) it becomes pressed with position equal to lastPosition and
		/// no drag check; at (20,10) the distance from start is 10, so hasMoved turns true while
		/// hasMovedPrior is false, which GetInputType reports as beginDrag.
		/// </summary>
		public void OnInput(bool bDown, Vector2 newPos)
		{		
			// An invalid channel ignores held input and goes straight to off on release, skipping
			// up, so no up, click or endDrag is sent for it.
			if( status == InputStatus.invalid)
			{
				if(bDown == false)
					status = InputStatus.off;
				return;
			}
			
			if(bDown)
			{
				switch(status)
				{
				case InputStatus.off:
				case InputStatus.up:
					status = InputStatus.down;
					startPosition = position = lastPosition = newPos;
					startTime = Time.time;
					hasMoved = false;
					longPress = false;

					hasMovedPrior = false;
					longPressPrior = false;
					break;
				case InputStatus.down:
						status = InputStatus.pressed;
						position = lastPosition = newPos;
						break;
				case InputStatus.pressed:
						lastPosition = position;
						position = newPos;		
						// The prior flags keep the previous step's value so GetInputType can tell
						// the single step on which hasMoved or longPress flips.
						hasMovedPrior = hasMoved;
						if( Vector2.Distance(position, startPosition) > Gfx2DInputManager.Instance.dragTreshold )
						{
							hasMoved = true;
						}
						
						longPressPrior = longPress;
						// A long press is only recognised while the pointer has not moved; once
						// set, it and hasMoved stay set until the next press resets them.
						if( hasMoved == false && Time.time - startTime >= Gfx2DInputManager.Instance.longPressTime )
						{
							longPress = true;
						}
						break;
				
				}
			}
			else 
			{
				// A release moves down or pressed to up and records the final position; the next
				// unheld step returns up to off, and an unheld off channel stays off.
				switch(status)
				{
				case InputStatus.down:
				case InputStatus.pressed:
						status = InputStatus.up;
						position = newPos;
						break;
				case InputStatus.up:
						status = InputStatus.off;
						break;
				}
			}			
		}		
	}
	private static Gfx2DInputManager ms_instance = null;
	
	private Gfx2DInputReceiverBase m_inputCaptor = null;
	private MonoBehaviour m_captureSource = null;
	
	private bool m_bSuspended = false;
	

	/// <summary>
	/// Slots are created lazily by SetInput, so a null entry is a channel that has never had input.
	/// </summary>
	InputChannel[] m_inputChannels = new InputChannel[s_maxInputChannels];
	
	private List<Gfx2DInputReceiverBase> m_receiverList = new List<Gfx2DInputReceiverBase>();
	
	// timing parameters
	public float longPressTime = 0.3f;
	/// <summary>
	/// Canvas distance from the start position beyond which a pressed channel counts as moved;
	/// OnInput reads it through Instance.
	/// </summary>
	public float dragTreshold = 5.0f;
	
	
	internal void DisableInput()
	{
		Suspend(true);
	}

	internal void EnableInput()
	{
		Suspend(false);
	}
	
	static public Gfx2DInputManager Instance
	{
		get {
			return ms_instance;
		}
	}
	
	/// <summary>
	/// The first instance wins; any later one destroys only this component, not its GameObject.
	/// </summary>
	void Awake()
	{
		if(ms_instance != null)
		{
			DestroyImmediate(this);
			return;
		}
		
		ms_instance = this;
	}
	
	void OnDisable()
	{
		Util.DumpParentChain( gameObject, "InputManager.OnDisable" );
	}
	
	/// <summary>
	/// Takes effect only while no capture source is stored, so a captor set without a source can be
	/// replaced by any later call, but one set with a source cannot.
	/// </summary>
	public static void CaptureInput(Gfx2DInputReceiverBase receiver, MonoBehaviour captureSource = null)
	{
		if( (bool) ms_instance && ms_instance.m_captureSource == null )
		{
			ms_instance.m_inputCaptor = receiver;
			ms_instance.m_captureSource = captureSource;
		}
	}
	
	public static void ReleaseInput()
	{
		if( (bool) ms_instance )
		{
			ms_instance.m_inputCaptor = null;
			ms_instance.m_captureSource = null;
		}
	}
	
	/// <summary>
	/// Clears the capture only when the receiver matches and either the source matches or none was
	/// stored.
	/// </summary>
	public static void ReleaseInput(Gfx2DInputReceiverBase receiver, MonoBehaviour captureSource = null)
	{
		if( (bool) ms_instance && ms_instance.m_inputCaptor == receiver )
		{
			if( ms_instance.m_captureSource == captureSource || ms_instance.m_captureSource == null )
			{
				ms_instance.m_inputCaptor = null;
				ms_instance.m_captureSource = null;
			}
		}
	}
	
	public static void RegisterInputReceiver(Gfx2DInputReceiverBase receiver)
	{
		// A receiver already present, compared by reference, is not added again.
		if( ms_instance == null || receiver == null || ms_instance.m_receiverList.Find( x => (System.Object.ReferenceEquals(receiver, x))) != null)
			return;
		
		ms_instance.m_receiverList.Add(receiver);
	}
	
	public static void UnregisterInputReceiver(Gfx2DInputReceiverBase receiver)
	{
		if( ms_instance == null || receiver == null )
			return;
		
		ms_instance.m_receiverList.Remove(receiver);
	}
	 
	
	/// <summary>
	/// Counts non-off channels in slot order but skips idle pressed ones, with the same rule as
	/// GetCurrentInputCount, so idx runs from 0 to that count minus one and returns null beyond.
	/// </summary>
	public InputChannel GetCurrentInput(int idx)
	{
		int j = 0;
		for(int i = 0; i < s_maxInputChannels; ++i)
		{			
			if(m_inputChannels[i] != null && m_inputChannels[i].status != InputStatus.off)
			{
				if(m_inputChannels[i].status == InputStatus.pressed && 
					(m_inputChannels[i].delta.magnitude <= InputChannel.s_moveTreshold && m_inputChannels[i].longPress == m_inputChannels[i].longPressPrior) )
				{
					continue;
				}
				if(j == idx)
				{
					return m_inputChannels[i];
				}else
				{
					++j;
				}
			}
		}
		
		return null;
		
	}
	
	public int GetCurrentInputCount()
	{
		int j = 0;
		for(int i = 0; i < s_maxInputChannels; ++i)
		{			
			if(m_inputChannels[i] != null && 
				m_inputChannels[i].status != InputStatus.off )
			{
				if(m_inputChannels[i].status == InputStatus.pressed && 
					(m_inputChannels[i].delta.magnitude <= InputChannel.s_moveTreshold && m_inputChannels[i].longPress == m_inputChannels[i].longPressPrior) )
				{
					continue;
				}
							
				++j;
			}
		}
		
		return j;
	}
	
	
	/// <summary>
	/// Uses the same slot order as GetCurrentInput but has no idle filter, so up and invalid
	/// channels are counted too.
	/// </summary>
	public InputChannel GetActiveInput(int idx = 0)
	{
		int j = 0;
		for(int i = 0; i < s_maxInputChannels; ++i)
		{			
			if(m_inputChannels[i] != null && m_inputChannels[i].status != InputStatus.off)
			{				
				if(j == idx)
				{
					return m_inputChannels[i];
				}else
				{
					++j;
				}
			}
		}		
		return null;
	}
	
	public int GetActiveInputCount()
	{
		int j = 0;
		for(int i = 0; i < s_maxInputChannels; ++i)
		{			
			if(m_inputChannels[i] != null 
				&& m_inputChannels[i].status != InputStatus.off )
			{							
				++j;
			}
		}		
		return j;
	}	
	
	/// <summary>
	/// id is the slot index: the mouse button or touch fingerId.
	/// </summary>
	public InputChannel GetActiveInputChannel(int id)
	{
		if(id >= 0 && id < m_inputChannels.Length && m_inputChannels[id] != null && m_inputChannels[id].status != InputStatus.off)
		{
			return m_inputChannels[id];
		}else
		{
			return null;
		}
	}
	
	/// <summary>
	/// id must be below s_maxInputChannels; UpdateMultiTouch filters larger fingerIds before
	/// calling this.
	/// </summary>
	void	SetInput(int id, bool bDown, Vector2 pos)
	{
		if(m_inputChannels[id] == null)
		{
			m_inputChannels[id] = new InputChannel();
			m_inputChannels[id].id = id;
		}
		
		m_inputChannels[id].OnInput(bDown, pos);
	}	
	
	/// <summary>
	/// All three buttons share the cursor position and each drives its own channel.
	/// </summary>
	void UpdateMouse()
	{
		for(int i = 0; i < 3; ++i)
		{
			SetInput(i, Input.GetMouseButton(i), ScreenPointToCanvas(Input.mousePosition));
		}
	}	
	
	Vector2 ScreenPointToCanvas( Vector2 point )
	{
		return canvas == null ? Vector2.zero : canvas.ScreenToCanvas( point );
	}	
	
	public void InvalidateTap( InputChannel inputChannel )
	{
		inputChannel.hasMoved = true;
	}
	
	void UpdateMultiTouch()
	{
		// Bitmask of fingerIds reported this step; for example, fingers 0 and 2 give 0b101.
		int flag = 0;
		foreach (Touch touch in Input.touches) 
		{
			if( touch.fingerId >= s_maxInputChannels )
				continue;
			
			SetInput( touch.fingerId, ( touch.phase == TouchPhase.Canceled || touch.phase == TouchPhase.Ended ) == false, ScreenPointToCanvas( touch.position ) );	
			
			m_inputChannels[touch.fingerId].userData = touch.fingerId;
            flag |= 1 << touch.fingerId;
		}
		
		// since touch info can be lost we need to release those invalid touches:
		for( int i = 0; i < s_maxInputChannels; ++i)
		{
			// Channels missing from Input.touches are moved to up and then off directly, without
			// OnInput; an invalid channel missing from it is left unchanged.
			if(m_inputChannels[i] != null && (flag & 1 << i) == 0)
			{
				if( m_inputChannels[i].status == InputStatus.down || m_inputChannels[i].status == InputStatus.pressed )
				{
					m_inputChannels[i].status = InputStatus.up;
				}else if(m_inputChannels[i].status == InputStatus.up)
				{
					m_inputChannels[i].status = InputStatus.off;
				}
			}
		}		
	}
	
		
	/// <summary>
	/// When every non-off channel is an idle pressed one, FixedUpdate dispatches nothing for that
	/// step.
	/// </summary>
	bool HasInputEvents()
	{
		return GetCurrentInputCount() > 0;
	}
			
	
	/// <summary>
	/// For pressed channels the order is beginDrag on the step hasMoved flips, then drag while
	/// moved with a nonzero delta, then longPress on the step it flips; anything else gives none.
	/// </summary>
	Gfx2DInputTypeEnum GetInputType(InputChannel inputChannel)
	{		
		switch(inputChannel.status)
		{
		case InputStatus.off: return Gfx2DInputTypeEnum.none;
		case InputStatus.down: return Gfx2DInputTypeEnum.down;
		case InputStatus.up: return Gfx2DInputTypeEnum.up;
		case InputStatus.invalid: return Gfx2DInputTypeEnum.none;
		default:
			// check for state change...
			if(inputChannel.hasMoved != inputChannel.hasMovedPrior)
				return Gfx2DInputTypeEnum.beginDrag;
			
			if(inputChannel.hasMoved)
			{
				if(inputChannel.delta.magnitude > 0.0001f)
					return Gfx2DInputTypeEnum.drag;
			}
			
			if(inputChannel.longPress != inputChannel.longPressPrior)
				return Gfx2DInputTypeEnum.longPress;
		break;
		
		}
		return Gfx2DInputTypeEnum.none;
	}	
	
	/// <summary>
	/// Builds a new list on each call: hit-tested receivers registered for the type, sorted by
	/// ascending zOrder; an inactive captor falls back to hit testing.
	/// </summary>
	List<Gfx2DInputReceiverBase> GetReceiverList(InputChannel inputChannel, Gfx2DInputTypeEnum inputType)
	{
		List<Gfx2DInputReceiverBase> receiverEnabledList = new List<Gfx2DInputReceiverBase>();
				
		// check if there is one input captor active, than use it exclusively
		if(m_inputCaptor == null || !m_inputCaptor.gameObject.activeInHierarchy)
		{
			foreach(Gfx2DInputReceiverBase obj in m_receiverList)
			{
				if( obj.IsPointInRect(inputChannel.position) && obj.RegisteredForEvent(inputType) )
				{
					receiverEnabledList.Add(obj);
				}
			}
			
			receiverEnabledList.Sort(
				(x,y)=>{
					return x.zOrder.CompareTo(y.zOrder);
				});			

		}else
		{
			receiverEnabledList.Add(m_inputCaptor);
		}
		return receiverEnabledList;
	}

	/// <summary>
	/// Looks at the first non-off channel only and returns index 0 of the list, which is the captor
	/// while one is active.
	/// </summary>
	public Gfx2DInputReceiverBase GetReceiverFromPointer( Gfx2DInputTypeEnum inputType )
	{
		InputChannel inputChannel = GetActiveInput(0);
		if( inputChannel == null )
		{
			return null;
		}

		List<Gfx2DInputReceiverBase> receiverList = GetReceiverList(inputChannel, inputType);
		if(receiverList.Count == 0)
		{
			return null;
		}
		return receiverList[0];
	}

	/// <summary>
	/// Sniffers see every event the receiver was given, whether or not it passed the input on.
	/// </summary>
	public void NotifySniffers(Gfx2DInputReceiverBase receiver, InputChannel inputChannel, Vector2 canvasPosition, Gfx2DInputTypeEnum inputType)
	{	
		if( receiver == null )
			return;
		
		Gfx2DInputSniffer[] sniffers = receiver.sniffers;
		if( sniffers == null )
			return;
		
		for(int j = 0; j < sniffers.Length; ++j )
		{
			sniffers[j].OnReceiveInput(inputChannel, canvasPosition, inputType );
		}
	}
	
	/// <summary>
	/// The walk goes on to the next receiver only while OnReceiveInput returns true. For example,
	/// if A returns true, B returns false and C follows, A and B get the event, C does not, and B
	/// is returned. A preferred receiver is returned even when it is inactive or its touch limit
	/// stops delivery.
	/// </summary>
	Gfx2DInputReceiverBase DispatchEvent(Gfx2DInputTypeEnum inputType, InputChannel inputChannel, Gfx2DInputReceiverBase preferredReceiver = null)
	{
		// While suspended nothing is sent and null is returned, so FixedUpdate's click or endDrag
		// takes the non-preferred path and is blocked as well.
		if(m_bSuspended)
			return null;
			
		if(preferredReceiver != null )
		{
			// if input is captured, only send it to the input captor:
			if(preferredReceiver.gameObject.activeInHierarchy && preferredReceiver.maxTouchesAllowed > inputChannel.id)
			{
				preferredReceiver.OnReceiveInput(inputChannel, inputChannel.position, inputType);
				NotifySniffers(preferredReceiver, inputChannel, inputChannel.position, inputType);				
			}
			return preferredReceiver;
		}

		Gfx2DInputReceiverBase firstReceiverOnTop = null;
		List<Gfx2DInputReceiverBase> receiverList = GetReceiverList(inputChannel, inputType);

		for(int i = 0; i < receiverList.Count; ++i)
		{
			if (receiverList[i].gameObject.activeInHierarchy == false )
			{
				continue;
			}

			// remember receiver on top:
			firstReceiverOnTop = receiverList[i];

            // some simple checks whether we should really process the input (e.g. if a limited number of touches is allowed):
            if (inputChannel.id >= receiverList[i].maxTouchesAllowed )
            {
                break;
            }

			// send message to receiver:
			bool bReceiverConsumedInput = receiverList[i].OnReceiveInput(inputChannel, inputChannel.position, inputType);

			// forward processed to sniffers
			NotifySniffers(receiverList[i], inputChannel, inputChannel.position, inputType);
			
			if( bReceiverConsumedInput == false)
			{
				break;	
			}
		}		
		
		// for down events we need to remember the preferences of the receiver, so that the mouse up event can be dispatched to the same receiver	
		if(inputType == Gfx2DInputTypeEnum.down)
		{
			// Stays null when nothing was hit, so the matching up then falls back to hit testing
			// at the release position.
			inputChannel.receiverUsedForDownEvent = firstReceiverOnTop;
		}
		
		return firstReceiverOnTop;
	}
	
	
	// hint for developers: dont just send a MakeEager to Gfx2DInput because the input might be faster than the
	// update of a mono behavior. So a release might be lost.
	// therefore we use this function to mark inputs as invalid, so they wont be dispatched anymore.
	public void InvalidateInput(InputChannel inputChannel)
	{
		inputChannel.Invalidate();
	}

	public bool isSuspended 
	{
		get { 
			return m_bSuspended; }	
	}

	/// <summary>
	/// For example, two Suspend(true) calls and one Suspend(false) leave the count at 1, so input
	/// stays suspended; a count below zero counts as not suspended.
	/// </summary>
	public void Suspend( bool bSupended )
	{
		if(bSupended)
		{
			++suspendCount;
		}else
		{
			--suspendCount;
		}

		if( suspendCount <= 0 )
		{
			m_bSuspended = false;
		} else
		{
			m_bSuspended = true;
		}
	}

    /// <summary>
    /// Touch polling takes precedence whenever touch is supported, and the mouse is read only
    /// otherwise.
    /// </summary>
    void FixedUpdate()
	{	
		if(Input.touchSupported)
		{
			UpdateMultiTouch();
		}else if( Input.mousePresent)
		{
			UpdateMouse();
		}
		
		if(HasInputEvents())
		{
			// send all up messages first, this is required to allow down and 
			// up messages in the same frame..		
			for(int i = 0; i < s_maxInputChannels; ++i)
			{
				// The first pass handles only channels in up so that a press and release within
				// the same step still produce both events.
				if(m_inputChannels[i] != null && m_inputChannels[i].status == InputStatus.up)
				{
					// deliver message to the very same receiver which handled the down event of the finger first
					// otherwise, when sliding a finger from one object to another, the previous 
					// object wont get an up event, but only the current one..					
					Gfx2DInputReceiverBase receiver = DispatchEvent(Gfx2DInputTypeEnum.up, m_inputChannels[i], m_inputChannels[i].receiverUsedForDownEvent);					
					// With no receiver for the down, the up goes to the receiver under the finger.
					// Every release is followed by exactly one of endDrag or click, sent to the
					// same receiver the up reached.
					if(m_inputChannels[i].hasMoved)
					{
						// hasMoved, which InvalidateTap also sets, decides between endDrag and
						// click.
						DispatchEvent(Gfx2DInputTypeEnum.endDrag, m_inputChannels[i], receiver);
					}else
					{
						DispatchEvent(Gfx2DInputTypeEnum.click, m_inputChannels[i], receiver);
					}
				
					
				}
			}			

			// process the remaining inputs
			for(int i = 0; i < s_maxInputChannels; ++i)
			{
				// Up channels were handled in the first pass, and invalid ones map to none in
				// GetInputType, so neither is dispatched again here.
				if(m_inputChannels[i] != null && m_inputChannels[i].status != InputStatus.off && m_inputChannels[i].status != InputStatus.up)
				{
					Gfx2DInputTypeEnum inputType = GetInputType(m_inputChannels[i]);
					if(inputType != Gfx2DInputTypeEnum.none)
					{
						DispatchEvent(inputType, m_inputChannels[i]);
					}
				}
			}
		}
	}	
}
