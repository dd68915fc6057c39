// Not a Unity type: the stand-in's frame loop. Unity runs frames itself; here the host and the tests call RunFrame,
// which advances time by a fixed step and calls the scripts in Unity's order, so runs repeat exactly.
using System;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class FrameDriver
	{
		const float DefaultDeltaTime = 1f / 30f;
		static bool s_inFrame;

		/// <summary>Time step of each frame, in seconds.</summary>
		public static float deltaTime = DefaultDeltaTime;

		/// <summary>One frame: scene loads, pending Starts, FixedUpdate, the 2D trigger contacts, Update, coroutines, LateUpdate,
		/// end-of-frame coroutines, then the objects destroyed during the frame.</summary>
		public static void RunFrame()
		{
			if (s_inFrame) throw new InvalidOperationException("FrameDriver.RunFrame called from inside a frame.");
			s_inFrame = true;
			try
			{
				Time.Advance(deltaTime);
				SceneManager.ProcessPending();
				Lifecycle.RunStarts();
				Lifecycle.RunUpdate(m => m.FixedUpdate);
				Physics2DStep.Run();
				Lifecycle.RunUpdate(m => m.Update);
				CoroutineRunner.Step(false);
				Lifecycle.RunUpdate(m => m.LateUpdate);
				CoroutineRunner.Step(true);
				Lifecycle.ProcessDestroys();
			}
			finally { s_inFrame = false; }
		}

		/// <summary>Waits up to timeoutMs for the web requests on their way (to a server on this machine) to be answered,
		/// so that an answer reaches the game in the same frame on every run; false if one is still on its way.</summary>
		public static bool WaitForWebRequests(int timeoutMs) { return Networking.UnityWebRequest.WaitForRunning(timeoutMs); }

		public static void RunFrames(int n)
		{
			for (int i = 0; i < n; i++) RunFrame();
		}

		/// <summary>Destroys every object (their OnDisable/OnDestroy run) and clears scenes, time, random numbers, input and
		/// pending work, so a test starts clean.</summary>
		public static void Reset()
		{
			Lifecycle.Clear();
			CoroutineRunner.Clear();
			SceneManager.Clear();
			Input.Reset();
			Random.InitState(0);
			Screen.width = 1280;
			Screen.height = 720;
			deltaTime = DefaultDeltaTime;
			Time.Reset(deltaTime);
		}

		/// <summary>Sends OnApplicationPause(paused) to the scripts of active objects, as Unity does when the app goes to the background.</summary>
		public static void SendApplicationPause(bool paused) { Lifecycle.SendToAll(m => m.OnApplicationPause, paused); }

		/// <summary>Sends OnApplicationFocus(focused) to the scripts of active objects.</summary>
		public static void SendApplicationFocus(bool focused) { Lifecycle.SendToAll(m => m.OnApplicationFocus, focused); }
	}
}
