/*
 * Gfx2DWindowContent is the base for anything shown inside a window. Gfx2DWindow places such
 * content into a main or secondary panel, sets its frame, title, background and minimum size, and
 * drives the open, close, push-back and restore transitions. The public Open, Close, PushBack and
 * Restore calls set flags and fire UnityEvents. The OnEvent handlers and OnRestoreFirstFrame then
 * do the content swaps and layout when they are called. PushBack loads new content into the
 * secondary panel and the later OnEventOpen promotes it to main. Restore stores content that
 * OnRestoreFirstFrame swaps in as main, moving the current main to the secondary panel.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(Gfx2DRect))]
public class Gfx2DWindowContent : Gfx2DComponent
{
    public string title;
    public Sprite backgroundSprite;
    /// <summary>
    /// Used only when useWindowSize is set: x becomes the column's minimum width and y the row's
    /// minimum height.
    /// </summary>
    public Vector2 windowSize = new Vector2(1000.0f, 700.0f);
    public bool useWindowSize = false;
    public bool useCustomTitle = false;

    /// <summary>
    /// Passed to SetContent as isSimpleWin. The content is then parented to the simple rect, and
    /// the title, background and title bar are left untouched.
    /// </summary>
    [Tooltip("disable the standard window frame with close btn")]
    [Space]
    public bool disableWinFrame = false;

    [System.Serializable]
    public class WindowButton
    {
        public string id;
        public Sprite sprite;
        public UnityEvent onClick;
    }

    /// <summary>
    /// Assigned by SetContent at runtime.
    /// </summary>
    [System.NonSerialized] [Space] public Gfx2DWindow window;
    
    public virtual void OnOpen() { }
    public virtual void OnOpenComplete() { }
    public virtual void OnClose() { }
    public virtual void OnRefresh() { }
    /// <summary>
    /// CloseButtonHandler calls this on the main content, so an override can replace what the close
    /// button does.
    /// </summary>
    public virtual void OnCloseWindow()
    {
        WindowManager.Instance.CloseWindow();
    }
}

public class Gfx2DWindow : Gfx2DComponent
{
    [System.Serializable]
    public class PanelData
    {
        public Gfx2DMesh_Sprite windowPanel;
        public Gfx2DMesh_Text windowTitle;
        public Gfx2DRect contentRect;
        public Gfx2DRect windowRowRect;
        public Gfx2DRect windowColumnRect;
        public Gfx2DRect titleBar;

        public Gfx2DRect panelContentSimpleRect;
        public Gfx2DRect panelContentWithFrameRect;
    }

    public UnityEvent openEvent;
    public UnityEvent closeEvent;

    public UnityEvent pushBackEvent;
    public UnityEvent pushBackEndEvent;

    public UnityEvent restoreEvent;

    public PanelData mainPanel;
    public PanelData secondaryPanel;

    /// <summary>
    /// Panel minimum sizes captured the first time content with useWindowSize is shown, and put
    /// back for content without it. Vector2.zero means nothing has been captured yet.
    /// </summary>
    private Vector2 defaultSize = Vector2.zero;

    private Gfx2DWindowContent m_mainContent;
    private Gfx2DWindowContent m_secondaryContent;
    private Gfx2DWindowContent m_restoreContent;

    /// <summary>
    /// Set by OnEventPushBack and cleared by every public transition call. OnEventOpen reads it to
    /// take the promote-secondary path.
    /// </summary>
    private bool m_bIsPushingBack = false;
    /// <summary>
    /// Set by Restore and cleared only by Open. While set, the last branch of OnEventOpen hides the
    /// secondary content instead of calling OnOpenComplete.
    /// </summary>
    private bool m_bIsRestoring = false;
    /// <summary>
    /// Set in OnEventOpen and cleared in OnEventClose, so it stays false between Open and the open
    /// event. Open acts only while this is false; Close, Restore and PushBack act only while it is
    /// true.
    /// </summary>
    private bool m_bIsOpen = false;

    public Gfx2DWindowContent GetContent(bool bMain = true)
    {
        return bMain ? m_mainContent : m_secondaryContent;
    }

    /// <summary>
    /// The flag picks both the panel and the field. Null content only sets that panel's title text,
    /// but the field is still overwritten with null.
    /// </summary>
    public void SetContent(Gfx2DWindowContent content, bool bMain = true, bool bIsAlreadyOpen = true)
    {
        SetContent(
            content,
            bMain ? mainPanel : secondaryPanel,
            bIsAlreadyOpen,
            content == null ? false : content.disableWinFrame);

        if (bMain)
            m_mainContent = content;
        else
            m_secondaryContent = content;
    }

    public void CloseButtonHandler()
    {
        m_mainContent.OnCloseWindow();
    }
    
    public void Open(Gfx2DWindowContent newContent)
    {
        m_bIsPushingBack = false;

        // Passing false for bIsAlreadyOpen makes SetContent call the new content's OnOpen.
        if (!m_bIsOpen)
        {
            this.gameObject.SetActive(true);            
            m_restoreContent = null;
            SetContent(newContent, true, false);
            openEvent.Invoke();
            m_bIsRestoring = false;
        }
    }

    public void Close()
    {
        m_bIsPushingBack = false;

        if (m_bIsOpen)
        {
            closeEvent.Invoke();
            // Close only notifies listeners and WindowManager. The content teardown happens later
            // in OnEventClose.
            WindowManager.Instance.OnCloseWindow();
        }
    }

    public void OnEventOpen()
    {
        // The old main is hidden and the secondary content moves into the main panel. The default
        // already-open flag keeps its OnOpen, already run in PushBack, from repeating. The null
        // call clears the secondary field.
        if (m_bIsPushingBack)
        {
            m_mainContent.gameObject.SetActive(false);
            SetContent(m_secondaryContent);
            SetContent(null, false);

            Gfx2DRect rect = GetComponent<Gfx2DRect>();
            rect.UpdateFromTransformRecursive();
            rect.RefreshLayout();

            m_bIsOpen = true;
        }
        else
        {
            Gfx2DRect rect = GetComponent<Gfx2DRect>();
            rect.UpdateFromTransformRecursive();
            rect.RefreshLayout();
            
            m_bIsOpen = true;
            if (m_bIsRestoring)
                m_mainContent.OnOpenComplete();
        }

        // On the non-push-back path OnOpenComplete runs once: above when restoring, below
        // otherwise.
        m_bIsOpen = true;
        
        if (m_bIsRestoring)
        {
            if (m_secondaryContent != null)
                m_secondaryContent.gameObject.SetActive(false);
        }
        else
        {
            m_mainContent.OnOpenComplete();
        }
    }

    public void OnEventClose()
    {
        Gfx2DRect rect = GetComponent<Gfx2DRect>();
        rect.UpdateFromTransformRecursive();

        // Only the main content gets OnClose and is hidden. The secondary field is not touched
        // here.
        if (m_mainContent != null)
        {
            m_mainContent.OnClose();
            m_mainContent.gameObject.SetActive(false);
            m_mainContent = null;
        }

        m_bIsOpen = false;
        gameObject.SetActive(false);
        // The window camera is switched off with the window.
        MainGameObject.Instance.windowCamera.gameObject.SetActive(false);
    }

    public void OnRestoreFirstFrame()
    {
        if (m_restoreContent == null)
            return;

        // Both calls use the default already-open flag, so neither the moved main nor the restored
        // content gets OnOpen again.
        SetContent(m_mainContent, false);
        SetContent(m_restoreContent);
        m_restoreContent.gameObject.SetActive(true);

        Gfx2DRect rect = GetComponent<Gfx2DRect>();
        rect.UpdateFromTransformRecursive();
        rect.RefreshLayout();
    }

    public void Restore(Gfx2DWindowContent restoreContent)
    {
        m_bIsPushingBack = false;

        if (m_bIsOpen)
        {
            m_restoreContent = restoreContent;            
            restoreEvent.Invoke();            
            m_bIsRestoring = true;
        }
    }

    public void PushBack(Gfx2DWindowContent newContent)
    {
        m_bIsPushingBack = false;
        if (m_bIsOpen)
        {
            // The new content gets OnOpen now but stays in the secondary panel until OnEventOpen
            // runs with the push-back flag set.
            SetContent(newContent, false, false);
            pushBackEvent.Invoke();
        }
    }

    public void OnEventPushBack()
    {
        m_bIsPushingBack = true;
        pushBackEndEvent.Invoke();
    }

    public void SetContent(Gfx2DWindowContent windowContent, PanelData panel, bool bIsAlreadyOpen,
        bool isSimpleWin)
    {
        if (windowContent == null)
        {
            panel.windowTitle.SetText("no window");
            return;
        }

        // Exactly one of the simple and framed containers is active.
        panel.panelContentSimpleRect.gameObject.SetActive(isSimpleWin);
        panel.panelContentWithFrameRect.gameObject.SetActive(!isSimpleWin);
        panel.panelContentSimpleRect.parentRect.RefreshLayout(true);

        windowContent.gameObject.SetActive(true);
        Gfx2DRect rect = windowContent.GetComponent<Gfx2DRect>();
        // Position and scale are reset so the content lines up with its new parent before layout.
        rect.SetParent(isSimpleWin ? panel.panelContentSimpleRect : panel.contentRect);
        rect._transform.localPosition = Vector3.zero;
        rect._transform.localScale = Vector3.one;
        rect.UpdateFromTransform();
        rect.RefreshLayout();

        if (!isSimpleWin)
        {
            panel.windowTitle.SetText(windowContent.title);
            panel.windowPanel.SetSprite(windowContent.backgroundSprite);

            if (panel.titleBar)
                panel.titleBar.gameObject.SetActive(!windowContent.useCustomTitle);
        }

        windowContent.window = this;

        if (!bIsAlreadyOpen)
            windowContent.OnOpen();

        // For example, if the defaults 800x600 are captured and the content asks for 1000x700, the
        // row minimum height becomes 700 and the column minimum width 1000. The next content
        // without useWindowSize resets them to 800x600.
        if (windowContent.useWindowSize)
        {
            if (defaultSize == Vector2.zero)
                defaultSize =
                new Vector2(panel.windowColumnRect.minSize.x, panel.windowRowRect.minSize.y);

            panel.windowRowRect.minSize.y = windowContent.windowSize.y;
            panel.windowColumnRect.minSize.x = windowContent.windowSize.x;
        }
        else
        {
            if (defaultSize != Vector2.zero)
            {
                panel.windowRowRect.minSize.y = defaultSize.y;
                panel.windowColumnRect.minSize.x = defaultSize.x;
            }
        }

        Rect2D.RefreshLayout();
    }

    public void OnShowTutorial()
    {

    }
}
