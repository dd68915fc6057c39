using System.Linq;
using Xunit;

public class ParkTests
{
	[Fact]
	public void ProgramLoadsTheStarterParkFromTheOriginalDatabase()
	{
		using (new ParkWorld())
		{
			// The order is the order in which the starter park's buildings are loaded.
			Assert.Equal(new[] { "entrance", "road", "road", "road", "road", "storage", "farm", "hangar", "rock", "ruin" },
				BuildingManager.Instance.buildingList.Select(b => b.buildingAsset.id));
			// The starter park's coins, which the sale tests below count up from.
			Assert.Equal(100, ParkWorld.Amount("coins"));
			Assert.NotNull(BuildingManager.Instance.parkEntrance);
			Assert.Equal(0, ParkWorld.ExceptionsLogged);
		}
	}
}
