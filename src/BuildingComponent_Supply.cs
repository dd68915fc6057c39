using UnityEngine.Networking;

public class BuildingComponent_Supply : BuildingComponent {
	public override void AfterLoad() {
		base.AfterLoad();
		SupplyManager.Instance.SetBuilding(buildingInstance);
	}
}
