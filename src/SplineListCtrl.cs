/*
 * Lays a list of data items out along a Bezier path, shows a sliding window of them in a fixed set
 * of holders, and scrolls that window by drag, step buttons or animation. Holder positions are
 * parameters on the path. InitHolders places each holder's item between its own position and the
 * next holder's, using the fractional progress, while UpdateItems uses startIndex to choose which
 * data item each holder shows. A step down plays a curve as progress, then advances startIndex and
 * sets progress back to 0, so the items appear to slide one holder along. OnReceiveInput routes
 * each drag either to scrolling or, when dragOut is on, to a floating copy of an item that can be
 * dropped outside the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using DorlaBex.Utils;

[ExecuteInEditMode]
public class SplineListCtrl : Gfx2DInputReceiverBase, IGfx2DRectListener
{
    /// <summary>
    /// Chooses which axis of the path rect sizes the items and which pointer axis drives scrolling:
    /// vertical uses +y and horizontal uses −x.
    /// </summary>
    public enum ScrollMode
    {
        vertical,
        horizontal
    }

    /// <summary>
    /// Curves and timing for scroll animations. Update tells the three curves apart by reference,
    /// so one AnimationCurve instance assigned to two fields would always match the first check.
    /// </summary>
    [System.Serializable]
    public class Animations
    {
        public AnimationCurve   stepUpCurve;
        public AnimationCurve   stepDownCurve;
        public AnimationCurve   partialStepCurve;

        /// <summary>
        /// Duration in seconds of each step or snap animation, compared against Time.time in
        /// Update.
        /// </summary>
        public float        stepAnimationTime = 0.5f;
        public float        inertiaSpeedTreshold = 1.0f;
        public float        inertiaDeceleration = 1.0f;
    }

    /// <summary>
    /// One slot on the path. When progress is 0, its item sits at this slot's position parameter.
    /// InitHolders creates the item from templateItem if the slot is empty.
    /// </summary>
    [System.Serializable]
    public class ItemHolder
    {
        public Gfx2DListItem    item;
        public float            position;
    }

    [System.Serializable]
    public class HolderData
    {
        public Color            normalColor;
        public Color            selectedColor;
        public Color            lockedColor;
        public Color            unavailableColor;
        public Color            emptyColor;
    }

    /// <summary>
    /// Ordered slots. The last slot only supplies the end position for the one before it and never
    /// gets an item from InitHolders. GetItem never hit-tests the first slot. Count − 2 is used as
    /// the number of visible items for sizing and scroll limits.
    /// </summary>
    public List<ItemHolder> holderList;

    /// <summary>
    /// Fraction, 0 to 1, of the way each item has moved from its holder's position towards the next
    /// holder's. SetProgress keeps m_crtProgress equal to it, so Update can pick up inspector
    /// edits.
    /// </summary>
    [Range(0.0f, 1.0f)]
    public float            progress;
    float       m_crtProgress;
    /// <summary>
    /// Progress at which a snap animation started. A value above 0 makes Update blend from it to 0
    /// or 1. A value of −1 marks a full step, whose curve value is used directly as progress.
    /// </summary>
    float       m_refProgress;
    public float        holderSpacing = 3;
    public float        dragSpeedTreshold = 0.25f;
    public  Animations      animationsData;

    /// <summary>
    /// Data for every item, in display order. AddItem sets each entry's itemIndex to its position
    /// here, and UnselectCurrentItem relies on that when indexing it.
    /// </summary>
    protected List<Gfx2DListItemData> itemList = new List<Gfx2DListItemData>();

    /// <summary>
    /// Curve of the running animation, or null when none is running. startAnimationTime and
    /// animationTime give its time window.
    /// </summary>
    AnimationCurve  currentCurve;
    float           startAnimationTime;
    float           animationTime;

    public bool ScrollEnabled = true;  
    public BezierPath       bezier;
    /// <summary>
    /// When above 0, holder i gets mask id startHolderMaskId + i; otherwise every holder gets −1.
    /// </summary>
    public int startHolderMaskId = -1;

    public Gfx2DListItem    templateItem;
    public Gfx2DListItem    dragItem;
    public UnityEvent       selectionChangeEvent;
    public UnityEvent       dragOutEvent;
    public UnityEvent       longPressEvent;
    public UnityEvent       longPressEndEvent;
   
    public Gfx2DButtonFast stepUpButton;
    public Gfx2DButtonFast stepDownButton;
    public GameObject      layerHelper;

    /// <summary>
    /// The selected item's index as a data index rather than a holder, or −1, so it stays valid
    /// while the list scrolls.
    /// </summary>
    int selectedIndex = -1;
    public ScrollMode   scrollMode;
    /// <summary>
    /// Item count minus the visible count (holders − 2), floored at 0; for 10 items and 6 holders
    /// it is 6. For a non-circular list, OnDrag only accepts start indices below it.
    /// </summary>
    public int          MaxIndex { get { return Mathf.Max(itemList.Count - holderList.Count + 2, 0); } }
    public int          SelectedIndex { get { return selectedIndex; } }
    public bool         circularList;
    /// <summary>
    /// Data index shown in the second-to-last holder; UpdateItems fills the holders towards index 0
    /// with the items that follow it.
    /// </summary>
    int                 startIndex;

    public bool         dragOut = false;
    [Tooltip("Helpful if you want to ensure the dragItem is always above the items in the list")]
    public float        dragItemZOffset = 0;
    public bool         enforceSameLayerDragItem = false;
    [Tooltip("Use this to control item drag out/list scrolling. Default 1, lower value will make it easier to drag the item out, harder to scroll list.")]
    public float        dragOutConditionMultiplier = 1;
    /// <summary>
    /// Press point in this transform's local space; OnDrag measures scrolling from it.
    /// </summary>
    Vector3             m_startDragPoint;
    /// <summary>
    /// startIndex at the moment of the press, so a drag scrolls relative to where it began.
    /// </summary>
    int                 m_startDragIndex;
    /// <summary>
    /// Canvas point of the press, used for the drag-out offset and the drag direction test.
    /// </summary>
    Vector2             m_downPoint;
    bool                m_draggingOut = false;
    /// <summary>
    /// Canvas position of the drag item when drag-out started.
    /// </summary>
    Vector2             m_dragInitialPos;

    /// <summary>
    /// Set after a long press, so the following up event fires longPressEndEvent once.
    /// </summary>
    bool                bLongPress;
    /// <summary>
    /// Data itemIndex under the last long press, or −1 when the press hit no item with data.
    /// </summary>
    public int          longPressedItem = -1;

    /// <summary>
    /// Size multiplier for an item, given its current path parameter (the interpolated holder
    /// position, not the progress field). The base version returns 1, so all items share one size.
    /// </summary>
    public virtual float GetItemScale(float progress)
    {
        return 1.0f;
    }

    /// <summary>
    /// Returns the holder item whose data has the long-pressed index, or null when that item is
    /// scrolled out of the holders or no long press hit an item.
    /// </summary>
    public Gfx2DListItem GetLongPressItem()
    {
        for (int i = 0; i < holderList.Count; ++i)
        {
            if (holderList[i] != null && holderList[i].item != null && holderList[i].item.data != null && holderList[i].item.data.itemIndex == longPressedItem)
                return holderList[i].item;
        }

        return null;
    }

    /// <summary>
    /// Creates missing holder items from the template and places every holder except the last on
    /// the path.
    /// </summary>
    void InitHolders()
    {
        // The last holder is left out because each item also reads position i + 1.
        int     count = holderList.Count - 1;

        // Items are squares sized from the path rect's length along the scroll axis, split into
        // holders − 2 parts. With 6 holders and a 400‑unit tall vertical rect, each item is 100
        // units before scaling.
        float   itemSize = ((scrollMode == ScrollMode.vertical ? bezier.Rect2D.size.y : bezier.Rect2D.size.x)) / (holderList.Count - 2);

        for (int i = 0; i < count; ++i)
        {
            if (holderList[i].item == null)
            {
                holderList[i].item = UnityEngine.Object.Instantiate<Gfx2DListItem>(templateItem);
                holderList[i].item.Rect2D.SetParent(bezier.Rect2D);
                holderList[i].item.gameObject.SetActive(true);

                holderList[i].item.name = holderList[i].item.GetType().Name + "_" + i;
            }

            // Example: positions 0.2 and 0.4 with progress 0.5 give path parameter 0.3.
            float holderAlpha = Mathf.Lerp(holderList[i].position, holderList[i + 1].position, progress);
            holderList[i].item.transform.localPosition = bezier.Evaluate(holderAlpha);
            // The path's z becomes the rect's zOffset, so each item's depth follows the curve.
            holderList[i].item.Rect2D.zOffset = holderList[i].item.transform.localPosition.z;
            holderList[i].item.Rect2D.UpdateFromTransformRecursive();
            holderList[i].item.Rect2D.size = Vector2.one * itemSize * GetItemScale(holderAlpha);

            holderList[i].item.SetMaskData(startHolderMaskId > 0 ? startHolderMaskId + i : -1, true);
            holderList[i].item.Rect2D.RefreshLayout();
        }
    }

    protected override void  OnEnable()
    {
        base.OnEnable();

        // Built only when dragOut is on and no drag item is assigned. The copy is parented beside
        // the template, hidden until StartDragOut, put on layerHelper's layer and given
        // ignoreMask.
        if (dragOut && dragItem == null)
        {
            dragItem = UnityEngine.Object.Instantiate<Gfx2DListItem>(templateItem);
            dragItem.Rect2D.SetParent(templateItem.Rect2D.parentRect);
            dragItem.gameObject.SetActive(false);
            if(layerHelper == null) {
                Util.DumpParentChain(gameObject, "aaa");
            }
            dragItem.gameObject.SetLayer(layerHelper.layer, true);
            dragItem.Rect2D.ignoreMask = true;
            // dragItemZOffset is added on top of the template's own zOffset.
            dragItem.Rect2D.zOffset += dragItemZOffset;
            dragItem.Rect2D.RefreshLayout();
        }
    }

    protected override void  OnDisable()
    {
        base.OnDisable();
        // Clears the selection so no item stays marked selected while the list is disabled.
        UnselectCurrentItem();
    }

    /// <summary>
    /// Assigns data to holders in reverse order: loop step i fills holder Count − i − 1 with data
    /// index startIndex + i − 1. With 6 holders and startIndex 2, holders 4, 3, 2, 1 and 0 receive
    /// items 2, 3, 4, 5 and 6.
    /// </summary>
    void UpdateItems()
    {
        for (int i = 1; i < holderList.Count; ++i)
        {
            if (holderList[holderList.Count - i - 1].item != null)
            {
                if (circularList)
                {
                    // Circular lists wrap the data index; an empty itemList leaves the holder
                    // empty.
                    holderList[holderList.Count - i - 1].item.SetItem(itemList.Count > 0 ? itemList[(i - 1 + startIndex) % itemList.Count] : null);
                }
                else
                {
                    // Past the end of a non-circular list, holders are given null data.
                    if (i - 1 + startIndex < itemList.Count)
                        holderList[holderList.Count - i - 1].item.SetItem(itemList[i - 1 + startIndex]);
                    else
                        holderList[holderList.Count - i - 1].item.SetItem(null);
                }
            }
        }
    }

    /// <summary>
    /// Only the data is cleared; holders keep their old data until Refresh assigns new data.
    /// </summary>
    public void ClearItems()
    {
        itemList.Clear();
    }
    /// <summary>
    /// Hook for subclasses to fill itemList. Refresh calls it after the holders exist and before
    /// data is assigned to them.
    /// </summary>
    public virtual void InitItems()
    {
      
    }
  
    /// <summary>
    /// Writes both progress and m_crtProgress, so Update sees no change, then repositions the
    /// holders.
    /// </summary>
    void SetProgress(float fProgress)
    {
        m_crtProgress = progress = fProgress;
        InitHolders();
    }
    void Update()
    {
        // A mismatch here means progress was changed outside SetProgress, for example in the
        // inspector, and it is applied at once.
        if (progress != m_crtProgress)
        {
            SetProgress(progress);
        }

        if (currentCurve != null)
        {
            float   crtValue = 0;
            if (startAnimationTime + animationTime >= Time.time)
            {
                // Within the animation window, timeValue runs from 0 to 1 over animationTime.
                float   timeValue = (Time.time - startAnimationTime) / animationTime;

                // A snap after a drag blends from the release point to 1 when past halfway,
                // otherwise to 0. For example, a release at 0.7 ends at 1 and a release at 0.3
                // ends at 0.
                if (m_refProgress > 0)
                {
                    float   endP = 0;
                    if (m_refProgress > 0.5f)
                        endP = 1.0f;

                    crtValue = Mathf.Lerp(m_refProgress, endP, currentCurve.Evaluate(timeValue));
                }
                else
                {
                    crtValue = currentCurve.Evaluate(timeValue);
                }
            }
            else
            {
                // When time runs out, a step down, or a snap that ended at 1, moves the window one
                // item on. Progress then returns to 0, so each data item lands in the holder whose
                // position it animated towards.
                if (currentCurve == animationsData.stepDownCurve)
                {
                    startIndex += 1;
                    UpdateItems();
                }
                else if (currentCurve == animationsData.partialStepCurve && m_refProgress > 0.5f)
                {
                    startIndex += 1;
                    UpdateItems();
                }
              
                crtValue = 0;
                currentCurve = null;
                startAnimationTime = 0;
                animationTime = 0;

                // Buttons are updated only here, once startIndex has its final value.
                UpdateButtons();
            }

            SetProgress(crtValue);
        }
    }

    void OnDrag(Vector2 canvasPosition)
    {
        if (m_draggingOut)
        {
            // The drag item follows the pointer by its offset from the press point, starting from
            // where the source item sat.
            dragItem.Rect2D.position = m_dragInitialPos + canvasPosition - m_downPoint;
            dragItem.Rect2D.UpdateFromElement();
            dragItem.OnDrag();
        }
        else
        {
            if (!ScrollEnabled)
                return;

            // A circular list scrolls once it has at least as many items as visible holders
            // (holders − 2); a non-circular list needs more than that.
            if (circularList)
            {
                if (itemList.Count < holderList.Count - 2) // no more scrolling on add items :)
                    return;
            }
            else
            if (itemList.Count <= holderList.Count - 2) // no more scrolling on add items :)
                return;

            // Movement is measured in local space. One local unit scrolls holders − 2 items, and
            // horizontal lists invert x.
            Vector3 startPoint = transform.InverseTransformPoint(Rect2D.canvas.CanvasToScreen(canvasPosition));
            float newProgress = scrollMode == ScrollMode.vertical ? (startPoint - m_startDragPoint).y * (holderList.Count - 2) : -(startPoint - m_startDragPoint).x * (holderList.Count - 2);
            // The integer part moves the window and the fraction becomes progress. For newProgress
            // 2.3 the window moves 2 items and progress is 0.3; for −0.4 it moves back 1 item and
            // progress is 0.6.
            int newIndex = m_startDragIndex + Mathf.FloorToInt(newProgress);
            // Non-circular lists ignore moves that would start before 0 or at MaxIndex or beyond,
            // and leave the list where it was.
            if (newIndex < 0 || newIndex >= MaxIndex)
            {
                if (!circularList)
                    return;
            }

            if (newIndex != startIndex)
            {
                // Adding the item count before the modulo wraps a start of −1 to the last item,
                // for example 7 with 8 items.
                startIndex = (newIndex + itemList.Count) % itemList.Count;
                UpdateItems();
                UpdateButtons();
            }
            SetProgress(newProgress - Mathf.Floor(newProgress));
        }
    }

    /// <summary>
    /// Hit-tests holders 1 to Count − 2 and returns the first whose item rect contains the point,
    /// or −1.
    /// </summary>
    int GetItem(Vector2 canvasPosition)
    {
        for (int i = 1; i < holderList.Count - 1; ++i)
            if (holderList[i].item.Rect2D.IsCanvasPointInRect(canvasPosition))
                return i;
        return -1;
    }

    /// <summary>
    /// First holder whose item reports ItemIndex idx, or null; items scrolled out of the holders
    /// are not found.
    /// </summary>
    public ItemHolder GetItemHolderByItemIndex(int idx)
    {
        return holderList.Find(x => x.item != null && x.item.ItemIndex == idx);
    }

    /// <summary>
    /// Same search as GetItemHolderByItemIndex, but returns the holder's index, or −1.
    /// </summary>
    public int GetHolderByItemIndex(int idx)
    {
        return holderList.FindIndex(x => x.item != null && x.item.ItemIndex == idx);
    }

    /// <summary>
    /// If the selected item is in a holder, it is deselected and redrawn through that item.
    /// Otherwise only its data's selected flag is cleared, and only when selectedIndex is in range.
    /// </summary>
    public void UnselectCurrentItem()
    {
        if (selectedIndex >= 0)
        {
            int selectedHolder = GetHolderByItemIndex(selectedIndex);
            if (selectedHolder >= 0)
            {
                holderList[selectedHolder].item.Select(false);
                holderList[selectedHolder].item.RefreshContent();
            }
            else
            if (selectedIndex < itemList.Count)
                itemList[selectedIndex].selected = false;
            selectedIndex = -1;
        }
    }

    public void SelectItem(int newIndex)
    {      
    }

    /// <summary>
    /// Starts only when the press lands on a draggable holder item. The list item stays in place
    /// while dragItem receives its data, size and position.
    /// </summary>
    void StartDragOut(Vector2 canvasPosition)
    {
        int holderIndex = GetItem(canvasPosition);
        if (holderIndex >= 0 && holderList[holderIndex].item.isDraggable)
        {
            if (enforceSameLayerDragItem)
                dragItem.gameObject.SetLayer(holderList[holderIndex].item.gameObject.layer, true);
         
            m_draggingOut = true;
            dragItem.gameObject.SetActive(true);
            
            // The source rect is first updated from its transform, because InitHolders moves items
            // by transform.
            holderList[holderIndex].item.Rect2D.UpdateFromTransform();
            dragItem.SetItem(holderList[holderIndex].item.data);
            dragItem.Rect2D.size = holderList[holderIndex].item.Rect2D.size;
            dragItem.Rect2D.position = holderList[holderIndex].item.Rect2D.position;
            dragItem.Rect2D.UpdateFromElement();
            m_dragInitialPos = dragItem.Rect2D.position;
            dragItem.Rect2D.RefreshLayout();
            dragItem.RefreshContent();
        }
    }

    void OnEndDrag(Vector2 canvasPosition)
    {
        m_draggingOut = false;
        dragItem.gameObject.SetActive(false);
        // dragOutEvent fires only when the release point is outside this list's rect; a drop
        // inside just hides the copy.
        if (!Rect2D.IsCanvasPointInRect(canvasPosition))
        {
            dragOutEvent.Invoke();
        }
    }
    /// <summary>
    /// Handles every input type and always returns false.
    /// </summary>
    public override bool OnReceiveInput(Gfx2DInputManager.InputChannel inputChannel, Vector2 canvasPosition, Gfx2DInputTypeEnum inputType)
    {
        switch (inputType)
        {
            case Gfx2DInputTypeEnum.down:
                // The press records the canvas point, the matching local point and startIndex, and
                // both drag modes measure from these.
                m_downPoint = canvasPosition;
                m_startDragPoint = transform.InverseTransformPoint(Rect2D.canvas.CanvasToScreen(canvasPosition));
                m_startDragIndex = startIndex;
                break;
            case Gfx2DInputTypeEnum.up:
                if(bLongPress)
                    longPressEndEvent.Invoke();
                bLongPress = false;
                break;
            case Gfx2DInputTypeEnum.drag:
                // Any scroll or drag-out movement clears the current selection first.
                if (selectedIndex >= 0)
                    UnselectCurrentItem();

                OnDrag(canvasPosition);
                break;
            case Gfx2DInputTypeEnum.beginDrag:
                // Input stays captured for the whole drag and is released at endDrag.
                Gfx2DInputManager.CaptureInput(this, this);

                if (dragItem != null && dragOut)
                {
                    Vector2 distance = canvasPosition - m_downPoint;
                    if (scrollMode == ScrollMode.vertical)
                    {
                        // Vertical lists drag an item out on mostly horizontal movement. With
                        // multiplier 1, a move of (10, 6) drags out while (6, 10) scrolls; a lower
                        // multiplier favours dragging out.
                        if (Mathf.Abs(distance.x) > Mathf.Abs(distance.y) * dragOutConditionMultiplier)
                        {
                            StartDragOut(canvasPosition);
                        }
                    }
                    else   
                    {
                        // Horizontal lists apply the mirrored test to vertical movement.
                        if (Mathf.Abs(distance.x) * dragOutConditionMultiplier < Mathf.Abs(distance.y)) 
                        {
                            StartDragOut(canvasPosition);
                        }
                    }
                }

                break;
            case Gfx2DInputTypeEnum.click:
                // Clicking the selected item, or an item that can't be selected, leaves nothing
                // selected. selectionChangeEvent fires on every click that hits a holder, even if
                // the selection is unchanged.
                int idx = GetItem(canvasPosition);
                if (idx >= 0)
                {
                    int crtItemIndex = holderList[idx].item.ItemIndex;
                    int crtSelectedIndex = selectedIndex;
                    UnselectCurrentItem();
                    if (crtItemIndex != crtSelectedIndex && holderList[idx].item.CanSelect())
                    {
                        selectedIndex = crtItemIndex;
                        holderList[idx].item.Select(true);
                    }
                    else
                        selectedIndex = -1;

                    selectionChangeEvent.Invoke();
                }

                break;
            case Gfx2DInputTypeEnum.longPress:
                int idxLongP = GetItem(canvasPosition);
                // Records the data index, not the holder index, so GetLongPressItem can find the
                // item again.
                longPressedItem = (idxLongP >= 0 && holderList[idxLongP].item.data != null) ? holderList[idxLongP].item.data.itemIndex : -1;
                longPressEvent.Invoke();
                bLongPress = true;
                break;
            case Gfx2DInputTypeEnum.endDrag:
                if (m_draggingOut)
                    OnEndDrag(canvasPosition);
                else if(progress > 0.0f)
                {

                    // A scroll released part-way snaps to the nearer step through
                    // partialStepCurve; m_refProgress keeps the release point for Update's blend.
                    m_refProgress = progress;
                    currentCurve = animationsData.partialStepCurve;
                    startAnimationTime = Time.time;
                    animationTime = animationsData.stepAnimationTime;
                }

                Gfx2DInputManager.ReleaseInput(this, this);
                break;
        }
        return false;
    }

    public override bool RegisteredForEvent(Gfx2DInputTypeEnum inputType)
    {
        // The list asks for every input type.
        return true;
    }

    public void OnScrollUp()
    {
        if (circularList)
        {
            // A circular list at index 0 first jumps forward by the item count, so the decrement
            // below wraps: with 8 items, 0 becomes 8 and then 7.
            if (startIndex <= 0)
                startIndex += itemList.Count;
        }


        // Unlike a step down, the index moves back at once and the curve then animates the items
        // into place.
        if (startIndex > 0)
        {
            m_refProgress = -1;
            startAnimationTime = Time.time;
            currentCurve = animationsData.stepUpCurve;
            animationTime = animationsData.stepAnimationTime;
            startIndex--;
            UpdateItems();
        }
    }

    public void OnScrollDown()
    {

        // Non-circular lists step only while startIndex is below itemCount − (holders − 2).
        if (startIndex < itemList.Count - holderList.Count + 2 || circularList)
        {
            // A press during a running step down completes that step at once, so repeated presses
            // each advance one item. A non-circular list that is one item short of the end ignores
            // the press instead.
            if (startAnimationTime + animationTime > Time.time && currentCurve == animationsData.stepDownCurve)
            {
                if (startIndex == itemList.Count - holderList.Count + 1 && circularList==false)
                    return;

                    startIndex = (startIndex + 1) % itemList.Count;
                UpdateItems();
                UpdateButtons();
                }
    
            // The increment for this step happens when its animation ends in Update.
            m_refProgress = -1;
            startAnimationTime = Time.time;
            currentCurve = animationsData.stepDownCurve;

            animationTime = animationsData.stepAnimationTime;
        }
    }

    public void AddItem(Gfx2DListItemData data)
    {
        
        itemList.Add(data);
        // itemIndex equals the list position. The holders are not refilled here, so the new item
        // shows only after Refresh.
        data.itemIndex = itemList.Count - 1;
        UpdateButtons();
    }

    public void UpdateButtons()
    {

        // Circular lists keep both buttons active. Otherwise up is off at index 0, down is off at
        // itemCount − (holders − 2), and both are off when every item fits.
        if (circularList) 
        {
            if (stepUpButton != null) stepUpButton.SetInteractive(true, true);
            if (stepDownButton != null) stepDownButton.SetInteractive(true, true);
            return;
        }

        if (itemList.Count <= holderList.Count - 2)
        {
            if (stepUpButton != null) stepUpButton.SetInteractive(false,false);
            if (stepDownButton != null) stepDownButton.SetInteractive(false, false);
        }
        else if (startIndex == 0)
        {
            if (stepUpButton != null) stepUpButton.SetInteractive(false,false);
            if (stepDownButton != null) stepDownButton.SetInteractive(true, true);
        }
        else if (startIndex == itemList.Count - holderList.Count + 2)
        {
            if (stepUpButton != null) stepUpButton.SetInteractive(true, true);
            if (stepDownButton != null) stepDownButton.SetInteractive(false, false);
        }
        else
        {
            if (stepUpButton != null) stepUpButton.SetInteractive(true, true);
            if (stepDownButton != null) stepDownButton.SetInteractive(true, true);
        }
    }

    public void Refresh()
    {
        // Resets to the first item with nothing selected. It creates the holders before InitItems
        // and UpdateItems, because UpdateItems skips holders without an item.
        startIndex = 0;
        selectedIndex = -1;

        InitHolders();
        InitItems();
        UpdateItems();
        foreach (var it in holderList)
        {
            if (it.item != null)
                it.item.RefreshContent();
        }
    }
    #region IGfx2DRectListener
    public void OnRefreshLayout()
    {
        // Called as a rect listener when the layout changes; repositions and resizes the holders
        // for the new rect.
        InitHolders();
    }    
    #endregion

}
