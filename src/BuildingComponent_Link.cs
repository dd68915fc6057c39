using System.Collections.Generic;

/// <summary>
/// Connects buildings into chains that start at a start point, such as roads from the park
/// entrance. A start point carries its start link id; a link (a road) takes on the ids of its
/// linked neighbours that its end link id list accepts and passes them on; an end point is linked
/// when a linked neighbour carries an id it accepts, and is disabled while it is not.
/// </summary>
public class BuildingComponent_Link : BuildingComponent
{
	private List<string> m_linkIds = new List<string>();
	private bool m_bDisabledByLink = false;

	BuildingComponentAsset_Link linkAsset { get { return asset as BuildingComponentAsset_Link; } }

	public bool IsLinked()
	{
		return m_linkIds.Count > 0;
	}

	private bool Accepts(string linkId)
	{
		return linkAsset.endLinkIdList.Exists(x => x.Value == linkId);
	}

	/// <summary>
	/// Works out again which buildings are linked, spreading from the start points through the
	/// links, then disables the end points left unlinked and enables again those it had disabled.
	/// Buildings being placed are left out; those under construction keep their enabled state.
	/// </summary>
	public static void UpdateLinks()
	{
		if (BuildingManager.Instance == null)
		{
			return;
		}

		List<BuildingComponent_Link> links = new List<BuildingComponent_Link>();
		Queue<BuildingComponent_Link> open = new Queue<BuildingComponent_Link>();
		foreach (BuildingInstance building in BuildingManager.Instance.buildingList)
		{
			BuildingComponent_Link link = building.GetComponent<BuildingComponent_Link>();
			if (link == null || link.IsPlacing)
			{
				continue;
			}
			link.m_linkIds.Clear();
			links.Add(link);
			if (link.linkAsset.linkType == BuildingComponentAsset_Link.LinkTypeEnum.startPoint)
			{
				link.m_linkIds.Add(link.linkAsset.startLinkId.Value);
				open.Enqueue(link);
			}
		}

		while (open.Count > 0)
		{
			BuildingComponent_Link current = open.Dequeue();
			foreach (BuildingInstance neighbor in current.buildingInstance.GetNeighbors())
			{
				BuildingComponent_Link other = neighbor.GetComponent<BuildingComponent_Link>();
				if (other == null || !links.Contains(other) || other.linkAsset.linkType == BuildingComponentAsset_Link.LinkTypeEnum.startPoint)
				{
					continue;
				}
				bool bAdded = false;
				foreach (string linkId in current.m_linkIds)
				{
					if (other.Accepts(linkId) && !other.m_linkIds.Contains(linkId))
					{
						other.m_linkIds.Add(linkId);
						bAdded = true;
					}
				}
				// Only links pass ids on; an end point ends the chain.
				if (bAdded && other.linkAsset.linkType == BuildingComponentAsset_Link.LinkTypeEnum.link)
				{
					open.Enqueue(other);
				}
			}
		}

		if (MapEditor.Instance != null)
		{
			return;
		}
		foreach (BuildingComponent_Link link in links)
		{
			if (link.linkAsset.linkType == BuildingComponentAsset_Link.LinkTypeEnum.endPoint && !link.buildingInstance.IsBuilding())
			{
				link.UpdateDisabled();
			}
		}
	}

	private void UpdateDisabled()
	{
		if (!IsLinked() && !buildingInstance.IsDisabled)
		{
			m_bDisabledByLink = true;
			buildingInstance.Disable(true);
		}
		else if (IsLinked() && m_bDisabledByLink)
		{
			m_bDisabledByLink = false;
			buildingInstance.Disable(false);
		}
	}
}
