/*
 * Draws one Mission's summary: its icon and name, optional level and chance text, a duration or
 * countdown, up to three requirement icons with check marks, a status icon and the guaranteed
 * reward. SetMission stores the mission and drives everything else. UpdateTimer and
 * SetStatusSprite read the stored mission, so SetMission must have run first. SetSize maps the
 * number of requirements onto the three fixed icons, and SetItem then fills them through the two
 * slot arrays.
 */
using UnityEngine;


//------------------------------------------------------------------------------
// Mission Widget
//------------------------------------------------------------------------------

public class MissionWidget : MonoBehaviour
{
    public Gfx2DMesh_Sprite         missionIcon;
    public Gfx2DMesh_Text           missionName;
    public Gfx2DMesh_Text           missionLevel;
    public Gfx2DMesh_Text           missionTime;
    public Gfx2DMesh_Text           missionProbability;
    public Gfx2DRect                requirementsList;
    public Gfx2DMesh_Sprite         reqIcon1;
    public Gfx2DMesh_Sprite         reqIcon2;
    public Gfx2DMesh_Sprite         reqIcon3;
    public Gfx2DMesh_Sprite         checkIcon1;
    public Gfx2DMesh_Sprite         checkIcon2;
    public Gfx2DMesh_Sprite         checkIcon3;
    public Gfx2DMesh_Sprite         statusIcon;
    public Sprite                   busySprite;
    public Sprite                   successSprite;
    public Sprite                   failureSprite;
    public Gfx2DMesh_Sprite         rewardIcon;
    public Gfx2DMesh_Text           rewardAmount;

    public bool                     showProbability = false;

    private Mission                 m_mission;
    /// <summary>
    /// Slot arrays filled by SetSize. Entry i is the i-th requirement and points at whichever of
    /// the three fixed icons stands for it at the current count.
    /// </summary>
    private Gfx2DMesh_Sprite[]      m_reqSpriteArr                      = new Gfx2DMesh_Sprite[3];
    private Gfx2DMesh_Sprite[]      m_checkSpriteArr                    = new Gfx2DMesh_Sprite[3];
    /// <summary>
    /// Number of usable requirement slots, kept between 0 and 3. SetItem ignores any index at or
    /// above this value.
    /// </summary>
    private int                     m_nItems                            = 3;

    public void SetSize(int nItems)
    {
        // Counts outside 0..3 are clamped, so 5 becomes 3 and -1 becomes 0. Requirements beyond
        // three are simply not shown.
        m_nItems                        = Mathf.Clamp(nItems, 0, 3);

        switch (m_nItems)
        {
            // With no requirements the whole list is hidden. The slot arrays keep their previous
            // entries, but SetItem cannot reach them because m_nItems is 0.
            case 0 :
                requirementsList.gameObject.SetActive(false);
                break;
            // One requirement uses only the middle icon. Two requirements use the first and third
            // icons and leave the middle one hidden.
            case 1 :
                requirementsList.gameObject.SetActive(true);
                reqIcon1.gameObject.SetActive(false);
                reqIcon2.gameObject.SetActive(true);
                reqIcon3.gameObject.SetActive(false);
                m_reqSpriteArr[0]           = reqIcon2;
                m_checkSpriteArr[0]         = checkIcon2;
                break;
            case 2 :
                requirementsList.gameObject.SetActive(true);
                reqIcon1.gameObject.SetActive(true);
                reqIcon2.gameObject.SetActive(false);
                reqIcon3.gameObject.SetActive(true);
                m_reqSpriteArr[0]           = reqIcon1;
                m_checkSpriteArr[0]         = checkIcon1;
                m_reqSpriteArr[1]           = reqIcon3;
                m_checkSpriteArr[1]         = checkIcon3;
                break;
            case 3 :
                requirementsList.gameObject.SetActive(true);
                reqIcon1.gameObject.SetActive(true);
                reqIcon2.gameObject.SetActive(true);
                reqIcon3.gameObject.SetActive(true);
                m_reqSpriteArr[0]           = reqIcon1;
                m_checkSpriteArr[0]         = checkIcon1;
                m_reqSpriteArr[1]           = reqIcon2;
                m_checkSpriteArr[1]         = checkIcon2;
                m_reqSpriteArr[2]           = reqIcon3;
                m_checkSpriteArr[2]         = checkIcon3;
                break;
        }
    }

    public void UpdateTimer()
    {
        string s;

        switch (m_mission.status)
        {
        // Available missions show their full duration rather than a countdown.
        case MissionStatusEnum.available :
                s = Util.DurationToString(m_mission.duration);
                break;
        case MissionStatusEnum.started :
                {
                    // Remaining time is start plus duration minus now. For example, start 1000,
                    // duration 600 and now 1300 give 300. The long result is narrowed to int for
                    // DurationToString.
                    long timeLeft = (long)(m_mission.startTime + m_mission.duration - TimeManager.UtcTime);
                    s = Util.DurationToString((int) timeLeft);
                    break;
                }
        case MissionStatusEnum.succeded :
                s = "Success";
                break;
        case MissionStatusEnum.failed :
                s = "Failure";
                break;
        default :
                s = "ERROR!!!!";
                break;
        }

        missionTime.SetText(s);
    }

    public void SetItem(int idx, Sprite sprite, bool bChecked)
    {
        // Out-of-range indices are ignored, which includes every index while m_nItems is 0.
        if (idx < 0 || idx >= m_nItems)
        {
            return;
        }

        // A null sprite leaves the requirement icon as it was, and only the check mark is updated
        // from bChecked.
        if (sprite == null)
        {
            m_checkSpriteArr[idx].gameObject.SetActive(false);
            m_checkSpriteArr[idx].gameObject.SetActive(bChecked);
        }
        else
        {
            m_reqSpriteArr[idx].SetSprite(sprite);
            m_checkSpriteArr[idx].gameObject.SetActive(bChecked);
        }
    }

    public void SetMission(Mission mission)
    {
        // The mission is stored first because UpdateTimer and SetStatusSprite below read
        // m_mission.
        m_mission                       = mission;

        missionIcon.SetSprite(mission.asset.sprite);
        missionName.SetText(mission.asset.displayName);

        // Chance
        if (missionProbability != null)
        {
            // This label and the level label are both optional and are skipped when unassigned.
            missionProbability.SetText("Chance: " + mission.GetProbability() + "%");
        }

        // Level
        if (missionLevel != null)
        {
            missionLevel.SetText("Level " + mission.level);
        }

        UpdateTimer();

        //Icons
        int nItems = mission.GetRequirementsSize();
        // SetSize must run before the loop so that the slot arrays point at the right icons and
        // SetItem accepts the indices. Requirements past the third are dropped by SetItem's range
        // check.
        SetSize(nItems);
        for (int i = 0; i < nItems; i++)
        {
            SetItem(i, mission.GetReqSprite(i), mission.CheckRequirement(i) );
        }

        SetStatusSprite();

        // Rewards
        if (rewardIcon != null)
        {
            // rewardAmount is expected to be assigned whenever rewardIcon is. The amount becomes
            // text by concatenating it with an empty string.
            rewardIcon.SetSprite(mission.asset.guaranteedReward.product.uiSprite);
            rewardAmount.SetText(mission.asset.guaranteedReward.amount + "");
        }
    }

    /// <summary>
    /// Hides the status icon when given a null sprite, and otherwise shows it with the given
    /// sprite.
    /// </summary>
    public void SetStatusSprite(Sprite sprite)
    {
        if (sprite == null)
        {
            statusIcon.gameObject.SetActive(false);
        }
        else
        {
            statusIcon.gameObject.SetActive(true);
            statusIcon.SetSprite(sprite);
        }
    }

    /// <summary>
    /// Maps the stored mission's status to an icon: none while available, busySprite while started,
    /// and the success or failure sprite once finished.
    /// </summary>
    public void SetStatusSprite()
    {
        switch (m_mission.status)
        {
        case MissionStatusEnum.available :
                SetStatusSprite(null);
                break;
        case MissionStatusEnum.started :
                SetStatusSprite(busySprite);
                break;
        case MissionStatusEnum.succeded :
                SetStatusSprite(successSprite);
                break;
        case MissionStatusEnum.failed :
                SetStatusSprite(failureSprite);
                break;
        }
    }
}




//------------------------------------------------------------------------------
// Reward LIst Item
//------------------------------------------------------------------------------


public class RewardListItemData : Gfx2DListItemData
{
    /// <summary>
    /// Row data for one reward entry. The constructors never set colorIdx, so it stays 0 unless the
    /// caller assigns it.
    /// </summary>
    public ProductAsset     product; 
    public int              amount; 
    public int              colorIdx; 
    public RewardStatusEnum status; 

    public RewardListItemData() { }
    public RewardListItemData(ProductAsset _product, int _amount, RewardStatusEnum _status = RewardStatusEnum.unknown)
    {
        product = _product;
        amount = _amount;
        status = _status;
    }
    public RewardListItemData(ProductAmount productAmount, RewardStatusEnum _status = RewardStatusEnum.unknown)
    {
        // A null ProductAmount yields a row with no product and an amount of 0 instead of
        // throwing.
        product = productAmount != null ? productAmount.product : null;
        amount = productAmount != null ? productAmount.amount : 0;
        status = _status;
    }

}
