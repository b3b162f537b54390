/*
 * Keeps selected IDs in a sorted list with no duplicates, so every check, insert and removal finds
 * its place by binary search.
 */
using System.Collections.Generic;

//
// Selection list
//
public class SelectionList
{
	private List<long> m_Data = new List<long>();

	public bool IsSelected(long id)
	{
		return ( 0 <= m_Data.BinarySearch(id) );
	}
	public void Select(long id)
	{
		// Zero is skipped here and in Unselect, so it is never stored.
		if ( id != 0L )
		{
			int k = m_Data.BinarySearch(id);
			// A negative result is the complement of the insertion index, so inserting at ~k keeps
			// the list sorted.
			if (k < 0)
				m_Data.Insert(~k, id);
		}
	}
	public void Unselect(long id)
	{
		if ( id != 0L )
		{
			int k = m_Data.BinarySearch(id);
			if (0 <= k)
				m_Data.RemoveAt(k);
		}
	}
	public void ClearSelects()
	{
		m_Data.Clear();
	}
	
	public long[] Selects()
	{
		return m_Data.ToArray();
	}

	public int Count { get { return m_Data.Count; } }
}
