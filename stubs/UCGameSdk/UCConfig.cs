// Stand-in for the UC Game SDK configuration class UCConfig: whether the SDK has been initialised.
public static class UCConfig
{
	public static bool inited = false;
}
