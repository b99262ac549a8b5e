// Stand-in for the Unity Standard Assets image effect BloomAndLensFlares: state only (enabled, through PostEffectsBase), nothing is drawn.
public class BloomAndLensFlares : PostEffectsBase
{
}
