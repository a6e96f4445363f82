using System;

namespace Util {
	/// <summary>
	/// Ring buffer of weak references, so entries can vanish when their targets are collected.
	/// </summary>
	public class WeakCircularBuffer<T> {
		private WeakReference[] data;
		private WeakReference[] tempData; 

		private int maxSize;
		public int size {
			get { return currentSize; }
		}

		public int Count {
			get { return currentSize; }
		}

		public bool isFull {
			get { return currentSize >= maxSize; }
		}

		private int head = 0;
		private int currentSize = 0;

		public WeakCircularBuffer(int size) {
			maxSize = size;
			data = new WeakReference[size];
			tempData = new WeakReference[size];
		}

		public void add(T element) {
			// Wrapping a null element stores a dead entry that later counts as dead.
			data [head] = new WeakReference (element);
			head++;
			currentSize++;

			if (head >= maxSize) {
				head = 0;
			}

			// currentSize saturates at maxSize while head keeps cycling, overwriting the oldest
			// slot.
			if (currentSize >= maxSize) {
				currentSize = maxSize;
			}
		}

		/**
		 * Removes the element from the buffer (if it is stored inside) 
		 * and fills the gap in the list: like a stack of paper, when removing one page in the middle: 
		 * shift all the pages below the removed page (so they are removed from the stack) and correct the cirucular buffer end index.
		 */
		public bool remove(T element) {
			// Only the first match is removed; collected entries never match.
			for (int i = 0; i < currentSize; i++) {
				T dataElement = (T)data [i].Target;
				if (dataElement != null && dataElement.Equals (element)) {
					// Cleared slot is squeezed out by compactList after the rotation.
					data [i] = null; // fill up the free buffer item during "deletion"...
					// Rotating left by head puts the oldest item first; compaction then drops null
					// and dead entries, so head restarts at the new size.
					rotateListLeft (head, currentSize); // buffer head is the number of items we want to rotate
					// compactList also drops any other collected entries, so the size may shrink
					// by more than one.
					currentSize -= compactList (currentSize);
					head = currentSize; // now we added a gap in the middle of the array: shift entries to the left and reduce the buffer size 
					if (head >= maxSize) { // if we removed an element in the middle, but head was already reset to array start...then we are save
						head = 0;
					}
					return true;
				}
			}
			return false;
		}

		/* 
		 * removes single null references and compacts array for the methods above
		 */
		public int removeDeadItems() {
			int numRemovedItems = setDeadItemsToNull();
			if (numRemovedItems > 0) {
				rotateListLeft (head, currentSize); // buffer head is the number of items we want to rotate
				currentSize -= compactList(currentSize); // if we removed elements we move these null items to the end of the list and reduce the buffer size 
				head = currentSize;
				if (head >= maxSize) { // if we removed an element in the middle, but head was already reset to array start...then we are save
					head = 0;
				}
			}

			return numRemovedItems;
		}

		public bool containsDeadItems {
			get {
				for (int i = 0; i < currentSize; i++) {
					if (data [i].Target == null) {
						return true;
					}
				}
				return false;
			}
		}

		/// <summary>
		/// When full this is the oldest item, or null if it was already collected.
		/// </summary>
		public T removedElementAfterNextAdd() {
			if (currentSize >= maxSize) {
				return (T)data[head].Target;
			}
			else {
				return default(T);
			}
		}

		public void clear() {
			// Clears every slot, not just the used ones, so no weak reference is kept alive.
			for (int i = 0; i < data.Length; i++) { // for better performance only do this when the buffer has elements...but to make sure no leaks
				data[i] = null;
			}
			head = 0;
			currentSize = 0;
		}

		/// <summary>
		/// Raw slot access without the head offset; empty slots throw on access.
		/// </summary>
		public T this [int index] {
			get { return (T)data[index].Target; }
			set { data [index].Target = value; }
		}

		public T get(int index) {
			if (index >= maxSize)
				throw new IndexOutOfRangeException (index + "");

			if (index >= currentSize) // buffer wasn't filled completely yet: no element on this index
				return default(T);

			// Index 0 maps to the oldest element, currentSize slots before head.
			int itemIndex = index + head - currentSize + maxSize; // head stores the next index where a new touch is added (thus pointing to the last one to be overridden)
			if (itemIndex >= maxSize) { // ..which is the same as the first buffer item (if running in cycles)
				itemIndex -= maxSize; // so we don't have to save the next index, but can directly point to the wanted item
			}

			return (T)data[itemIndex].Target;
		}

		public bool contains(T element) {
			for (int i = 0; i < currentSize; i++) {
				T dataElement = (T)data [i].Target;
				if (dataElement != null && dataElement.Equals (element)) {
					return true;
				}
			}

			return false;
		}

		protected int setDeadItemsToNull() {
			int amount = 0;
			for (int i = 0; i < currentSize; i++) {
				if (data [i].Target == null) {
					data [i] = null;
					amount++;
				}
			}

			return amount;
		}
			
		// elements in the middle of the list have to move left to the free entries
		// number of elements is reduced (the free, no longer used entries are moved to the end of the list, and thus forgotten after clearing the head in the main method
		protected void rotateListLeft(int leftRotationNumItems, int endIndex) {
			for (int i = 0; i < currentSize; i++) {
				tempData [i] = data [i];
			}

			for (int i = 0; i < endIndex; i++) { // if we don't remove the element, but only change the buffer pointer the list size stays the same, only order of elements changes
				int sourceIndex = (i + leftRotationNumItems) % endIndex;
				data [i] = tempData[sourceIndex];
			}
		}

		/// <summary>
		/// Moves live entries to the front in order and returns the number dropped; slots past the
		/// live ones are left as they were.
		/// </summary>
		protected int compactList(int endIndex) {
			int amount = 0;
			int newStartIndex = 0;
			for (int i = 0; i < endIndex; i++) {
				if (data [i] == null || data[i].Target == null) {
					amount++;
				} else {
					data [newStartIndex] = data [i];
					newStartIndex++;
				}
			}

			return amount;
		}
	}
}
