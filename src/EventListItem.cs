/*
 * Shows one event quest row: its icon and title, a status, a duration and a start button, all read
 * from the event quest at this row's item index. Update calls RefreshContent every frame, so the
 * status moves from Available to Active and then to Expired or Complete as time passes, without
 * the list rebuilding the row. OnStart passes that same quest to the quest manager.
 */
using UnityEngine;

public class EventListItem : Gfx2DListItem
{
	public Gfx2DMesh_Sprite questIcon;
	public Gfx2DMesh_Text questTitle;
	public Gfx2DMesh_Text duration;
	public Gfx2DMesh_Text status;
	public Gfx2DMesh_Text startTimestamp;
	public Gfx2DButtonFast startButton;

	public override void SetItem (Gfx2DListItemData itemData)
	{
		base.SetItem (itemData);
		RefreshContent ();
	}
	
	public override void RefreshContent ()
	{
		SimpleQuestAsset currentQuestAsset = QuestManager.Instance.questManagerAsset.eventQuests [ data.itemIndex ];

		questIcon.SetSprite( currentQuestAsset.sprite );
		questTitle.SetText (currentQuestAsset.questTitle);

		double endTimestamp = QuestManager.Instance.GetEndTimestamp (currentQuestAsset.startQuest.questId);
		
		//Event not started
		if (endTimestamp < 0)
		{
			status.SetText ("Available");
			startButton.SetInteractive (true, true);
			duration.SetText (Util.DurationToString(currentQuestAsset.eventDuration));
		}else{
			
			startButton.SetInteractive (false,false);
			
			//Event complete
			if (QuestManager.Instance.IsEventCompleted (currentQuestAsset.startQuest.questId))
			{
				status.SetText ("Complete");
				duration.SetText ("-");
			}
			else
			{
				//Event is active
				if (endTimestamp > TimeManager.UtcTime)
				{
					status.SetText ("Active");
					// The time left is cut to whole seconds, not rounded. For example, an end of
					// 1000.7 with a current time of 400 gives 600.
					duration.SetText (Util.DurationToString((int)(endTimestamp - TimeManager.UtcTime)));
				}
				//Event expired
				else
				{
					status.SetText ("Expired");
					duration.SetText ("-");
				}
			}
		}

		// This runs in every branch, so a not-started event also formats its negative end
		// timestamp.
		startTimestamp.SetText (Util.TimestampToString (endTimestamp));
		
		Rect2D.RefreshLayout ();
	}

	public void OnStart()
	{
		SimpleQuestAsset currentQuestAsset = QuestManager.Instance.questManagerAsset.eventQuests [data.itemIndex];
		QuestManager.Instance.StartEvent (currentQuestAsset);
	}

	public void Update()
	{
		RefreshContent ();
	}
}
