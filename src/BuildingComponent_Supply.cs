using UnityEngine.Networking;

public class BuildingComponent_Supply : BuildingComponent {
	public override void AfterLoad() {
		base.AfterLoad();
		SupplyManager.Instance.SetBuilding(buildingInstance);
	}

	// A depot placed in this session joins the supplies as a loaded one does.
	public override void OnAccept(TownMap townMap) {
		base.OnAccept(townMap);
		AfterLoad();
	}
}
