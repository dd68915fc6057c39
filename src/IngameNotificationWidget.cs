using UnityEngine;
using UnityEngine.Events;
using DeltaDNA;
#if UNITY_EDITOR
using UnityEditor;
#endif

public class IngameNotificationWidget : MonoBehaviour
{
	public IngameInfoSystem infoSystem;
	public UnityEvent openEvent;
	public UnityEvent closeEvent;
	public Gfx2DMesh_Sprite iconItem;
	public Gfx2DMesh_Text textItem;

	public void DisplayNotification(Sprite sprite, string text)
	{
		iconItem.SetSprite(sprite);
		textItem.SetText(text);
		openEvent.Invoke();
	}

	public void CloseNotification()
	{
		closeEvent.Invoke();
	}

	public void OnOpenEnd()
	{
		infoSystem.OnNotificationOpen();
	}

	public void OnCloseEnd()
	{
		infoSystem.OnNotificationClose();
	}
}
