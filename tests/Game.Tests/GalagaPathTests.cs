using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class GalagaPathTests
{
	[Fact]
	public void PathIsTheWorldPositionsOfItsPointsCachedOnFirstCall()
	{
		FrameDriver.Reset();
		var root = new GameObject("formation");
		root.transform.position = new Vector3(10f, 5f, 0f);
		var pathObject = new GameObject("path");
		var galagaPath = pathObject.AddComponent<GalagaPath>();
		for (int i = 0; i < 3; i++)
		{
			var point = new GameObject("p" + i).transform;
			point.SetParent(root.transform, false);
			point.localPosition = new Vector3(i, 2f * i, 0f);
			galagaPath.path.Add(point);
		}

		List<Vector2> points = galagaPath.GetPath();
		// Local (i, 2i) under a root at (10, 5) gives world (10 + i, 5 + 2i).
		Assert.Equal(new[] { new Vector2(10f, 5f), new Vector2(11f, 7f), new Vector2(12f, 9f) }, points);

		// Moving the root leaves the result unchanged, because the first call's points were kept.
		root.transform.position = Vector3.zero;
		Assert.Equal(new Vector2(12f, 9f), galagaPath.GetPath()[2]);
	}
}
