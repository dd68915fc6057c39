using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The player's clicks through the input manager reach the map: a building is selected, the camera dragged.</summary>
public class ClickTests
{
	[Fact]
	public void AClickSelectsABuildingAndOpensItsMenuAClickOnGroundUnselectsADragMovesTheCamera()
	{
		using (new ParkWorld())
		{
			BuildingInstance farm = BuildingManager.Instance.buildingList.First(b => b.buildingAsset.name == "farm");
			Clicks.OnWorld(farm.GetCenterPosition());
			Assert.Equal(farm, BuildingManager.Instance.m_selectedBuilding);
			Assert.True(BuildingMenu.Instance.IsOpen);

			ParkWorld.Frames(30); // the camera's move onto the selection
			Clicks.OnWorld(LevelManager.Instance.townMap.LocalToWorld(new Vector2(0.5f, 1.5f)));
			Assert.Null(BuildingManager.Instance.m_selectedBuilding);

			Transform cam = MainGameObject.Instance.gameplayCamera.transform;
			Vector3 before = cam.position;
			Clicks.Drag(new Vector2(200f, 200f), new Vector2(400f, 300f));
			Assert.NotEqual(before, cam.position);
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		}
	}
}
