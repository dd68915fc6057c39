// Stand-in for UnityEngine.Assertions.Assert: only the switch that makes failed assertions throw instead of log (the game sets it;
// it uses no Assert method).
namespace UnityEngine.Assertions
{
	public static class Assert
	{
		public static bool raiseExceptions = false;
	}
}
