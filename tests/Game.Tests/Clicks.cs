using UnityEngine;
using Xunit;

/// <summary>The player's pointer: presses and releases the mouse through the Input stand-in, a frame each, so the game's input manager sees them.</summary>
static class Clicks
{
	/// <summary>A click at the screen point (pixels).</summary>
	public static void At(Vector2 screen)
	{
		Ready();
		Input.mousePosition = screen;
		Input.SetMouseButton(0, true);
		ParkWorld.Frames(2);
		Input.SetMouseButton(0, false);
		ParkWorld.Frames(2);
	}

	/// <summary>Waits, as a player does, while the game holds input off (the loading's and the storyboard's short pauses).</summary>
	static void Ready() { Assert.True(Gfx2DInputManager.Instance.isSuspended == false || ParkWorld.RunUntil(() => !Gfx2DInputManager.Instance.isSuspended, 300), "input stays suspended"); }

	/// <summary>A click on the middle of the element, as its camera shows it.</summary>
	public static void On(Gfx2DElement element) { At(element.GetScreenRect().center); }

	/// <summary>A click on what the gameplay camera shows at the world point.</summary>
	public static void OnWorld(Vector3 world) { At(Camera.main.WorldToScreenPoint(world)); }

	/// <summary>Pressed at the screen point and held there for the seconds (released by Release).</summary>
	public static void Hold(Vector2 screen, float seconds)
	{
		Ready();
		Input.mousePosition = screen;
		Input.SetMouseButton(0, true);
		float end = Time.time + seconds;
		while (Time.time < end) ParkWorld.Frames(1);
	}

	public static void Release()
	{
		Input.SetMouseButton(0, false);
		ParkWorld.Frames(2);
	}

	/// <summary>Pressed at one screen point, moved to the other over a few frames, released there.</summary>
	public static void Drag(Vector2 from, Vector2 to, int steps = 8)
	{
		Ready();
		Input.mousePosition = from;
		Input.SetMouseButton(0, true);
		ParkWorld.Frames(2);
		for (int i = 1; i <= steps; i++)
		{
			Input.mousePosition = Vector2.Lerp(from, to, (float)i / steps);
			ParkWorld.Frames(1);
		}
		Input.SetMouseButton(0, false);
		ParkWorld.Frames(2);
	}
}
