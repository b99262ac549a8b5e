// Stand-in for UnityEngine.Screen (Unity 4 API): screen size and orientation flags (default 1024x768), set by the engine host.
namespace UnityEngine
{
	public sealed class Screen
	{
		static int s_Width = 1024;
		static int s_Height = 768;

		public static int width { get { return s_Width; } internal set { s_Width = value; } }
		public static int height { get { return s_Height; } internal set { s_Height = value; } }

		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
		public static int sleepTimeout { get; set; }

		public static bool autorotateToPortrait { get; set; } = true;
		public static bool autorotateToPortraitUpsideDown { get; set; } = true;
		public static bool autorotateToLandscapeLeft { get; set; } = true;
		public static bool autorotateToLandscapeRight { get; set; } = true;

		/// <summary>
		/// Ignores fullscreen and resizes at once; Unity applies both when the current frame ends.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen)
		{
			s_Width = width;
			s_Height = height;
		}

		internal static void Reset()
		{
			s_Width = 1024;
			s_Height = 768;
		}
	}
}
