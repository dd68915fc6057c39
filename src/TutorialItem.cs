/*
 * Marks a GameObject as a tutorial target with an item id. When SelfRegister is set, it registers
 * with TutorialManager once the manager is initialized, retrying from Update, and unregisters on
 * disable. SetTutorialLayer and SetDefaultLayer move the item or its itemDelegate to another layer
 * and adjust masking after saving the old mask settings, which RestoreLayer writes back along with
 * the recorded layer.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class TutorialItem : MonoBehaviour
{
    public delegate void StartTutorialDelegate();

    public TutorialItemIdEnum itemId;
    public TutorialAssetIdEnum apartOfAsset;
    public TutorialAsset tutorialAsset;
    public bool Persistent;
    /// <summary>
    /// This stays -1 until the first successful RegisterItem records this GameObject's layer;
    /// RestoreLayer returns to it.
    /// </summary>
    private int m_originalLayer = -1;
    private int m_originalMaskId = -1;
    private bool m_bOriginalMask;
    private bool m_bOriginalRenderMask;
    private bool m_bOriginalIgnoreMask;
    /// <summary>
    /// This is set through the out parameter of TutorialManager.RegisterItem, so it is true only
    /// when the manager accepted the item.
    /// </summary>
    private bool m_bRegistered;
    public bool SelfRegister = true;
    public Gfx2DRect itemDelegate;
    public Gfx2DRect rect2D;
    public TutorialItem.StartTutorialDelegate startTutorialDelegate = null;
    
    public int unlockLevel;
    
    public UnityEvent OnTutorialStart;

    public UnityEvent OnTutorialEnd;

    public UnityEvent OnTutorialStageStart;

    public UnityEvent OnTutorialStageEnd;

    void OnEnable()
    {
        // The flag is cleared on every enable so the item registers again after being disabled.
        m_bRegistered = false;
        if (rect2D == null)
        {
            rect2D = GetComponent<Gfx2DRect>();
        }
        if (itemId.Value != DynamicEnum<TEnumTypeTutorialItemId>.DefaultValue && SelfRegister)
        {
            RegisterItem(false);
        }
    }

    void OnDisable()
    {
        // ReferenceEquals tests for a real null reference, bypassing any == overload on the id
        // type.
        if (TutorialManager.Instance != null &&
            TutorialManager.Instance.initialized && 
            m_bRegistered &&
            !ReferenceEquals(itemId, null))
        {
            Unregister();
        }
    }
    public void Unregister()
    {
        TutorialManager.Instance.UnregisterItem(this, this.itemId.Value);
        m_bRegistered = false;
    }
    public void SetTutorialLayer()
    {
        Gfx2DRect selfRect = itemDelegate == null ? GetComponent<Gfx2DRect>() : itemDelegate;

        if(selfRect != null)
        {
            // Nothing is recorded yet, so registration is tried now to capture the layer before it
            // is overwritten below.
            if (m_originalLayer < 0)
            {
                RegisterItem(false);
            }

            SetLayer(TutorialManager.Instance.tutorialLayer);

            // These values are saved before being overwritten. Call RestoreLayer before the next
            // SetTutorialLayer or SetDefaultLayer, since a second call would save the already
            // changed values.
            m_originalMaskId = selfRect.maskId;
            m_bOriginalMask = selfRect.isMask;
            m_bOriginalRenderMask = selfRect.renderMask;
            m_bOriginalIgnoreMask = selfRect.ignoreMask;

            selfRect.ignoreMask = false;
            
            int currentMaskId = selfRect.currentMaskId;

            // This checks this GameObject for a MeshRenderer even when itemDelegate is the rect
            // being changed. With one and a current mask id of 0 or more, the rect becomes a
            // rendering mask with that id; without one, it ignores masks.
            if(GetComponent<MeshRenderer>() != null)
            {                
                if(currentMaskId >= 0)
                {
                    selfRect.maskId = currentMaskId;
                    selfRect.renderMask = true;
                    selfRect.isMask = true;
                }
            }
            else
            {
                selfRect.ignoreMask = true;
            }
                       
            selfRect.UpdateMaterial(null);
            selfRect.RefreshLayout();
        }
        else
        {
            SetLayer(TutorialManager.Instance.tutorialBuildingLayer);
        }
    }

    /// <summary>
    /// Walks up parentRect links and returns the first layer that differs from invalidLayer, or
    /// invalidLayer when none does. For example, a rect on the tutorial layer whose parent is on
    /// layer 5 gives 5.
    /// </summary>
    private int GetValidLayer(Gfx2DRect rect, int invalidLayer)
    {
        while (rect != null)
        {
            if (rect.gameObject.layer != invalidLayer)
                return rect.gameObject.layer;
            rect = rect.parentRect;
        }
        return invalidLayer;
    }

    public void RestoreLayer()
    {
        Gfx2DRect selfRect = itemDelegate == null ? GetComponent<Gfx2DRect>() : itemDelegate;

        // If the item registered while already on the tutorial layer, the recorded layer is that
        // same layer. The nearest ancestor rect on another layer then supplies the layer and
        // replaces the record.
        if (m_originalLayer == TutorialManager.Instance.tutorialLayer)
            m_originalLayer = GetValidLayer(selfRect, TutorialManager.Instance.tutorialLayer);

        SetLayer(m_originalLayer);

        if (selfRect != null)
        {
            selfRect.maskId = m_originalMaskId;
            selfRect.isMask = m_bOriginalMask;
            selfRect.renderMask = m_bOriginalRenderMask;
            selfRect.ignoreMask = m_bOriginalIgnoreMask;
            selfRect.RefreshLayout();
        }
    }

    void SetLayer(int iLayer)
    {
        SetLayer(itemDelegate == null ? this.transform : itemDelegate.transform, iLayer);
    }

    public static void SetLayer(Transform _transform, int iLayer)
    {
        _transform.gameObject.SetLayer( iLayer, true );
    }

    public void OnStartTutorial()
    {
        if (this.startTutorialDelegate != null)
        {
            startTutorialDelegate.Invoke();
        }
    }

    public void RegisterItem(bool bForce)
    {
        // Forcing clears the flag, so the manager is asked again even after an earlier success.
        if (bForce)
            m_bRegistered = false;

        if (!m_bRegistered && TutorialManager.Instance != null && TutorialManager.Instance.initialized &&
            !ReferenceEquals(itemId, null) && 
            itemId.Value != DynamicEnum<TEnumTypeTutorialItemId>.DefaultValue)
        {
            TutorialManager.Instance.RegisterItem(this, this.itemId.Value, out m_bRegistered);

            if (m_originalLayer < 0)
                m_originalLayer = this.gameObject.layer;
        }
    }

    void Update()
    {
        // This retries each frame while the item self-registers and is unregistered, which covers
        // items enabled before TutorialManager was initialized.
        if(SelfRegister && !m_bRegistered && itemId.Value != DynamicEnum<TEnumTypeTutorialItemId>.DefaultValue)
            RegisterItem(false);
    }

    public void ActivateSelf()
    {
        if (!this.gameObject.activeInHierarchy)
            this.gameObject.SetActive(true);
    }

    public void ActivateRect()
    {
        if (rect2D != null && !this.rect2D.gameObject.activeInHierarchy)
            this.rect2D.gameObject.SetActive(true);
    }
    public void DeactivateRect()
    {
        if (rect2D != null)
            this.rect2D.gameObject.SetActive(false);
    }
    public void FlashObject()
    {
        ActivateSelf();
        Gfx2DFlashHelper flashHelper = GetComponent<Gfx2DFlashHelper>();
        if (flashHelper != null)
            flashHelper.StartFlash();
    }

    public void DeactivateSelf()
    {
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Mirrors SetTutorialLayer with gfx2DLayer and defaultLayer, writing the same saved mask
    /// fields that RestoreLayer reads.
    /// </summary>
    public void SetDefaultLayer()
    {
        Gfx2DRect selfRect = itemDelegate == null ? GetComponent<Gfx2DRect>() : itemDelegate;

        if (selfRect != null)
        {
            if (m_originalLayer < 0)
            {
                RegisterItem(false);
            }

            SetLayer(TutorialManager.Instance.gfx2DLayer);

            m_originalMaskId = selfRect.maskId;
            m_bOriginalMask = selfRect.isMask;
            m_bOriginalRenderMask = selfRect.renderMask;
            m_bOriginalIgnoreMask = selfRect.ignoreMask;

            selfRect.ignoreMask = false;

            int currentMaskId = selfRect.currentMaskId;

            if (GetComponent<MeshRenderer>() != null)
            {
                if (currentMaskId >= 0)
                {
                    selfRect.maskId = currentMaskId;
                    selfRect.renderMask = true;
                    selfRect.isMask = true;
                }
            }
            else
            {
                selfRect.ignoreMask = true;
            }

            selfRect.UpdateMaterial(null);
            selfRect.RefreshLayout();
        }
        else
        {
            SetLayer(TutorialManager.Instance.defaultLayer);
        }
    }
    
    /// <summary>
    /// Each of the four Call hooks fires its UnityEvent only when the field is not null.
    /// </summary>
    internal void CallOnTutorialStart()
    {
        if (OnTutorialStart != null)
        {
            OnTutorialStart.Invoke();
        }
    }

    internal void CallOnTutorialStageStart()
    {
        if (OnTutorialStageStart != null)
        {
            OnTutorialStageStart.Invoke();
        }
    }

    internal void CallOnTutorialEnd()
    {
        if (OnTutorialEnd != null)
        {
            OnTutorialEnd.Invoke();
        }
    }

    internal void CallOnTutorialStageEnd()
    {
        if (OnTutorialStageEnd != null)
        {
            OnTutorialStageEnd.Invoke();
        }
    }
}
