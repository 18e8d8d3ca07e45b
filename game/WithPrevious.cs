/// <summary>
/// Stores a value and, on each Set, keeps the one it replaced.
/// </summary>
abstract class WithPrevious<T> where T : struct
{
	public T curr { get; protected set; }
	public T prev { get; protected set; }
	
	public T Set(T newValue) {
		prev = curr;
		curr = newValue;
		return newValue;
	}
}
