/// <summary>
/// Needs a readable and writable bool Value and a string name.
/// </summary>
public interface IRadioButton
{
	bool Value
	{
		get;
		set;
	}

	string name
	{
		get;
		set;
	}
}
