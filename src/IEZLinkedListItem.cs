/// <summary>
/// Generic interface that needs readable and writable prev and next links of type T.
/// </summary>
public interface IEZLinkedListItem<T>
{
	T prev
	{
		get;
		set;
	}

	T next
	{
		get;
		set;
	}
}
