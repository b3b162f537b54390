// Stand-in for NGUI: BetterList, a list that exposes its buffer and size.
using System;
using System.Collections.Generic;

public class BetterList<T>
{
	public T[] buffer;
	public int size = 0;

	public T this[int i]
	{
		get { return buffer[i]; }
		set { buffer[i] = value; }
	}

	public IEnumerator<T> GetEnumerator()
	{
		for (int i = 0; i < size; ++i) yield return buffer[i];
	}

	void Grow(int min)
	{
		int cap = buffer == null ? 0 : buffer.Length;
		if (cap >= min) return;
		Array.Resize(ref buffer, Math.Max(min, Math.Max(32, cap << 1)));
	}

	public void Add(T item)
	{
		Grow(size + 1);
		buffer[size++] = item;
	}

	public bool Contains(T item) { return buffer != null && Array.IndexOf(buffer, item, 0, size) >= 0; }

	public void Remove(T item)
	{
		int i = buffer == null ? -1 : Array.IndexOf(buffer, item, 0, size);
		if (i < 0) return;
		--size;
		Array.Copy(buffer, i + 1, buffer, i, size - i);
		buffer[size] = default(T);
	}

	// Sets the used size, growing the buffer as needed.
	public void Resize(int newSize)
	{
		Grow(newSize);
		size = newSize;
	}
}
