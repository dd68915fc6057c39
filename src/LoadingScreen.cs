using UnityEngine;
using UnityEngine.Events;
using DeltaDNA;
#if UNITY_EDITOR
using UnityEditor;
#endif

public class LoadingScreen : Gfx2DComponent
{
	public int itemCount = 32;
	public Gfx2DListCtrlLite progressList;
	public Gfx2DRect progressItem;
	public float progressSpeed;
	public float currentProgress;
	[Range(0, 1)] public float newProgress;
	public Gfx2DMesh_Text userID;
	public Gfx2DMesh_Text userName;
	public Gfx2DMesh_Text serverUserId;
	public UnityEvent onOpen = new UnityEvent();
	public UnityEvent onClose = new UnityEvent();

	private void Start()
	{
		if (progressList.itemList.Count != itemCount)
		{
			progressList.Clear();
			for (int i = 0; i < itemCount; i++)
			{
				progressList.AddItem(new PelletListItemData(), false);
			}
			currentProgress = 0;
			newProgress = 0;
			UpdateProgressDisplay();
			progressList.Rect2D.RefreshLayout();
		}

		if (userID != null)
		{
			userName.gameObject.SetActive(false);
			serverUserId.gameObject.SetActive(false);
			userID.SetText("Id : " + DDNA.Instance.UserID);
		}
	}

	public void Open()
	{
		onOpen.Invoke();
	}

	public void Close()
	{
		gameObject.SetActive(false);
		onClose.Invoke();
	}

	public void UpdateProgressDisplay()
	{
		progressList.Rect2D.RefreshLayout(false);
		for (int i = 0; i < itemCount; i++)
		{
			float spawningPoint = (float)i / (float)(itemCount - 1);
			(progressList.itemList[i].data as PelletListItemData).bSmall = (spawningPoint < currentProgress);
			progressList.itemList[i].RefreshContent();
		}
		progressItem.position = Vector2.Lerp(progressList.itemList[0].Rect2D.GetRect().center, progressList.itemList[itemCount - 1].Rect2D.GetRect().center, currentProgress);
		progressItem.RefreshLayout(false);
	}

	private void Update()
	{
		if (currentProgress < newProgress)
		{
			currentProgress += progressSpeed * Time.deltaTime;
			UpdateProgressDisplay();
		}
	}
}
