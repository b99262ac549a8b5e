// Stand-in for EZ GUI's UISlider: only its sprite state (PixelSize, ImageSize) is used.
using UnityEngine;

/// <summary>
/// A slider. The game only sizes it, so it is the plain sprite state.
/// </summary>
public class UISlider : SpriteRoot
{
}
