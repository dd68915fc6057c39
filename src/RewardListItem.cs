/*
 * Shows one reward row from a RewardListItemData: a product icon, an amount, a status icon and a
 * background colour. SetItem stores the data through the base class and then redraws. With no
 * product, the icon, amount and status are hidden. Otherwise the status decides what appears:
 * accepted shows the amount, while unknown and rejected show their status sprite instead. Any
 * exception while drawing is caught and the object's path is dumped instead.
 */
using UnityEngine;
using System.Collections.Generic;

public class RewardListItem : Gfx2DListItem {
    public Gfx2DMesh_Sprite bkgImage;
    public Gfx2DMesh_Sprite productIcon;
    public Gfx2DMesh_Text amountText;
    public Gfx2DMesh_Sprite statusIcon;
    public List<Color> bkgColors;
    public TextColors normalColors;
    public TextColors insufficientColors;

    public Sprite unknownStatusSprite;
    public Sprite acceptedStatusSprite;
    public Sprite rejectedStatusSprite;

    public bool useColors;

    public override void SetItem(Gfx2DListItemData itemData) {
        base.SetItem(itemData);
        RefreshContent();
    }

    public override void RefreshContent() {
        base.RefreshContent();

        // If data is not a RewardListItemData, this gives null, and the first access below throws
        // into the catch.
        RewardListItemData rewardData = data as RewardListItemData;

        try {
            if(rewardData.product == null) {
                productIcon.gameObject.SetActive(false);

                // productIcon is required, while amountText, statusIcon and bkgImage are optional
                // and checked for null.
                if(amountText != null) {
                    amountText.gameObject.SetActive(false);
                }

                if(statusIcon != null) {
                    statusIcon.gameObject.SetActive(false);
                }
            }
            else {
                productIcon.gameObject.SetActive(true);
                productIcon.SetSprite(rewardData.product.uiSprite);

                if(amountText != null) {
                    switch(rewardData.status) {
                        case RewardStatusEnum.unknown:
                        case RewardStatusEnum.rejected:
                            amountText.gameObject.SetActive(false);
                            break;
                        case RewardStatusEnum.accepted:
                            amountText.gameObject.SetActive(true);
                            amountText.SetText(rewardData.amount.ToString());
                            // Re-lays out the text's rect after its content has changed.
                            amountText.Rect2D.RefreshLayout(false);
                            break;
                    }
                }

                if(statusIcon != null) {
                    switch(rewardData.status) {
                        case RewardStatusEnum.unknown:
                            statusIcon.gameObject.SetActive(true);
                            statusIcon.SetSprite(unknownStatusSprite);
                            break;
                        case RewardStatusEnum.rejected:
                            statusIcon.gameObject.SetActive(true);
                            statusIcon.SetSprite(rejectedStatusSprite);
                            break;
                        case RewardStatusEnum.accepted:
                            statusIcon.gameObject.SetActive(false);
                            break;
                    }
                }
            }

            if(bkgImage != null) {
                // colorIdx indexes bkgColors, so an index out of range throws and ends in the
                // catch.
                bkgImage.SetColor(bkgColors[rewardData.colorIdx]);
            }
        }catch {
            Util.DumpPath(gameObject);
        }
    }
}
