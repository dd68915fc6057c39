/// <summary>
/// This class is simply to support animations in ListItems for game supplies.
/// It is setup to support an open/close animation pair via animator
/// If we need to secure some unforeseen events, register a dummy observer and unregister in closeEvent
/// </summary>
public class SuppliesListItem : Gfx2DListItem
{
	/// <summary>
	/// Selection follows the helper. Without one, Select does nothing, not even the base selection.
	/// </summary>
	public SuppliesAnimatorHelper currentHelper;
	public SplineListCtrl parentWidget;

	public override void Select(bool bSelect)
	{
		if (currentHelper != null)
		{
			if(bSelect)
			{
				// Opening selects first and then animates; closing animates first and then
				// deselects.
				base.Select(bSelect);
				currentHelper.openEvent.Invoke();
			}
			else
			{
				currentHelper.closeEvent.Invoke();
				base.Select(bSelect);
			}
		}
	}

	public virtual void OnTap() { }
}
