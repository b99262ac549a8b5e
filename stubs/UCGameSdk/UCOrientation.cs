// Stand-in for the UC Game SDK screen orientation enum UCOrientation (only the value the game uses).
public enum UCOrientation
{
	UC_LANDSCAPE = 1
}
