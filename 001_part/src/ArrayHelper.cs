/*
 * Merges a batch of new items into a copy of an existing array by id: unknown ids are appended,
 * matches the predicate flags as deleted are dropped, other matches are replaced, and the result
 * is optionally sorted.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public static class ArrayHelper {
	public static T[] Merge<T, TID>(T[] items, T[] newItems, Func<T, TID> findId, Func<T, bool> checkDeleted = null, Comparison<T> sort = null)
			where T : class
			where TID : IComparable {
		var list = new List<T>(items);

		if (checkDeleted == null) {
			checkDeleted = _ => false;
		}

		foreach (var newData in newItems) {
			var newDataId = findId(newData);
			// Lookup runs against the original items, not the growing list, so two new items
			// sharing an unseen id are both appended.
			var data = items.FirstOrDefault(x => newDataId.Equals(findId(x)));
			if (data == null) {
				list.Add(newData);
			}
			else if (checkDeleted(data)) {
				if (data != null) {
					list.Remove(data);
				}
			}
			else {
				list.Remove(data);
				list.Add(newData);
			}
		}

		if (sort != null) {
			list.Sort(sort);
		}

		return list.ToArray();
	}
}
