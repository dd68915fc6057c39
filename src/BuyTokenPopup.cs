/*
 * Shows a popup that lists every token package held by the storage manager. Open activates the
 * object, moves it to the front, rebuilds the list and then fires onOpen. Close only fires onClose
 * and does not deactivate the object itself.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class BuyTokenPopup : Gfx2DComponent
{
    public UnityEvent onOpen;
    public UnityEvent onClose;

    public Gfx2DListCtrlLite itemList;

    public void Open()
    {
        gameObject.SetActive(true);
        // localPosition.z is frontal position
        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 0.1f);
        UpdateContent();
        if (onOpen != null)
            onOpen.Invoke();
    }

    public void Close()
    {
        if (onClose != null)
            onClose.Invoke();
    }

    private void UpdateContent()
    {
        // Clearing first keeps packages from being listed twice when Open is called again.
        itemList.Clear();
        foreach (TokenPackagesAsset.TokenPackage package in StorageManager.Instance.tokenPackages.packages)
        {
            itemList.AddItem(new TokenListItem.TokenListItemData(package));
        }
        itemList.Rect2D.RefreshLayout(false);
        Rect2D.RefreshLayout();
    }
}
