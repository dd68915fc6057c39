/*
 * A scrollable 2D list control that keeps item objects parented under contentRect, recycles
 * removed ones through a pool, and places contentRect against maskRect from a horizontal or
 * vertical scroll offset. Input arrives through OnReceiveInput: a press captures input, and a
 * begin-drag is classified by TestHorizontalDrag into either scrolling, which changes an offset
 * and calls OnUpdateLayout, or dragging out a single dragItem copy that follows the pointer and
 * may raise onDrop on release. Items are looked up by their data.itemIndex, which AddItem and
 * RefreshItemIndex keep equal to the list position, and SelectedIndex stores that same index, with
 * -1 meaning no selection.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;

[ExecuteInEditMode]
[RequireComponent(typeof(Gfx2DRect))]
public class Gfx2DListCtrl : Gfx2DInputReceiverBase, IGfx2DLayoutComponent, IGfx2DList
{
    /// <summary>
    /// none has the same value as off, so every comparison against off treats the two alike.
    /// </summary>
    public enum ScrollMode
    {
        off,
        on,
        none = off
    }

    public delegate void UpdateLayoutDelegate();

    /// <summary>
    /// Cloned by GetNewItem when the pool is empty; the first clone becomes the size reference for
    /// reused items.
    /// </summary>
    public Gfx2DListItem templateItem;
    /// <summary>
    /// One shared item shown during drag-out; its customData holds the source item's itemIndex, or
    /// -1 when the drag did not start on a draggable item.
    /// </summary>
    public Gfx2DListItem dragItem;
    public bool itemSelection;
    public bool itemLongPress;

    public bool dragOut;

    [Tooltip("Drag item will be set to this layer.")]
    [UnityLayerAtribute]
    public int dragItemLayer;

    [Tooltip("Use this to control item drag out/list scrolling. Default 1, lower value will make it easier to drag the item out, harder to scroll list.")]
    public float dragOutConditionMultiplier =1f;

    /// <summary>
    /// Offsets are distances from the start edge of the content and are clamped by the layout
    /// methods to the range 0 to content size minus mask size.
    /// </summary>
    public ScrollMode verticalScroll;
    public float verticalOffset;

    public ScrollMode horizontalScroll;
    public float horizontalOffset;

    public UnityEvent onTap;
    public UnityEvent onSelectionChanged;
    public UnityEvent onLongPress;
    public UnityEvent onDrop;
    public UnityEvent onPressEnd;

    /// <summary>
    /// Holds a data.itemIndex value, not an object reference; -1 means nothing is selected.
    /// </summary>
    public int SelectedIndex { get; set; }

    [HideInInspector]
    public Queue<Gfx2DListItem> itemPool = new Queue<Gfx2DListItem>();

    /// <summary>
    /// Scratch copy of itemList, needed because DisposeItem removes from itemList and a List cannot
    /// be modified while a foreach walks it.
    /// </summary>
    private List<Gfx2DListItem> clearList = new List<Gfx2DListItem>();

    public Gfx2DRect maskRect;
    public Gfx2DRect contentRect;

    [HideInInspector]
    public List<Gfx2DListItem> itemList;

    /// <summary>
    /// Set at beginDrag and read by the drag and up cases; at most one of the two is true for a
    /// gesture.
    /// </summary>
    private bool m_bIsDragging = false;
    private bool m_bIsScrolling = false;

    public bool IsScrolling {
        get {
            return m_bIsScrolling;
        }
    }

    /// <summary>
    /// Canvas position of the last accepted drop, assigned just before onDrop is invoked so
    /// listeners can read it.
    /// </summary>
    public Vector2 dropCoord {get;set;} 
    public Gfx2DRect dropTarget;
    public List<Gfx2DRect> altDropTargets;

    /// <summary>
    /// Reset by StartDragging and set by OnEndDrag to whichever target accepted the drop.
    /// </summary>
    private Gfx2DRect m_crtDropTargetImpl = null;

    public Gfx2DRect currentDropTarget {
        get {
            return m_crtDropTargetImpl;
        }
    }

    public UpdateLayoutDelegate updateLayoutDelegate;
    /// <summary>
    /// First instantiated clone; its size is copied onto pooled items when they are reused, so they
    /// come back at template size.
    /// </summary>
    private Gfx2DListItem cachedTemplateItem = null;

    /// <summary>
    /// True from a long press on an item until the next up or beginDrag, both of which raise
    /// onPressEnd and clear it.
    /// </summary>
    private bool bLongPressActive = false;
    
	/// <summary>
	/// Recycles every item into the pool rather than destroying it, hides the template, and clears
	/// the selection.
	/// </summary>
	public virtual void Clear()
	{
        templateItem.gameObject.SetActive(false);
        for (int idx = 0; idx < itemList.Count; ++idx) {
            clearList.Add(itemList[idx]);
        }
        foreach (Gfx2DListItem item in clearList) {
            DisposeItem(item);
        }
        clearList.Clear();
        //Notice: we are clearing the list of items because we are recycling, not necessarily destroying
        itemList.Clear();
        SelectedIndex = -1;
    }

    /// <summary>
    /// Destroys the item objects instead of pooling them and empties the pool queue, so later items
    /// come from fresh clones.
    /// </summary>
    public virtual void RemoveItems()
    {
        for (int idx = 0; idx < itemList.Count; ++idx) {
            clearList.Add(itemList[idx]);
        }
        foreach (Gfx2DListItem item in clearList) {
            Object.Destroy(item.gameObject);
        }
        clearList.Clear();
        itemList.Clear();
        itemPool.Clear();
        SelectedIndex = -1;
    }

    /// <summary>
    /// Prefers a pooled item; only when the pool is empty and allowInstantiate is true does it
    /// clone the template, otherwise it returns null.
    /// </summary>
    protected Gfx2DListItem GetNewItem(bool allowInstantiate = true)
    {
        Gfx2DListItem newItem = null;
        if (itemPool.Count > 0) {
            newItem = itemPool.Dequeue();
            if (cachedTemplateItem != null) {
                newItem.Rect2D.size = cachedTemplateItem.Rect2D.size;
            }
        } else if (allowInstantiate) {
            newItem = Instantiate(templateItem) as Gfx2DListItem;
            if (cachedTemplateItem == null) {
                cachedTemplateItem = newItem;
            }
            // Clones take the list's own layer so they render and receive input with it.
            newItem.gameObject.SetLayer(this.gameObject.layer, true);
        }

        if (newItem != null) {
            // Set on every returned item, pooled or new, so the item always points back to this
            // list.
            newItem.listCtrl = this;
        }

        return newItem;
    }

    public virtual void CreateExtraItems()
    {
        //to be overridden
    }

    public virtual void CreateExtraItems(int maxItems)
    {
        //to be overridden
    }

    public virtual void DisposeExtraItems()
    {
        //to be overridden
    }

	/// <summary>
	/// Appends one item with itemIndex equal to its list position, e.g. the fourth added item gets
	/// index 3; pass false for bRefreshLayout to batch several adds and refresh once.
	/// </summary>
	public virtual void AddItem(Gfx2DListItemData itemData, bool bRefreshLayout = true)
	{
        Gfx2DListItem newItem = GetNewItem();
        Gfx2DRect newItemRect = newItem.Rect2D;
        newItem.gameObject.SetActive(true);
        newItemRect.SetParent(contentRect);
        // Keeps sibling order in step with itemList order so the content layout places items in
        // list order.
        newItemRect._transform.SetAsLastSibling();
        itemData.itemIndex = itemList.Count;
        itemList.Add(newItem);
        newItem.SetItem(itemData);
        newItem.Select(false);
        if (bRefreshLayout) {
            contentRect.RefreshLayout();
        }
	}

    /// <summary>
    /// Renumbers after removals so itemIndex again equals list position, e.g. after removing index
    /// 1 from five items, the old index 2 to 4 become 1 to 3.
    /// </summary>
    protected virtual void RefreshItemIndex()
    {
        for (int itemIdx = 0; itemIdx < itemList.Count; ++itemIdx) {
            if (itemList[itemIdx] != null && itemList[itemIdx].data != null) {
                itemList[itemIdx].data.itemIndex = itemIdx;
            }
        }
    }

    /// <summary>
    /// The Unity bool test also rejects destroyed objects; the removed item is not renumbered here,
    /// which the int overload does afterwards.
    /// </summary>
    protected void DisposeItem(Gfx2DListItem item)
    {
        if (!item) {
            return;
        }
        itemPool.Enqueue(item);
        item.gameObject.SetActive(false);
        itemList.Remove(item);
    }

    /// <summary>
    /// Shifts SelectedIndex to match the renumbering that follows: with 5 selected, disposing 2
    /// makes it 4, which is the same item once RefreshItemIndex runs.
    /// </summary>
    public virtual void DisposeItem(int itemIdx, bool bRefreshLayout = true)
    {
        if (itemIdx == SelectedIndex) {
            SelectedIndex = -1;
        } else if (itemIdx < SelectedIndex) {
            SelectedIndex--;
        }

        Gfx2DListItem item = GetItem(itemIdx);
        if (item == null) {
            return;
        }

        DisposeItem(item);

        if (bRefreshLayout) {
            // Refreshes this control's own rect, not just contentRect.
            Rect2D.RefreshLayout(false);
        }

        RefreshItemIndex();
    }

    public virtual Gfx2DListItemData GetSelectedItemData()
    {
        // Indexes itemList by position, which only matches when itemIndex equals list position.
        if (SelectedIndex < 0 || SelectedIndex >= itemList.Count) {
            return null;
        }
        return itemList[SelectedIndex].data;
    }

    /// <summary>
    /// Clamps horizontalOffset and slides the content left by it: with content 500 wide, mask 200
    /// and offset 350, the offset is clamped to 300 and content sits at mask.x minus 300; when the
    /// content fits, the offset becomes 0 and both align.
    /// </summary>
    protected virtual void UpdateLayoutHorizontal(bool bUpdateMask)
    {
        if (bUpdateMask) {
            maskRect.RefreshLayout();
        }

        float deltaX = horizontalOffset;

        if (contentRect.size.x > maskRect.size.x) {
            if (deltaX < 0) {
                deltaX = 0;
                horizontalOffset = 0;
            } else if (deltaX + maskRect.size.x > contentRect.size.x) {
                deltaX = contentRect.size.x - maskRect.size.x;
            }
            horizontalOffset = deltaX;
            deltaX = -deltaX;
        } else {
            deltaX = 0;
            horizontalOffset = deltaX;
        }

        contentRect.position = maskRect.position + new Vector2(deltaX, 0);
    }

    /// <summary>
    /// Offset 0 shows the content's far-y end: with content 500 tall, mask 200 and offset 100,
    /// deltaY becomes 500 - 200 - 100 = 200 and content sits 200 below the mask; offset 0 gives 300
    /// below, offset 300 gives 0. Content shorter than the mask, e.g. 150 in 200, is shifted up by
    /// 50.
    /// </summary>
    protected virtual void UpdateLayoutVertical(bool bUpdateMask)
    {
        if (bUpdateMask) {
            // Content is first sized to the mask, and the mask refresh then lays it out before the
            // clamp reads its size.
            contentRect.size = maskRect.size;
            maskRect.RefreshLayout();
        }

        float deltaY = verticalOffset;

        if (contentRect.size.y > maskRect.size.y) {
            if (deltaY < 0) {
                deltaY = 0;
                verticalOffset = 0;
            } else if (deltaY + maskRect.size.y > contentRect.size.y) {
                deltaY = contentRect.size.y - maskRect.size.y;
            }
            verticalOffset = deltaY;
            deltaY = contentRect.size.y - maskRect.size.y - deltaY;
            deltaY = -deltaY;
        } else {
            deltaY = maskRect.size.y - contentRect.size.y;
            verticalOffset = 0;
        }

        contentRect.position = maskRect.position + new Vector2(0, deltaY);
    }

    /// <summary>
    /// Only one axis is laid out; horizontal wins when both are on.
    /// </summary>
    public void OnUpdateLayout(bool bUpdateMask) {
        if (horizontalScroll != ScrollMode.off) {
            UpdateLayoutHorizontal(bUpdateMask);
        } else if (verticalScroll != ScrollMode.off) {
            UpdateLayoutVertical(bUpdateMask);
        }
        contentRect.RefreshLayout(false);
        if (updateLayoutDelegate != null) {
            updateLayoutDelegate();
        }
    }

    /// <summary>
    /// Starts at offset 0 with a full layout that also refreshes the mask.
    /// </summary>
    public virtual void Start()
    {
        horizontalOffset = 0;
        verticalOffset = 0;
        OnUpdateLayout(true);
    }

    /// <summary>
    /// Does nothing when the index is already selected, so onSelectionChanged never fires twice for
    /// the same item; GetItem returns null for -1, so deselecting needs no special case.
    /// </summary>
    public void SelectItem(int itemIdx, bool bNotify)
    {
        if (itemIdx != SelectedIndex) {

            Gfx2DListItem oldItem = GetItem(SelectedIndex);
            if (oldItem != null) {
                oldItem.Select(false);
            }
            SelectedIndex = itemIdx;
            Gfx2DListItem newItem = GetItem(SelectedIndex);
            if (newItem != null) {
                newItem.Select(true);
            }
            if (bNotify) {
                // While the tutorial widget is shown, an item carrying a TutorialItem only
                // notifies when its itemId matches the current tutorial step, which is then told a
                // button was pressed; items without one notify as usual. The selection itself
                // changes either way.
                if(MainGameObject.Instance.tutorialWidget.gameObject.activeSelf && TutorialManager.Instance != null && newItem != null){
                    TutorialItem tutItem = newItem.gameObject.GetComponent<TutorialItem>();
                    TutorialItem curTutItem = TutorialManager.Instance.GetCurrentTutorialItem();
                    if(tutItem != null){
                       if(curTutItem != null && curTutItem.itemId == tutItem.itemId){
                            onSelectionChanged.Invoke();
                            TutorialManager.Instance.OnEventFromLogic(TutorialAsset.InputType.buttonPressed);
                        }
                    }else{
                        onSelectionChanged.Invoke();
                    }

                }else{
                    onSelectionChanged.Invoke();
                }
                
            }
        }
    }

    /// <summary>
    /// Copies pivot, size, position and data of the item under the press onto dragItem and shows
    /// it; for a missing or non-draggable item it clears data and sets customData to -1, so OnDrag
    /// finds no source and the drag item stays hidden.
    /// </summary>
    private void StartDragging(Vector2 startPos) {
        
        int dragItemIndex = GetItemFromPos(startPos);
        Gfx2DListItem item = GetItem(dragItemIndex);

        if (item != null && item.isDraggable) {
            if (dragItem.gameObject.layer != dragItemLayer) {
                dragItem.gameObject.SetLayer(dragItemLayer, true);
            }

            Gfx2DRect dragItemRect = dragItem.Rect2D;
            Gfx2DRect dataRect = item.Rect2D;
            dragItemRect.pivot = dataRect.pivot;
            dragItemRect.size = dataRect.size;
            dragItemRect.position = dataRect.position;
            dragItem.SetItem(item.data);
            dragItemRect.UpdateFromElement();
            dragItemRect.gameObject.SetActive(true);
            dragItem.customData = dragItemIndex;
            dragItemRect.RefreshLayout();
        } else {
            dragItem.data = null;
            dragItem.customData = -1;
        }

        m_crtDropTargetImpl = null;
    }

    /// <summary>
    /// With vertical scrolling on, a sideways gesture is a drag-out, or nothing if drag-out is off.
    /// With only horizontal scrolling, it drags out only when the list cannot scroll further that
    /// way, otherwise it scrolls. With neither, it drags out.
    /// </summary>
    private void BeginHorizontalDrag(Gfx2DInputManager.InputChannel inputChannel) {

        if (verticalScroll != ScrollMode.off) {
            m_bIsScrolling = false;
            if (dragOut && dragItem != null) {
                m_bIsDragging = true;
                StartDragging(inputChannel.startPosition);
                OnDrag(inputChannel);
            } else {
                m_bIsDragging = false;
            }
        } else if (horizontalScroll != ScrollMode.off) {
            if(!CanScrollHorizontal(inputChannel.deltaStart) && dragOut && dragItem != null){
                m_bIsDragging = true;
                StartDragging(inputChannel.startPosition);
                OnDrag(inputChannel);
            }else{
                m_bIsDragging = false;
                m_bIsScrolling = true;
                OnScroll(inputChannel.deltaStart);
            }
            
        } else {
            if (dragOut && dragItem != null) {
                m_bIsDragging = true;
                StartDragging(inputChannel.startPosition);
                OnDrag(inputChannel);
            }
        }
    }

    /// <summary>
    /// Returns false when the content fits (max 0 or less), when dragging right at the minimum
    /// offset, or left at the maximum; e.g. offset 0 and delta.x +20 gives false, so
    /// BeginHorizontalDrag drags the item out instead.
    /// </summary>
    private bool CanScrollHorizontal(Vector2 delta)
    {
        float maximumScrollValue = GetMaxScroll();
        float minimumScrollValue = GetMinScroll();

        if(maximumScrollValue <=0) return false;

        if (delta.x > 0 && horizontalOffset <= minimumScrollValue)
        {
            return false;
        }
        else if (delta.x < 0 && horizontalOffset == maximumScrollValue)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Mirror of BeginHorizontalDrag for vertical gestures; if neither axis scrolls, neither flag
    /// is set, since down cleared them, so the gesture is ignored until release.
    /// </summary>
    private void BeginVerticalDrag(Gfx2DInputManager.InputChannel inputChannel) {
        if (horizontalScroll != ScrollMode.off) {
            m_bIsScrolling = false;
            if (dragOut && dragItem != null) {
                m_bIsDragging = true;
                StartDragging(inputChannel.startPosition);
                OnDrag(inputChannel);
            } else {
                m_bIsDragging = false;
            }
        } else if (verticalScroll != ScrollMode.off) {
            m_bIsDragging = false;
            m_bIsScrolling = true;
            OnScroll(inputChannel.deltaStart);
        }
    }

    /// <summary>
    /// Horizontal subtracts delta.x so dragging left, a negative delta, raises the offset; clamping
    /// is left to OnUpdateLayout.
    /// </summary>
    public virtual void OnScroll(Vector2 delta) {
        if (verticalScroll != ScrollMode.off) {
            verticalOffset += delta.y;
        } else if (horizontalScroll != ScrollMode.off) {
            horizontalOffset -= delta.x;
        }
        OnUpdateLayout(false);
    }

    /// <summary>
    /// Uses deltaStart, the total movement since the press, added to the source item's position, so
    /// the drag item tracks the pointer without accumulating per-frame error.
    /// </summary>
    public virtual void OnDrag(Gfx2DInputManager.InputChannel inputChannel) {
        int itemDataId = dragItem.customData;
        Gfx2DListItem clickedItem = GetItem(itemDataId);

        if (clickedItem != null) {
            Gfx2DRect dragItemRect = dragItem.Rect2D;
            Gfx2DRect dataRect = clickedItem.Rect2D;
            dragItemRect.position = dataRect.position + inputChannel.deltaStart;
            dragItemRect.UpdateFromElement();
            dragItem.OnDrag();
        }
    }

    /// <summary>
    /// With no targets at all, any drop is accepted. A target containing pos accepts when it is
    /// this control itself, or else only if pos is outside this control's rect. If dropTarget
    /// contains pos but rejects it, altDropTargets are not tried; otherwise the first matching
    /// alternative wins.
    /// </summary>
    protected void OnEndDrag(Vector2 pos, bool bSuccess)
    {
        bool bAcceptDrop = false;
        if (dropTarget == null && altDropTargets.Count == 0) {
            bAcceptDrop = true;
        } else if (dropTarget != null && dropTarget.IsCanvasPointInRect(pos)) {
            if (!object.ReferenceEquals(dropTarget.gameObject, this.gameObject)) {
                if (!Rect2D.IsCanvasPointInRect(pos)) {
                    m_crtDropTargetImpl = dropTarget;
                    bAcceptDrop = true;
                }
            } else {
                m_crtDropTargetImpl = dropTarget;
                bAcceptDrop = true;
            }
        } else {
            // must iterate through altDropTargets
            foreach (Gfx2DRect altDropTarget in altDropTargets) {                
                if (altDropTarget.IsCanvasPointInRect(pos)) {
                    if (!object.ReferenceEquals(altDropTarget.gameObject, this.gameObject)) {
                        if (!Rect2D.IsCanvasPointInRect(pos)) {
                            m_crtDropTargetImpl = altDropTarget;
                            bAcceptDrop = true;
                            break;
                        }
                    } else {
                        m_crtDropTargetImpl = altDropTarget;
                        bAcceptDrop = true;
                        break;
                    }
                }
            }
        }
        

        // Cancelled drags pass bSuccess false, and an inactive drag item means the drag never
        // started on a draggable item, so neither raises onDrop; the drag item is hidden in every
        // case.
        if (bAcceptDrop && bSuccess && dragItem.gameObject.activeSelf) {
            dropCoord = pos;
            onDrop.Invoke();
        }
        //hide drag item
        dragItem.Rect2D.RefreshLayout(false);
        dragItem.gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns whether the gesture counts as horizontal. Vertical-only: horizontal when |m·dx| &gt;
    /// |dy|, e.g. m 1 and (12, 5) gives true and BeginHorizontalDrag drags out. Horizontal-only:
    /// false when |dx| &lt; |m·dy|, e.g. (3, 10) gives false and BeginVerticalDrag drags out. Both
    /// on: the larger axis wins.
    /// </summary>
    private bool TestHorizontalDrag(Vector2 delta) {
        if (horizontalScroll == ScrollMode.off && verticalScroll == ScrollMode.off) {
            if (dragOut && (dragItem != null)) {
                return true;
            }
        }
        if (horizontalScroll == ScrollMode.off) {
            if (dragOut && (dragItem != null) && (Mathf.Abs(dragOutConditionMultiplier * delta.x) > Mathf.Abs(delta.y))) {
                return true;
            }
            return false;
        } else if (verticalScroll == ScrollMode.off) {
            if (dragOut && (dragItem != null) && (Mathf.Abs(delta.x) < Mathf.Abs(dragOutConditionMultiplier * delta.y))) {
                return false;
            }
            return true;
        }
        return Mathf.Abs(delta.x) > Mathf.Abs(delta.y);
    }

    /// <summary>
    /// down captures input and resets the flags; cancelDrag and up release it, ending any drag with
    /// or without a drop. click and longPress select the item under the pointer, clearing the
    /// selection when there is none. The base receiver still sees every input.
    /// </summary>
    public override bool OnReceiveInput(Gfx2DInputManager.InputChannel inputChannel, Vector2 canvasPosition, Gfx2DInputTypeEnum inputType)
    {
        switch (inputType)
        {
            case Gfx2DInputTypeEnum.down:
                m_bIsDragging = false;
                m_bIsScrolling = false;
                Gfx2DInputManager.CaptureInput(this, this);                
                break;
            case Gfx2DInputTypeEnum.cancelDrag:
                Gfx2DInputManager.ReleaseInput(this, this);
                if (m_bIsDragging) {
                    OnEndDrag(inputChannel.position, false);
                }
                break;
            case Gfx2DInputTypeEnum.up:
                Gfx2DInputManager.ReleaseInput(this, this);

                if(bLongPressActive){
                    onPressEnd.Invoke();
                }

                bLongPressActive = false;

                if (m_bIsDragging) {
                    OnEndDrag(inputChannel.position, true);
                }
                break;
            case Gfx2DInputTypeEnum.click:
                SelectItem(GetItemFromPos(canvasPosition), true);
                if(SelectedIndex != -1)
                {
                    onTap.Invoke();
                }
                break;
            case Gfx2DInputTypeEnum.longPress:
                SelectItem(GetItemFromPos(canvasPosition), true);
                if(itemLongPress)
                {
                    if(SelectedIndex != -1)
                    {
                        bLongPressActive = true;
                        onLongPress.Invoke();
                    }
                }
                break;
            case Gfx2DInputTypeEnum.beginDrag:
                Gfx2DInputManager.CaptureInput(this, this);

                // Both branches set didStartDragging, so an active long press always ends with
                // onPressEnd at beginDrag.
                bool bHorizontalDrag = TestHorizontalDrag(inputChannel.deltaStart);
                bool didStartDragging = false;
                if (bHorizontalDrag) {
                    didStartDragging = true;
                    BeginHorizontalDrag(inputChannel);
                } else {
                    didStartDragging = true;
                    BeginVerticalDrag(inputChannel);
                }

                if(didStartDragging)
                {
                    if(bLongPressActive){
                        onPressEnd.Invoke();
                        bLongPressActive = false;
                    }
                }
                
                break;
            case Gfx2DInputTypeEnum.drag:
                if (m_bIsScrolling) {
                    // Scrolling uses the per-frame delta, while the first scroll step in
                    // BeginHorizontalDrag and BeginVerticalDrag used deltaStart.
                    OnScroll(inputChannel.delta);
                } else if (m_bIsDragging) {
                    OnDrag(inputChannel);
                    PropagateInput(inputChannel, canvasPosition, inputType);
                }
                break;
            case Gfx2DInputTypeEnum.endDrag:
                break;
        }

        return base.OnReceiveInput(inputChannel, canvasPosition, inputType);
    }

    public virtual void PropagateInput(Gfx2DInputManager.InputChannel inputChannel, Vector2 canvasPosition, Gfx2DInputTypeEnum inputType)
    {
        //to be overridden
    }

    public virtual void RefreshContent()
    {
        //to be overridden
    }

    public override bool RegisteredForEvent(Gfx2DInputTypeEnum inputType)
    {
        // Accepts every input type so all cases in OnReceiveInput are delivered.
        return true;
    }

    public override bool IsDragValid()
    {
        // A drag counts as valid only while the drag item is shown, i.e. after StartDragging found
        // a draggable item.
        return (dragItem != null) && dragItem.gameObject.activeSelf;
    }

    public Gfx2DListItem GetItem(int itemId)
    {
        // Matches on data.itemIndex, not list position; returns null when no item has that index,
        // e.g. -1.
        return itemList.Find(x => x.data.itemIndex == itemId) as Gfx2DListItem;
    }

    /// <summary>
    /// Rejects points outside contentRect first, then returns the itemIndex of the first item whose
    /// rect contains the point, or -1.
    /// </summary>
    public int GetItemFromPos(Vector2 pos)
    {
        if (!contentRect) {
            return -1;
        }

        if (!contentRect.IsCanvasPointInRect(pos)) {
            return -1;
        }

        int itemCount = itemList.Count;
        for (int idx = 0; idx < itemCount; ++idx) {
            if (itemList[idx].Rect2D.IsCanvasPointInRect(pos)) {
                return itemList[idx].data.itemIndex;
            }
        }

        return -1;
    }

    public void UpdateSize()
    {
        // Content takes the mask's size before its own size update runs.
        contentRect.size = maskRect.size;
        contentRect.UpdateSize();
    }

    public void UpdatePosition()
    {
        OnUpdateLayout(false);
    }

    public bool HasVariableSize()
    {
        return false;
    }

    public virtual bool IsUpdatingChildren()
    {
        return false;
    }

    public virtual void Refresh()
    {
    }

    /// <summary>
    /// idx is a list position. Scrolls by the overhang: an item with yMax 250 under a mask yMax of
    /// 200 calls OnScroll with y -50; one with xMax 260 against 200 passes x -60, which raises
    /// horizontalOffset by 60.
    /// </summary>
    public void EnsureVisible(int idx)
    {
        Rect itemRect = itemList[idx].Rect2D.GetRect();
        Rect maskRC = maskRect.GetRect();

        if (verticalScroll != ScrollMode.off) {
            if (itemRect.yMax > maskRC.yMax) {
                OnScroll(new Vector2(0, maskRC.yMax - itemRect.yMax));
            } else if (itemRect.yMin < maskRC.yMin) {
                OnScroll(new Vector2(0, maskRC.yMin - itemRect.yMin));
            }
        }

        if (horizontalScroll != ScrollMode.off) {
            if (itemRect.xMax > maskRC.xMax) {
                OnScroll(new Vector2(maskRC.xMax - itemRect.xMax, 0));
            } else if (itemRect.xMin < maskRC.xMin) {
                OnScroll(new Vector2(maskRC.xMin - itemRect.xMin, 0));
            }
        }
    }

    public virtual Gfx2DListItem GetReferenceItem()
    {
        if (itemList.Count > 0) {
            return itemList[0];
        }
        return null;
    }

    public virtual int GetListItemCount()
    {
        return itemList.Count;
    }

    /// <summary>
    /// Sets both offsets when both axes are on; OnUpdateLayout then clamps the one it lays out.
    /// </summary>
    public virtual void SetScrollPos(float pos)
    {
        if (horizontalScroll != ScrollMode.off) {
            horizontalOffset = pos;
        } 
        if (verticalScroll != ScrollMode.off) {
            verticalOffset = pos;
        }
        OnUpdateLayout(false);
    }

    public virtual float GetScrollPos()
    {
        if (horizontalScroll != ScrollMode.off) {
            return horizontalOffset;
        } else if (verticalScroll != ScrollMode.off) {
            return verticalOffset;
        }
        return 0;

    }

    /// <summary>
    /// Same upper bound the layout clamps to; zero or negative when the content fits.
    /// </summary>
    public virtual float GetMaxScroll(){
        if (horizontalScroll != ScrollMode.off) {
            return (contentRect.size.x - maskRect.size.x);
        } else if (verticalScroll != ScrollMode.off) {
            return (contentRect.size.y - maskRect.size.y);
        }
        return 0;
    }

    public virtual float GetMinScroll(){
        return 0;
    }

    /// <summary>
    /// Compares start edges, position minus pivot times size. With mask start 100 and items
    /// starting at 80, 130 and 190, lookBehind false picks 130 and true picks 80; returns 0 when no
    /// item qualifies.
    /// </summary>
    public virtual int GetClosestItemToMaskStartPosition(bool lookBehind)
    {
        int itemIndex = 0;
        float maskPosition = 0;
        float minDistanceToMaskPosition = float.MaxValue;
        
        if(horizontalScroll != ScrollMode.off)
        {
            maskPosition = maskRect.position.x - maskRect.pivot.x * (maskRect.size.x);
        }
        else
        {
            maskPosition = maskRect.position.y - maskRect.pivot.y * (maskRect.size.y);
        }

        foreach (Gfx2DListItem item in itemList)
        {
            float posToTest = 0;

            if(horizontalScroll != ScrollMode.off)
            {
                posToTest = item.Rect2D.position.x - item.Rect2D.pivot.x * (item.Rect2D.size.x);
            }
            else
            {
                posToTest = item.Rect2D.position.y - item.Rect2D.pivot.y * (item.Rect2D.size.y);
            }

            if(!lookBehind && posToTest < maskPosition)  continue;
            if(lookBehind && posToTest > maskPosition) continue;

            float distanceToMaskPosition = posToTest - maskPosition;
            if (minDistanceToMaskPosition > Mathf.Abs(distanceToMaskPosition))
            {
                minDistanceToMaskPosition = Mathf.Abs(distanceToMaskPosition);
                itemIndex = item.data.itemIndex;
            }
        }

        return itemIndex;
    }

    /// <summary>
    /// Picks the item whose start edge is nearest the mask start in either direction; returns -1
    /// for an empty list.
    /// </summary>
    public virtual int GetFirstVisibleItem(bool horizontal)
    {
        int firstItemIndex = -1;
        float minDistanceToMaskPosition = float.MaxValue;
        float closestItemYPosition = 0;
        
        if(horizontalScroll != ScrollMode.off)
        {
            closestItemYPosition = maskRect.position.x - maskRect.pivot.x * (maskRect.size.x);
        }
        else
        {
            closestItemYPosition = maskRect.position.y - maskRect.pivot.y * (maskRect.size.y);
        }

        for (int i = 0; i < itemList.Count; i++)
        {
            float posToTest = 0;

            if(horizontalScroll != ScrollMode.off)
            {
                posToTest = itemList[i].Rect2D.position.x - itemList[i].Rect2D.pivot.x * (itemList[i].Rect2D.size.x);
            }
            else
            {
                posToTest = itemList[i].Rect2D.position.y - itemList[i].Rect2D.pivot.y * (itemList[i].Rect2D.size.y);
            }

            float distanceToMaskEnd = posToTest - closestItemYPosition;
            if (minDistanceToMaskPosition > Mathf.Abs(distanceToMaskEnd))
            {
                minDistanceToMaskPosition = Mathf.Abs(distanceToMaskEnd);
                itemList[i].data.itemIndex = i;
                firstItemIndex = itemList[i].data.itemIndex;
            }
        }
        return firstItemIndex;
    }

    /// <summary>
    /// Index 0 returns the negated current offset; other indices return the distance from the mask
    /// start to the item's start edge, with the item position taken as 0 when no item has that
    /// index.
    /// </summary>
    public virtual float GetItemScrollOffset(int itemIndex)
    {
        if(itemIndex == 0)
        {
            if (horizontalScroll != ScrollMode.off) {
                return -horizontalOffset;
            }
            else
            {
                return -verticalOffset;
            }
        }

        float maskStart = 0;

        if(horizontalScroll != ScrollMode.off)
        {
            maskStart = maskRect.position.x - maskRect.pivot.x * (maskRect.size.x);
        }
        else
        {
            maskStart = maskRect.position.y - maskRect.pivot.y * (maskRect.size.y);
        }

        Gfx2DListItem item = GetItem(itemIndex);

        float targetPos = 0f;

        if(item != null)
        {
            if(horizontalScroll != ScrollMode.off)
            {
                targetPos =  item.Rect2D.position.x - item.Rect2D.pivot.x * (item.Rect2D.size.x);
            }
            else
            {
                targetPos =  item.Rect2D.position.y - item.Rect2D.pivot.y * (item.Rect2D.size.y);
            }
        }

        float scroll = targetPos - maskStart;

        return scroll;
    }

    /// <summary>
    /// When both axes are on, the vertical test overwrites the horizontal result.
    /// </summary>
    public bool CanScroll()
    {
        bool canScroll = false;

        if (horizontalScroll != ScrollMode.off) {
            canScroll = (contentRect.size.x > maskRect.size.x);
        } 
        if (verticalScroll != ScrollMode.off) {
            canScroll = (contentRect.size.y > maskRect.size.y);
        }

        return canScroll;
    }

    /// <summary>
    /// Only clears the flag, so a later up or cancelDrag skips OnEndDrag and leaves the drag item
    /// as it is.
    /// </summary>
    public void StopDragging()
    {
        m_bIsDragging = false;
    }
}
