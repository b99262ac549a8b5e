// Stand-in for EZ GUI's PackedSprite: a sprite whose frames come from a packed atlas; here it keeps SpriteRoot's state only.
using UnityEngine;

/// <summary>
/// A sprite cut from a packed atlas. The atlas is absent, so it is the plain SpriteRoot state.
/// </summary>
public class PackedSprite : SpriteRoot
{
}
