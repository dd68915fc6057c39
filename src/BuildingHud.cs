/*
 * Base behaviour for building HUD panels. Open, Close, Replace and CloseAll flip a private open
 * flag and fire the matching inspector event only when the flag actually changes, so repeated
 * calls do nothing. Subclasses hook into OnOpen and Refresh. Back closes this panel and the
 * building menu, restores the main HUD and deselects the building.
 */
using UnityEngine;
using System;
using UnityEngine.Events;

public class BuildingHud : Gfx2DComponent
{
    #region Public Properties

    public UnityEvent openEvent;
    public UnityEvent closeEvent;
    public UnityEvent replaceEvent;

    [NonSerialized]
    public BuildingHud replacementHud;

    #endregion Public Properties

    #region Private Properties

    private bool bIsOpen = false;

    #endregion Private Properties

    #region Public Methods

    public virtual void OnOpen()
    {
    }

    public void Open()
    {
        if (!bIsOpen)
        {
            openEvent.Invoke();

            // The flag is set before OnOpen runs, so an override that calls Open again does
            // nothing.
            bIsOpen = true;

            OnOpen();
        }
    }

    public virtual void Close()
    {
        if (bIsOpen)
        {
            closeEvent.Invoke();

            bIsOpen = false;
        }
    }

    public virtual void Replace()
    {
        if (bIsOpen)
        {
            replaceEvent.Invoke();

            bIsOpen = false;
        }
    }

    public virtual void CloseAll()
    {
        if (bIsOpen)
        {
            closeEvent.Invoke();

            bIsOpen = false;
        }
    }

    public virtual void Back()
    {
        Close();

        BuildingMenu.Instance.Close();
		MainGameObject.Instance.hudObject.Restore ();
        BuildingManager.Instance.UnselectCurrentBuilding();
    }

    public virtual void Refresh(bool bKeepSelection)
    {
    }

    #endregion Public Methods
}
