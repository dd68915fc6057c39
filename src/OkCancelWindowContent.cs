/*
 * Window content with login and invite buttons and two lists joined by drag-and-drop. Opening
 * subscribes RefreshButtons to SocialManager's login event, and closing removes it. Because OnOpen
 * and OnClose do not call the base versions, the onOpen and onClose events of NWPWindowContent do
 * not fire for this window. A login click appends an empty item to the first list, and a drop adds
 * the dragged item's data to the second.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class OkCancelWindowContent : NWPWindowContent
{
    public Gfx2DListCtrl list;
    public Gfx2DListCtrl list2;
    public TutorialItem tutorialTrigger;
    public Gfx2DButton loginButton;
    public Gfx2DButton inviteButton;

    public OkCancelWindowContent() { }

    private void Setup()
    {
        // Added on every open and removed in OnClose, which keeps listeners from piling up across
        // repeated opens.
        if (SocialManager.Instance != null)
            SocialManager.Instance.onUserLoggedInOrOut.AddListener(RefreshButtons);

        // Invite starts disabled; only RefreshButtons enables it, and only when the user is logged
        // in.
        inviteButton.SetInteractive(false);
        if (SocialManager.Instance != null)
            RefreshButtons();
    }

    public override void OnOpen()
    {
        Setup();
    }
    public override void OnOpenComplete()
    {
        tutorialTrigger.gameObject.SetActive(true); //so that is it activated only when the window is visible
    }
    public override void OnClose()
    {
        if (SocialManager.Instance != null)
            SocialManager.Instance.onUserLoggedInOrOut.RemoveListener(RefreshButtons);
    }

    public void onClickLogin()
    {
        list.AddItem(new Gfx2DListItemData(), true);
        list.Rect2D.RefreshLayout();
    }

    public void onClickInvite()
    {
        if (!SocialManager.Instance.IsLoggedIn)
            Debug.LogWarning("***FB*** user not logged in; cannot retrive friends");
    }

    public void onClickCancel()
    {
        WindowManager.Instance.CloseWindow();
    }

    public void onListSourceSelectionChanged()
    {
    }

    public void onListDestSelectionChanged()
    {
    }

    public void onFriendsListDragDrop()
    {
    }
    public void OnDragDrop()
    {
        // Reads list.dragItem, set by the drag that started in the first list.
        list2.AddItem(list.dragItem.data, true);
        list2.Rect2D.RefreshLayout();
    }
    public void RefreshButtons()
    {
        // Buttons change only on login; a logout does not re-enable login or disable invite here.
        if (loginButton != null && SocialManager.Instance.IsLoggedIn)
            loginButton.SetInteractive(false);

        if (inviteButton != null && SocialManager.Instance.IsLoggedIn)
            inviteButton.SetInteractive(true);

    }
}
