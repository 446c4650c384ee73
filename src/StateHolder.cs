using System;
using System.Collections.Generic;

/// <summary>
/// A list of records with a lookup by id. Only the list is saved; the lookup is rebuilt from it
/// on first use after loading.
/// </summary>
[Serializable]
public class StateHolder<T> where T : BaseIdClass
{
	public List<T> list;

	[NonSerialized]
	private Dictionary<int, T> _dict;

	public StateHolder() : this(new List<T>())
	{
	}

	public StateHolder(List<T> list)
	{
		this.list = list;
	}

	public Dictionary<int, T> dict
	{
		get
		{
			if (_dict == null)
			{
				_dict = new Dictionary<int, T>();
				foreach (T item in list)
				{
					_dict[item.id] = item;
				}
			}
			return _dict;
		}
	}

	/// <summary>
	/// A record without an id (0) gets the next free one, since callers treat id 0 as "none".
	/// </summary>
	public void add(T item)
	{
		if (item.id == 0)
		{
			int maxId = 0;
			foreach (T existing in list)
			{
				maxId = Math.Max(maxId, existing.id);
			}
			item.id = maxId + 1;
		}
		list.Add(item);
		dict[item.id] = item;
	}

	public void delete(T item)
	{
		list.Remove(item);
		dict.Remove(item.id);
	}

	public void deleteById(int id)
	{
		T item;
		if (dict.TryGetValue(id, out item))
		{
			delete(item);
		}
	}

	public void clear()
	{
		list.Clear();
		dict.Clear();
	}
}
