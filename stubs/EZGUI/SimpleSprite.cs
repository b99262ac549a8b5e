// Stand-in for EZ GUI's SimpleSprite: a sprite from one texture; here it keeps SpriteRoot's state only.
using UnityEngine;

/// <summary>
/// A sprite drawn from a single texture. Nothing is drawn, so it is the plain SpriteRoot state.
/// </summary>
public class SimpleSprite : SpriteRoot
{
}
