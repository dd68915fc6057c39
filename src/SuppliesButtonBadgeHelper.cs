using UnityEngine;
using DorlaBex.UI;

/// <summary>
/// Shows the supplies badge while cargo waits to be collected and swaps the courier sprite to
/// match.
/// </summary>
public class SuppliesButtonBadgeHelper : BadgeComponentHelper
{
	public Gfx2DMesh_Sprite courierMesh;
	public Sprite courierWithOrderSprite;
	public Sprite courierEmptySprite;

	protected override void OnEnable()
	{
		if (SupplyManager.Instance != null)
		{
			// Courier cargo changes refresh the badge and sprite while the component is enabled.
			SupplyManager.Instance.onCourierCargoEvent.AddListener(Refresh);
		}

		base.OnEnable();
	}

	void OnDisable()
	{
		if (SupplyManager.Instance != null)
		{
			SupplyManager.Instance.onCourierCargoEvent.RemoveListener(Refresh);
		}
	}

	protected override bool ShouldShowBadge()
	{
		if (SupplyManager.Instance != null)
		{
			return SupplyManager.Instance.CheckHasCargoToCollect();
		}

		return false;
	}

	protected override void Refresh()
	{
		base.Refresh();

		if (ShouldShowBadge())
		{
			if (courierMesh != null)
			{
				courierMesh.SetSprite(courierWithOrderSprite);
			}
		}
		else
		{
			if (courierMesh != null)
			{
				courierMesh.SetSprite(courierEmptySprite);
			}
		}
	}
}
