/*
 * Keeps items in a binary heap stored from slot 1 of a list, plus a dictionary from each item to
 * its current slot so priorities can be looked up and changed in place. Enqueue and the indexer's
 * setter append at the end and sift up, while Dequeue moves the last entry to the root and sifts
 * down. Both sift routines rewrite the dictionary for every entry they move, which keeps slots and
 * dictionary in step. The entry whose priority compares lowest under the comparer leaves first,
 * unless reverseComparer inverts comparisons.
 */
using System.Collections.Generic;

namespace System.Collections.Generic
{
	/// <summary>
	/// 带优先级可出列的字典，也可以当成优先出列的队列用
	/// </summary>
	public partial class PriorityQueue<T, TPriority>
	{
		/// <summary>
		/// Heap slots; index 0 holds a dummy entry so the children of slot i are 2i and 2i+1 and
		/// its parent is i/2.
		/// </summary>
		private readonly List<KeyValuePair<T, TPriority>> elements;

		/// <summary>
		/// Maps each queued item to its slot in elements, so the indexer and TryGetValue find an
		/// item without scanning.
		/// </summary>
		private readonly Dictionary<T, int> indexCache;

		private readonly IComparer<TPriority> comparer;

		private readonly bool reverseComparer;

		public PriorityQueue() : this(false)
		{
		}

		public PriorityQueue(IComparer<TPriority> comparer)
		{
			this.elements = new List<KeyValuePair<T, TPriority>>();
			this.indexCache = new Dictionary<T, int>();
			this.comparer = comparer;
			// Fills slot 0 so the first real entry lands at index 1; Count subtracts this slot.
			this.elements.Add(default(KeyValuePair<T, TPriority>));
		}

		public void Enqueue(T item, TPriority priority)
		{
			KeyValuePair<T, TPriority> element = new KeyValuePair<T, TPriority>(item, priority);
			this.elements.Add(element);
			// The new entry starts in the last slot, index Count, and rises from there.
			this.PercolateUp(element, this.Count);
		}

		public KeyValuePair<T, TPriority> Dequeue()
		{
			int count = this.Count;
			if (count < 1)
			{
				throw new InvalidOperationException("Queue is empty.");
			}
			// Saves the root and the last entry, then shrinks the list; with 3 items the list is
			// [dummy,a,b,c], head is a, and c is reinserted from slot 1.
			KeyValuePair<T, TPriority> head = this.elements[1];
			KeyValuePair<T, TPriority> last = this.elements[count];
			this.elements.RemoveAt(count);
			// With one item the list is now just the dummy, so there is nothing to sift.
			if (count > 1)
			{
				this.PercolateDown(last, 1);
			}
			// The head's slot record is dropped last; the sift has already rewritten the slots of
			// every entry it moved.
			this.indexCache.Remove(head.Key);
			return head;
		}

		public KeyValuePair<T, TPriority> Peek()
		{
			if (this.Count < 1)
			{
				throw new InvalidOperationException("Queue is empty.");
			}
			return this.elements[1];
		}

		public bool TryGetValue(T item, out TPriority priority)
		{
			int index;
			if (this.indexCache.TryGetValue(item, out index))
			{
				priority = this.elements[this.indexCache[item]].Value;
				return true;
			}
			priority = default(TPriority);
			return false;
		}

		public TPriority this[T item]
		{
			get
			{
				// Throws KeyNotFoundException from the dictionary when the item is not queued.
				return this.elements[this.indexCache[item]].Value;
			}
			set
			{
				int index;
				if (this.indexCache.TryGetValue(item, out index))
				{
					// The sign shows which way the entry must move; an equal priority leaves the
					// heap untouched.
					int comparison = this.comparer.Compare(value, this.elements[index].Value);
					if (comparison != 0)
					{
						if (this.reverseComparer)
						{
							// Here comparison is already non-zero, so ~ only flips its sign: 3 becomes
							// -4 and -2 becomes 1.
							comparison = ~comparison;
						}
						KeyValuePair<T, TPriority> element;
						// A smaller result means the entry now outranks its old place and can only
						// need to rise; otherwise it can only need to sink.
						if (comparison < 0)
						{
							element = new KeyValuePair<T, TPriority>(item, value);
							this.PercolateUp(element, index);
							return;
						}
						element = new KeyValuePair<T, TPriority>(item, value);
						this.PercolateDown(element, index);
						return;
					}
				}
				else
				{
					// An unknown item is inserted the same way Enqueue does it.
					KeyValuePair<T, TPriority> element = new KeyValuePair<T, TPriority>(item, value);
					this.elements.Add(element);
					this.PercolateUp(element, this.Count);
				}
			}
		}

		public int Count
		{
			get
			{
				return this.elements.Count - 1;
			}
		}

		private void PercolateUp(KeyValuePair<T, TPriority> element, int elementIndex)
		{
			int parentIndex;
			// Walks up by halving, e.g. from slot 5 to 2 to 1, stopping at the root or below a
			// parent that strictly outranks the entry, so on a tie the moving entry passes its
			// parent.
			for (; elementIndex > 1; elementIndex = parentIndex)
			{
				parentIndex = elementIndex >> 1;
				if (this.HasHigherPriority(this.elements[parentIndex], element))
				{
					break;
				}
				// Shifts the parent down into the hole and records its new slot; the moving entry
				// is written only once, after the loop.
				this.elements[elementIndex] = this.elements[parentIndex];
				this.indexCache[this.elements[parentIndex].Key] = elementIndex;
			}
			this.elements[elementIndex] = element;
			this.indexCache[element.Key] = elementIndex;
		}

		private void PercolateDown(KeyValuePair<T, TPriority> element, int elementIndex)
		{
			int count = this.elements.Count;
			// Doubles to the left child each round and stops past the list end; elementIndex >> 1
			// is always the current hole. With 5 items (count 6) and hole 1, the children are 2
			// and 3.
			while ((elementIndex = elementIndex << 1) < count)
			{
				int rightChildIndex = elementIndex | 1;
				// Takes the right child only if it strictly outranks the left, so ties go left.
				if (rightChildIndex < count && this.HasHigherPriority(this.elements[rightChildIndex], this.elements[elementIndex]))
				{
					elementIndex = rightChildIndex;
				}
				// Stops when the entry strictly outranks the better child; on a tie the child
				// moves up.
				if (this.HasHigherPriority(element, this.elements[elementIndex]))
				{
					break;
				}
				this.elements[elementIndex >> 1] = this.elements[elementIndex];
				this.indexCache[this.elements[elementIndex].Key] = elementIndex >> 1;
			}
			// The loop has stepped one level past the hole, so the hole is elementIndex >> 1.
			this.elements[elementIndex >> 1] = element;
			this.indexCache[element.Key] = elementIndex >> 1;
		}

		private bool HasHigherPriority(KeyValuePair<T, TPriority> higher, KeyValuePair<T, TPriority> lower)
		{
			int comparison = this.comparer.Compare(higher.Value, lower.Value);
			if (this.reverseComparer)
			{
				// Complementing flips the sign of a non-zero result, but a zero becomes -1, so
				// with the reversed order ties count as higher priority.
				comparison = ~comparison;
			}
			// Negative means higher priority, so with the plain comparer the smallest value is
			// served first.
			return comparison < 0;
		}
	}
}
