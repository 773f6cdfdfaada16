/*
 * Keeps AbstractObject items sorted by pos so cell lookups use binary search; items sharing a pos
 * sit together, and Insert puts a new one before others with that pos.
 */
using System.Collections.Generic;

public class OrderedList<T>: List<T> where T: AbstractObject {
    public void Insert(T item) {
        Insert(LowerBound(item.pos, 0, Count), item);
    }

    public void FastRemove(T item) {
        RemoveAt(FastFind(item));
    }

    public T At(int pos) {
        var index = LowerBound(pos, 0, Count);
        if (index >= Count || this[index].pos != pos) {
            return null;
        } else {
            return this[index];
        }
    }

    public int FastFind(T item) {
        // Scans only the run of equal pos and matches by reference; FastRemove expects the item to
        // be present.
        for (var i = LowerBound(item.pos, 0, Count); i < Count && this[i].pos == item.pos; i++) {
            if (this[i] == item) return i;
            else if (this[i].pos != item.pos) return -1;
        }
        return -1;
    }

    /// <summary>
    /// end is exclusive; e.g. pos 2,5,5,9 with pos 5 gives 1.
    /// </summary>
    int LowerBound(int pos, int start, int end) {
        if (start == Count || this[start].pos >= pos) return start;
        var mid = (start + end) >> 1;
        if (this[mid].pos >= pos) {
            return LowerBound(pos, start, mid);
        } else {
            return LowerBound(pos, mid + 1, end);
        }
    }
}
