/// <summary>
/// Steps animation by time, and prev and next link implementers into a doubly linked list.
/// </summary>
public interface ISpriteAnimatable
{
	bool StepAnim(float time);

	ISpriteAnimatable prev { get; set; }

	ISpriteAnimatable next { get; set; }
}
