// Stand-in for the Spine runtime's Spine.ExposedList<T> (Spine not available here): a list whose backing array is public.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Spine {
	public class ExposedList<T> : IEnumerable<T> {
		public T[] Items;
		public int Count;

		public ExposedList () : this(4) { }
		public ExposedList (int capacity) { Items = new T[Math.Max(capacity, 1)]; }
		public ExposedList (IEnumerable<T> items) : this(4) { foreach (T item in items) Add(item); }

		public void Add (T item) { Insert(Count, item); }

		public void Insert (int index, T item) {
			if (index < 0 || index > Count) throw new ArgumentOutOfRangeException("index");
			if (Count == Items.Length) Array.Resize(ref Items, Items.Length * 2);
			Array.Copy(Items, index, Items, index + 1, Count - index);
			Items[index] = item;
			Count++;
		}

		public bool Remove (T item) {
			int index = Array.IndexOf(Items, item, 0, Count);
			if (index < 0) return false;
			RemoveAt(index);
			return true;
		}

		public void RemoveAt (int index) {
			if (index < 0 || index >= Count) throw new ArgumentOutOfRangeException("index");
			Count--;
			Array.Copy(Items, index + 1, Items, index, Count - index);
			Items[Count] = default(T);
		}

		public void Clear () { Array.Clear(Items, 0, Count); Count = 0; }

		/// <summary>
		/// Changing the list while this enumerates does not throw here, unlike the enumerator of
		/// Spine's ExposedList, which checks a version count.
		/// </summary>
		public IEnumerator<T> GetEnumerator () { for (int i = 0; i < Count; i++) yield return Items[i]; }
		IEnumerator IEnumerable.GetEnumerator () { return GetEnumerator(); }
	}
}
