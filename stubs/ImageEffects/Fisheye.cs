// Stand-in for the Unity Standard Assets image effect Fisheye: state only (enabled, through PostEffectsBase), nothing is drawn.
public class Fisheye : PostEffectsBase
{
}
