/*
 * Runs a page-by-page tutorial overlay from a TutorialAsset. ShowTutorial stores the asset and
 * stage index, then UpdateContent lays out the current page: text, narrator icon and label,
 * pointer, helpers and skip button. It also raises the page's items onto the tutorial layer and
 * captures input. Touches reach OnReceiveInput, and game events reach OnEventFromLogic; both call
 * OnNextStage once the page's input type is met. OnNextStage runs OnEndStage for the finished
 * page, advances m_currentStage, and then rebuilds the content or ends the tutorial. m_bkPosList,
 * m_onStageItemsList and m_helperList carry state across pages, and Suspend and Resume hide and
 * restore the overlay between pages.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialWidget : Gfx2DComponent {
    /// <summary>
    /// A spawned helper plus the number of further page ends it survives. At each page end,
    /// OnEndStage destroys it when pagesToLive is zero or less and otherwise decrements it. For
    /// example, a value of 2 becomes 1, then 0, and the helper is destroyed at the end of its third
    /// page.
    /// </summary>
    public class Helper {
        public Gfx2DRect helper;
        public int pagesToLive;
    }

    /// <summary>
    /// Cast to int and sent to the pointer animator, so the order sets the values: idle is 0 and
    /// dragOrangeJuice is 10. Reordering changes which animation each page plays.
    /// </summary>
    public enum PointerModeEnum {
        idle,
        tap,
        longPress,
        dragLeft,
        dragUpRight,
        dragRight,
        dragUpLeft,
        dragUpLeftLonger,
        dragUpLeftDiagonally,
        dragDuckShot,
        dragOrangeJuice
    }
    /// <summary>
    /// Records an item that ActivateItem moved onto the tutorial layer for the current page, so
    /// RestoreItems can put it back.
    /// </summary>
    public class ItemBkPos {
        public TutorialItem item;
        public float oldZ;
    }
    public Gfx2DRect tutorialHolder;
    public Gfx2DRect prefabHolder;
    public Gfx2DRect narratorWidget;
	public Gfx2DMesh_Sprite narratorIcon;
    public Gfx2DRect narratorLabel;
    public Gfx2DMesh_Text narratorLabelText;
    public Gfx2DMesh_Text tutorialText;
    public Gfx2DLayoutGroup textLayout;
	public Gfx2DMesh_Text tapToContinueText;
	public Gfx2DRect narratorName;
	public Gfx2DMesh_Sprite fadeLayer;
	public TutorialWidgetPointer pointer;
	public string pointerParamName;
	public Sprite defaultNarratorSprite;
    public Gfx2DButton tutorialSkipButton;
    
    /// <summary>
    /// The DynamicEnum default value, used by pages and helpers to mean "no item"; GetItem is not
    /// called for it.
    /// </summary>
    public string nullTutorialId {
        get {
            return DynamicEnum<TEnumTypeTutorialItemId>.DefaultValue;
        } 
    }

    /// <summary>
    /// Index into m_currentAsset.pageList. Several methods check it against Count because it can
    /// pass the last page after OnNextStage.
    /// </summary>
    private int m_currentStage;
    private TutorialAsset m_currentAsset;
    private Vector2 beginDragPoint = Vector2.zero;
    private Gfx2DRect m_customContent;
    private TutorialItem m_currentItem;
    private List<Helper> m_helperList = new List<Helper>();
    private List<ItemBkPos> m_bkPosList = new List<ItemBkPos>();
    private List<TutorialItem> m_onStageItemsList = new List<TutorialItem>();
    private TutorialInputReceiver m_inputReceiver;
    public bool forceUpdate;
    private bool m_bDrag = false;
    /// <summary>
    /// The receiver chosen by GetReceiver on a down input. Later drag or click inputs reuse it
    /// until the next down, or until OnEndStage clears it.
    /// </summary>
    private Gfx2DInputReceiverBase m_activeInputReceiver = null;

    private int m_originalBuildingLayer; 

    /// <summary>
    /// Runs whenever the widget is hidden, including by Suspend and OnEndTutorial, so input capture
    /// never outlives a visible overlay.
    /// </summary>
    void OnDisable() {
        Gfx2DInputManager.ReleaseInput(m_inputReceiver, this);
    }

    void OnEnable() {
        // Hidden on each activation. SetSkipButton only positions the button, so it stays hidden
        // unless it is shown elsewhere.
        tutorialSkipButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// The receiver is fetched before UpdateContent because UpdateContent captures input with it.
    /// The stage must be a valid page index, since UpdateContent indexes pageList without a check.
    /// </summary>
    public void ShowTutorial(TutorialAsset tutorialAsset, int stage) {
        m_currentAsset = tutorialAsset;
        m_currentStage = stage;
        gameObject.SetActive(true);
        m_currentItem = null;

        m_inputReceiver = GetComponent<TutorialInputReceiver>();

        UpdateContent();
    }
    
    /// <summary>
    /// Places the holder at the target rect's min corner, plus alignment times its size, plus an
    /// absolute offset. For example, xMin 0, width 800, alignment.x 0.5 and offset -20 give x =
    /// 380. A null target uses the holder's parent rect.
    /// </summary>
    Vector2 ComputePosition(Gfx2DRect targetRect, TutorialAsset.TutorialPage tutorialPage) {
        if (targetRect == null) {
            targetRect = tutorialHolder.parentRect;
        }

        Rect rect = targetRect.GetRect();
        float posx = rect.xMin + rect.width * tutorialPage.alignment.x + tutorialPage.holderAbsolutePosition.x;
        float posy = rect.yMin + rect.height * tutorialPage.alignment.y + tutorialPage.holderAbsolutePosition.y;

        Vector2 ret = Vector2.zero;
        ret.Set(posx, posy);
        return ret;
    }

    /// <summary>
    /// Raises an item onto the tutorial layer for this page and records it. An id that is already
    /// recorded, the null id, or an id that the manager cannot resolve does nothing.
    /// </summary>
    public void ActivateItem(Gfx2DRect rect2D, string itemId) {
        // avoid duplicates
        ItemBkPos itemBk = m_bkPosList.Find(x => x.item.itemId.Value == itemId);
        if (itemBk != null) {
            return;
        }

        TutorialItem item = 
            itemId == nullTutorialId
            ?
            null
            :
            TutorialManager.Instance.GetItem(itemId);
        if (item != null) {
            item.ActivateSelf();
            item.SetTutorialLayer();
            ItemBkPos itemBkPos = new ItemBkPos();
            itemBkPos.item = item;
            m_bkPosList.Add(itemBkPos);
        }
    }

    /// <summary>
    /// On a selectBuilding page, this moves that page's building back to m_originalBuildingLayer;
    /// Resume had moved it to the tutorial layer. The stage check allows a call after the last
    /// page. It then restores the layer of each activated item and sends stage-end to each extra
    /// item that UpdateContent started, and it clears both lists so the next page starts empty.
    /// </summary>
    private void RestoreItems() {
        if (m_currentStage <= m_currentAsset.pageList.Count - 1) {
            if (m_currentAsset.pageList[m_currentStage].inputType == TutorialAsset.InputType.selectBuilding) {
                BuildingComponent_Tutorial buildingComponent_tutorial = TutorialManager.Instance.GetBuildingInstance(m_currentAsset.pageList[m_currentStage].buildingId.Value);
                if (buildingComponent_tutorial != null) {
                    TutorialItem.SetLayer(buildingComponent_tutorial.transform, m_originalBuildingLayer);
                }
            }
        }
        foreach (var itemBkPos in m_bkPosList) {
            itemBkPos.item.RestoreLayer();
        }
        m_bkPosList.Clear();

        foreach (var item in m_onStageItemsList) {
            item.CallOnTutorialStageEnd();
        }
        m_onStageItemsList.Clear();
    }

    /// <summary>
    /// The pointer is placed at the element rect's min, plus its size scaled by relPosition, plus
    /// absPosition. For example, min (100,50), size (200,100), rel (0.5,1) and abs (0,10) give
    /// (200,160). A null item means the widget's own rect. The mode's int value drives the
    /// animator.
    /// </summary>
    private void SetPointer(PointerModeEnum mode, Vector2 relPosition, Vector2 absPosition, Gfx2DRect item) {
        if (item == null) {
            item = Rect2D;
        }
        if (mode == PointerModeEnum.idle) {
            pointer.gameObject.SetActive(false);
        }
        else {
            pointer.gameObject.SetActive(true);
            Gfx2DRect rect = pointer.GetComponent<Gfx2DRect>();
            pointer.SetInteger(pointerParamName, (int)mode);
            Rect elementRect = item.GetElementRect();
            rect.position = elementRect.min + Vector2.Scale(elementRect.size, relPosition) + absPosition;
            rect.UpdateFromElementRecursive();
            rect.RefreshLayout();
        }
    }

    /// <summary>
    /// Same placement rule as the pointer, but always relative to this widget's own element rect.
    /// </summary>
    private void SetSkipButton(Vector2 relPosition, Vector2 absPosition) {
        Gfx2DRect rect = tutorialSkipButton.GetComponent<Gfx2DRect>();
        Rect elementRect = Rect2D.GetElementRect();
        rect.position = elementRect.min + Vector2.Scale(elementRect.size, relPosition) + absPosition;
        rect.RefreshLayout();
    }

    /// <summary>
    /// Applies per-page camera overrides to BuildingManager. A null or empty list leaves the values
    /// set by earlier pages, and unknown ids are ignored.
    /// </summary>
    private void SetSpecificData(List<TutorialAsset.SpecificData> specificData)
    {
        if(specificData == null || specificData.Count == 0)
        {
            return;
        }
        foreach (var item in specificData)
        {
            switch (item.id)
            {
                case TutorialAsset.SpecificDataTypeEnum.zoomFactor:
                    BuildingManager.Instance.targetZoomFactor = item.floatData;
                break;
                case TutorialAsset.SpecificDataTypeEnum.cameraSpeedMultiplier:
                BuildingManager.Instance.cameraSpeedMultiplier = item.floatData;
                break;
                default:
                break;
            }
        }
    }

    public void UpdateContent() {
        Gfx2DRect rect2D = GetComponent<Gfx2DRect>();
        rect2D.RefreshLayout(true);
        
        // No bounds check here; callers must ensure m_currentStage is below pageList.Count.
        TutorialAsset.TutorialPage tutorialPage = m_currentAsset.pageList[m_currentStage];

        SetSpecificData(tutorialPage.specificData);

        m_currentItem = 
            tutorialPage.itemId.Value == nullTutorialId 
            ?
            null
            :
            TutorialManager.Instance.GetItem(tutorialPage.itemId.Value);
        Gfx2DRect itemRect2D =
            m_currentItem == null ? null : m_currentItem.GetComponent<Gfx2DRect>(); 

        // A delegate rect, when present, replaces the item's own rect as the pointer target.
        if (m_currentItem != null && m_currentItem.itemDelegate != null) {
            itemRect2D = m_currentItem.itemDelegate;
        }

        // update narrator icon
        narratorIcon.SetSprite(tutorialPage.narratorIcon == null ? defaultNarratorSprite : tutorialPage.narratorIcon);
		// With no page icon, the default sprite is still set but drawn fully transparent.
		narratorIcon.SetColor(tutorialPage.narratorIcon == null ?  new Color(0,0,0,0) : Color.white);

        // activate helpers
        foreach (var helperData in tutorialPage.helperList) {
            // Helpers from earlier pages are not cleared here, so they build up until their
            // pagesToLive runs out.
            CreateHelper(helperData);
        }

        // update input receivers
        ActivateItem(rect2D, tutorialPage.itemId.Value);
        // The drop target is highlighted as well. ActivateItem ignores it when it is the null id
        // or the same as itemId.
        ActivateItem(rect2D, tutorialPage.dropTargetId.Value);
        // Highlighting depends on isHighlighted. Separately, every extra item with a real id
        // receives stage-start once per page, deduplicated by itemId in m_onStageItemsList, and
        // RestoreItems later sends the matching stage-end.
        foreach (var extraItemData in tutorialPage.extraItems) {
            if (extraItemData.isHighlighted) {
                ActivateItem(rect2D, extraItemData.item.Value);
            }
            if (extraItemData.item.Value != DynamicEnum<TEnumTypeTutorialItemId>.DefaultValue) {
                TutorialItem extraItemTutComponent = TutorialManager.Instance.GetItem(extraItemData.item.Value);
                if (extraItemTutComponent != null 
                    && 
                    m_onStageItemsList.Find(x=>x.itemId.Value == extraItemTutComponent.itemId.Value) == null
                ) {
                    extraItemTutComponent.CallOnTutorialStageStart();
                    m_onStageItemsList.Add(extraItemTutComponent);
                }
            }
        }

		if(tapToContinueText) {
			// "Tap to continue" appears only on narrative-only pages, where any down or click
			// advances the page.
			tapToContinueText.gameObject.SetActive(tutorialPage.narrativeOnly);
		}
        
        // update narrative
        textLayout.paddingLeft = tutorialPage.textPadding.x;
        textLayout.paddingRight = tutorialPage.textPadding.y;
        tutorialText.SetText(tutorialPage.text);
        // The text's parent rect is the layout slot whose height is shared with the custom-content
        // holder below.
        Gfx2DRect customContentRect2D = tutorialText.Rect2D.parentRect;

        // handle prefab
        if (
            tutorialPage.customContentData != null
            &&
            tutorialPage.customContentData.customContent != null
        ) {
            // Content left from a previous call is destroyed first, so at most one custom-content
            // instance exists.
            if (m_customContent != null) {
                DestroyImmediate(m_customContent.gameObject);
            }
            m_customContent = Instantiate(tutorialPage.customContentData.customContent);
            m_customContent.gameObject.SetActive(true);
            prefabHolder.gameObject.SetActive(true);
            // The prefab holder takes the flexible height, and the text slot is fixed to
            // textHeight. Without custom content the text slot takes all flexible height instead.
            prefabHolder.flexFactor.y = 1;
            customContentRect2D.minSize.y = tutorialPage.customContentData.textHeight;
            customContentRect2D.flexFactor.y = 0;
            m_customContent.SetParent( prefabHolder );
        }
        else {
            prefabHolder.gameObject.SetActive(false);
            customContentRect2D.minSize.y = 0;
            customContentRect2D.flexFactor.y = 1;            
        }

        // if anchorItemId is invalid, anchorRect2D is null.
        TutorialItem anchorItem = TutorialManager.Instance.GetItem(tutorialPage.anchorItemId.Value);
        Gfx2DRect anchorRect2D = 
            (anchorItem == null) ? null : anchorItem.GetComponent<Gfx2DRect>();
            
        // update narrative size and position
        tutorialHolder.size = tutorialPage.holderSize;
        tutorialHolder.pivot = tutorialPage.pivot;
        tutorialHolder.position = ComputePosition(anchorRect2D, tutorialPage);
        tutorialHolder.UpdateFromElement();
        tutorialHolder.RefreshLayout();
        Gfx2DMesh mesh = tutorialHolder.GetComponent<Gfx2DMesh>();
        if (mesh != null) {
            // Regenerated because the holder size may have changed.
            mesh.CreateMesh();
        }

        // update narrator widget
        if (narratorLabelText) {
            narratorLabelText.SetText(tutorialPage.narratorName);
        }
        // rect2D is reused here to mean the narrator widget, no longer this widget's own rect.
        rect2D = narratorWidget;
		if (tutorialPage.narratorIcon == null) {
			narratorWidget.gameObject.SetActive(false);
            if(narratorName) {
                narratorName.gameObject.SetActive(false);
            }
		}
		else {
			narratorWidget.gameObject.SetActive(true);
			// Size rule: both iconSize parts positive uses them as they are; one positive part
			// scales the sprite size keeping its aspect; neither uses the sprite's native size.
			// For example, a 200x100 sprite with iconSize (50,0) gives height 50*100/200 = 25, so
			// the size is (50,25).
			Vector2 widgetSize = tutorialPage.narratorIcon.rect.size;
			if (tutorialPage.iconSize.x > 0) {
				if (tutorialPage.iconSize.y > 0) {
					widgetSize = tutorialPage.iconSize;
				}
				else {
					// x is active, y is inactive
					widgetSize.y = tutorialPage.iconSize.x * widgetSize.y / widgetSize.x;
					widgetSize.x = tutorialPage.iconSize.x;	
				}
			}
			else if (tutorialPage.iconSize.y > 0) {
				// y is active, x is inactive
				widgetSize.x = tutorialPage.iconSize.y * widgetSize.x / widgetSize.y;
				widgetSize.y = tutorialPage.iconSize.y;	
			}
			
			rect2D.size = widgetSize;
            Vector2 iconPosition = rect2D.position;
			rect2D.pivot = tutorialPage.iconPivot;
            
            // Placed relative to the parent rect: its position, plus iconRelativePosition times
            // its size, plus iconAbsolutePosition. The value read just above is overwritten.
            iconPosition = 
				rect2D.parentRect.position + Vector2.Scale(tutorialPage.iconRelativePosition, rect2D.parentRect.size) 
				+ tutorialPage.iconAbsolutePosition;

            if (narratorName) {
                narratorName.gameObject.SetActive(true);
                // The name sits at the parent's position, shifted vertically by the parent's
                // height minus 2 units.
                narratorName.position = rect2D.parentRect.position + new Vector2(0, rect2D.parentRect.size.y - 2);
                narratorName.RefreshLayout();
            }
            rect2D.position = iconPosition; 

			rect2D.UpdateFromElement();
			rect2D.RefreshLayout();
		}
        

        if (narratorLabel != null) {
            // The label is shown only when both labelSize components are positive. It is then
            // placed by the same parent-relative rule as the icon.
            if (tutorialPage.labelSize.x <= 0 || tutorialPage.labelSize.y <= 0) {
                narratorLabel.gameObject.SetActive(false);
            }
            else {
                narratorLabel.gameObject.SetActive(true);
                rect2D = narratorLabel;
                
                Vector2 widgetSize = tutorialPage.labelSize;
                rect2D.size = widgetSize;
                Vector2 position = rect2D.position;
                rect2D.pivot = tutorialPage.labelPivot;
                position = 
                    rect2D.parentRect.position + Vector2.Scale(tutorialPage.labelRelativePosition, rect2D.parentRect.size) 
                    + tutorialPage.labelAbsolutePosition;
                rect2D.position = position; 
                rect2D.UpdateFromElement();
                rect2D.RefreshLayout();
            }
        
        }

        fadeLayer.SetColor(tutorialPage.fadeColor);

        if (pointer != null) {
            // The item exists but has no Gfx2DRect and no delegate, so it is treated as a world
            // object. Its origin is projected through the gameplay camera and converted to a
            // fraction of this widget's screen rect. For example, screen x 480 in a rect from 0
            // with width 960 gives 0.5. pointerRelativePosition is not used in this branch.
            if (m_currentItem != null && itemRect2D == null) {
                Vector3 screenPoint = MainGameObject.Instance.gameplayCamera.WorldToScreenPoint(m_currentItem.transform.TransformPoint(Vector3.zero));
                Rect canvasRect = Rect2D.GetScreenRect();
                Vector2 relativePositionNewOrigin = new Vector2();
                relativePositionNewOrigin.x = (screenPoint.x - canvasRect.xMin)/ canvasRect.width;
                relativePositionNewOrigin.y = (screenPoint.y - canvasRect.yMin) / canvasRect.height;
                SetPointer(tutorialPage.pointerMode, relativePositionNewOrigin, tutorialPage.pointerAbsolutePosition, Rect2D);
            }
            else if(tutorialPage.itemId.Value != DynamicEnum<TEnumTypeTutorialItemId>.DefaultValue) {
                // itemRect2D is null when the id does not resolve to an item, and SetPointer then
                // falls back to this widget's rect.
                SetPointer(tutorialPage.pointerMode, tutorialPage.pointerRelativePosition, tutorialPage.pointerAbsolutePosition, itemRect2D);
            }
            else  if(tutorialPage.buildingId.Value != DynamicEnum<TEnumTutorialBuildingId>.DefaultValue) {
                // Building pages point relative to this widget, using the page's relative and
                // absolute offsets.
                SetPointer(tutorialPage.pointerMode, tutorialPage.pointerRelativePosition, tutorialPage.pointerAbsolutePosition, Rect2D);
            }
            else {
                SetPointer(PointerModeEnum.idle, Vector2.zero, Vector2.zero, null);
            }
        }

        SetSkipButton( tutorialPage.skipButtonRelativePosition, tutorialPage.skipButtonAbsolutePosition );

        // update input 
        Gfx2DInputManager.CaptureInput(m_inputReceiver, this);
    }

    /// <summary>
    /// The helper is parented to the holder's canvas by default. When parentId resolves to an item,
    /// it is parented to that item's rect instead. The prefab must be a Gfx2DRect for the cast, and
    /// the parent is refreshed so the new child is laid out.
    /// </summary>
    void CreateHelper(TutorialAsset.HelperData helperData) {
        Gfx2DRect helperInstance = (Gfx2DRect)Instantiate(helperData.helperPrefab);
        Gfx2DElement helperParent = tutorialHolder.canvas;
        if (helperData.parentId.Value != nullTutorialId) {
            TutorialItem parentItem = TutorialManager.Instance.GetItem(helperData.parentId.Value);
            if (parentItem != null) {
                helperParent = parentItem.GetComponent<Gfx2DRect>();
            }
        }

        helperInstance.SetParent(helperParent);
        helperInstance.gameObject.SetActive(true);
        helperParent.RefreshLayout(); 

        Helper helper = new Helper();
        helper.helper = helperInstance;
        helper.pagesToLive = helperData.pagesToLive;

        m_helperList.Add(helper);
    }

    public void OnNextStage() {
        // OnEndStage runs before the increment, so its events and analytics use the finished
        // page's index.
        OnEndStage();

        m_currentStage++;
        // Past the last page the tutorial ends. Otherwise the new page's load event fires, the
        // manager gets its index and save point, and then the content is rebuilt.
        if (m_currentStage > m_currentAsset.pageList.Count - 1) {
            // end tutorial!
            OnEndTutorial();
        }
        else {
            if (m_currentAsset.pageList[m_currentStage].onLoadEventId.Value != TutorialManager.Instance.nullTutorialItemId) {
                TutorialManager.Instance.OnTutorialEvent(m_currentAsset.pageList[m_currentStage].onLoadEventId.Value);
            }

            if (m_currentStage <= m_currentAsset.pageList.Count - 1) {
                // call this just for the new stage. 
                TutorialManager.Instance.OnTutorialUpdate(m_currentStage, m_currentAsset.pageList[m_currentStage].savePoint);
                // continue tutorial
                UpdateContent();
            }
        }
    }

    /// <summary>
    /// Input is released before the items are restored. Custom content is destroyed, and helpers
    /// age. The step-end analytics and the page's gameplay event are sent last, still for the
    /// current page index.
    /// </summary>
    public void OnEndStage() {
        // reset target, in case we are finishing due to a drop and not a drag
        m_activeInputReceiver = null;

        Gfx2DInputManager.ReleaseInput(m_inputReceiver, this);

        // the widget stack order may change in next stage
        RestoreItems();

        if (m_customContent != null) {
            DestroyImmediate(m_customContent.gameObject);
        }

        // update helper counters
        int helperCount = m_helperList.Count;
        // Walks backwards so RemoveAt does not shift helpers that have not been visited yet.
        for (int i = helperCount - 1; i >= 0; i--) {
            if (m_helperList[i].pagesToLive <= 0) {
                DestroyImmediate(m_helperList[i].helper.gameObject);
                m_helperList.RemoveAt(i);
            }
            else {
                m_helperList[i].pagesToLive--;
            }
        }

        // call events
        if (NWPDDNA.Instance != null) {
            NWPDDNA.Instance.SendTutorialStepEnd(m_currentAsset.id.Value,m_currentStage);
        }
        if (m_currentAsset.pageList[m_currentStage].gameplayEventId.Value != TutorialManager.Instance.nullTutorialItemId) {
            TutorialManager.Instance.OnTutorialEvent(m_currentAsset.pageList[m_currentStage].gameplayEventId.Value);
        }
    }

    public void OnEndTutorial() {
        // Hiding triggers OnDisable, which releases input before the manager is told that the
        // tutorial has ended.
        gameObject.SetActive(false);

        TutorialManager.Instance.OnTutorialEnd();

        // no tutorial, no widgets
        int helperCount = m_helperList.Count;
        // Every helper is destroyed whatever its pagesToLive, walking backwards for safe removal.
        for (int i = helperCount - 1; i >= 0; i--) {
            DestroyImmediate(m_helperList[i].helper.gameObject);
            m_helperList.RemoveAt(i);
        }
    }

    /// <summary>
    /// Only a down input picks a new receiver; other input types return the one picked on the last
    /// down. The current item is a candidate when it is under the point and has a receiver. An
    /// interactive extra item under the point replaces it only with a smaller transform z. For
    /// example, a current item at z 5 loses to an extra at z 2. The result is null when nothing
    /// qualifies.
    /// </summary>
    Gfx2DInputReceiverBase GetReceiver(Vector2 canvasPosition, Gfx2DInputTypeEnum inputType, List<TutorialAsset.ExtraItemData> extraItemList) {
        if (inputType != Gfx2DInputTypeEnum.down) {
            return m_activeInputReceiver;
        }

        m_activeInputReceiver = null;
        Gfx2DRect frontMostRect = null;
        
        if (m_currentItem != null) {
            Gfx2DRect currentItemRect = m_currentItem.GetComponent<Gfx2DRect>();
            if (currentItemRect != null
                && currentItemRect.IsCanvasPointInRect(canvasPosition)
                && m_currentItem.GetComponent<Gfx2DInputReceiverBase>() != null
            ) {
                frontMostRect = m_currentItem.GetComponent<Gfx2DRect>();
            }
        }

        foreach (var item in extraItemList) {
            if (item.isInteractive) {
                TutorialItem extraItem = TutorialManager.Instance.GetItem(item.item.Value);
                if (extraItem != null) {
                    Gfx2DRect rect = extraItem.GetComponent<Gfx2DRect>();
                    Gfx2DInputReceiverBase inputReceiver = extraItem.GetComponent<Gfx2DInputReceiverBase>();
                    if (inputReceiver != null && rect.IsCanvasPointInRect(canvasPosition)) {
                        if (frontMostRect == null || rect._transform.position.z < frontMostRect._transform.position.z) {
                            frontMostRect = rect;
                        }
                    }
                }
            }
        }

        m_activeInputReceiver =
            frontMostRect == null 
            ?
            null
            :
            frontMostRect.GetComponent<Gfx2DInputReceiverBase>();
         
        return m_activeInputReceiver;
    }

    public void OnEventFromLogic(TutorialAsset.InputType eventType) {
        // Game events that arrive after the last page are ignored. Otherwise the page advances
        // only when the event equals its input type.
        if (m_currentStage >= m_currentAsset.pageList.Count) {
            return;
        }
        TutorialAsset.TutorialPage tutorialPage = m_currentAsset.pageList[m_currentStage];
        if (tutorialPage.inputType == eventType) {
            this.OnNextStage();
        }
    }
    
    public void OnReceiveInput(Gfx2DInputManager.InputChannel inputChannel, Vector2 canvasPosition, Gfx2DInputTypeEnum inputType) {
        // A visible skip button under the touch takes the input exclusively, before any page logic
        // or bounds check.
        if(
            tutorialSkipButton != null 
            && 
            tutorialSkipButton.gameObject.activeSelf
            &&
            tutorialSkipButton.Rect2D.IsCanvasPointInRect(canvasPosition)
        )
        {
            
            tutorialSkipButton.OnReceiveInput(inputChannel, canvasPosition, inputType);
            return;
        }

        if (m_currentStage >= m_currentAsset.pageList.Count) {
            return;
        }
        
        TutorialAsset.TutorialPage tutorialPage = m_currentAsset.pageList[m_currentStage];
        Gfx2DRect itemRect =
            m_currentItem == null ? null : m_currentItem.GetComponent<Gfx2DRect>(); 
        
        Gfx2DInputReceiverBase inputReceiver = null;

        // Narrative-only pages never forward input, so inputReceiver stays null there and any
        // matching input advances the page.
        if (!tutorialPage.narrativeOnly) {
            inputReceiver = GetReceiver(canvasPosition, inputType, tutorialPage.extraItems);
            if (inputType == Gfx2DInputTypeEnum.down || inputType == Gfx2DInputTypeEnum.drag) {
                // On down or drag, a touch outside the current item discards the receiver, so an
                // extra item outside it cannot take over. This does not apply when the page sets
                // useAllItems or has no item rect.
                if (itemRect != null && !itemRect.IsCanvasPointInRect(canvasPosition) && !tutorialPage.useAllItems) {
                    // if touch isn't on the item that will resume the tutorial, then ignore this touch
                    m_activeInputReceiver = null;
                    inputReceiver = null;
                }
                else {
                    // touch started (and possibly ended) on the item that will resume the tuto!
                    m_activeInputReceiver = inputReceiver;
                }
            }
            // Forwarding happens before the page check below, so the item reacts to the input that
            // ends its page.
            if (inputReceiver != null) {
                inputReceiver.OnReceiveInput(inputChannel, canvasPosition, inputType);
            }
        }

        switch (inputType) {
            case Gfx2DInputTypeEnum.down:
                if (tutorialPage.inputType == TutorialAsset.InputType.down) {
                    if (tutorialPage.narrativeOnly || inputReceiver != null) {
                        this.OnNextStage();
                    }
                }
                break;
            case Gfx2DInputTypeEnum.longPress:
                // A long press also completes a click page.
                if (tutorialPage.inputType == TutorialAsset.InputType.click) {
                    if (tutorialPage.narrativeOnly || inputReceiver != null) {
                        this.OnNextStage();
                    }
                }
                break;
            case Gfx2DInputTypeEnum.click:
                if (tutorialPage.inputType == TutorialAsset.InputType.click) {
                    if (tutorialPage.narrativeOnly || inputReceiver != null) {
                        this.OnNextStage();
                    }
                }
                else if (tutorialPage.inputType == TutorialAsset.InputType.selectBuilding) {
                    // A building already picked by the building helper is accepted as it is.
                    // Otherwise the building at the touch is tapped through BuildingManager, and
                    // only then does the page advance. Either way its tutorial id must equal the
                    // page's buildingId.
                    BuildingInstance buildingInstance = BuildingManager.Instance.PickObjectBuildingHelper();
                    if (buildingInstance == null) {
                        buildingInstance = BuildingManager.Instance.GetBuildingAtCanvasPos(canvasPosition);
                        if (buildingInstance != null) {
                            BuildingComponent_Tutorial buildingComponent_tutorial = buildingInstance.GetComponent<BuildingComponent_Tutorial >();
                            if (buildingComponent_tutorial != null &&  buildingComponent_tutorial.GetTutorialId() == tutorialPage.buildingId.Value) {
                                BuildingManager.Instance.TapOnBuilding(buildingInstance);
                                OnNextStage();
                            }
                        }
                    }
                    else
                    {
                        BuildingComponent_Tutorial buildingComponent_tutorial = buildingInstance.GetComponent<BuildingComponent_Tutorial >();
                        if (buildingComponent_tutorial != null &&  buildingComponent_tutorial.GetTutorialId() == tutorialPage.buildingId.Value) {
                            OnNextStage();
                        }
                    }
                }
                else if (tutorialPage.inputType == TutorialAsset.InputType.unselectBuilding) {
                    // Deselection is forced first; the page advances only if WindowManager then
                    // reports no current building.
                    BuildingManager.Instance.TapOnBuilding(null);
                    if (WindowManager.currentBuilding == null) {
                        OnNextStage();
                    }
                }
                break;
            default:
                break;
        }
    }

    public void Suspend() {
        // Items are restored before hiding, so the game underneath no longer sees tutorial layers
        // while the overlay is away.
        RestoreItems();
        gameObject.SetActive(false);
        Gfx2DInputManager.ReleaseInput(m_inputReceiver, this);
    }

    public void Resume() {
        gameObject.SetActive(true);
        Gfx2DInputManager.CaptureInput(m_inputReceiver, this);

        TutorialAsset.TutorialPage tutorialPage = m_currentAsset.pageList[m_currentStage];
        // Positions against the page's anchor item, as UpdateContent does.
        TutorialItem anchorItem = TutorialManager.Instance.GetItem(tutorialPage.anchorItemId.Value);
        Gfx2DRect anchorRect2D =
            (anchorItem == null) ? null : anchorItem.GetComponent<Gfx2DRect>();
        tutorialHolder.position = ComputePosition(anchorRect2D, tutorialPage);
        tutorialHolder.UpdateFromElement();
        tutorialHolder.RefreshLayout();
        // Puts the page's building back on the tutorial layer, reversing what RestoreItems does
        // for selectBuilding pages.
        if (m_currentAsset.pageList[m_currentStage].inputType == TutorialAsset.InputType.selectBuilding) {
            BuildingComponent_Tutorial buildingComponent_tutorial = TutorialManager.Instance.GetBuildingInstance(m_currentAsset.pageList[m_currentStage].buildingId.Value);
            if (buildingComponent_tutorial != null) {
                TutorialItem.SetLayer(buildingComponent_tutorial.transform, TutorialManager.Instance.tutorialBuildingLayer);
            }
        }
    }

    public void OnSkip() {
        RestoreItems();
        // The skip flag is set before OnEndTutorial notifies the manager. Afterwards every tracked
        // tutorial building goes back to the original layer.
        TutorialManager.Instance.SkipTutorial = true;
        OnEndTutorial();
        RestoreTutorialBuildings();
    }

    void RestoreTutorialBuildings() {
        for (int i = 0; i < TutorialManager.Instance.tutorialdBuildingList.Count; i++) {
            if (TutorialManager.Instance.tutorialdBuildingList[i] != null) {
                TutorialItem.SetLayer(TutorialManager.Instance.tutorialdBuildingList[i].transform, m_originalBuildingLayer);
            }
        }
    }

    void Update() {
        // Setting forceUpdate rebuilds the current page once. The flag is cleared first, so the
        // rebuild does not repeat each frame.
        if (forceUpdate) {
            forceUpdate = false;
            this.UpdateContent();
        }
    }

    internal int GetCurrentStage() {
        return m_currentStage;
    }
}
