/*
 * Draws one quest text row from QuestTextItemData: an optional image, the text in completed or
 * normal colors, and a check icon shown only when the entry is done.
 */
using UnityEngine;

public class TextListItem: Gfx2DListItem
{
	public Gfx2DMesh_Sprite image;
	public Gfx2DMesh_Text itemText;
	public Gfx2DMesh_Sprite checkIcon;

	public TextColors normalColors;
	public TextColors completedColors;

	public override void SetItem(Gfx2DListItemData itemData)
	{
		base.SetItem(itemData);

		RefreshContent();
	}

	public override void RefreshContent()
	{
		QuestTextItemData eventData= data as QuestTextItemData;

		if(eventData.image != null)
		{
			image.gameObject.SetActive(true);
			image.SetSprite(eventData.image);
		}
		else
		{
			// The image is hidden when there is none.
			image.gameObject.SetActive(false);
		}
		
		itemText.gameObject.SetActive(true);
		itemText.SetText(eventData.text);
		// bDone switches both the text colors and the check icon.
		itemText.SetColors(eventData.bDone ? completedColors : normalColors);
		checkIcon.gameObject.SetActive(eventData.bDone);
	}
}
