/*
 * A last-in, first-out pool that returns the type's default value, null for references, when empty
 * instead of throwing.
 */
using System.Collections.Generic;

public class Pool<T>
{
	private Stack<T> pool;

	public Pool(int count)
	{
		pool = new Stack<T>(count);
	}

	public virtual void Put(T item)
	{
		pool.Push(item);
	}

	public virtual T Get()
	{
		if (pool.Count == 0)
			return default(T);

		return pool.Pop();
	}
}
