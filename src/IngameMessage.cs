using UnityEngine;
using UnityEngine.Events;
using DeltaDNA;
#if UNITY_EDITOR
using UnityEditor;
#endif

public class IngameMessage : MonoBehaviour
{
	public Gfx2DMesh_Text textItem;
	public UnityEvent displayEvent;
	public IngameInfoSystem infoSystem;

	public void Display(string text)
	{
		gameObject.SetActive(true);
		textItem.transform.localScale = Vector3.one;
		textItem.Rect2D.UpdateFromTransform();
		textItem.SetText(text);
		displayEvent.Invoke();
	}

	public void OnDisplayEnd()
	{
		infoSystem.OnMessageDisplayEnd(this);
	}
}
