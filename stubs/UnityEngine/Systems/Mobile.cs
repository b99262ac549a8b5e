// Stand-in for UnityEngine's mobile helpers (iPhoneUtils, Handheld, iPhoneKeyboard; Unity 4 API): no screen or device here, so movies end at once and keyboards keep the text they were given.
namespace UnityEngine
{
	public sealed class iPhoneUtils
	{
		// Full-screen movie playback blocks until the movie ends; with no movie player here it ends at once.
		public static void PlayMovie(string path, Color bgColor) { }
		public static void PlayMovie(string path, Color bgColor, iPhoneMovieControlMode controlMode) { }
		public static void PlayMovie(string path, Color bgColor, iPhoneMovieControlMode controlMode, iPhoneMovieScalingMode scalingMode) { }
		public static void PlayMovieURL(string url, Color bgColor) { }
		public static void PlayMovieURL(string url, Color bgColor, iPhoneMovieControlMode controlMode, iPhoneMovieScalingMode scalingMode) { }
	}

	public sealed class Handheld
	{
		// As iPhoneUtils.PlayMovie: returns at once; true = the movie "played".
		public static bool PlayFullScreenMovie(string path) { return true; }
		public static bool PlayFullScreenMovie(string path, Color bgColor) { return true; }
		public static void Vibrate() { }
	}

	// An on-screen keyboard nobody types on: the text stays as opened (or as set) until it is closed.
	public sealed class iPhoneKeyboard
	{
		static iPhoneKeyboard s_Open;

		string m_Text;
		bool m_Active;

		iPhoneKeyboard(string text)
		{
			m_Text = text ?? "";
			m_Active = true;
		}

		public static iPhoneKeyboard Open(string text, iPhoneKeyboardType keyboardType = iPhoneKeyboardType.Default, bool autocorrection = true, bool multiline = false, bool secure = false, bool alert = false, string textPlaceholder = "")
		{
			if (s_Open != null)
				s_Open.m_Active = false;
			s_Open = new iPhoneKeyboard(text);
			return s_Open;
		}

		public string text { get { return m_Text; } set { m_Text = value ?? ""; } }

		// Set to false to close the keyboard.
		public bool active
		{
			get { return m_Active; }
			set
			{
				m_Active = value;
				if (!value && s_Open == this)
					s_Open = null;
			}
		}

		public bool done { get { return false; } }
		public bool wasCanceled { get { return false; } }

		public static bool visible { get { return s_Open != null && s_Open.m_Active; } }
		public static bool hideInput { get; set; }
		public static Rect area { get { return new Rect(); } }

		internal static void Reset() { s_Open = null; hideInput = false; }
	}
}
