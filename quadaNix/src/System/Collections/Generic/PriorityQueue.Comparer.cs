namespace System.Collections.Generic
{
	public partial class PriorityQueue<T, TPriority>
	{
		/// <summary>
		/// Orders by the default comparer of TPriority: the lowest priority first, or the highest
		/// when reverseComparer is true.
		/// </summary>
		public PriorityQueue(bool reverseComparer) : this(Comparer<TPriority>.Default)
		{
			this.reverseComparer = reverseComparer;
		}
	}
}
