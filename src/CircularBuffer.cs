using System;
using System.Collections.Generic;

namespace Util {
	/// <summary>
	/// Fixed-capacity ring buffer: fills by appending until maxSize, then overwrites the oldest
	/// slot at head.
	/// </summary>
	public class CircularBuffer<T> {
		private List<T> data;

		private int head = 0;
		private int maxSize;

		public int Count {
			get {
				return data.Count;
			}
		}

		public bool isFull {
			get { return data.Count >= maxSize; }
		}

		public CircularBuffer(int size) {
			maxSize = size;
			data = new List<T>(size);
		}

		/// <summary>
		/// Allocated lazily with maxSize slots on the first removal and reused afterwards.
		/// </summary>
		private T[] tempData; // store temporary list during rotation steps

		public void add(T element) {
			// Once full, head is both the oldest element and the next slot to overwrite; e.g.
			// maxSize 3 holding a,b,c with head 0, adding d gives d,b,c with head 1.
			if (data.Count == maxSize) {
				data [head] = element;
				head++;
				if (head == maxSize)
					head = 0;
			} else
				data.Add (element);
		}

		/**
		 * Removes the element from the buffer (if it is stored inside) 
		 * and fills the gap in the list: like a stack of paper, when removing one page in the middle: 
		 * shift all the pages below the removed page (so they are removed from the stack) and correct the circular buffer end index.
		 */
		public bool remove(T element) {
			// Only the first match is removed; null entries never match.
			for (int i = 0; i < data.Count; i++) {
				T dataElement = data [i];
				if (dataElement != null && dataElement.Equals (element)) {
					data.RemoveAt (i);
					// Rotating left by the oldest item's index after RemoveAt puts the remaining
					// items back in oldest-first order, so head restarts at 0 and add appends.
					rotateListLeft (i < head ? head - 1 : head, data.Count); // the oldest item moved down one if the gap was before it
					head = 0; // now we closed the gap in the middle of the array: the buffer is no longer full
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns the element the next add will overwrite, or default when the buffer still has
		/// room.
		/// </summary>
		public T removedElementAfterNextAdd() {
			if (data.Count == maxSize) {
				return data[head];
			}
			else {
				return default(T);
			}
		}

		public void clear() {
			data.Clear ();
			head = 0;
		}

		/// <summary>
		/// Raw slot access without the head offset, unlike get.
		/// </summary>
		public T this [int index] {
			get { return data[index];
			}
			set { data [index] = value; }
		}

		public T get(int index) {
			// Indices from Count up to maxSize-1 yield default instead of throwing; negative
			// indices are not checked here.
			if (index > maxSize-1)
				throw new IndexOutOfRangeException (index + "");

			if (index >= data.Count) // buffer wasn't filled completely yet: no element on this index
				return default(T);

			// Index 0 maps to the oldest element; e.g. maxSize 3, head 1: index 0 -> slot 1, index
			// 2 -> slot 0.
			int itemIndex = index + head; // head stores the next index where a new touch is added (thus pointing to the last one to be overridden)
			if (itemIndex >= maxSize) { // ..which is the same as the first buffer item (if running in cycles)
				itemIndex -= maxSize; // so we don't have to save the next index, but can directly point to the wanted item
			}

			return data[itemIndex];
		}

		public int size() {
			return data.Count;
		}


		public bool contains(T element) {
			return data.Contains (element);
		}

		/// <summary>
		/// Rotates the first endIndex items left by numItemsLeft positions, copying through
		/// tempData.
		/// </summary>
		protected void rotateListLeft(int numItemsLeft, int endIndex) {
			if (tempData == null) {
				tempData = new T[maxSize];
			}

			for (int i = 0; i < data.Count; i++) {
				tempData [i] = data [i];
			}

			for (int i = 0; i < endIndex; i++) { // if we don't remove the element, but only change the buffer pointer the list size stays the same, only order of elements changes
				int sourceIndex = (i + numItemsLeft) % endIndex;
				data [i] = tempData[sourceIndex];
			}
		}
	}
}
