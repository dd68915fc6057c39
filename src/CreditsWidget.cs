/*
 * Scrolls the lines of a text asset upward as a chain of pooled CreditsItem rows. Each row's y is
 * elapsed time times scrollSpeed minus offsetHeight, the summed heights of all rows up to and
 * including it, so the rows stay stacked one under another. Update drops the top row once it
 * passes the widget's top and appends the next line once the last row passes the widget's own y.
 * It disables the widget when no rows remain, and OnTap ends the credits early by emptying the
 * list the same way.
 */
using UnityEngine;
using System.Collections.Generic;

public class CreditsWidget : Gfx2DComponent 
{
	public float scrollSpeed = 50;
	public CreditsItem creditsItemTemplate;
	public TextAsset creditsTextFile;

	Queue<CreditsItem> creditsItemPool = new Queue<CreditsItem>();

	LinkedList<CreditsItem> creditsItems;
	float scrollStartTime;

	private string[] itemArr;

	private void LoadItems()
	{
		// Trim drops a trailing '\r' left by CRLF files, and empty lines stay as entries.
		itemArr = creditsTextFile.text.Split(new char[]{'\n'});

		for(int i=0; i<itemArr.Length; i++)
		{
			itemArr[i] = itemArr[i].Trim();
		}
	}

	private void Awake()
	{
        LoadItems();
    }

	private void OnEnable()
	{
		float x = Rect2D.position.x;

		creditsItems = new LinkedList<CreditsItem>();
		scrollStartTime = Time.time;

		CreditsItem item = AcquireItem();
		item.itemIndex = 0;
		item.gameObject.SetActive(true);
		item.SetItem(itemArr[item.itemIndex]);
		item.offsetHeight = item.Rect2D.size.y;

		float y = (Time.time - scrollStartTime) - item.offsetHeight;

		item.Rect2D.position = new Vector2(x, y);
		item.Rect2D.size = new Vector2(Rect2D.size.x, item.Rect2D.size.y);
		item.Rect2D.RefreshLayout();

		creditsItems.AddLast(item);

		Rect2D.RefreshLayout();
	}

	public void OnTap()
	{
		while(creditsItems.Count > 0)
		{
			CreditsItem item = creditsItems.First.Value;
			creditsItems.RemoveFirst();
			DisposeItem(item);
		}

		gameObject.SetActive(false);
	}

	public CreditsItem AcquireItem()
	{
		if(creditsItemPool.Count > 0)
			return creditsItemPool.Dequeue();

		CreditsItem item = Instantiate(creditsItemTemplate);
		item.Rect2D.SetParent(Rect2D);

		return item;
	}

	public void DisposeItem(CreditsItem item)
	{
		item.gameObject.SetActive(false);
		creditsItemPool.Enqueue(item);
	}

	void Update()
	{
		float x = Rect2D.position.x;

		// update positions

		foreach(var item in creditsItems)
		{
			// With scrollSpeed 50 and row heights 30 and 20, the offsets are 30 and 50, so after 1
			// s the rows sit at y 20 and 0.
			float newHeight = (Time.time - scrollStartTime) * scrollSpeed - item.offsetHeight;

			item.Rect2D.position = new Vector2(x, newHeight);
			item.Rect2D.UpdateFromElement();
		}

		// delete first

		if(creditsItems.First.Value.Rect2D.position.y > Rect2D.position.y + Rect2D.size.y)
		{
			// At most one row leaves per frame, and it goes back to the pool deactivated.
			CreditsItem item = creditsItems.First.Value;
			creditsItems.RemoveFirst();
			DisposeItem(item);
		}

		if(creditsItems.Count <= 0)
		{
			gameObject.SetActive(false);
			return;
		}

		// add to last
		if(creditsItems.Last.Value.Rect2D.position.y > Rect2D.position.y
			&& creditsItems.Last.Value.itemIndex < itemArr.Length - 1)
		{
			// At most one row is added per frame, and none after the last line of itemArr.
			CreditsItem item = AcquireItem();
			item.itemIndex = creditsItems.Last.Value.itemIndex + 1;
			item.gameObject.SetActive(true);
			item.SetItem(itemArr[item.itemIndex]);
			item.offsetHeight = creditsItems.Last.Value.offsetHeight + item.Rect2D.size.y;

			float newHeight = (Time.time - scrollStartTime) * scrollSpeed - item.offsetHeight;

			item.Rect2D.position = new Vector2(x, newHeight);
			item.Rect2D.size = new Vector2(Rect2D.size.x, item.Rect2D.size.y);
			item.Rect2D.RefreshLayout();

			creditsItems.AddLast(item);
		}
	}
}
