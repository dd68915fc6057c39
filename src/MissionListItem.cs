/*
 * Makes one row of the mission list. MissionListItemData carries the Mission, and RefreshContent
 * hands it to the embedded MissionWidget. Select tints the background by selection or by mission
 * status, then updates the widget's status icon.
 */
using UnityEngine;

public class MissionListItemData : Gfx2DListItemData
{
    public Mission mission;
}

public class MissionListItem : Gfx2DListItem
{
    public MissionWidget    missionWidget;
    public Gfx2DMesh_Sprite bkg;
    public Color            availableColor;
    public Color            inProgressColor;
    public Color            successColor;
    public Color            failureColor;
    public Color            selectedColor;


    public override void Select(bool bSelect)
    {
        base.Select(bSelect);

        if (bSelect)
        {
            bkg.SetColor(selectedColor);
        } else
        {
            // The data must be MissionListItemData. With any other type the as-cast yields null
            // and reading the status throws.
            MissionListItemData myData = data as MissionListItemData;

            switch (myData.mission.status)
            {
                case MissionStatusEnum.available :
                    bkg.SetColor(availableColor);
                    break;
                case MissionStatusEnum.started :
                    bkg.SetColor(inProgressColor);
                    break;
                case MissionStatusEnum.succeded :
                    bkg.SetColor(successColor);
                    break;
                case MissionStatusEnum.failed :
                    bkg.SetColor(failureColor);
                    break;
            }
        }

        // The status icon is refreshed on every selection change because it is read from the
        // mission's current status.
        missionWidget.SetStatusSprite();
    }

    public override void SetItem(Gfx2DListItemData itemData )
    {
        base.SetItem(itemData);

        RefreshContent();
    }

    public override void RefreshContent()
    {
        MissionListItemData myData      = data as MissionListItemData;
        missionWidget.SetMission(myData.mission);
    }
}
