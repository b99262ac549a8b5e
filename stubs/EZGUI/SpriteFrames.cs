// Stand-in for EZ GUI's sprite frame records (CSpriteFrame, TextureAnim) named by the sprite packing interfaces.
using UnityEngine;

/// <summary>
/// One frame of a packed sprite: where it sits in the atlas.
/// </summary>
public class CSpriteFrame
{
	public Rect uvs = new Rect(0f, 0f, 1f, 1f);
}

/// <summary>
/// A named sequence of frames of a packed sprite.
/// </summary>
public class TextureAnim
{
	public string name = string.Empty;
	public CSpriteFrame[] spriteFrames = new CSpriteFrame[0];
}
