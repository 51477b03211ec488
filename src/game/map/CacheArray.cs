using System.Collections.Generic;

namespace game.map
{
	/// <summary>
	/// A list that is emptied and refilled often. RemoveAllElements keeps the slots, so refilling
	/// up to the old size allocates nothing.
	/// </summary>
	public class CacheArray<T>
	{
		private List<T> items_ = new List<T>();
		private int count_;

		public int Count {
			get { return count_; }
		}

		public T this[int index] {
			get { return items_[index]; }
		}

		public void Add(T item)
		{
			if (count_ < items_.Count) {
				items_[count_] = item;
			} else {
				items_.Add(item);
			}
			count_++;
		}

		/// <summary>
		/// Empties the list. The old items stay referenced until overwritten.
		/// </summary>
		public void RemoveAllElements()
		{
			count_ = 0;
		}
	}
}
