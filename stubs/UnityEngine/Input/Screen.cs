// Stand-in for UnityEngine.Screen: the size of a screen that does not exist, 1280x720 unless set (settable only in the stand-in).
namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
	}
}
