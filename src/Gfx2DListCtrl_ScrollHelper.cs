using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif

public class Gfx2DListCtrl_ScrollHelper : Gfx2DInputSniffer
{
	private Gfx2DListCtrl m_list;
	public Gfx2DListCtrl list
	{
		get{
			if(m_list == null){
				m_list = GetComponent<Gfx2DListCtrl>();
			}

			return m_list;
		}
	}

	public int scrollItems = 1;
	public float scrollTime = 0.5f;
	public AnimationCurve scrollCurve;
	public AnimationCurve adjustCurve;

	public float startOffset;

	//animation
	private float aniTime;
	private float endPosition;
	private float startPosition;

	//Arrows
	public bool hideArrowButtons;
	public bool updateArrowButtonText;
	public Gfx2DButtonFast leftArrowButton;
	public Gfx2DMesh_Text leftArrowButtonText;
	public Gfx2DButtonFast rightArrowButton;
	public Gfx2DMesh_Text rightArrowButtonText;

	private int lastButtonId = -1;

	//drag speed (other way to do this is to calculate drag speed by prevPos-curPos/Time)
	private int m_deltaCnt;
	private float[] deltaArr;
	private float lastScrollPos;

	protected void Awake()
	{
		list.updateLayoutDelegate = OnUpdateLayout;
	}

	public void ResetLastButton()
	{
		lastButtonId = -1;
	}

	public void OnUpdateLayout(){
		UpdateButtons (-1);
	}

	private void UpdateButtons(float pos)
	{
		float maxScroll = list.GetMaxScroll ();
		if (maxScroll <= 0) 
		{
			if (hideArrowButtons) {
				rightArrowButton.gameObject.SetActive (false);
				leftArrowButton.gameObject.SetActive (false);
			} else {
				rightArrowButton.SetInteractive (false, false);
				leftArrowButton.SetInteractive (false, false);
			}
		} 
		else 
		{
			if (pos < 0) {
				pos = list.GetScrollPos ();
			}
			bool canLeft = (int)pos > (int)list.GetMinScroll ();
			bool canRight = (int)pos < (int)maxScroll;
			if (!hideArrowButtons) {
				leftArrowButton.SetInteractive (canLeft, canLeft);
				rightArrowButton.SetInteractive (canRight, canRight);
			} else {
				leftArrowButton.gameObject.SetActive (canLeft);
				rightArrowButton.gameObject.SetActive (canRight);
			}
		}

		UpdateButtonText ();

		if (updateArrowButtonText) {
			int firstItemIndex = list.GetFirstVisibleItem(horizontal: true);
			int lastItemIndex = (list.itemList.Count - lastButtonId - scrollItems);
			bool canLeft = firstItemIndex > 0;
			bool canRight = lastItemIndex > 0;
			if (!hideArrowButtons) {
				leftArrowButton.SetInteractive (canLeft, canLeft);
				rightArrowButton.SetInteractive (canRight, canRight);
			} else {
				leftArrowButton.gameObject.SetActive (canLeft);
				rightArrowButton.gameObject.SetActive (canRight);
			}
		}
	}

	//animations
	private void Update()
	{
		if (aniTime + scrollTime > Time.time) 
		{
			float percentage = (Time.time - aniTime) / scrollTime;

			float realPos = Mathf.Lerp (startPosition, endPosition, scrollCurve.Evaluate (percentage));
			SetPosition (realPos);

			//when dragging, endPostion+= pos.change
			float curPos = list.GetScrollPos ();
			float moved = curPos - realPos;
			startPosition += moved;
			endPosition += moved;
		} 
		else 
		{
			SetPosition(endPosition);
			UpdateButtons(endPosition);
			enabled = false;
		}
	}

	public void SetPosition(float pos){
		list.SetScrollPos (pos);
		UpdateButtons (pos);
	}

	private float GetCurrentOffset()
	{
		return list.GetScrollPos();
	}

	private float GetItemSize()
	{
		Gfx2DListItem item = list.GetReferenceItem();
		Vector2 size = item != null ? item.Rect2D.size : Vector2.one;
		return list.horizontalScroll == Gfx2DListCtrl.ScrollMode.on ? size.x : size.y;
	}

	private void StartAnimation()
	{
		enabled = true;
		aniTime = Time.time;
		startPosition = list.GetScrollPos();
	}

	/// <summary>
	/// Adjust list pos to let content fit mask. This might be helpful when list is not showing even contents.
	/// </summary>
	/// <param name="position"></param>
	/// <returns></returns>
	private float GetStopPosition(float position)
	{
		float maxScroll = list.GetMaxScroll();

		return Mathf.Clamp(position, list.GetMinScroll(), maxScroll);
	}

	public void ScrollDown()
	{
		if (enabled) 
			return;
		
		StartAnimation ();
		int firstIndex = list.GetFirstVisibleItem (true);
		int nextIndex = firstIndex + scrollItems;
		//if index < 0 or >= item count, GetItemOffset will return 0, then endPos will return to startOffset + startPosition
		nextIndex = Mathf.Clamp(nextIndex, 0, list.GetListItemCount());

		endPosition = GetStopPosition(startPosition + list.GetItemScrollOffset(nextIndex));
		if (endPosition < list.GetMaxScroll() - startOffset) 
		{
			endPosition -= startOffset;
			endPosition = Mathf.Max (0, endPosition);
		}
	}

	public void ScrollUp()
	{
		if (enabled) 
			return;

		StartAnimation ();
		int firstIndex = list.GetFirstVisibleItem (true);
		int previousIndex = firstIndex - scrollItems;
		//if index < 0 or >= item count, GetItemOffset will return 0, then endPos will return to initial value
		previousIndex = Mathf.Clamp(previousIndex, 0, list.GetListItemCount());

		endPosition = GetStopPosition(startPosition + list.GetItemScrollOffset(previousIndex));
		if (endPosition < list.GetMaxScroll() - startOffset) 
		{
			endPosition -= startOffset;
			endPosition = Mathf.Max (0, endPosition);
		}
	}

	public void OnDragEnd()
	{
		StartAnimation ();
		int deltaCount = Mathf.Min (deltaSize, m_deltaCnt);
		float speed=0;
		int start = Mathf.Max (0, m_deltaCnt - deltaSize - 1) % deltaSize;
		for (int i = 0; i < deltaCount; i++) 
		{
			speed += deltaArr [(start + i) % deltaSize] * (i);
		}

		int targetIndex;
		if (speed < 0) 
		{
			targetIndex = list.GetFirstVisibleItem (true);
		} 
		else
		{
			targetIndex = list.GetFirstVisibleItem (false);
		}

		endPosition = GetStopPosition(startPosition + list.GetItemScrollOffset(targetIndex));

		if (endPosition < list.GetMaxScroll() - startOffset) 
		{
			endPosition -= startOffset;
			endPosition = Mathf.Max (0, endPosition);
		}
	}

	private int deltaSize{ get { return 10;}}
	public void OnDrag()
	{
		if (deltaArr == null) {
			deltaArr = new float[deltaSize];
		}

		if (list.IsScrolling)
		{
			float pos = list.GetScrollPos ();
			float delta = pos - lastScrollPos;
			if (Mathf.Abs (delta) > 0.01f) {
				deltaArr [m_deltaCnt++ % deltaSize] = delta;
			}

			UpdateButtonText ();
		}
	}

	void UpdateButtonText()
	{
		if (updateArrowButtonText) 
		{
			int firstItemIndex = list.GetFirstVisibleItem(horizontal: true);
			if (lastButtonId != firstItemIndex)
			{
				lastButtonId = firstItemIndex;

				int lastItemIndex = (list.itemList.Count - lastButtonId - scrollItems);

				leftArrowButtonText.SetText (lastButtonId.ToString ());
				rightArrowButtonText.SetText (lastItemIndex.ToString ());
			}
		}
	}

	#region Interface_Gfx2DInputSniffer
	public override void OnReceiveInput(Gfx2DInputManager.InputChannel inputChannel, Vector2 canvasPosition, Gfx2DInputTypeEnum inputType)
	{
		switch(inputType)
		{
		case Gfx2DInputTypeEnum.down:
		{
			enabled = false;	// Stop whatever animation if we tap on this list: stop all animation
		}
		break;
		case Gfx2DInputTypeEnum.drag:
		{
			OnDrag();
			enabled = false;
		}
		break;
		case Gfx2DInputTypeEnum.endDrag:
		{
			OnDragEnd();
		}
		break;
		case Gfx2DInputTypeEnum.beginDrag:
		{
			m_deltaCnt = 0;
			lastScrollPos = list.GetScrollPos();
		}
		break;
		}
	}
	#endregion
}
